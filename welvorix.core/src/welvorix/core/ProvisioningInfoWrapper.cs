/*
 * Groups provisioned SIP and XMPP accounts as lists that start empty rather than null.
 */
using System.Collections.Generic;

namespace welvorix.core;

public class ProvisioningInfoWrapper
{
    public List<ProvisioningInfo> SipAccounts { get; set; } = new();
    public List<XmppProvisioningInfo> XmppAccounts { get; set; } = new();
}
