/*
 * One emoji reaction, with its date and sender, to a text message that is linked both by id and by
 * object reference.
 */
using System;
using SQLite;

namespace welvorix.core
{
    public class MessageReaction
    {
        public int Id { get; set; }
        public string Emoji { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        public string FromJid { get; set; } = string.Empty;
        public int TextMessageId { get; set; }
        public TextMessage TextMessage { get; set; }
    }
}
