/*
 * Holds provisioned SIP accounts as an array named sipaccounts, lowercase like
 * Constants.sipaccounts.
 */
namespace WelvoRix.Core;

public class ProvisioningWrapper
{
    public ProvisioningInfo[] sipaccounts { get; set; }
}
