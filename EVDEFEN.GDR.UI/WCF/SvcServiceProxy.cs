/*
 * Typed WCF client that the tray uses to call CheckForUpdates on the background service, through
 * the channel ClientBase builds from the given binding and address.
 */
using System;
using EVDEFEN.GDR.Common;
using EVDEFEN.GDR.Common.WCF;

namespace EVDEFEN.GDR.UI.WCF
{
    class SvcServiceProxy : System.ServiceModel.ClientBase<ISvcService>, ISvcService
    {
        public SvcServiceProxy(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress epAddress)
            : base(binding, epAddress)
        { }

        public void CheckForUpdates()
        {
            try
            {
                // Failures are logged, along with any inner exception, and then swallowed, so the
                // caller continues to Close as if the call had succeeded.
                this.Channel.CheckForUpdates();
            }
            catch (Exception ex)
            {
                LogManager.LogError("failed to call service", ex);
                if (ex.InnerException != null)
                {
                    LogManager.LogError("inner exception", ex.InnerException);
                }
                else
                {
                    LogManager.LogDebug("no inner exception");
                }
            }
        }
    }
}
