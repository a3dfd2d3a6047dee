// Stand-in for the service, the Windows service that the tray program fronts: it answers CheckForUpdates
// and tells the tray program that an update runs and ends, pausing where the real one would fetch updates.
using System;
using System.ServiceModel;
using System.Threading;
using EVDEFEN.GDR.Common;
using EVDEFEN.GDR.Common.WCF;

namespace EVDEFEN.GDR.Service
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class Service : ISvcService
    {
        public void CheckForUpdates()
        {
            LogManager.Log("check for updates requested");
            new Thread(() =>
            {
                try
                {
                    var factory = new ChannelFactory<IUIService>(new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:34345/AlsarixGDR.UI");
                    var ui = factory.CreateChannel();
                    ui.UpdateInProgress();
                    Thread.Sleep(5000);
                    ui.UpdateCompleted();
                    factory.Close();
                    LogManager.Log("update completed");
                }
                catch (Exception ex)
                {
                    LogManager.LogError("failed to notify the tray program", ex);
                }
            }).Start();
        }

        static void Main()
        {
            var host = new ServiceHost(new Service());
            host.AddServiceEndpoint(typeof(ISvcService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:34344/AlsarixGDR.Service");
            host.Open();
            LogManager.Log("service started");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
