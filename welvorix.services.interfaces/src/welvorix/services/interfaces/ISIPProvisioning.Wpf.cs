/*
 * Contract for SIP provisioning: setup from a code and password with optional SIP accounts and
 * scheme, a reprovision timer, applying a ParseObject configuration, and updating SIP settings.
 */
using Parse;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface ISIPProvisioning
    {
        void SetupConfig(string code, string password, bool manualLogin, bool reprovision,
                                ProvisioningInfo[] sipaccounts = null, string scheme = null);

        void StartReprovisionTimer();

        void StopReprovisionTimer();

        bool SetConfiguration(ParseObject obj, string type, string username, string password);

        void UpdateSIPSettings();

        void HandleAutoProvisionedSettings();
    }
}
