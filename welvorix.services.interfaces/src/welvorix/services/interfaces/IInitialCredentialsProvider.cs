/*
 * Carries the initial sign-in and provisioning values as settable properties: username, password,
 * SIP account entries, provider, scheme, dialled number, and provisioning token and host.
 */
using System.Security.Cryptography.X509Certificates;
using welvorix.core;

namespace welvorix.services.interfaces;

public interface IInitialCredentialsProvider
{
    string UserName { get; set; }
    string Password { get; set; }
    ProvisioningInfo[] SipAccounts { get; set; }
    string ProviderId { get; set; }
    string Scheme { get; set; }
    string DialledNumber { get; set; }
    string ProvisioningToken { get; set; }
    string ProvisioningHost { get; set; }
}
