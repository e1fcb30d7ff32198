/*
 * A stored text message with its remote user, time, direction and error records, linked to a
 * MessageSummary by id and by reference.
 */
using System.Collections.ObjectModel;

namespace WelvoRix.Core
{
    public class TextMessage
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string RemoteUser { get; set; }
        public DateTime Date { get; set; }
        public bool Incoming { get; set; }
        /// <summary>
        /// Starts as an empty collection, so errors can be added to a new message without a null
        /// check.
        /// </summary>
        public virtual ICollection<MessageError> MessageErrors { get; set; } = new ObservableCollection<MessageError>();
        public TextMessage()
        {
            Incoming = false;
        }
        public int MessageSummaryId { get; set; }
        public MessageSummary MsgSummary { get; set; }
    }
}
