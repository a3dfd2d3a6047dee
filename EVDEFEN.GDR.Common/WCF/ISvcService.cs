using System.Net.Security;
using System.ServiceModel;

namespace EVDEFEN.GDR.Common.WCF
{
    /// <summary>
    /// Contract the tray program calls on the service; ProtectionLevel.None means messages are neither
    /// signed nor encrypted.
    /// </summary>
    [ServiceContract(ProtectionLevel = ProtectionLevel.None)]
    public interface ISvcService
    {
        [OperationContract]
        void CheckForUpdates();
    }
}
