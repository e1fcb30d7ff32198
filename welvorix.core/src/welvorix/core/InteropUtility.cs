/*
 * Converts a stored Profile into an InteropProfile, copying each field and turning null strings
 * into empty ones. Codec selections become semicolon-terminated token lists. When the profile has
 * no proxy but has a domain, a proxy is derived from the domain: the domain is split into host and
 * optional port, an SRV record is looked up on iOS only when no port was given, and the host is
 * resolved to an IP. The result is written as ip, ip:port or [ipv6]:port. SRV and address lookups
 * are cached for five minutes in static concurrent dictionaries shared by all callers and threads.
 * A failed lookup leaves Proxy empty rather than throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Layout;

namespace welvorix.core
{
    public class InteropUtility
    {
        // On iOS the SIP SRV record is looked up through the OS resolver (libresolv);
        // when no SRV record exists the configured host is used instead.
        [DllImport("/usr/lib/libresolv.dylib", CharSet = CharSet.Ansi, EntryPoint = "res_9_query")]
        private static extern int res_query_apple([MarshalAs(UnmanagedType.LPStr)] string dname, int klass, int type, byte[] answer, int anslen);

        /// <summary>
        /// Maps a host name to the IP text chosen for it, with an expiry time. Expired entries are
        /// not removed; they are ignored on read and overwritten by the next successful lookup.
        /// </summary>
        private static readonly ConcurrentDictionary<string, (string ip, DateTime expiresUtc)> _dnsCache =
            new ConcurrentDictionary<string, (string ip, DateTime expiresUtc)>();
        /// <summary>
        /// Keyed by service prefix plus host, for example "_sips._tcp." followed by the host. Each
        /// value holds the chosen target, its port and an expiry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, (string host, int port, DateTime expiresUtc)> _srvCache =
            new ConcurrentDictionary<string, (string host, int port, DateTime expiresUtc)>();

        /// <summary>
        /// Returns null on any platform but iOS, for a blank host, when the query fails or has no
        /// answers, when no record has a positive port, and on any exception. Otherwise it picks
        /// the record with the lowest priority. Because the comparison is strict, a tie keeps the
        /// first record seen, and weight is never read.
        /// </summary>
        private static (string host, int port)? ResolveSipSrv(string host, string transport)
        {
            if (!OperatingSystem.IsIOS()) return null;
            if (string.IsNullOrWhiteSpace(host)) return null;

            // A null or unrecognised transport falls to the UDP service. For example, " tls "
            // becomes "TLS" and maps to _sips._tcp.
            var normalizedTransport = (transport ?? string.Empty).Trim().ToUpperInvariant();
            var srvName = normalizedTransport switch
            {
                "TLS" or "TUNNEL" => "_sips._tcp",
                "TCP" => "_sip._tcp",
                _ => "_sip._udp",
            };
            var cacheKey = srvName + "." + host;
            if (_srvCache.TryGetValue(cacheKey, out var cached) && cached.expiresUtc > DateTime.UtcNow)
                return (cached.host, cached.port);

            try
            {
                var dname = srvName + "." + host;
                var buf = new byte[4096];
                // The query returns the answer length in bytes, or a value of zero or less when
                // there is no answer, which ends the lookup with null.
                int read = res_query_apple(dname, 1 /*IN*/, 33 /*SRV*/, buf, buf.Length);
                if (read <= 0) return null;

                // DNS header: id(2) flags(2) qd(2) an(2) ns(2) ar(2).
                int qd = (buf[4] << 8) | buf[5];
                // The answer count comes from header bytes 6 and 7; with no answers there is
                // nothing to pick from.
                int an = (buf[6] << 8) | buf[7];
                if (an == 0) return null;
                // Questions start right after the fixed 12-byte header.
                int p = 12;
                // Each question is an encoded name followed by 4 bytes, and is skipped so that p
                // lands on the first answer record.
                for (int i = 0; i < qd; i++) { p = SkipName(buf, p); p += 4; } // QTYPE + QCLASS
                int bestPriority = int.MaxValue, bestPort = 0;
                string bestHost = null;
                for (int i = 0; i < an; i++)
                {
                    // After the owner name, a record holds type(2), class(2), TTL(4) and
                    // rdlength(2), which is why rdlength is read at p+8 and the data starts at
                    // p+10.
                    p = SkipName(buf, p);
                    int rtype = (buf[p] << 8) | buf[p + 1];
                    int rdlen = (buf[p + 8] << 8) | buf[p + 9];
                    int rdata = p + 10;
                    // SRV data is priority(2), weight(2), port(2) and then the target name.
                    // Requiring at least 7 bytes ensures the fixed fields plus at least one byte
                    // of name.
                    if (rtype == 33 && rdlen >= 7)
                    {
                        int priority = (buf[rdata] << 8) | buf[rdata + 1];
                        int portv = (buf[rdata + 4] << 8) | buf[rdata + 5];
                        // Passing the full answer length as the limit lets compression pointers in
                        // the target refer back into earlier parts of the message.
                        string target = ReadName(buf, rdata + 6, read);
                        // Example: records with priority 20 and port 5061, then priority 10 and
                        // port 5060, yield the second record. A record with port 0 is never
                        // chosen.
                        if (priority < bestPriority && portv > 0)
                        {
                            bestPriority = priority;
                            bestPort = portv;
                            bestHost = target;
                        }
                    }
                    // Advancing by rdlength on every record, whatever its type, steps over non-SRV
                    // answers as well.
                    p = rdata + rdlen;
                }
                if (bestHost != null && bestPort > 0)
                {
                    // The five-minute lifetime is fixed and does not depend on the record's TTL.
                    _srvCache[cacheKey] = (bestHost, bestPort, DateTime.UtcNow.AddMinutes(5));
                    return (bestHost, bestPort);
                }
            }
            catch
            {
                // SRV is an optimization/resilience path; fall back to normal host:port resolution.
            }
            return null;
        }

        /// <summary>
        /// Returns the offset just past an encoded name. A name is either a run of length-prefixed
        /// labels ended by a zero byte or a two-byte compression pointer, marked by its top two
        /// bits. Example: bytes 3,'a','b','c',0 starting at 12 give 17.
        /// </summary>
        private static int SkipName(byte[] buf, int pos)
        {
            while (pos < buf.Length)
            {
                int len = buf[pos];
                if (len == 0) return pos + 1;
                if ((len & 0xC0) == 0xC0) return pos + 2; // compression pointer
                pos += 1 + len;
            }
            return pos;
        }

        /// <summary>
        /// Builds a dotted name from the labels and decodes each label as ASCII. A compression
        /// pointer moves pos to its 14-bit offset. The guard stops after 32 jumps so pointers that
        /// loop cannot spin forever. Example: bytes 1,'a',1,'b',0 give "a.b".
        /// </summary>
        private static string ReadName(byte[] buf, int pos, int max)
        {
            var sb = new System.Text.StringBuilder();
            int guard = 0;
            while (pos < max)
            {
                int len = buf[pos];
                if (len == 0) break;
                if ((len & 0xC0) == 0xC0)
                {
                    if (++guard > 32) break;
                    pos = ((len & 0x3F) << 8) | buf[pos + 1];
                    continue;
                }
                if (sb.Length > 0) sb.Append('.');
                sb.Append(System.Text.Encoding.ASCII.GetString(buf, pos + 1, len));
                pos += 1 + len;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns literal IP text unchanged and uncached. For a name, it returns the cached value
        /// if unexpired, otherwise the first IPv4 address found, or the first address of any family
        /// if none is IPv4. A new result is cached for five minutes. A failed or empty resolution
        /// returns null and is not cached, so the next call retries.
        /// </summary>
        private static string ResolveSipHostToIp(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
                return null;

            if (IPAddress.TryParse(host, out _))
                return host;

            if (_dnsCache.TryGetValue(host, out var cached) && cached.expiresUtc > DateTime.UtcNow)
                return cached.ip;

            try
            {
                var addresses = Dns.GetHostAddresses(host);
                IPAddress selected = null;

                foreach (var address in addresses)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        selected = address;
                        break;
                    }
                }

                if (selected == null && addresses.Length > 0)
                    selected = addresses[0];

                if (selected != null)
                {
                    var ipText = selected.ToString();
                    _dnsCache[host] = (ipText, DateTime.UtcNow.AddMinutes(5));
                    return ipText;
                }
            }
            catch
            {
                // unresolved hosts leave the proxy unchanged
            }

            return null;
        }

        /// <summary>
        /// Splits off a port only when the trimmed text has exactly one colon, not at the start or
        /// end, and the suffix parses to a positive integer. Examples: "host:5080" gives ("host",
        /// 5080); "host" and "host:abc" keep the whole text with port 0. Blank input is returned as
        /// given, untrimmed.
        /// </summary>
        private static (string host, int port) SplitSipHostPort(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return (value, 0);

            var trimmed = value.Trim();
            var port = 0;
            var idx = trimmed.LastIndexOf(':');

            // Requiring the first and last colon to be the same excludes IPv6 text, which has
            // several colons, so such a value is never cut at its last segment.
            if (idx > 0 && idx + 1 < trimmed.Length && trimmed.IndexOf(':') == idx)
            {
                if (int.TryParse(trimmed.Substring(idx + 1), out var parsedPort) && parsedPort > 0)
                {
                    port = parsedPort;
                    trimmed = trimmed.Substring(0, idx);
                }
            }

            return (trimmed, port);
        }

        /// <summary>
        /// Builds a new InteropProfile from the fields of p. Proxy resolution may perform blocking
        /// DNS or SRV queries when Proxy is empty and Domain is set.
        /// </summary>
        public static InteropProfile ConverttoInteropProfile(Profile p)
        {
            var InteropProfile = new InteropProfile();

            // Both codec strings start empty so the += appends in the loops below build from
            // nothing.
            InteropProfile.audiocodecs = "";
            InteropProfile.videocodecs = "";
            InteropProfile.pushserverip = "";

            InteropProfile.VoicemailNo = p.VoicemailNo ?? "";

            InteropProfile.balanceCheck = "";
            InteropProfile.balanceUrl = "";
            InteropProfile.TunnelIP = "";
            InteropProfile.CallerId = p.CallerId ?? "";
            InteropProfile.ProvisionUsername = p.ProvisionUsername ?? "";
            InteropProfile.ProvisionPassword = p.ProvisionPassword ?? "";
            InteropProfile.active = p.active;
            InteropProfile.AccountName = p.AccountName ?? "";
            InteropProfile.Aor = p.Aor ?? "";
            InteropProfile.Authuser = p.Authuser ?? "";
            InteropProfile.Displayname = p.Displayname ?? "";
            InteropProfile.EncryptAudio = p.EncryptAudio ?? "";
            InteropProfile.Proxy = p.Proxy ?? "";
            InteropProfile.Transport = p.Transport ?? "";
            InteropProfile.Username = p.Username ?? "";
            InteropProfile.Password = p.Password ?? "";
            InteropProfile.Domain = p.Domain ?? "";
            // Example: with Domain "host:5080" and no proxy, the port is 5080 and no SRV lookup
            // runs, so Proxy becomes the resolved IP followed by ":5080". If the host cannot be
            // resolved, Proxy stays empty.
            if (string.IsNullOrEmpty(InteropProfile.Proxy) && !string.IsNullOrEmpty(InteropProfile.Domain))
            {
                var (resolvedHost, explicitPort) = SplitSipHostPort(InteropProfile.Domain);
                // SRV is only consulted when no port was given, since a found SRV record supplies
                // both the target host and the port.
                var srv = explicitPort == 0 ? ResolveSipSrv(resolvedHost, InteropProfile.Transport) : null;
                if (srv != null) { resolvedHost = srv.Value.host; explicitPort = srv.Value.port; }
                var ip = ResolveSipHostToIp(resolvedHost);
                // An IPv6 result contains colons, so it is bracketed before the port is added to
                // keep the port separable; an IP without a port is used alone.
                if (!string.IsNullOrEmpty(ip))
                    InteropProfile.Proxy = explicitPort > 0
                        ? (ip.Contains(':') && !ip.StartsWith("[") ? $"[{ip}]:{explicitPort}" : $"{ip}:{explicitPort}")
                        : ip;
            }
            InteropProfile.Subdomain = p.Subdomain ?? "";
            InteropProfile.StunServer = p.StunServer ?? "";
            InteropProfile.VoicemailNo = p.VoicemailNo ?? "";
            InteropProfile.TunnelIP = p.TunnelIP ?? "";
            InteropProfile.balanceCheck = p.balanceCheck ?? "";
            InteropProfile.balanceUrl = p.balanceUrl ?? "";
            InteropProfile.CallerId = p.CallerId ?? "";
            InteropProfile.ProvisionUsername = p.ProvisionUsername ?? "";
            InteropProfile.ProvisionPassword = p.ProvisionPassword ?? "";
            InteropProfile.DTMFMode = p.DTMFMode ?? "";
            InteropProfile.RegExpiry = p.RegExpiry;
            InteropProfile.RTPPortStart = p.RTPPortStart;
            InteropProfile.RTPPortEnd = p.RTPPortEnd;
            InteropProfile.ProfileId = p.ProfileId;
            InteropProfile.SipPort = p.SipPort;
            InteropProfile.LocalSipPort = p.LocalSipPort;
            InteropProfile.PushSipPort = p.PushSipPort;
            InteropProfile.OutboundDomain = p.OutboundDomain ?? "";
            InteropProfile.OutboundTransport = p.OutboundTransport ?? "";
            InteropProfile.OutboundEnabled = p.OutboundEnabled;
            InteropProfile.StunEnabled = p.StunEnabled;
            InteropProfile.Stun3GEnabled = p.Stun3GEnabled;
            InteropProfile.GlobalIP = p.GlobalIP;
            InteropProfile.GlobalIP3g = p.GlobalIP3g;
            InteropProfile.EnableUdpKeepalives = p.EnableUdpKeepalives;
            InteropProfile.UdpInterval = p.UdpInterval;
            InteropProfile.UdpInterval = p.UdpInterval;
            InteropProfile.ForwardTo = p.ForwardTo ?? "";
            InteropProfile.SubscribeMWI = p.SubscribeMWI;
            InteropProfile.ProxyRequire = p.ProxyRequire;
            InteropProfile.EnableSipVideo = p.EnableSipVideo;
            InteropProfile.OfferSipVideo = p.OfferSipVideo;
            InteropProfile.AutoSendVideo = p.AutoSendVideo;
            InteropProfile.EnableTunnel = p.EnableTunnel;
            InteropProfile.NAT64 = p.NAT64;
            // True only when the mode string is exactly "PushSingleRegister", compared
            // case-sensitively.
            InteropProfile.PushSingleRegister = p.PushRegistrationMode == "PushSingleRegister";
            InteropProfile.IPVersion = p.IPVersion ?? "";
            InteropProfile.SipTraversal = p.SipTraversal ?? "";
            InteropProfile.IncomingCallerId = p.IncomingCallerId ?? "";
            InteropProfile.CallerIdMethod = p.CallerIdMethod ?? "";
            InteropProfile.StaticIP = p.StaticIP ?? "";
            InteropProfile.rinst = p.rinst;
            InteropProfile.RInstance = p.RInstance ?? "";
            InteropProfile.registerCseq = p.registerCseq;
            InteropProfile.RegCallId = p.RegCallId ?? "";
            InteropProfile.RegFromTag = p.RegFromTag ?? "";
            InteropProfile.privateip = p.privateip;
            InteropProfile.pushserverip = "";
            InteropProfile.sipinstance = p.SipInstance ?? "";
            InteropProfile.EnableTunnel = p.EnableTunnel;

            // Enabled codecs are appended in list order, so that order sets the order of the
            // tokens. Names are matched case-sensitively, except that Opus accepts two spellings.
            // "G729A" becomes "g729", and unmatched names are dropped.
            foreach (AudioCodecView item in p.CodecsWifiArray) 
            {
                if (item.CodecEnabled) 
                {
                    if (item.CodecName == "G722")
                        InteropProfile.audiocodecs += "g722;";
                    else if (item.CodecName == "G711U")
                        InteropProfile.audiocodecs += "g711u;";
                    else if (item.CodecName == "G711A")
                        InteropProfile.audiocodecs += "g711a;";
                    else if(item.CodecName == "G729A")
                        InteropProfile.audiocodecs += "g729;";
                    else if(item.CodecName == "GSM")
                        InteropProfile.audiocodecs += "gsm;";
                    else if(item.CodecName == "iLBC")
                        InteropProfile.audiocodecs += "iLBC;";
                    else if(item.CodecName == "Opus" || item.CodecName == "opus")
                        InteropProfile.audiocodecs += "opus;";
                }
            }

            // If no recognised codec is enabled, a fixed default list is used, so audiocodecs is
            // never left empty.
            if(string.IsNullOrEmpty(InteropProfile.audiocodecs))
                InteropProfile.audiocodecs = "g722;g711u;g711a;opus;gsm;iLBC;";

            // Works like the audio loop above, but only H264 and VP8 are recognised.
            foreach (VideoCodecView item in p.VideoCodecsWifiArray)
            {
                if (item.CodecEnabled)
                {
                    if (item.CodecName == "H264")
                        InteropProfile.videocodecs += "h264;";
                    else if (item.CodecName == "VP8")
                        InteropProfile.videocodecs += "vp8;";
                }
            }

            // Falls back to both video codecs when none was enabled or recognised.
            if(string.IsNullOrEmpty(InteropProfile.videocodecs))
                InteropProfile.videocodecs = "h264;vp8;";

            return InteropProfile;
        }
    }
}
