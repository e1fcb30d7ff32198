/*
 * Converts a Profile into an InteropProfile by copying its settings field by field and flattening
 * its enabled audio and video codecs into lowercase, semicolon-terminated lists. The push server
 * IP is always left empty, and codec names with no mapping are skipped.
 */
namespace WelvoRix.Core
{
    public class InteropUtility
    {
        /// <summary>
        /// p must not be null, and its CodecsWifiArray and VideoCodecsWifiArray must both be
        /// non-null for the loops below.
        /// </summary>
        public static InteropProfile ConverttoInteropProfile(Profile p)
        {
            InteropProfile ip;
            ip = new InteropProfile();

            // Codec strings start empty so the loops can append with +=; with no enabled codecs
            // they stay empty rather than null.
            ip.audiocodecs = "";
            ip.videocodecs = "";
            ip.pushserverip = "";
            
            ip.active = p.active;
            ip.AccountName = p.AccountName;
            ip.Aor = p.Aor;
            ip.Authuser = p.Authuser;
            ip.Displayname = p.Displayname;
            ip.EncryptAudio = p.EncryptAudio;
            ip.Proxy = p.Proxy;
            ip.Transport = p.Transport;
            ip.Username = p.Username;
            ip.Password = p.Password;
            ip.Domain = p.Domain;
            ip.Subdomain = p.Subdomain;
            ip.StunServer = p.StunServer;
            ip.DTMFMode = p.DTMFMode;
            ip.RegExpiry = p.RegExpiry;
            ip.RTPPortStart = p.RTPPortStart;
            ip.RTPPortEnd = p.RTPPortEnd;
            ip.ProfileId = p.ProfileId;
            ip.SipPort = p.SipPort;
            ip.OutboundDomain = p.OutboundDomain;
            ip.OutboundTransport = p.OutboundTransport;
            ip.OutboundEnabled = p.OutboundEnabled;
            ip.StunEnabled = p.StunEnabled;
            ip.Stun3GEnabled = p.Stun3GEnabled;
            ip.GlobalIP = p.GlobalIP;
            ip.GlobalIP3g = p.GlobalIP3g;
            ip.EnableUdpKeepalives = p.EnableUdpKeepalives;
            ip.UdpInterval = p.UdpInterval;
            ip.UdpInterval = p.UdpInterval;
            ip.ForwardTo = p.ForwardTo;
            ip.SubscribeMWI = p.SubscribeMWI;
            ip.ProxyRequire = p.ProxyRequire;
            ip.EnableSipVideo = p.EnableSipVideo;
            ip.OfferSipVideo = p.OfferSipVideo;
            ip.AutoSendVideo = p.AutoSendVideo;
            ip.EnableTunnel = p.EnableTunnel;
            ip.NAT64 = p.NAT64;
            ip.PushSingleRegister = p.PushSingleRegister;
            ip.IPVersion = p.IPVersion;
            ip.SipTraversal = p.SipTraversal;
            ip.IncomingCallerId = p.IncomingCallerId;
            ip.CallerIdMethod = p.CallerIdMethod;
            ip.PushSingleRegister = p.PushSingleRegister;
            ip.StaticIP = p.StaticIP;
            ip.rinst = p.rinst;
            ip.RInstance = p.RInstance;
            ip.registerCseq = p.registerCseq;
            ip.RegCallId = p.RegCallId;
            ip.privateip = p.privateip;
            ip.pushserverip = "";
            ip.EnableTunnel = p.EnableTunnel;
 
            // Only the Wi-Fi codec list is read, in its stored order, and that order is kept. For
            // example, enabled Opus, then enabled G711U, then disabled G729A yields "opus;g711u;";
            // G729A maps to "g729" and iLBC keeps its mixed case.
            foreach(AudioCodecView av in p.CodecsWifiArray)
            {
                if(av.CodecEnabled == true)
                {
                    // String == is an exact, case-sensitive match, so a CodecName of "g722" or
                    // "G.722" adds nothing.
                    if( av.CodecName == "G722")
                        ip.audiocodecs += "g722;";
                    else if (av.CodecName == "G711U")
                        ip.audiocodecs += "g711u;";
                    else if (av.CodecName == "G711A")
                        ip.audiocodecs += "g711a;";
                    else if (av.CodecName == "G729A")
                        ip.audiocodecs += "g729;";
                    else if (av.CodecName == "GSM")
                        ip.audiocodecs += "gsm;";
                    else if (av.CodecName == "iLBC")
                        ip.audiocodecs += "iLBC;";
                    else if (av.CodecName == "Opus")
                        ip.audiocodecs += "opus;";
                }
            }

            // Same pattern for video: enabled H264 then VP8 gives "h264;vp8;", and any other video
            // name is ignored.
            foreach (VideoCodecView vv in p.VideoCodecsWifiArray)
            {
                if (vv.CodecEnabled == true)
                {
                    if (vv.CodecName == "H264")
                        ip.videocodecs += "h264;";
                    else if (vv.CodecName == "VP8")
                        ip.videocodecs += "vp8;";
                }
            }

            return ip;
        }
    }
}
