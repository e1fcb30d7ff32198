/*
 * Read-only application configuration queries, each returned by a method call: feature flags,
 * update location and public key, provisioning colours and placeholders, and account, product and
 * language names.
 */
namespace WelvoRix.Services.Interfaces
{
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
    }
}
