/*
 * Describes one SIP account: credentials, server and proxy addresses, transport, NAT and STUN
 * options, registration identifiers, dial rules and codec lists. The parameterless constructor
 * fills defaults and draws fresh random registration identifiers. The copy constructor takes most
 * settings from another profile but draws new identifiers and blanks Displayname and Authuser.
 * completeAor turns Username, Displayname, Subdomain and Domain into the Aor string, which is a
 * plain field and is not recomputed on its own. Only a few properties raise PropertyChanged, and
 * the static loaders append default codec entries to a list the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WelvoRix.Core
{
    public class Profile : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties that raise PropertyChanged; the other settings are
        /// auto-properties with no notification.
        /// </summary>
        private bool _active;
        private string _accountName, _username;
        private bool _enableSipVideo, _enableSipSMS, _accountEnabled;
        /// <summary>
        /// Public field that is empty after the parameterless constructor and rebuilt only by
        /// completeAor. The copy constructor does not assign it, so a copy holds null until
        /// completeAor runs.
        /// </summary>
        public string Aor;
        private string _transport;

        public int Id { get; set; }
        /// <summary>
        /// Like the other notifying setters here, this raises PropertyChanged on every set,
        /// including when the value is unchanged.
        /// </summary>
        public bool active
        {
            get { return _active; }
            set { _active = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("active")); }
        }

        public string AccountName
        {
            get { return _accountName; }
            set { _accountName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AccountName")); }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Username")); }
        }

        public string Password { get; set; }
        public string Domain { get; set; }
        public string Subdomain { get; set; }
        public string Displayname { get; set; }
        public string Authuser { get; set; }
        public string Proxy { get; set; }
        public string PushProxy { get; set; }
        public string PushRegistrationMode { get; set; }
        public string VoicemailNo { get; set; }
        public bool IncomingCalls { get; set; }
        public bool EnableUdpKeepalives { get; set; }
        public string StunServer { get; set; }
        public string ForwardTo { get; set; }
        public bool SubscribeMWI { get; set; }
        public bool ProxyRequireNortel { get; set; }
        public bool OutboundEnabled { get; set; }
        public string OutboundDomain { get; set; }
        /// <summary>
        /// Neither constructor assigns the port numbers, so they stay 0 unless set elsewhere.
        /// </summary>
        public int RTPPortStart { get; set; }
        public int RTPPortEnd { get; set; }
        public int SipPort { get; set; }
        public int RegExpiry { get; set; }
        public int UdpInterval { get; set; }
        public string balanceCheck { get; set; }
        public string balanceUrl { get; set; }

        public bool OfferSipVideo { get; set; }
        public bool AutoSendVideo { get; set; }
        public bool AutoSpeakerOn { get; set; }
        public bool EnableSipVideo
        {
            get { return _enableSipVideo; }
            set { _enableSipVideo = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableSipVideo")); }
        }
        public bool EnableSipSMS
        {
            get { return _enableSipSMS; }
            set { _enableSipSMS = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableSipSMS")); }
        }
        public bool AccountEnabled
        {
            get { return _accountEnabled; }
            set { _accountEnabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AccountEnabled")); }
        }

        public bool EnableTunnel { get; set; }
        public string TunnelIP { get; set; }
        public bool NAT64 { get; set; }
        public bool privateip { get; set; }
        public bool blockregpushcall { get; set; }
        public bool ignoreDisplayName { get; set; }
        public string DTMFMode { get; set; }
        public string Transport
        {
            get { return _transport; }
            set { _transport = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Transport")); }
        }

        public string OutboundTransport { get; set; }
        public string EncryptAudio { get; set; }
        public string IPVersion { get; set; }
        public string IncomingCallerId { get; set; }
        public string CallerIdMethod { get; set; }
        public string SipTraversal { get; set; }
        public string StaticIP { get; set; }
        /// <summary>
        /// Random draws fall in the range 0 to 999999998. Both constructors pick new values, so a
        /// copy gets its own counters rather than the source's.
        /// </summary>
        public int rinst { get; set; }
        public int registerCseq { get; set; }
        public int ProfileId { get; set; }
        public bool PushSingleRegister { get; set; }
        public bool PushSynchRegister { get; set; }
        /// <summary>
        /// Uppercase hexadecimal of rinst with no padding; for example, rinst 48879 gives "BEEF".
        /// Both constructors set it right after rinst, so the two must be changed together.
        /// </summary>
        public string RInstance { get; set; }
        /// <summary>
        /// 32 hexadecimal digits with no hyphens, from Guid format "N", regenerated by both
        /// constructors.
        /// </summary>
        public string RegCallId { get; set; }
        public string CallerId { get; set; }
        public bool GlobalIP { get; set; }
        public bool GlobalIP3g { get; set; }
        public bool StunEnabled { get; set; }
        public bool Stun3GEnabled { get; set; }
        public bool ProxyRequire { get; set; }
        public string ProvisionUsername { get; set; }
        public string ProvisionPassword { get; set; }
        /// <summary>
        /// Property initializers run for every constructor, so a copied profile also starts with
        /// NewAccount true and with fresh, empty codec collections.
        /// </summary>
        public bool NewAccount { get; set; } = true;
        public bool stripDomain { get; set; }
        /// <summary>
        /// The copy constructor replaces this with a new collection of rules built from the
        /// source's rules.
        /// </summary>
        public virtual ObservableCollection<DialRule> DialRules { get; set; } = new ObservableCollection<DialRule>();
        /// <summary>
        /// Both constructors leave these codec lists empty. The WifiArray lists are typed as
        /// SortableObservableCollection, while the Mobile ones are exposed only as ICollection.
        /// </summary>
        public virtual SortableObservableCollection<AudioCodecView> CodecsWifiArray { get; set; } = new SortableObservableCollection<AudioCodecView>(new ObservableCollection<AudioCodecView>());
        public virtual ICollection<AudioMobileCodecView> CodecsMobileArray { get; set; } = new SortableObservableCollection<AudioMobileCodecView>(new ObservableCollection<AudioMobileCodecView>());
        public virtual SortableObservableCollection<VideoCodecView> VideoCodecsWifiArray { get; set; } = new SortableObservableCollection<VideoCodecView>(new ObservableCollection<VideoCodecView>());
        public virtual ICollection<VideoMobileCodecView> VideoCodecsMobileArray { get; set; } = new SortableObservableCollection<VideoMobileCodecView>(new ObservableCollection<VideoMobileCodecView>());
        public Config Parent { get; set; }
        public int? ConfigId { get; set; }
        /// <summary>
        /// Boolean sharing its name with the Config type used by Parent; it is false after either
        /// constructor.
        /// </summary>
        public bool Config { get; set; }

        /// <summary>
        /// Gives every string it assigns a non-null value, which completeAor's comparisons against
        /// "" depend on. Setters that raise PropertyChanged fire here with no subscribers yet.
        /// </summary>
        public Profile()
        {
            AccountName = "";
            Username = "";
            Password = "";
            Domain = "";
            Proxy = "";
            VoicemailNo = "";
            ForwardTo = "";
            OutboundDomain = "";
            balanceCheck = "";
            balanceUrl = "";
            TunnelIP = "";
            CallerId = "";
            Aor = "";
            DTMFMode = "rfc2833";
            Transport = "UDP";
            OutboundTransport = "UDP";
            EncryptAudio = "Disabled";
            IPVersion = "PreferIPV4";
            IncomingCallerId = "FromUsername";
            CallerIdMethod = "FromUsername";
            SipTraversal = "Private";
            // StaticIP defaults to a host:port string alongside the "Private" traversal mode.
            StaticIP = "192.168.0.250:22222";
            // Each identifier gets its own Random instance and a value below 999999999.
            rinst = new Random().Next(999999999);
            registerCseq = new Random().Next(999999999);
            ProfileId = new Random().Next(999999999);
            Subdomain = "";
            RegExpiry = 600;
            UdpInterval = 30;
            active = false;
            // RInstance is derived from rinst, so this must come after it.
            RInstance = rinst.ToString("X");
            RegCallId = Guid.NewGuid().ToString("N");
            StunServer = "";
            ProvisionUsername = "";
            ProvisionPassword = "";
            Displayname = "";
            Authuser = "";
            IncomingCalls = true;
            Config = false;
            stripDomain = false;
            PushRegistrationMode = "PushSynchronous";
        }

        /// <summary>
        /// Copies most settings from copy, but regenerates ProfileId, rinst, registerCseq,
        /// RInstance and RegCallId and sets Displayname and Authuser to "". Members it never
        /// assigns keep their initializer or type defaults: Id, active, Aor, PushProxy,
        /// PushSynchRegister, the port numbers, the codec lists, Parent, ConfigId and Config. Aor
        /// and PushProxy are therefore null.
        /// </summary>
        public Profile(Profile copy)
        {

            // If copy is null or any read throws, the exception is caught and only its message is
            // printed. The caller still gets a profile filled up to the failing step; for a null
            // copy that means an empty DialRules and null strings.
            try
            {
                DialRules = new ObservableCollection<DialRule>();

                foreach (DialRule dr in copy.DialRules)
                {
                    // Each rule is rebuilt through DialRule's constructor taking a DialRule, so
                    // the new profile does not share the source's collection.
                    DialRule x = new DialRule(dr);
                    DialRules.Add(x);
                }
                AccountName = copy.AccountName; Username = copy.Username; Password = copy.Password;
                // Because Displayname is reset, completeAor on a copy produces the form without a
                // quoted display name until Displayname is set again.
                Domain = copy.Domain; Subdomain = copy.Subdomain; Displayname = ""; Authuser = "";
                Proxy = copy.Proxy; VoicemailNo = copy.VoicemailNo; DTMFMode = copy.DTMFMode;
                Transport = copy.Transport; IncomingCalls = copy.IncomingCalls; EnableUdpKeepalives = copy.EnableUdpKeepalives;
                StunServer = copy.StunServer; StunEnabled = copy.StunEnabled; Stun3GEnabled = copy.Stun3GEnabled;
                GlobalIP = copy.GlobalIP; GlobalIP3g = copy.GlobalIP3g; ForwardTo = copy.ForwardTo;
                SubscribeMWI = copy.SubscribeMWI; ProxyRequireNortel = copy.ProxyRequireNortel;
                OutboundEnabled = copy.OutboundEnabled; OutboundDomain = copy.OutboundDomain;
                OutboundTransport = copy.OutboundTransport; EncryptAudio = copy.EncryptAudio;
                // New ProfileId here, and new rinst, registerCseq, RInstance and RegCallId below,
                // so the copy registers under its own identifiers.
                ProfileId = new Random().Next(999999999); RegExpiry = copy.RegExpiry; UdpInterval = copy.UdpInterval;
                balanceCheck = copy.balanceCheck; balanceUrl = copy.balanceUrl; EnableSipVideo = copy.EnableSipVideo;
                OfferSipVideo = copy.OfferSipVideo; AutoSendVideo = copy.AutoSendVideo; AutoSpeakerOn = copy.AutoSpeakerOn;
                EnableSipSMS = copy.EnableSipSMS;
                EnableTunnel = copy.EnableTunnel; TunnelIP = copy.TunnelIP; NAT64 = copy.NAT64;
                ProvisionUsername = copy.ProvisionUsername; ProvisionPassword = copy.ProvisionPassword;
                SipTraversal = copy.SipTraversal; StaticIP = copy.StaticIP; IPVersion = copy.IPVersion;
                PushSingleRegister = copy.PushSingleRegister; rinst = new Random().Next(999999999);
                registerCseq = new Random().Next(999999999); RInstance = rinst.ToString("X");
                RegCallId = Guid.NewGuid().ToString("N"); AccountEnabled = copy.AccountEnabled;
                privateip = copy.privateip; blockregpushcall = copy.blockregpushcall; ignoreDisplayName = copy.ignoreDisplayName;
                CallerId = copy.CallerId; CallerIdMethod = copy.CallerIdMethod; IncomingCallerId = copy.IncomingCallerId;
                stripDomain = copy.stripDomain; PushRegistrationMode = copy.PushRegistrationMode;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Appends H264 then VP8 with the integers 0 and 1 in insertion order. It never clears the
        /// list, so calling it on a filled list adds duplicates.
        /// </summary>
        public static void LoadVideoCodecs(ObservableCollection<VideoCodecView> codecs, Profile profile = null)
        {
            codecs.Add(new VideoCodecView("H264", true, 0));
            codecs.Add(new VideoCodecView("VP8", true, 1));
        }
        /// <summary>
        /// Appends seven audio codecs numbered 0 to 6 in order, with G729A the only one given
        /// false. As with LoadVideoCodecs, the list is not cleared first.
        /// </summary>
        public static void LoadAudioCodecs(ObservableCollection<AudioCodecView> codecs, Profile profile = null)
        {
            codecs.Add(new AudioCodecView("G729A", false, 0));
            codecs.Add(new AudioCodecView("G711U", true, 1));
            codecs.Add(new AudioCodecView("G711A", true, 2));
            codecs.Add(new AudioCodecView("G722", true, 3));
            codecs.Add(new AudioCodecView("opus", true, 4));
            codecs.Add(new AudioCodecView("GSM", true, 5));
            codecs.Add(new AudioCodecView("iLBC", true, 6));
        }

        public void completeAor()
        {
            // The checks compare against "" only, so a null Subdomain or Domain counts as present
            // and concatenates as empty; a null Subdomain with Domain d gives sip:u@.d.
            if ((Subdomain != "") && (Domain != ""))
            {
                if (Displayname != "") Aor = "\"" + Displayname + "\" <sip:" + Username + "@" + Subdomain + "." + Domain + ">";
                else Aor = "sip:" + Username + "@" + Subdomain + "." + Domain;
            }
            else if (Subdomain != "")
            {
                if (Displayname != "") Aor = "\"" + Displayname + "\" <sip:" + Username + "@" + Subdomain + ">";
                else Aor = "sip:" + Username + "@" + Subdomain;
            }
            else
            {
                if (Displayname != "") Aor = "\"" + Displayname + "\" <sip:" + Username + "@" + Domain + ">";
                else Aor = "sip:" + Username + "@" + Domain;
            }
        }

    }
}
