using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// Event payload for a received XEP-0054 vCard IQ result.
    /// </summary>
    public class XmppVcardEvent : PubSubEvent<XmppVcardInfo> { }

    /// <summary>
    /// Value type carrying the fields extracted from a XEP-0054 vCard IQ result.
    /// </summary>
    public class XmppVcardInfo
    {
        /// <summary>The SIP profile that fetched this vCard.</summary>
        public int ProfileId { get; set; }

        /// <summary>The JID of the vCard subject.</summary>
        public string Jid { get; set; } = string.Empty;

        /// <summary>Base64-encoded photo content, or empty if no photo is present.</summary>
        public string PhotoBase64 { get; set; } = string.Empty;

        /// <summary>The display name from the vCard FN element, or empty if not present.</summary>
        public string FullName { get; set; } = string.Empty;
    }
}
