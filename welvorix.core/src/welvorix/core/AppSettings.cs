namespace welvorix.core
{
    /// <summary>
    /// Application-level feature flags and branding settings for XMPP provisioning.
    /// </summary>
    public class AppSettings
    {
        /// <summary>True if using SessionCloud service.</summary>
        public bool SessionCloud { get; set; }

        /// <summary>True if external provisioning is enabled.</summary>
        public bool ExternalProvisioning { get; set; }

        /// <summary>True if local provisioning is enabled.</summary>
        public bool LocalProvisioning { get; set; }

        /// <summary>The SessionCloud service type or environment setting.</summary>
        public string SessionCloudType { get; set; } = string.Empty;

        /// <summary>URL to check for application updates.</summary>
        public string UpdateUrl { get; set; } = string.Empty;

        /// <summary>Public key for update verification.</summary>
        public string UpdatePublicKey { get; set; } = string.Empty;

        /// <summary>Account name for auto-provisioning.</summary>
        public string AccountName { get; set; } = string.Empty;

        /// <summary>QR code support flag.</summary>
        public bool QRCode { get; set; }

        /// <summary>Product name for branding.</summary>
        public string ProductName { get; set; } = string.Empty;

        /// <summary>Username placeholder text customization.</summary>
        public string UsernamePlaceHolder { get; set; } = string.Empty;

        /// <summary>Password placeholder text customization.</summary>
        public string PasswordPlaceHolder { get; set; } = string.Empty;

        /// <summary>Comma-separated language codes (e.g. "en,fr,de"). If missing or empty, default to "en".</summary>
        public string Language { get; set; } = string.Empty;

        /// <summary>Hex color for the full-screen provisioning background. Empty = theme default (Surface1).</summary>
        public string ProvisioningBackgroundColor { get; set; } = string.Empty;

        /// <summary>Hex color for the SIGN IN button background. Empty = theme default (Accent).</summary>
        public string ProvisioningSignInColor { get; set; } = string.Empty;

        /// <summary>Hex color for the SIGN IN button text. Empty = theme default (White).</summary>
        public string ProvisioningSignInTextColor { get; set; } = string.Empty;

        /// <summary>Hex color for the provisioning screen  text. Empty = theme default (Label).</summary>
        public string ProvisioningTextColor { get; set; } = string.Empty;
    }
}
