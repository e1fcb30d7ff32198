/*
 * Holds string constants shared across the core library: whitelabel keys, device-type tags,
 * setting values, address-family preferences, codec names, identity option names, link prefixes,
 * request keys, host names and a log file name. Every member is a compile-time const, so callers
 * compare stored or received text against these exact values. Changing a value here changes which
 * stored values match it.
 */
namespace welvorix.core
{
    public class Constants
    {
          // Whitelabel constants                                    	
        public const string Whitelabel = "Whitelabel";
        public const string SessionCloud = "SessionCloud";

        // Device Types
        public const string DeviceiOS = "ios";
        public const string DeviceAndroid = "android";
        public const string DeviceWindows = "windows";

        public const string StandardOnly = "StandardOnly";
        public const string Off = "Off";
        public const string Enabled = "Enabled";        
        /// <summary>
        /// True holds the lowercase text "true", not a boolean. bool.ToString() produces "True", so
        /// that output does not equal this constant under ordinal comparison.
        /// </summary>
        public const string True = "true";
        public const string Disabled = "Disabled";

        public const string Push = "Push";
        public const string Standard = "Standard";
        public const string Synchronous = "Synchronous";
        /// <summary>
        /// The value contains spaces and an ampersand, so it cannot be derived from the member name
        /// and must be matched literally.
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
        /// The member is named G729 but its value is "G729A"; anything persisted or compared uses
        /// the value, not the name.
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
        public const string scpair = "scpair";
        public const string tel = "tel";
        public const string callto = "callto";

        public const string providerId = "providerId";
        public const string sipaccounts = "sipaccounts";
        /// <summary>
        /// The member named version maps to the one-letter value "v".
        /// </summary>
        public const string version = "v";
        public const string token = "token";
        public const string host = "host";
  
        public const string PortalHost = "portal.voipvendor.example";
        /// <summary>
        /// A bare file name with no directory part.
        /// </summary>
        public const string Logfilepath = "siplog.txt";
        public const string CallRequest = "CallRequest";

        public const string PushServerDomain = "eupush.voipvendor.example";
        public const string TestPushServer = "pushtest.voipvendor.example";
          public const string PushDiscoveryUrl = "https://discovery.voipvendor.example/api/v1/web/<FUNCTION_NAMESPACE>/discovery/servers-prod";
        public const string TestPushDiscoveryUrl = "https://discovery.voipvendor.example/api/v1/web/<FUNCTION_NAMESPACE>/discovery/servers";
    }	
}
