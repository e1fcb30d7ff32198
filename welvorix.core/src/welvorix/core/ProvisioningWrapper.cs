/*
 * Data shapes for a provisioning payload: a provider id plus arrays of SIP and XMPP account
 * records. Every string starts as an empty string and both arrays start empty. An instance that is
 * never filled therefore reports zero accounts rather than null.
 */
using System;

namespace welvorix.core;

public class ProvisioningWrapper
{
    public string providerId { get; set; } = string.Empty;
    public ProvisioningInfo[] sipaccounts { get; set; } = Array.Empty<ProvisioningInfo>();
    public XmppProvisioningInfo[] xmppaccounts { get; set; } = Array.Empty<XmppProvisioningInfo>();
}

public class XmppProvisioningInfo
{
    public string Jid { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public string Server { get; set; } = string.Empty;
    /// <summary>
    /// 5222 is the standard XMPP client port. TLS and certificate checking default to on, and
    /// priority defaults to 5.
    /// </summary>
    public int Port { get; set; } = 5222;
    public string Resource { get; set; } = string.Empty;
    public bool Usetls { get; set; } = true;
    public bool Verifycert { get; set; } = true;
    public int Priority { get; set; } = 5;
    public string Displayname { get; set; } = string.Empty;
    public string Accountname { get; set; } = string.Empty;
}

public class ProvisioningInfo
{
    public string SipUsername { get; set; } = string.Empty;
    public string SipPassword { get; set; } = string.Empty;
    public int SipPort { get; set; }
    public string Subdomain { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public string Proxy { get; set; } = string.Empty;
    public string AuthUsername { get; set; } = string.Empty;
    public string Transport { get; set; } = string.Empty; 
    /// <summary>
    /// Srtp, Messaging, Video and CallRecording arrive as strings here, not booleans, so callers
    /// must interpret their text.
    /// </summary>
    public string Srtp { get; set; } = string.Empty;
    public string Messaging { get; set; } = string.Empty;
    public string Video { get; set; } = string.Empty;
    public string CallRecording { get; set; } = string.Empty;
}
