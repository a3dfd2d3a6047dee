/*
 * Receives calls from the background service through the tray's WCF host and mirrors update status
 * in the tray menu. It disables the item at index 1 while an update runs and enables it again when
 * the update completes. WCF calls arrive on worker threads, so each handler moves the change to
 * the menu's UI thread with BeginInvoke when InvokeRequired says so.
 */
using System;
using System.ServiceModel;

namespace EVDEFEN.GDR.UI.WCF
{
    /// <summary>
    /// Represents a UI service, which handles inbound communication from the service.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class UIService : Common.WCF.IUIService
    {
        public UIService(ProcessIcon pi)
        {
            this.processIcon = pi;
        }

        /// <summary>
        /// Set once by the constructor. Its ni.ContextMenuStrip is expected to be the menu from
        /// ContextMenus.Create, where index 1 is the update item.
        /// </summary>
        private ProcessIcon processIcon;

        public void UpdateCompleted()
        {
            Common.LogManager.Log("update completed");
            try
            {
                if (processIcon.ni.ContextMenuStrip.InvokeRequired)
                {
                    // BeginInvoke queues the change without waiting, so the WCF call returns
                    // before the item is updated, and an exception inside the delegate is raised
                    // on the UI thread rather than caught below.
                    processIcon.ni.ContextMenuStrip.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                    {
                        processIcon.ni.ContextMenuStrip.Items[1].Enabled = true;
                    }));
                }
                else
                {
                    Common.LogManager.LogDebug("invoke not required");
                    processIcon.ni.ContextMenuStrip.Items[1].Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Common.LogManager.LogError("failed to enable item", ex);
            }
        }

        public void UpdateInProgress()
        {
            Common.LogManager.Log("update in progress");
            try
            {
                if (processIcon.ni.ContextMenuStrip.InvokeRequired)
                {
                    // Same marshalling as in UpdateCompleted, but disabling the item so a second
                    // update cannot be requested mid-run.
                    processIcon.ni.ContextMenuStrip.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                    {
                        processIcon.ni.ContextMenuStrip.Items[1].Enabled = false;
                    }));
                }
                else
                {
                    Common.LogManager.LogDebug("invoke not required");
                    processIcon.ni.ContextMenuStrip.Items[1].Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Common.LogManager.LogError("failed to disable item", ex);
            }
        }
    }
}
