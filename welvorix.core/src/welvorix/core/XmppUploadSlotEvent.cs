using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// Event payload for a received XEP-0363 HTTP File Upload slot.
    /// </summary>
    public class XmppUploadSlotEvent : PubSubEvent<XmppUploadSlotInfo> { }

    /// <summary>
    /// Value type carrying an HTTP File Upload slot (XEP-0363).
    /// </summary>
    public class XmppUploadSlotInfo
    {
        /// <summary>The SIP profile that requested this slot.</summary>
        public int ProfileId { get; set; }

        /// <summary>The PUT URL to which the file should be uploaded via HTTPS.</summary>
        public string PutUrl { get; set; } = string.Empty;

        /// <summary>The GET URL to share in the subsequent chat message body + OOB element.</summary>
        public string GetUrl { get; set; } = string.Empty;
    }
}
