/*
 * Holds the initial sign-in values, all settable: username, password, provisioned SIP accounts,
 * provider id, scheme and dialled number.
 */
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IInitialCredentialsProvider
    {
        string UserName { get; set; }

        string Password { get; set; }

        ProvisioningInfo[] SipAccounts { get; set; }

        string ProviderId { get; set; }

        string Scheme { get; set; }

        string DialledNumber { get; set; }
    }
}
