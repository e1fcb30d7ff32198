/*
 * Exposes app configuration as methods: flags for session cloud and provisioning modes, the update
 * source and key, provisioning screen colours and placeholders, and the account, product, language
 * and version names.
 */
namespace welvorix.services.interfaces;

public interface IAppConfiguration
{
    bool SessionCloud();
    string SessionCloudType();
    bool ExternalProvisioning();
    string UpdateUrl();
    string UpdatePublicKey();
    bool QRCode();
    bool LocalProvisioning();
    string ProvisioningBackgroundColor();
    string ProvisioningSignInColor();
    string ProvisioningTextColor();
    string ProvisioningSignInTextColor();
    string UsernamePlaceholder();
    string PasswordPlaceholder();
    string AccountName();
    string ProductName();
    string Language();
	string AppVersion();
}
