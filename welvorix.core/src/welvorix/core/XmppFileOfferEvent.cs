using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// Published when a XEP-0446 file-offer request is received from a contact.
    /// </summary>
    public class XmppFileOfferEvent : PubSubEvent<XmppFileOfferInfo> { }

    /// <summary>
    /// Fields read from one file-offer request; strings start empty, never null.
    /// </summary>
    public class XmppFileOfferInfo
    {
        public int    ProfileId   { get; set; }
        public string FromJid     { get; set; } = string.Empty;
        /// <summary>
        /// Sid identifies this offer among others from the same contact.
        /// </summary>
        public string Sid         { get; set; } = string.Empty;
        public string Filename    { get; set; } = string.Empty;
        /// <summary>
        /// Held as long, so sizes beyond the int range fit.
        /// </summary>
        public long   FileSize    { get; set; }
        public string Description { get; set; } = string.Empty;
    }
}
