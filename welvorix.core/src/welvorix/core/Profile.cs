/*
 * Settings and registration state for one SIP account. A subset of properties (active, RegState,
 * AccountName, Username, EnableSipVideo, EnableSipSMS, AccountEnabled, Transport) raise
 * PropertyChanged for bound views, while the rest change silently. The parameterless constructor
 * fills defaults and generates random registration identifiers. The copy constructor deep-copies
 * the dial rules and the four codec lists, copies most settings and generates fresh identifiers.
 * LoadAudioCodecs and LoadVideoCodecs append the default codec orders to a list. completeAor has
 * to be called after Username, Displayname, Domain or Subdomain change to rebuild Aor, since
 * nothing else recomputes it.
 */
#nullable disable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace welvorix.core;

public class Profile : INotifyPropertyChanged
{
    public int Id { get; set; }
    /// <summary>
    /// The setter raises PropertyChanged on every assignment, even for an unchanged value; each
    /// notifying property in this class follows the same pattern.
    /// </summary>
    public bool active { 
        get => _active;
        set
        {
            _active = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (active)));
        }
    }
    /// <summary>
    /// NotMapped keeps schema mappers that honour DataAnnotations from persisting this value.
    /// </summary>
    [NotMapped]
    public RegistrationDisplayState RegState
    {
        get => _regState;
        set
        {
            _regState = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (RegState)));
        }
    }
    public string AccountName
    {
        get => _accountName;
        set
        {
            _accountName = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (AccountName)));
        }
    }

    public string Username
    {
        get => _username;
        set
        {
           _username  = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (Username)));
        }
    }

    public string Password { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public string Subdomain { get; set; } = string.Empty;
    public string Displayname { get; set; } = string.Empty;
    public string Authuser { get; set; } = string.Empty;
    public string Proxy { get; set; } = string.Empty;
    public string VoicemailNo { get; set; } = string.Empty;
    /// <summary>
    /// PushProxy has no initialiser and neither constructor assigns it, so it stays null until set.
    /// </summary>
    public string PushProxy { get; set; }
    public string PushRegistrationMode { get; set; }
    public string StunServer { get; set; } = string.Empty;
    public string ForwardTo { get; set; } = string.Empty;
    public bool IncomingCalls { get; set; }
    public bool EnableUdpKeepalives { get; set; }
    public bool SubscribeMWI { get; set; }
    public bool ProxyRequireNortel { get; set; }
    public bool OutboundEnabled { get; set; }
    public string OutboundDomain { get; set; } = string.Empty;
    public int RTPPortStart { get; set; }
    public int RTPPortEnd { get; set; }
    public int SipPort { get; set; }
    public int LocalSipPort { get; set; }
    public int PushSipPort { get; set; }
    /// <summary>
    /// RegExpiry and UdpInterval get 600 and 30 in the parameterless constructor rather than in an
    /// initialiser, so they read 0 on any path that skips that constructor without copying them.
    /// </summary>
    public int RegExpiry { get; set; }
    public int UdpInterval { get; set; }
    public bool OfferSipVideo { get; set; }
    public bool AutoSendVideo { get; set; }
    public bool AutoSpeakerOn { get; set; }
    public bool EnableTunnel { get; set; }
    public bool NAT64 { get; set; }
    public string TunnelIP { get; set; } = string.Empty;
    public string balanceCheck { get; set; } = string.Empty;
    public string balanceUrl { get; set; } = string.Empty;
    public bool PushSingleRegister { get; set; }
    public bool PushSynchRegister { get; set; }

    /// <summary>
    /// Like the other notifying properties, this one stores into a private backing field declared
    /// at the end of the class.
    /// </summary>
    public bool EnableSipVideo
    {
        get => _enableSipVideo;
        set
        {
            _enableSipVideo = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof(EnableSipVideo)));
        }
    }
    
    public bool EnableSipSMS
    {
        get => _enableSipSMS;
        set
        {
            _enableSipSMS = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof(EnableSipSMS)));
        }
    }
    
    public bool AccountEnabled
    {
        get => _accountEnabled;
        set
        {
            _accountEnabled = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof(AccountEnabled)));
        }
    }

    public bool privateip { get; set; }
    public bool blockregpushcall { get; set; }
    public bool ignoreDisplayName { get; set; }
    public string CallerId { get; set; } = string.Empty;
    public string CallerIdMethod { get; set; } = "FromUsername";
    public string IncomingCallerId { get; set; } = "FromUsername";
    public bool stripDomain { get; set; }

    public string DTMFMode { get; set; } = "rfc2833";

    /// <summary>
    /// Transport defaults to UDP through its backing field; the constructor sets it again, which
    /// raises PropertyChanged.
    /// </summary>
    public string Transport  
    { 
        get => _transport; 
        set 
        { 
            _transport = value; 
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof(Transport))); 
        } 
    }
    public string OutboundTransport { get; set; } = "UDP";
    public string EncryptAudio { get; set; } = "Disabled";
    public string IPVersion { get; set; } = "PreferIPV4";

    /// <summary>
    /// Each collection starts empty. The copy constructor replaces them with new collections
    /// holding new item objects, so edits to a clone's rules or codecs do not reach the source.
    /// </summary>
    public virtual ICollection<DialRule> DialRules { get; set; } = new ObservableCollection<DialRule>();
    public virtual ICollection<AudioCodecView> CodecsWifiArray { get; set; } = new SortableObservableCollection<AudioCodecView>(new ObservableCollection<AudioCodecView>());
    public virtual ICollection<AudioMobileCodecView> CodecsMobileArray { get; set; } = new SortableObservableCollection<AudioMobileCodecView>(new ObservableCollection<AudioMobileCodecView>());
    public virtual ICollection<VideoCodecView> VideoCodecsWifiArray { get; set; } = new SortableObservableCollection<VideoCodecView>(new ObservableCollection<VideoCodecView>());
    public virtual ICollection<VideoMobileCodecView> VideoCodecsMobileArray { get; set; } = new SortableObservableCollection<VideoMobileCodecView>(new ObservableCollection<VideoMobileCodecView>());

    /// <summary>
    /// rinst is the random number behind RInstance. registerCseq, RegCallId and RegFromTag are
    /// random values regenerated by both constructors.
    /// </summary>
    public int rinst { get; set; }
    public string RInstance { get; set; } = string.Empty;
    public string RegCallId { get; set; } = string.Empty;
    public string RegFromTag { get; set; } = string.Empty;

    public int registerCseq { get; set; }
    public int ProfileId { get; set; }
    public string ProvisionUsername { get; set; } = string.Empty;
    public string ProvisionPassword { get; set; } = string.Empty;
    public string SipTraversal { get; set; } = "Private";
    public string StaticIP { get; set; } = "192.168.0.250:22222";
    
    public bool GlobalIP { get; set; }
    public bool GlobalIP3g { get; set; }
    public bool StunEnabled { get; set; }
    public bool Stun3GEnabled { get; set; }
    public bool ProxyRequire { get; set; }
    
    public Config Parent { get; set; }   // navigation property
    public int? ConfigId { get; set; } 
    public bool Config { get; set; }
    public string SipInstance { get; set; }
    /// <summary>
    /// Public field rather than property, assigned only by its initialiser, the constructor and
    /// completeAor.
    /// </summary>
    public string Aor = string.Empty;
    public bool NewAccount { get; set; } = true;

    private string _accountName = string.Empty;
    private string _username = string.Empty;
    private string _transport = "UDP";
    private RegistrationDisplayState _regState;
    private bool _enableSipVideo;
    private bool _enableSipSMS;
    private bool _active;
    private bool _accountEnabled;
    
    /// <summary>
    /// Sets the defaults. Several repeat the property initialisers, and the setters of notifying
    /// properties fire here before any handler is attached.
    /// </summary>
    public Profile ()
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
        StaticIP = "192.168.0.250:22222";
        
        // Each Next call returns 0 to 999,999,998, because the bound is exclusive. Example: rinst
        // 255 gives RInstance FF, and the largest value gives 3B9AC9FE, so RInstance holds one to
        // eight uppercase hex digits.
        rinst = new Random().Next (999999999);
        registerCseq = new Random().Next (999999999);
        ProfileId = new Random().Next (999999999);
        Subdomain = "";
        RegExpiry=600;
        UdpInterval=30;
        active = false;
        RInstance = rinst.ToString ("X");
        // Format N gives 32 hex digits without hyphens; the From tag keeps only the first 8 of a
        // second GUID.
        RegCallId = Guid.NewGuid ().ToString ("N");
        RegFromTag = Guid.NewGuid ().ToString ("N").Substring (0, 8);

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
    /// Copies a profile into a new one that has its own ProfileId and registration identifiers. It
    /// does not run the parameterless constructor, so members not assigned here keep their
    /// initialisers or type defaults: Id and the port numbers are 0, active is false, NewAccount is
    /// true, Aor is empty, and ConfigId and Parent are null. Displayname and Authuser are cleared
    /// instead of copied.
    /// </summary>
    public Profile(Profile copy)
    {
        // Any exception, such as a null copy or null collections inside it, is only written to the
        // console. The object then keeps whatever was assigned before the failure.
        try 
        {
            DialRules = new ObservableCollection<DialRule>();
            foreach(DialRule g in copy.DialRules) {

                // DialRule's own copy constructor makes each rule a separate object.
                DialRule copy2 = new DialRule(g);
                DialRules.Add (copy2);

            }

            CodecsWifiArray = new SortableObservableCollection<AudioCodecView>(new ObservableCollection<AudioCodecView>());
            foreach(AudioCodecView g in copy.CodecsWifiArray) {

                // Only the name, enabled flag and sequence number are carried over into each new
                // codec entry.
                CodecsWifiArray.Add(new AudioCodecView(g.CodecName, g.CodecEnabled, g.SequenceNo));
            }
            
            CodecsMobileArray = new SortableObservableCollection<AudioMobileCodecView>(new ObservableCollection<AudioMobileCodecView>());
            foreach(AudioMobileCodecView g in copy.CodecsMobileArray) {

                CodecsMobileArray.Add(new AudioMobileCodecView(g.CodecName, g.CodecEnabled, g.SequenceNo));
            }

            VideoCodecsWifiArray = new SortableObservableCollection<VideoCodecView>(new ObservableCollection<VideoCodecView>());
            foreach(VideoCodecView g in copy.VideoCodecsWifiArray) {

                VideoCodecsWifiArray.Add(new VideoCodecView(g.CodecName, g.CodecEnabled, g.SequenceNo));

            }

            VideoCodecsMobileArray = new SortableObservableCollection<VideoMobileCodecView>(new ObservableCollection<VideoMobileCodecView>());
            foreach(VideoMobileCodecView g in copy.VideoCodecsMobileArray) {

                VideoCodecsMobileArray.Add(new VideoMobileCodecView(g.CodecName, g.CodecEnabled, g.SequenceNo));
            }

            // Diagnostic trace of the source and clone codec lists side by side, with each entry
            // formatted by DescribeCodecs.
            Console.WriteLine ($"CODEC_TRACE ProfileCopy source wifi=[{DescribeCodecs (copy.CodecsWifiArray.Cast<AudioCodecView>())}] mobile=[{DescribeCodecs (copy.CodecsMobileArray.Cast<AudioMobileCodecView>())}]");
            Console.WriteLine ($"CODEC_TRACE ProfileCopy clone  wifi=[{DescribeCodecs (CodecsWifiArray.Cast<AudioCodecView>())}] mobile=[{DescribeCodecs (CodecsMobileArray.Cast<AudioMobileCodecView>())}]");

            AccountName = copy.AccountName;
            Username = copy.Username;
            Password = copy.Password;
            Domain = copy.Domain;
            Subdomain = copy.Subdomain;
            Displayname = "";
            Authuser = "";
            Proxy = copy.Proxy;
            VoicemailNo = copy.VoicemailNo;
            DTMFMode = copy.DTMFMode;
            Transport = copy.Transport;

            IncomingCalls = copy.IncomingCalls;
            EnableUdpKeepalives = copy.EnableUdpKeepalives;
            StunServer = copy.StunServer;
            StunEnabled = copy.StunEnabled;
            Stun3GEnabled = copy.Stun3GEnabled;
            GlobalIP = copy.GlobalIP;
            GlobalIP3g = copy.GlobalIP3g;

            ForwardTo = copy.ForwardTo;
            SubscribeMWI = copy.SubscribeMWI;
            ProxyRequireNortel = copy.ProxyRequireNortel;
            OutboundEnabled = copy.OutboundEnabled;
            OutboundDomain = copy.OutboundDomain;
            OutboundTransport = copy.OutboundTransport;
            EncryptAudio = copy.EncryptAudio;
 
            // ProfileId is drawn anew, not copied from the source.
            ProfileId = new Random().Next(999999999);
            RegExpiry=copy.RegExpiry;
            UdpInterval=copy.UdpInterval;

            balanceCheck = copy.balanceCheck;
            balanceUrl = copy.balanceUrl;

            EnableSipVideo = copy.EnableSipVideo;
            OfferSipVideo = copy.OfferSipVideo;
            AutoSendVideo = copy.AutoSendVideo;
            AutoSpeakerOn = copy.AutoSpeakerOn;
            EnableSipSMS = copy.EnableSipSMS;
            EnableTunnel = copy.EnableTunnel;
            TunnelIP = copy.TunnelIP;
            NAT64 = copy.NAT64;
            ProvisionUsername = copy.ProvisionUsername;
            ProvisionPassword = copy.ProvisionPassword;

            SipTraversal = copy.SipTraversal;
            StaticIP = copy.StaticIP;
            IPVersion = copy.IPVersion;

            PushSingleRegister = copy.PushSingleRegister;

            // Regenerated rather than copied, with the same ranges and formats as in the
            // parameterless constructor.
            rinst = new Random().Next(999999999);
            registerCseq = new Random().Next(999999999);
            RInstance = rinst.ToString("X");
            RegCallId = Guid.NewGuid ().ToString ("N");
            RegFromTag = Guid.NewGuid ().ToString ("N").Substring (0, 8);

            AccountEnabled = copy.AccountEnabled;
            privateip = copy.privateip;
            blockregpushcall = copy.blockregpushcall;
            ignoreDisplayName = copy.ignoreDisplayName;
            CallerId = copy.CallerId;
            CallerIdMethod = copy.CallerIdMethod;
            IncomingCallerId = copy.IncomingCallerId;
            stripDomain = copy.stripDomain;

            PushRegistrationMode = copy.PushRegistrationMode;

        } catch (Exception e)
        {
            Console.WriteLine (e.Message);
        }
    }

    /// <summary>
    /// Appends H264 at sequence 0 and VP8 at 1, both enabled, without clearing first, so a second
    /// call on the same collection adds duplicates.
    /// </summary>
    public static void LoadVideoCodecs(ICollection<VideoCodecView> codecs, Profile profile)
    {
        codecs.Add (new VideoCodecView("H264", true, 0));
        codecs.Add (new VideoCodecView("VP8", true, 1));
    }

    /// <summary>
    /// Appends seven audio codecs with sequence numbers 0 to 6. G729A is added disabled and the
    /// others enabled. The collection is not cleared first.
    /// </summary>
    public static void LoadAudioCodecs(ICollection<AudioCodecView> codecs, Profile profile)
    {
        codecs.Add (new AudioCodecView ("G729A", false, 0));
        codecs.Add (new AudioCodecView ("G711U", true, 1));
        codecs.Add (new AudioCodecView ("G711A", true, 2));
        codecs.Add (new AudioCodecView ("G722", true, 3));
        codecs.Add (new AudioCodecView ("opus", true, 4));
        codecs.Add (new AudioCodecView ("GSM", true, 5));
        codecs.Add (new AudioCodecView ("iLBC", true, 6));
    }

    /// <summary>
    /// Formats each codec as sequence:name:enabled joined by commas, for example 1:G711U:True,
    /// 2:G711A:True. An empty list yields an empty string.
    /// </summary>
    private static string DescribeCodecs<T> (IEnumerable<T> codecs) where T : CodecView
    {
        return string.Join (", ", codecs.Select (c => $"{c.SequenceNo}:{c.CodecName}:{c.CodecEnabled}"));
    }
    
    /// <summary>
    /// Builds Aor from Username and the host chosen below, wrapping it in a quoted display name and
    /// angle brackets when Displayname is non-empty. The checks compare only with the empty string,
    /// so a null Subdomain or Domain counts as present and concatenates as nothing.
    /// </summary>
    public void completeAor()
    {
        if (Subdomain != "" && Domain != "") {

            if (Displayname != "") {

                Aor = "\"" + Displayname + "\" <sip:" + Username + "@" + Subdomain + "." + Domain + ">";

            } else {
                    Aor = "sip:" + Username + "@" + Subdomain + "." + Domain;
            }


        } else if (Subdomain != "") {

                // Reached when Subdomain is set and Domain is empty, so Subdomain alone is the
                // host, e.g. sip:1001@s.
                if (Displayname != "") {

                        Aor = "\"" + Displayname + "\" <sip:" + Username + "@" + Subdomain + ">";

                } else {

                        Aor = "sip:" + Username + "@" + Subdomain;

                }
        } else {

                // Reached when Subdomain is empty, so Domain alone is the host. If both are empty
                // the result ends at the @, e.g. sip:1001@.
                if (Displayname != "") {

                        Aor = "\"" + Displayname + "\" <sip:" + Username + "@" + Domain + ">";

                } else {

                        Aor = "sip:" + Username + "@" + Domain;

                }
        }
    }
    
    public event PropertyChangedEventHandler PropertyChanged;

}
