/*
 * Records one error state for a message, with a numeric code, and links it back to its TextMessage
 * through TextMessageId and the TextMsg navigation.
 */
namespace welvorix.core
{
    public class MessageError
    {
        public int Id { get; set; }
        public long MessageId { get; set; }
        public bool Error { get; set; }
        public int Code { get; set; }      // omemo error code, otherwise -1

        public int TextMessageId { get; set; }

        // nav
        public TextMessage? TextMsg {  get; set; }
    }
}
