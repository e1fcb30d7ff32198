/*
 * Gives typed access to application settings for the IAppConfiguration interface. Each method
 * reads one fixed key through AppSettings.Get<T> and returns the value unchanged. Nothing is
 * cached in this class, so every call does a fresh lookup.
 */
using WelvoRix.Services.Interfaces;
using WelvoRix.Core;

namespace WelvoRix.Services
{
    public class AppConfiguration : IAppConfiguration
    {
        /// <summary>
        /// The value is read as a bool, so the stored setting must convert to a bool.
        /// </summary>
        public bool SessionCloud() 
        {
            return AppSettings.Get<bool>("sessioncloud");
        }

        /// <summary>
        /// CommandLineInitialCredentialsProvider compares this value with "SessionCloud" to decide
        /// whether it also reads providerId from a scloc link.
        /// </summary>
        public string SessionCloudType()
        {
            return AppSettings.Get<string>("sessioncloud_type");
        }

        public string AccountName()
        {
            return AppSettings.Get<string>("account_name");
        }

        public string ProductName()
        {
            return AppSettings.Get<string>("product_name");
        }

        /// <summary>
        /// ExternalProvisioning and LocalProvisioning are read as two independent flags, so this
        /// class does not stop both from being true.
        /// </summary>
        public bool ExternalProvisioning()
        {
            return AppSettings.Get<bool>("external_provisioning");
        }

        public bool LocalProvisioning()
        {
            return AppSettings.Get<bool>("local_provisioning");
        }

        public string ProvisioningBackgroundColor()
        {
            return AppSettings.Get<string>("provisioning_background_color");
        }

        public string ProvisioningSignInColor()
        {
            return AppSettings.Get<string>("provisioning_signin_color");
        }

        public string ProvisioningTextColor()
        {
            return AppSettings.Get<string>("provisioning_text_color");
        }

        public string ProvisioningSignInTextColor()
        {
            return AppSettings.Get<string>("provisioning_signin_text_color");
        }

        public string UsernamePlaceholder()
        {
            return AppSettings.Get<string>("username_placeholder");
        }

        public string PasswordPlaceholder()
        {
            return AppSettings.Get<string>("password_placeholder");
        }

        public string UpdateUrl()
        {
            return AppSettings.Get<string>("update_url");
        }

        public string UpdatePublicKey()
        {
            return AppSettings.Get<string>("update_public_key");
        }

        /// <summary>
        /// The key is lower-case "qrcode", while the method name is mixed case.
        /// </summary>
        public bool QRCode()
        {
            return AppSettings.Get<bool>("qrcode");
        }

        public string Language()
        {
            return AppSettings.Get<string>("language");
        }
    }
}
