/*
 * Wraps one NotifyIcon: the constructor only creates it, Display gives it the system application
 * icon, the product name and a new context menu before showing it, and Dispose releases it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVDEFEN.GDR.UI
{
    /// <summary>
    /// The tray icon and its menu.
    /// </summary>
    public class ProcessIcon : IDisposable
    {
        public NotifyIcon ni;

        public ProcessIcon()
        {
            ni = new NotifyIcon();
        }

        public void Display()
        {
            ni.Icon = SystemIcons.Application;
            ni.Text = Application.ProductName;
            ni.ContextMenuStrip = new ContextMenus().Create();
            ni.Visible = true;
        }

        public void Dispose()
        {
            ni.Dispose();
        }
    }
}
