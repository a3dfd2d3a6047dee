/*
 * Entry point for the tray process. It checks that the background Windows service is installed and
 * running, starting or resuming it if needed and waiting up to ten seconds. If it is the only
 * process with its name, it then shows the tray icon, opens an inbound WCF host so the service can
 * push update status, and runs a message loop with no main form. Any failure is logged and Main
 * simply returns.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using EVDEFEN.GDR.Common.WCF;
using System.ServiceModel;
using EVDEFEN.GDR.Common;
using System.ServiceProcess;
using EVDEFEN.GDR.UI.WCF;
using System.Linq;

namespace EVDEFEN.GDR.UI
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            LogManager.Log("===== app start");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            bool displayIcon = false;
            
            try
            {
                // The installed-services list is checked first because a ServiceController built
                // with an unknown name only fails later, when Status is read.
                if (ServiceController.GetServices().Any(sc => sc.ServiceName.Equals("AlsarixGDR")))
                {
                    var sc = new ServiceController("AlsarixGDR");
                    // Transitional states such as StartPending or StopPending match neither
                    // branch, so displayIcon stays false and the process exits without an icon.
                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        displayIcon = true;
                    }
                    else if (sc.Status == ServiceControllerStatus.Stopped || sc.Status == ServiceControllerStatus.Paused)
                    {
                        var timeout = TimeSpan.FromSeconds(10);
                        if (sc.Status == ServiceControllerStatus.Paused)
                        {
                            sc.Continue();
                        }
                        else
                        {
                            sc.Start();
                        }
                        // If the service is not running within 10 seconds this throws, and the
                        // outer catch logs it without showing an icon.
                        sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                        LogManager.Log("Started Alsarix Ghost Device Removal Utility from tray icon.");
                        displayIcon = true;
                    }
                }
                else
                {
                    LogManager.LogError("Cannot find service by name: AlsarixGDR, exiting.");
                }

                // Only display one icon in tray
                if (displayIcon
                    && Process.GetProcessesByName("Alsarix GDR").Count() == 1) 
                {
                    using (var pi = new ProcessIcon())
                    {
                        // The callback host is opened before the icon shows. Its failures are
                        // logged inside SetupWcfService and not rethrown, so the icon still
                        // appears even without status updates.
                        SetupWcfService(pi);
                        pi.Display();
                        // Without a form, this loop runs until Application.Exit is called from the
                        // Exit menu item.
                        Application.Run();
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError("Failed to start the tray icon", ex);
            }
        }

        private static void SetupWcfService(ProcessIcon pi)
        {
            ServiceHost host = null;
            LogManager.LogDebug("Setting up wcf service");

            try
            {
                if (host == null)
                {
                    var baseAddress = new Uri("net.tcp://localhost:34345/AlsarixGDR.UI");
                    // Hosting a ready-made instance requires InstanceContextMode.Single, which
                    // UIService declares; otherwise Open throws.
                    host = new ServiceHost(new UIService(pi));
                    // Configuration in code.
                    const SecurityMode USE_SECURITY_MODE = SecurityMode.None;

                    var binding = new NetTcpBinding();
                    binding.Security.Mode = USE_SECURITY_MODE;
                    binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                    binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.None;
                    binding.Security.Message.ClientCredentialType = MessageCredentialType.None;
                    host.AddServiceEndpoint(typeof(IUIService), binding, baseAddress);
                }

                host.Open();
                LogManager.LogDebug("wcf service is listening");

            }
            catch(Exception ex)
            {
                LogManager.LogError("Failed to setup wcf service", ex);
            }
        }
    }
}
