/*
 * A mutable envelope for queued work. It pairs an IConcurrentMessageHandler with a MessageId
 * category and the WelvoRixEvent that carries the data; all three can be set after construction.
 */
namespace welvorix.core
{
    public class ConcurrentMessage
    {
        public enum MessageId
        {
            SipTimer,
            Registration,
            DeleteProfile,
            Tunnel,
            Connection,
            Destroy,
            Call,
            Control
        }
        MessageId _messageId;
        IConcurrentMessageHandler _messageHandler;
        WelvoRixEvent _event;

        public IConcurrentMessageHandler MessageHandler { get => _messageHandler; set => _messageHandler = value; }
        public MessageId MessageIdentifier { get => _messageId; set => _messageId = value; }
        public WelvoRixEvent Event { get => _event; set => _event = value; }
    }

}
