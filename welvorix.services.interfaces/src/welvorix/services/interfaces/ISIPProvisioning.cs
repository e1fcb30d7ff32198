/*
 * Contract for provisioning SIP accounts from credentials or a Parse object, and for scheduling
 * reprovisioning.
 */
namespace welvorix.services.interfaces;

using Parse;
using welvorix.core;

public interface ISIPProvisioning
{
    /// <summary>
    /// sipaccounts and scheme default to null, so callers may omit them.
    /// </summary>
    void SetupConfig(string code, string password, bool manualLogin, bool reprovision, ProvisioningInfo[] sipaccounts = null, string scheme = null);
    bool SetConfiguration(ParseObject obj, string type,
        string username, string password);
    void UpdateSIPSettings();
    void HandleAutoProvisionedSettings();
    void StartReprovisionTimer();
    void StopReprovisionTimer();
    void ResetState();
}
