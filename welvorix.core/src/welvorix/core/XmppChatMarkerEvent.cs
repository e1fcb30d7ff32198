using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// Event payload for an incoming XEP-0333 Chat Markers stanza.
    /// </summary>
    public class XmppChatMarkerEvent : PubSubEvent<XmppChatMarkerInfo> { }

    /// <summary>
    /// Value type carrying the data extracted from an incoming Chat Markers stanza.
    /// </summary>
    public class XmppChatMarkerInfo
    {
        /// <summary>The SIP profile that received this marker.</summary>
        public int ProfileId { get; set; }

        /// <summary>The bare (or full) JID of the marker sender.</summary>
        public string FromJid { get; set; } = string.Empty;

        /// <summary>The stanza ID the marker refers to.</summary>
        public string MessageId { get; set; } = string.Empty;

        /// <summary>
        /// 0 = received (delivery receipt), 1 = displayed (read receipt).
        /// </summary>
        public int MarkerType { get; set; }
    }
}
