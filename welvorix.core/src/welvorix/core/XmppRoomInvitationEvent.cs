using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// Event payload for an incoming XEP-0249 Direct MUC Invitation.
    /// </summary>
    public class XmppRoomInvitationEvent : PubSubEvent<XmppRoomInvitationInfo> { }

    /// <summary>Describes an incoming direct MUC invitation.</summary>
    public class XmppRoomInvitationInfo
    {
        /// <summary>The SIP profile that received this invitation.</summary>
        public int ProfileId { get; set; }

        /// <summary>The room JID to join (the <c>jid</c> attribute of the <c>&lt;x/&gt;</c> element).</summary>
        public string RoomJid { get; set; } = string.Empty;

        /// <summary>The JID of the user who sent the invitation.</summary>
        public string FromJid { get; set; } = string.Empty;

        /// <summary>Optional invitation reason text (empty if not provided).</summary>
        public string Reason { get; set; } = string.Empty;
    }
}
