/*
 * Builds the tray icon's right-click menu and handles its three commands: showing the about
 * dialog, asking the background Windows service over a local net.tcp WCF channel to check for
 * updates, and stopping that service before closing the tray process. The menu's item order
 * matters beyond this class, because the inbound callback handler enables and disables the item at
 * index 1. The handlers are instance methods, so the about-box flag is shared by every click on
 * menus built by the same instance.
 */
using System;
using System.Windows.Forms;
using EVDEFEN.GDR.Common;

namespace EVDEFEN.GDR.UI
{
    class ContextMenus
    {
        /// <summary>
        /// ShowDialog runs a nested message loop, so the tray menu stays clickable while the dialog
        /// is open, and this flag turns a second About click into a no-op.
        /// </summary>
        public bool isAboutLoaded = false;

        public ContextMenuStrip Create()
        {
            // Add the default menu options.
            var menu = new ContextMenuStrip();
            ToolStripMenuItem item;

            item = new ToolStripMenuItem();
            item.Text = "About";
            item.Click += new System.EventHandler(About_Click);
            menu.Items.Add(item);

            // This item must stay at index 1 (About is 0), since UIService toggles Items[1] while
            // an update runs.
            item = new ToolStripMenuItem();
            item.Text = "Check for updates...";
            item.Click += new System.EventHandler(CheckForUpdates_Click);
            menu.Items.Add(item);

            // Separator.
            menu.Items.Add(new ToolStripSeparator());

            item = new ToolStripMenuItem();
            item.Text = "Exit";
            item.Click += new System.EventHandler(Exit_Click);
            menu.Items.Add(item);

            return menu;
        }

        void CheckForUpdates_Click(object sender, EventArgs e)
        {
            LogManager.LogDebug("calling service");
            // Declared outside the try so the catch can abort a channel that was created but
            // failed.
            WCF.SvcServiceProxy proxy = null;

            try
            {
                var binding = new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None);
                var epAddress = new System.ServiceModel.EndpointAddress("net.tcp://localhost:34344/AlsarixGDR.Service");
                proxy = new WCF.SvcServiceProxy(binding, epAddress);
                // The proxy catches and logs its own call failures, so this catch mostly sees
                // failures from building or closing the channel.
                proxy.CheckForUpdates();
                proxy.Close();
            }
            catch(System.Exception ex)
            {
                if (proxy != null)
                {
                    try
                    {
                        // Abort is used instead of Close, because Close on a faulted channel
                        // throws.
                        proxy.Abort();
                    }
                    catch (System.Exception)
                    {
                        // Mono's ClientBase.Abort connects again when the first connection failed.
                    }
                }

                LogManager.LogError("wcf call to service failed", ex);
            }
        }

        void About_Click(object sender, EventArgs e)
        {
            // Only allow one about box to be loaded.
            if (!isAboutLoaded)
            {
                isAboutLoaded = true;
                using (var aboutBox = new AboutBox())
                {
                    aboutBox.ShowDialog();
                }
                isAboutLoaded = false;
            }
        }

        void Exit_Click(object sender, EventArgs e)
        {
            // The stop is awaited for up to 10 seconds; a failed stop or a timeout is only logged,
            // and the tray still exits.
            var sc = new System.ServiceProcess.ServiceController("AlsarixGDR");

            try
            {
                var timeout = TimeSpan.FromSeconds(10);
                sc.Stop();
                sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, timeout);
                LogManager.Log("Stopped Alsarix Ghost Device Removal Utility from tray icon.");
            }
            catch (Exception ex)
            {
                LogManager.LogError("", ex);
            }

            // Ends the Application.Run loop started in Program.Main.
            Application.Exit();
        }
    }
}
