/*
 * Holds the full set of settings for one account as plain properties with no table attributes.
 * Every string starts empty and every list starts as an empty collection, so an unset property
 * reads as empty rather than null. Settings are grouped by concern: registration, codecs, NAT
 * traversal, outbound proxy, video, push, tunnel and caller id.
 */
using System.Collections.Generic;
using System.Collections;
using SQLite;

namespace welvorix.core
{
    public class LegacyProfile
    {
        public bool Active { get; set; }
        public int ProfileId { get; set; }
        public bool IncomingCalls { get; set; }
        /// <summary>
        /// Starts empty and holds profile ids as plain integers.
        /// </summary>
        public List<int> PushProfileIdList { get; set; } = new List<int>();
        public int RegExpiry { get; set; }

        public string Aor { get; set; } = string.Empty;
        public string AccountName { get; set; } = string.Empty;
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string Domain { get; set; } = string.Empty;
        public string Subdomain { get; set; } = string.Empty;
        public string Displayname { get; set; } = string.Empty;
        public string Authuser { get; set; } = string.Empty;
        public string Proxy { get; set; } = string.Empty;

        /// <summary>
        /// Codec names are kept here as typed string lists, separate from the untyped ArrayList
        /// codec fields further down.
        /// </summary>
        public List<string> WifiCodecs { get; set; } = new List<string>();
        public List<string> Codecs3G { get; set; } = new List<string>();

        public string VoicemailNo { get; set; } = string.Empty;

        public bool EnableUdpKeepalives { get; set; }
        public int UdpInterval { get; set; }

        /// <summary>
        /// Two independent lists of dial rules, one local and one cloud; nothing here merges them.
        /// </summary>
        public List<DialRule> Rules { get; set; } = new List<DialRule>();
        public List<DialRule> CloudRules { get; set; } = new List<DialRule>();

        public string DTMFMode { get; set; } = string.Empty;
        public string Transport { get; set; } = string.Empty;

        public bool GlobalIP { get; set; }
        public bool GlobalIP3g { get; set; }

        public bool StunEnabled { get; set; }
        public bool Stun3GEnabled { get; set; }
        public string StunServer { get; set; } = string.Empty;

        public bool OutboundEnabled { get; set; }
        public string OutboundDomain { get; set; } = string.Empty;
        public string OutboundTransport { get; set; } = string.Empty;

        public string ForwardTo { get; set; } = string.Empty;
        
        public string ProvisionUsername { get; set; } = string.Empty;
        public string ProvisionPassword { get; set; } = string.Empty;

        public bool SubscribeMWI { get; set; }
        public bool ProxyRequireNortel { get; set; }

        public bool EnableSipVideo { get; set; }
        public bool OfferSipVideo { get; set; }
        public bool AutoSendVideo { get; set; }

        public bool AutoSpeakerOn { get; set; }
        public bool EnableSipSMS { get; set; }
        public string EncryptAudio { get; set; } = string.Empty;
        public bool EnableTunnel { get; set; }
        public bool ContinuousPush { get; set; }

        public bool NAT64 { get; set; }
        /// <summary>
        /// Stored independently of the PushSingleRegister flag below; this class does not derive
        /// either one from the other.
        /// </summary>
        public string PushRegistrationMode { get; set; } = string.Empty;
        public bool PushSingleRegister { get; set; }
        public string PushProxy { get; set; } = string.Empty;
        public string SipTraversal { get; set; } = string.Empty;
        public string IPVersion { get; set; } = string.Empty;

        public bool AccountEnabled { get; set; }

        /// <summary>
        /// ArrayList holds items as object, so code reading these lists must cast each element to
        /// its expected view type.
        /// </summary>
        public ArrayList CodecsWifiArray { get; set; } = new ArrayList();
        public ArrayList Codecs3GArray { get; set; } = new ArrayList();
        public ArrayList VideoCodecsWifiArray { get; set; } = new ArrayList();
        public ArrayList VideoCodecs3GArray { get; set; } = new ArrayList();

        public string BalanceCheck { get; set; } = string.Empty;
        public string Balance { get; set; } = string.Empty;
        public string TunnelIP { get; set; } = string.Empty;
        
        public string RInstance { get; set; } = string.Empty;
        public bool Privateip { get; set; }
        public bool Blockregpushcall { get; set; }
        public bool IgnoreDisplayName { get; set; }
        
        /// <summary>
        /// Starts at 0 and has no range rule in this class.
        /// </summary>
        public int RegCseq { get; set; }
        public string IncomingCallerId { get; set; } = string.Empty;
        public string CallerIdMethod { get; set; } = string.Empty;
        public string StaticIP { get; set; } = string.Empty;
        public string CallerId { get; set; } = string.Empty;
        public string RegCallId { get; set; } = string.Empty;

        /// <summary>
        /// Leaves every property at its initializer value: false, 0, empty strings and empty lists.
        /// </summary>
        public LegacyProfile()
        {
            
        }
    }
}
