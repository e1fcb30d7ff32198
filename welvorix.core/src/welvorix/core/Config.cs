/*
 * Holds one configuration record: licensing flags, feature switches, branding colors and images,
 * provisioning screen text, push settings and XMPP options, with plain getter methods over several
 * of the fields. The parameterless constructor fills the fields with defaults. The copy
 * constructor carries over licensing, features, branding and provisioning appearance from another
 * instance, but starts credentials, push details, QR settings and contact email empty. Only the
 * color, custom tab and image properties raise PropertyChanged, and only when the new value
 * differs. Both constructors write backing fields directly, so building an instance raises no
 * change events.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace welvorix.core;

public class Config : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Both constructors compare this against "No" to set sessioncloud, so with the value "Yes"
    /// sessioncloud is always true, whatever the source instance holds.
    /// </summary>
    const string SOFTVERSION = "Yes";

    // ─── Persisted fields ────────────────────────────────────────────
    public int Id { get; set; }
    public int brandedConfig { get; set; }
    public bool licensed { get; set; }
    public bool initialised { get; set; }
    public bool useSMS { get; set; }
    public bool useTunnel { get; set; }
    public bool useEncryption { get; set; }
    public bool useLog { get; set; }
    public bool useG729 { get; set; }
    public bool usesubdomains { get; set; }
    public bool unlimitedLicense { get; set; }
    public bool sessioncloud { get; set; }
    public bool externalProvisioning { get; set; }
    public bool allowVideo { get; set; }
    public int preconfiguredType { get; set; }
    public string? operatorcode { get; set; }
    public string? cloudid { get; set; }
    public string? softwareversion { get; set; }

    /// <summary>
    /// Backing fields for CallBtnColor and ThemeColor; every constructor assigns both, so they
    /// start non-null.
    /// </summary>
    private string callbtncolor;
    private string themecolor;

    [MaxLength(5000)]
    public string? DeviceToken { get; set; }
    public string? logotextcolor { get; set; }
    public string? logobackgroundcolor { get; set; }
    /// <summary>
    /// The collection properties start as empty ObservableCollections, so they are non-null after
    /// construction unless a caller assigns null.
    /// </summary>
    public virtual ICollection<HelpLink> helplinks { get; set; } = new System.Collections.ObjectModel.ObservableCollection<HelpLink>();
    /// <summary>
    /// externalsip and externalxmpp are public fields, not properties. Each constructor replaces
    /// them with new empty collections, so a copy never carries the source's entries.
    /// </summary>
    public ICollection<Dictionary<string, object>> externalsip = new System.Collections.ObjectModel.ObservableCollection<Dictionary<string, object>>();
    public ICollection<Dictionary<string, object>> externalxmpp = new System.Collections.ObjectModel.ObservableCollection<Dictionary<string, object>>();
    public virtual ICollection<Profile> brandProfile { get; set; } = new System.Collections.ObjectModel.ObservableCollection<Profile>();
    public virtual ICollection<PushServer> pushservers { get; set; } = new System.Collections.ObjectModel.ObservableCollection<PushServer>();
    public string? contactemail { get; set; }
    public string? accountName { get; set; }
    public string? pushserverIP { get; set; }

    public string? provisioningURL { get; set; }

    public string? passwordPlaceholder { get; set; }

    public string? usernamePlaceholder { get; set; }

    public string? provisionButtonColor { get; set; }

    public string? provisionBackgroundColor { get; set; }

    public string? provisionTextColor { get; set; }

    public string? incomingCallMode { get; set; }

    public string? provisioningpassword { get; set; }
    public string? provisioningusername { get; set; }
    public bool privatePush { get; set; }
    public bool allowRecording { get; set; }
    public bool externalPush { get; set; }
    public string? pushKeyId { get; set; }
    public string? pushTeamId { get; set; }
    public int version { get; set; }
    public bool tlsverify { get; set; }
    public bool updateprovisioning { get; set; }
    public string? provisioning_errmsg { get; set; }

    public bool useQRCode { get; set; }
    public string? qrCodeText { get; set; }
    public string? qrCodeTextColor { get; set; }

    public string xmppDomain { get; set; } = string.Empty;

    public bool remotePhoneBookEnabled { get; set; }
    public string? remotePhoneBookDisplayName { get; set; }
    public bool xmppEnabled { get; set; }
    public bool busylampEnabled { get; set; }
    public bool imPresenceEnabled { get; set; }

    public int lastPresenceState { get; set; }

    public string lastCustomNote { get; set; } = string.Empty;

    /// <summary>
    /// Copies selected settings from c. Fields not assigned here, such as Id, helplinks,
    /// pushservers, remotePhoneBookEnabled, lastPresenceState, lastCustomNote and the three images,
    /// keep their declared initial values. c.brandProfile must hold at least one profile.
    /// </summary>
    public Config(Config c)
    {
        licensed = c.licensed;
        cloudid = "";
        // The copy shares the same collection object as c, not a new list, so adding or removing a
        // profile through either instance affects both.
        brandProfile = c.brandProfile;
        // Because brandProfile now refers to c's collection, this reads and writes the same
        // Profile object. First() throws InvalidOperationException when the collection is empty.
        brandProfile.First().Config = c.brandProfile.First().Config;
        brandedConfig = c.brandedConfig;
        initialised = c.initialised;
        useSMS = c.useSMS;
        useTunnel = c.useTunnel;
        useEncryption = c.useEncryption;
        tlsverify = c.tlsverify;
        usesubdomains = c.usesubdomains;
        useLog = c.useLog;
        useG729 = c.useG729;
        allowVideo = c.allowVideo;
        unlimitedLicense = c.unlimitedLicense;
        if (SOFTVERSION == "No")
            sessioncloud = false;
        else
            sessioncloud = true;
        preconfiguredType = c.preconfiguredType;
        incomingCallMode = c.incomingCallMode;
        externalProvisioning = c.externalProvisioning;
        provisioningURL = c.provisioningURL;
        usernamePlaceholder = c.usernamePlaceholder;
        passwordPlaceholder = c.passwordPlaceholder;
        provisionBackgroundColor = c.provisionBackgroundColor;
        provisionButtonColor = c.provisionButtonColor;
        provisionTextColor = c.provisionTextColor;
        operatorcode = c.operatorcode;
        accountName = c.accountName;
        softwareversion = c.softwareversion;
        // Assigns the backing field, so no ThemeColor change event is raised.
        themecolor = c.themecolor;
        logotextcolor = c.logotextcolor;
        logobackgroundcolor = c.logobackgroundcolor;
        version = c.version;
        // Fresh empty collections, so the source's external SIP and XMPP entries are not copied.
        externalsip = new System.Collections.ObjectModel.ObservableCollection<Dictionary<string, object>>();
        externalxmpp = new System.Collections.ObjectModel.ObservableCollection<Dictionary<string, object>>();
        // Contact, push, provisioning credentials, error message and phonebook name all restart
        // empty instead of being copied.
        contactemail = "";
        privatePush = false;
        pushserverIP = "";
        pushKeyId = "";
        pushTeamId = "";
        provisioningusername = "";
        provisioningpassword = "";
        provisioning_errmsg = "";
        remotePhoneBookDisplayName = "";
        updateprovisioning = false;
        xmppEnabled = c.xmppEnabled;
        // A null source domain becomes "", which keeps xmppDomain non-null.
        xmppDomain = c.xmppDomain ?? "";
        busylampEnabled = c.busylampEnabled;
        imPresenceEnabled = c.imPresenceEnabled;
        useQRCode = false;
        qrCodeText = "";
        qrCodeTextColor = "";
        // The call button color is reset to the fixed default rather than copied, while ThemeColor
        // is copied.
        callbtncolor = "#27aa1f";
        allowRecording = true;

        // The custom tab values are copied through their fields, bypassing the setters, so no
        // events fire.
        customtabenabled = c.customtabenabled;
        customtabtitle = c.customtabtitle;
        customtabicon = c.customtabicon;
        customtaburl = c.customtaburl;
        // A null token becomes "".
        DeviceToken = c.DeviceToken ?? "";
    }

    /// <summary>
    /// Defaults: every feature flag is false except allowVideo, allowRecording and sessioncloud.
    /// Placeholders read "Username" and "Password", the call mode is "Standard" and the custom tab
    /// icon is "globe_regular".
    /// </summary>
    public Config()
    {
        licensed = false;
        cloudid = "";
        brandedConfig = 0;
        initialised = false;
        useSMS = false;
        useTunnel = false;
        useEncryption = false;
        tlsverify = false;
        usesubdomains = false;
        useLog = false;
        useG729 = false;
        allowVideo = true;
        unlimitedLicense = false;
        if (SOFTVERSION == "No")
            sessioncloud = false;
        else
            sessioncloud = true;
        preconfiguredType = 0;
        incomingCallMode = "Standard";
        externalProvisioning = false;
        provisioningURL = "";
        usernamePlaceholder = "Username";
        passwordPlaceholder = "Password";
        provisionBackgroundColor = "";
        provisionButtonColor = "";
        provisionTextColor = "";
        operatorcode = "";
        accountName = "";
        softwareversion = "";
        DeviceToken = "";
        themecolor = "#000000";
        logotextcolor = "";
        logobackgroundcolor = "";
        version = 0;
        externalsip = new System.Collections.ObjectModel.ObservableCollection<Dictionary<string, object>>();
        externalxmpp = new System.Collections.ObjectModel.ObservableCollection<Dictionary<string, object>>();
        contactemail = "";
        privatePush = false;
        pushserverIP = "";
        pushKeyId = "";
        pushTeamId = "";
        provisioningusername = "";
        provisioningpassword = "";
        provisioning_errmsg = "";
        updateprovisioning = false;
        xmppEnabled = false;
        xmppDomain = "";
        busylampEnabled = false;
        imPresenceEnabled = false;
        useQRCode = false;
        qrCodeText = "";
        qrCodeTextColor = "";
        callbtncolor = "#27aa1f";
        allowRecording = true;

        customtabenabled = false;
        customtabtitle = "";
        customtabicon = "globe_regular";
        customtaburl = "";

    }

    /// <summary>
    /// The getter methods return the matching field unchanged and have no side effects.
    /// </summary>
    public bool PrivatePush() { return privatePush; }

    public string? Opcode() { return operatorcode; }

    public int BrandedConfig() { return brandedConfig; }

    public int PreconfiguredType() { return preconfiguredType; }

    public string? AccountName() { return accountName; }

    public bool Initialised() { return initialised; }

    public bool VideoAllowed() { return allowVideo; }

    public bool UseLog() { return useLog; }

    public bool UseSMS() { return useSMS; }

    public bool UseG729() { return useG729; }

    public bool UseEncryption() { return useEncryption; }

    public bool UseTunnel() { return useTunnel; }

    public int Version() { return version; }

    public void SetInit(bool init)
    {
        initialised = init;
    }

    /// <summary>
    /// Returns the first entry of brandProfile and throws InvalidOperationException if the
    /// collection is empty.
    /// </summary>
    public Profile GetProfile()
    {
        return brandProfile.First();
    }

    /// <summary>
    /// The values 0, 1 and 2 are held as public static int fields.
    /// </summary>
    public static int BASIC = 0;
    public static int ADVANCED = 1;
    public static int PREMIUM = 2;

    /// <summary>
    /// Raises PropertyChanged only when the new string differs by value; assigning the same text
    /// again stays silent.
    /// </summary>
    public string CallBtnColor
    {
        get => callbtncolor;
        set
        {
            if (value != callbtncolor)
            {
                callbtncolor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CallBtnColor)));
            }
        }
    }

    /// <summary>
    /// Follows the same compare-then-notify pattern as CallBtnColor, using the themecolor field.
    /// </summary>
    public string ThemeColor
    {
        get => themecolor;
        set
        {
            if (value != themecolor)
            {
                themecolor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ThemeColor)));
            }
        }
    }

    private bool customtabenabled;
    /// <summary>
    /// Defaults to false from the parameterless constructor, or to the source value when copied.
    /// </summary>
    public bool CustomTabEnabled
    {
        get => customtabenabled;
        set
        {
            if (value != customtabenabled)
            {
                customtabenabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CustomTabEnabled)));
            }
        }
    }

    private string? customtabtitle;

    public string? CustomTabTitle
    {
        get => customtabtitle;
        set
        {
            if (value != customtabtitle)
            {
                customtabtitle = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CustomTabTitle)));
            }
        }
    }

    private string? customtabicon;

    public string? CustomTabIcon
    {
        get => customtabicon;
        set
        {
            if (value != customtabicon)
            {
                customtabicon = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CustomTabIcon)));
            }
        }
    }

    private string? customtaburl;

    public string? CustomTabUrl
    {
        get => customtaburl;
        set
        {
            if (value != customtaburl)
            {
                customtaburl = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CustomTabUrl)));
            }
        }
    }

    /// <summary>
    /// The image setters compare arrays by reference. Assigning a new array with identical bytes
    /// raises PropertyChanged, while changing bytes inside the current array raises nothing.
    /// </summary>
    private byte[]? _logoimage;

    public byte[]? LogoImage
    {
        get => _logoimage;
        set
        {
            if (value != _logoimage)
            {
                _logoimage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LogoImage)));
            }
        }
    }

    private byte[]? _incallimage;

    public byte[]? IncallImage
    {
        get => _incallimage;
        set
        {
            if (value != _incallimage)
            {
                _incallimage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IncallImage)));
            }
        }
    }

    private byte[]? _aboutimage;

    public byte[]? AboutImage
    {
        get => _aboutimage;
        set
        {
            if (value != _aboutimage)
            {
                _aboutimage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AboutImage)));
            }
        }
    }
}
