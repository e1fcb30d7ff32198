/*
 * Holds a summary row: profile, name, date, text and a new-message count, plus collections of
 * number details and messages. Both collections start as empty ObservableCollections, so a new
 * instance never has them null, and they are virtual so a subclass can override them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelvoRix.Core
{
    // Message Summary and detail classes with bindable properties for use with Sqlite configuration database.
    public class MessageSummary
    {
        public int Id { get; set; }
        public int newMsgCnt { get;  set; }
        public int Profile { get; set; }
        public string Name { get; set;}
        public DateTime Date { get; set; }

        public string Text { get; set; }
        
        public virtual ICollection<TextMessageNumberDetail> MessageNumbersList { get; set; } = new ObservableCollection<TextMessageNumberDetail>();
        public virtual ICollection<TextMessage> MessageList { get; set; } = new ObservableCollection<TextMessage>();
    }
}
