/*
 * Tests the logger, the About and Check for Updates menu items, Main with no installed service,
 * and the notifications that grey out and re-enable Check for Updates. They share one log file and
 * fixed local TCP ports, and several wait on message loops.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using EVDEFEN.GDR.Common;
using EVDEFEN.GDR.Common.WCF;
using EVDEFEN.GDR.UI;
using EVDEFEN.GDR.UI.WCF;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests
{
    /// <summary>
    /// With UseSynchronizationContext false, calls run on a pool thread, not on the test thread
    /// that is blocked in PerformClick waiting for them.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    class RecordingService : ISvcService
    {
        public int Calls;

        public void CheckForUpdates() => Calls++;
    }

    /// <summary>
    /// Reads LogManager's private path by reflection, so the test reads exactly the file that
    /// LogManager writes.
    /// </summary>
    static string LogText() => File.ReadAllText((string)typeof(LogManager).GetField("path", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));

    static void CallProgram(string method, params object[] args) => typeof(Program).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

    [Fact]
    public void LogWritesMessagesAndExceptions()
    {
        // The log file only grows between runs, so a fresh Guid ties the asserted lines to this
        // run.
        var id = Guid.NewGuid();
        LogManager.Log("message " + id);
        LogManager.LogError("failure " + id, new InvalidOperationException("boom"));
        var log = LogText();
        Assert.Contains(" INFO message " + id, log);
        Assert.Contains(" ERROR failure " + id + " System.InvalidOperationException: boom", log);
    }

    [Fact]
    public void AboutOpensOneBoxThatOkCloses()
    {
        var item = new ContextMenus().Create().Items[0];
        var most = 0;
        // Both timers fire inside the message loop that the About click runs: this one clicks
        // About a second time, while close counts the open boxes and presses OK on the last one.
        var again = new Timer { Interval = 100, Enabled = true };
        again.Tick += (s, e) =>
        {
            again.Stop();
            item.PerformClick();
        };
        var close = new Timer { Interval = 300, Enabled = true };
        close.Tick += (s, e) =>
        {
            var open = Application.OpenForms.OfType<AboutBox>().ToArray();
            most = Math.Max(most, open.Length);
            open.LastOrDefault()?.AcceptButton.PerformClick();
        };
        // The close timer is stopped only after this click returns, and most must still be 1.
        item.PerformClick();
        close.Stop();
        Assert.Equal(1, most);
        Assert.Empty(Application.OpenForms.OfType<AboutBox>());
    }

    [Fact]
    public void MainWithoutServiceLogsAndReturns()
    {
        Environment.SetEnvironmentVariable("SERVICES_DIR", null);
        // With SERVICES_DIR unset, no service is listed, so Main should log the error and return.
        CallProgram("Main");
        Assert.EndsWith("ERROR Cannot find service by name: AlsarixGDR, exiting." + Environment.NewLine, LogText());
    }

    [Fact]
    public void CheckForUpdatesCallsTheServiceAndSurvivesItsAbsence()
    {
        var item = new ContextMenus().Create().Items[1];
        item.PerformClick();
        var log = LogText();
        // Searching only from the last "calling service" keeps failures from earlier runs from
        // matching.
        Assert.Contains("ERROR wcf call to service failed", log.Substring(log.LastIndexOf("calling service")));

        var service = new RecordingService();
        var host = new ServiceHost(service);
        host.AddServiceEndpoint(typeof(ISvcService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:34344/AlsarixGDR.Service");
        host.Open();
        item.PerformClick();
        host.Close();
        // Only the second click, made while the host was open, reached the service.
        Assert.Equal(1, service.Calls);
    }

    [Fact]
    public void NotificationsGreyOutAndEnableCheckForUpdates()
    {
        using (var pi = new ProcessIcon())
        {
            CallProgram("SetupWcfService", pi);
            pi.Display();
            var menu = pi.ni.ContextMenuStrip;
            // Creating the menu's handle here ties it to this thread, whose queued updates
            // DoEvents then runs.
            menu.CreateControl();
            var ui = new ChannelFactory<IUIService>(new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:34345/AlsarixGDR.UI").CreateChannel();
            ui.UpdateInProgress();
            Application.DoEvents();
            Assert.False(menu.Items[1].Enabled);
            ui.UpdateCompleted();
            Application.DoEvents();
            Assert.True(menu.Items[1].Enabled);

            // A call that runs on the menu's own thread.
            var service = new UIService(pi);
            service.UpdateInProgress();
            Assert.False(menu.Items[1].Enabled);
            service.UpdateCompleted();
            Assert.True(menu.Items[1].Enabled);
        }
    }
}
