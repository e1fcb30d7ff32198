/*
 * Provisioning data for SIP accounts, with every setting held as a string, including on/off ones
 * such as Srtp and Video. ProvisioningInfoWrapper groups the accounts as a list under SipAccounts.
 */
namespace WelvoRix.Core
{
    public class ProvisioningInfo
    {
        public string SipUsername { get; set; }
        public string SipPassword { get; set; }
        public string Subdomain { get; set; }
        public string Proxy { get; set; }
        public string AuthUsername { get; set; }
        public string Transport { get; set; }
        public string Srtp { get; set; }
        public string Messaging { get; set; }
        public string Video { get; set; }
        public string CallRecording { get; set; }
    }

    public class ProvisioningInfoWrapper
    {
        public List<ProvisioningInfo> SipAccounts { get; set; }
    }
}
