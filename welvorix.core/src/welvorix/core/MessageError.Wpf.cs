/*
 * Error status for a message, a flag and a code, tied to a TextMessage both by TextMessageId and
 * by reference.
 */
namespace WelvoRix.Core
{
    public class MessageError
    {
        public int Id { get; set; }
        public long MessageId { get; set; }

        public bool Error { get; set; }
        public int Code { get; set; }

        public int TextMessageId { get; set; }
        public TextMessage TextMsg { get; set; }
    }
}
