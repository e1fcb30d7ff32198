/*
 * Prism event whose payload names the profile and the Jid sending a subscription request.
 */
using Prism.Events;

namespace welvorix.core
{
    public class XmppSubscriptionRequestEvent : PubSubEvent<XmppSubscriptionRequestInfo> { }

    public class XmppSubscriptionRequestInfo
    {
        public int    ProfileId { get; set; }
        public string FromJid   { get; set; } = string.Empty;
    }
}
