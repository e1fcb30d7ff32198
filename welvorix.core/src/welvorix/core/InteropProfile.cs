/*
 * Carries one SIP account's settings across the managed/native boundary as a single flat record.
 * Sequential layout with Pack = 1 means field order and types must match the native struct byte
 * for byte, so inserting, removing or reordering a field shifts every later offset. Strings go as
 * LPStr: the marshaler passes pointers to null-terminated ANSI copies. Bools go as single bytes
 * through U1 instead of the four-byte default.
 */
using System.Runtime.InteropServices;

namespace welvorix.core;

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct InteropProfile
	{
		/// <summary>
		/// With U1 and no padding, active takes offset 0 and the first string pointer starts at
		/// offset 1.
		/// </summary>
		[MarshalAs(UnmanagedType.U1)]
		public bool active;
		[MarshalAs(UnmanagedType.LPStr)]
		public string AccountName;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Username;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Password;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Domain;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Subdomain;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Displayname;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Authuser;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Proxy;
		[MarshalAs(UnmanagedType.LPStr)]
		public string VoicemailNo;
		[MarshalAs(UnmanagedType.U1)]
		public bool IncomingCalls;
		[MarshalAs(UnmanagedType.U1)]
		public bool EnableUdpKeepalives;
		[MarshalAs(UnmanagedType.LPStr)]
		public string StunServer;
		[MarshalAs(UnmanagedType.LPStr)]
		public string ForwardTo;
		[MarshalAs(UnmanagedType.U1)]
		public bool SubscribeMWI;
		[MarshalAs(UnmanagedType.U1)]
		public bool ProxyRequireNortel;
		[MarshalAs(UnmanagedType.U1)]
		public bool OutboundEnabled;
		[MarshalAs(UnmanagedType.LPStr)]
		public string OutboundDomain;
		/// <summary>
		/// These seven 4-byte ints sit directly after the preceding pointer with no alignment gap.
		/// For example, a pointer ending at offset 108 puts RTPPortStart at 108, RTPPortEnd at 112,
		/// SipPort at 116, LocalSipPort at 120, PushSipPort at 124 and RegExpiry at 128.
		/// </summary>
		public int RTPPortStart;
		public int RTPPortEnd;
		public int SipPort;
		public int LocalSipPort;
		public int PushSipPort;
		public int RegExpiry;
		public int UdpInterval;
		[MarshalAs(UnmanagedType.LPStr)]
		public string balanceCheck;
		[MarshalAs(UnmanagedType.LPStr)]
		public string balanceUrl;
		[MarshalAs(UnmanagedType.U1)]
		public bool EnableSipVideo;
		[MarshalAs(UnmanagedType.U1)]
		public bool OfferSipVideo;
		[MarshalAs(UnmanagedType.U1)]
		public bool AutoSendVideo;
		[MarshalAs(UnmanagedType.U1)]
		public bool AutoSpeakerOn;
		[MarshalAs(UnmanagedType.U1)]
		public bool EnableSipSMS;
		[MarshalAs(UnmanagedType.U1)]
		public bool EnableTunnel;
		[MarshalAs(UnmanagedType.LPStr)]
		public string TunnelIP;
		[MarshalAs(UnmanagedType.U1)]
		public bool NAT64;
		[MarshalAs(UnmanagedType.U1)]
		public bool PushSingleRegister;
		[MarshalAs(UnmanagedType.U1)]
		public bool PushSynchRegister;
		[MarshalAs(UnmanagedType.LPStr)]
		public string CallerId;
		[MarshalAs(UnmanagedType.U1)]
		public bool AccountEnabled;
		[MarshalAs(UnmanagedType.U1)]
		public bool privateip;
		[MarshalAs(UnmanagedType.U1)]
		public bool blockregpushcall;
		[MarshalAs(UnmanagedType.U1)]
		public bool ignoreDisplayName;
		[MarshalAs(UnmanagedType.LPStr)]
		public string DTMFMode;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Transport;
		[MarshalAs(UnmanagedType.LPStr)]
		public string OutboundTransport;
		[MarshalAs(UnmanagedType.LPStr)]
		public string EncryptAudio;
		[MarshalAs(UnmanagedType.LPStr)]
		public string IPVersion;
		[MarshalAs(UnmanagedType.LPStr)]
		public string IncomingCallerId;
		[MarshalAs(UnmanagedType.LPStr)]
		public string CallerIdMethod;
		[MarshalAs(UnmanagedType.LPStr)]
		public string SipTraversal;
		[MarshalAs(UnmanagedType.LPStr)]
		public string StaticIP;
		/// <summary>
		/// rinst, registerCseq and ProfileId are plain 32-bit ints wedged between the bool and
		/// string blocks, and their position relative to their neighbours is part of the layout
		/// contract.
		/// </summary>
		public int rinst;
		public int registerCseq;
		public int ProfileId;
		[MarshalAs(UnmanagedType.LPStr)]
		public string RInstance;
		[MarshalAs(UnmanagedType.LPStr)]
		public string RegCallId;
		[MarshalAs(UnmanagedType.LPStr)]
		public string RegFromTag;
		[MarshalAs(UnmanagedType.U1)]
		public bool GlobalIP;
		[MarshalAs(UnmanagedType.U1)]
		public bool GlobalIP3g;
		[MarshalAs(UnmanagedType.U1)]
		public bool StunEnabled;
		[MarshalAs(UnmanagedType.U1)]
		public bool Stun3GEnabled;
		[MarshalAs(UnmanagedType.U1)]
		public bool ProxyRequire;
		[MarshalAs(UnmanagedType.LPStr)]
		public string ProvisionUsername;
		[MarshalAs(UnmanagedType.LPStr)]
		public string ProvisionPassword;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Aor;
		[MarshalAs(UnmanagedType.LPStr)]
		public string audiocodecs;
		[MarshalAs(UnmanagedType.LPStr)]
		public string videocodecs;
		[MarshalAs(UnmanagedType.LPStr)]
		public string pushserverip;
		/// <summary>
		/// sipinstance is the last field. Appending after it still changes the struct size, so the
		/// native definition has to grow in step.
		/// </summary>
		[MarshalAs(UnmanagedType.LPStr)]
		public string sipinstance;
	}
