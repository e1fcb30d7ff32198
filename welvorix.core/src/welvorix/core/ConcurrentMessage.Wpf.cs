/*
 * Bundles a message kind, the handler meant to receive it and an event into one mutable object.
 * Until set through the properties, these are the first enum value, null and null.
 */
namespace WelvoRix.Core
{
    public class ConcurrentMessage
    {
        /// <summary>
        /// SipTimer is first, so it is the value a message reports until one is assigned.
        /// </summary>
        public enum MessageId
        {
            SipTimer,
            Registration,
            DeleteProfile,
            Tunnel,
            Connection,
            Destroy,
            Call,
            Control,
            AudioConfigChange
            
        }

        private MessageId _messageId;
        private IConcurrentMessageHandler _messageHandler;
        private WelvoRixEvent _event;

        public IConcurrentMessageHandler MessageHandler
        {
            get { return _messageHandler; }
            set { _messageHandler = value; }
        }

        public MessageId MessageIdentifier
        {
            get { return _messageId; }
            set { _messageId = value; }
        }

        public WelvoRixEvent Event
        {
            get { return _event; }
            set { _event = value; }
        }
    }
}
