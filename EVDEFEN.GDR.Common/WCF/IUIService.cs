using System.Net.Security;
using System.ServiceModel;

namespace EVDEFEN.GDR.Common.WCF
{
    /// <summary>
    /// Contract the service calls on the tray program; ProtectionLevel.None leaves these notifications
    /// unsigned and unencrypted.
    /// </summary>
    [ServiceContract(ProtectionLevel = ProtectionLevel.None)]
    public interface IUIService
    {
        [OperationContract]
        void UpdateInProgress();

        [OperationContract]
        void UpdateCompleted();
    }
}
