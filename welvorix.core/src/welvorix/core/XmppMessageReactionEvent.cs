using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// Published with one reaction update from FromJid to the message named by MessageId.
    /// </summary>
    public class XmppMessageReactionEvent : PubSubEvent<XmppMessageReactionInfo> { }

    /// <summary>XEP-0444 message reaction payload.</summary>
    public class XmppMessageReactionInfo
    {
        /// <summary>
        /// ProfileId is the SIP profile that received the reaction.
        /// </summary>
        public int    ProfileId  { get; set; }
        public string FromJid    { get; set; } = string.Empty;
        public string MessageId  { get; set; } = string.Empty;
        /// <summary>Space-separated emoji codepoints, or empty string when reaction is removed.</summary>
        public string Emojis     { get; set; } = string.Empty;
    }
}
