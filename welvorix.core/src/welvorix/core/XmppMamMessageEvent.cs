using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// Event payload for a message retrieved via XEP-0313 MAM (Message Archive Management).
    /// </summary>
    public class XmppMamMessageEvent : PubSubEvent<XmppMamMessageInfo> { }

    /// <summary>
    /// Event payload carrying MAM query completion status.
    /// Published when a final=true IQ is received, indicating all results have been delivered.
    /// </summary>
    public class XmppMamCompleteEvent : PubSubEvent<XmppMamCompleteInfo> { }

    /// <summary>
    /// Value type carrying the data extracted from a single MAM result stanza.
    /// </summary>
    public class XmppMamMessageInfo
    {
        /// <summary>The SIP profile that received this archived message.</summary>
        public int ProfileId { get; set; }

        /// <summary>The sender of the archived message (bare or full JID).</summary>
        public string FromJid { get; set; } = string.Empty;

        /// <summary>The recipient of the archived message (account JID for received messages).</summary>
        public string ToJid { get; set; } = string.Empty;

        /// <summary>The message body text (may be empty for marker-only stanzas).</summary>
        public string Body { get; set; } = string.Empty;

        /// <summary>The server-assigned stable stanza ID for deduplication.</summary>
        public string StanzaId { get; set; } = string.Empty;

        /// <summary>
        /// The server-provided delay timestamp (ISO 8601 UTC string from XEP-0203 &lt;delay&gt;).
        /// </summary>
        public string Timestamp { get; set; } = string.Empty;
    }

    /// <summary>
    /// Value type carrying the completion status of a MAM query.
    /// </summary>
    public class XmppMamCompleteInfo
    {
        /// <summary>The SIP profile that completed the MAM query.</summary>
        public int ProfileId { get; set; }

        /// <summary>True if all results have been delivered (final=true in the IQ result).</summary>
        public bool Complete { get; set; }
    }
}
