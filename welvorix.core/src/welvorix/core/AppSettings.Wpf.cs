using System.Globalization;
using Microsoft.Extensions.Configuration;

namespace WelvoRix.Core
{
    /// <summary>
    /// <WelvoRix settings="appsetting" productname="productname" updateurl="updateurl">
    ///     <runtimeprovisioning enabled="true">
    ///         <account name="name" />
    ///         <provisioningbackgroundcolor value="value" />
    ///         <provisioningsigninbackgroundcolor name="value" />
    ///         <provisioningsignintextcolor value="value" />
    ///         <provisioningusernameplaceholder value="value" />
    ///         <provisioningpasswordplaceholder value="value" />
    ///         <provisioningQRcode enabled="true" />
    ///     </runtimeprovisioning>
    /// </WelvoRix>
    /// </summary>
    public class AppSettings
    {
        private static readonly IConfiguration Settings = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .Build()
            .GetSection("Settings");

        /// <summary>
        /// One named setting from the "Settings" section of appsettings.json beside the program;
        /// a missing or unparsable value gives default(T).
        /// </summary>
        public static T Get<T>(string key)
        {
            try
            {
                var value = Settings[key];
                return value == null ? default : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return default;
            }
        }

        public bool SessionCloud { get; set; }
        public string SessionCloudType { get; set; }
        public string UpdateUrl { get; set; }
        /// <summary>
        /// Kept next to UpdateUrl so that downloaded updates can be checked against it.
        /// </summary>
        public string UpdatePublicKey { get; set; }
        public bool ExternalProvisioning { get; set; }
        public bool LocalProvisioning { get; set; }
        public bool QRCode { get; set; }
        public string AccountName { get; set; }
        public string ProductName { get; set; }
        public string UsernamePlaceHolder { get; set; }
        public string PasswordPlaceHolder { get; set; }
        public string Language { get; set; }
        public string ProvisioningBackgroundColor { get; set; }
        public string ProvisioningSignInColor { get; set; }
        public string ProvisioningSignInTextColor { get; set; }
        public string ProvisioningTextColor { get; set; }
    }
}
