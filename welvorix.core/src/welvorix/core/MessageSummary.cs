/*
 * Summarises one conversation with its name, latest text, date, new-message count and profile
 * number, together with its numbers and messages. It also carries Xmpp identity fields and
 * group-room metadata.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;

namespace welvorix.core
{
    public class MessageSummary
    {
        public int Id { get; set; }
        public int newMsgCnt { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public int Profile { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Both collections start as empty ObservableCollections, but the setters accept any
        /// ICollection, so replacing them can remove change notification.
        /// </summary>
        public virtual ICollection<TextMessageNumberDetail> MessageNumbersList { get; set; } = new ObservableCollection<TextMessageNumberDetail>();
        public virtual ICollection<TextMessage> MessageList { get; set; } = new ObservableCollection<TextMessage>();
        public bool IsXmpp { get; set; }
        public string Jid { get; set; } = string.Empty;
        public int XmppProfileId { get; set; }

        // Group-chat metadata:
        public bool IsGroupChat { get; set; }
        public string RoomDescription { get; set; } = string.Empty;
        public string RoomTopic { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to true, unlike the other flags, which start false.
        /// </summary>
        public bool IsPublicRoom { get; set; } = true;
    }
}
