/*
 * Describes one number or SIP address attached to a message summary, with an optional contact
 * link. The constructor sets every string to empty and ProfileId to -1. ContactId is set to
 * Guid.Empty rather than null even though its type allows null. Person is private and only
 * assigned there.
 */
using System;

namespace welvorix.core
{
    public class TextMessageNumberDetail
    {
        public int Id { get; set; }

        public string Name { get; set; }
        public string Number { get; set; }
        
        public string Phonetype { get; set; }
        
        private string Person { get; set; }
        public int ProfileId { get; set; }
        public Guid? ContactId { get; set; }
        public string sipAddress { get; set; }

        public TextMessageNumberDetail()
        {
            ContactId = Guid.Empty;
            Name = "";
            Number = "";
            Phonetype = "";
            Person = "";
            ProfileId = -1;
            sipAddress = "";
        }


        public int MessageSummaryId { get; set; }
        public MessageSummary? MsgSummary { get; set; }
    }
}
