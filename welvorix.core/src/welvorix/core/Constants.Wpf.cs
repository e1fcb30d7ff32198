/*
 * String constants shared across the app: brand names, device platform tags, option values for
 * settings, IP preference modes, audio and video codec names, caller identity header choices,
 * theme choices, URI scheme and storage keys, a log file name and test push endpoints. Each value
 * is compared as plain text, so changing one changes what it matches.
 */
namespace WelvoRix.Core;

public class Constants
{
    public const string Whitelabel = "Whitelabel";
    public const string DorriNix = "DorriNix";

    /// <summary>
    /// Platform tags are lowercase while most option values below are capitalized, so
    /// case-sensitive comparisons depend on these exact spellings.
    /// </summary>
    public const string DeviceiOS = "ios";
    public const string DeviceAndroid = "android";
    public const string DeviceWindows = "windows";

    public const string StandardOnly = "StandardOnly";
    public const string Off = "Off";
    public const string Enabled = "Enabled";
    public const string True = "true";
    public const string Disabled = "Disabled";
    public const string Push = "Push";
    public const string Standard = "Standard";
    public const string Synchronous = "Synchronous";
    /// <summary>
    /// The text spells out both words with spaces and an ampersand rather than joining them like
    /// the member name.
    /// </summary>
    public const string PushStandard = "Push & Standard";

    public const string Always = "Always";
    public const string Global = "Global";
    public const string Static = "Static";
    public const string Private = "Private";

    public const string PreferIPV4 = "PreferIPV4";
    public const string PreferIPV6 = "PreferIPV6";
    public const string IPV6Only = "IPV6Only";
    public const string IPV4Only = "IPV4Only";

    /// <summary>
    /// The G729 member holds G729A, so the member name and the stored text differ.
    /// </summary>
    public const string G729 = "G729A";
    public const string iLBC = "iLBC";
    public const string G711U = "G711U";
    public const string G711A = "G711A";
    public const string GSM = "GSM";
    public const string G722 = "G722";
    public const string Opus = "Opus";

    public const string H264 = "H264";
    public const string VP8 = "VP8";

    public const string PAssertedIdentity = "PAssertedIdentity";
    public const string RemotePartyId = "RemotePartyId";
    public const string PPreferredIdentity = "PPreferredIdentity";
    public const string FromUsername = "FromUsername";

    public const string Default = "Default";
    public const string SystemUI = "SystemUI";


    public const string scloc = "scloc";
    public const string scsc = "scsc";
    /// <summary>
    /// tel and callto are URI scheme names for phone calls.
    /// </summary>
    public const string tel = "tel";
    public const string callto = "callto";
    public const string providerId = "providerId";
    public const string sipaccounts = "sipaccounts";
    /// <summary>
    /// Logfilepath holds only a file name with no directory.
    /// </summary>
    public const string Logfilepath = "siplog.txt";
    public const string CallRequest = "CallRequest";

    /// <summary>
    /// TestPushServer carries scheme and port, while TestPushPortServer holds only the host.
    /// </summary>
    public const string TestPushServer = "http://192.168.0.95:5000";
    public const string TestPushPortServer = "192.168.0.95";

}
