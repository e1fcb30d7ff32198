// Added for the WPF program's core (WelvoRix.Core): a profile as the engine takes it
// (InteropUtility.ConverttoInteropProfile fills it); field order and types follow the engine's
// packed profile struct.
using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Pack = 1 leaves no padding, so each one-byte bool sits directly before the next pointer or int;
/// the engine must lay out its struct the same way, or every later field is read at the wrong
/// offset.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct InteropProfile
{
    /// <summary>
    /// U1 marshals the bool as one byte instead of the four-byte BOOL used by default in structs.
    /// </summary>
    [MarshalAs(UnmanagedType.U1)] public bool active;
    /// <summary>
    /// Each LPStr field goes to the engine as a pointer to a null-terminated ANSI copy; fields
    /// sharing one declaration keep their written order in memory.
    /// </summary>
    [MarshalAs(UnmanagedType.LPStr)] public string AccountName, Username, Password, Domain, Subdomain, Displayname, Authuser, Proxy, VoicemailNo;
    [MarshalAs(UnmanagedType.U1)] public bool IncomingCalls, EnableUdpKeepalives;
    [MarshalAs(UnmanagedType.LPStr)] public string StunServer, ForwardTo;
    [MarshalAs(UnmanagedType.U1)] public bool SubscribeMWI, ProxyRequireNortel, OutboundEnabled;
    [MarshalAs(UnmanagedType.LPStr)] public string OutboundDomain;
    public int RTPPortStart, RTPPortEnd, SipPort, LocalSipPort, PushSipPort, RegExpiry, UdpInterval;
    [MarshalAs(UnmanagedType.LPStr)] public string balanceCheck, balanceUrl;
    [MarshalAs(UnmanagedType.U1)] public bool EnableSipVideo, OfferSipVideo, AutoSendVideo, AutoSpeakerOn, EnableSipSMS, EnableTunnel;
    [MarshalAs(UnmanagedType.LPStr)] public string TunnelIP;
    [MarshalAs(UnmanagedType.U1)] public bool NAT64, PushSingleRegister, PushSynchRegister;
    [MarshalAs(UnmanagedType.LPStr)] public string CallerId;
    [MarshalAs(UnmanagedType.U1)] public bool AccountEnabled, privateip, blockregpushcall, ignoreDisplayName;
    [MarshalAs(UnmanagedType.LPStr)] public string DTMFMode, Transport, OutboundTransport, EncryptAudio, IPVersion, IncomingCallerId, CallerIdMethod, SipTraversal, StaticIP;
    public int rinst, registerCseq, ProfileId;
    [MarshalAs(UnmanagedType.LPStr)] public string RInstance, RegCallId, RegFromTag;
    [MarshalAs(UnmanagedType.U1)] public bool GlobalIP, GlobalIP3g, StunEnabled, Stun3GEnabled, ProxyRequire;
    /// <summary>
    /// Adding, removing or reordering any field, this last line included, changes the layout the
    /// engine reads.
    /// </summary>
    [MarshalAs(UnmanagedType.LPStr)] public string ProvisionUsername, ProvisionPassword, Aor, audiocodecs, videocodecs, pushserverip, sipinstance;
}
