/*
 * Entity for one chat message. It holds the text, direction, remote user, optional image or file
 * attachment fields, delivery and read flags, and links to its MessageSummary, error records and
 * reactions. IsXmppMessage carries [NotMapped], so database mapping skips it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;


namespace welvorix.core
{
    public class TextMessage
    {
        public int Id { get; set; }

        [NotMapped]
        public bool IsXmppMessage { get; set; }


       
        public DateTime Date { get; set; }

        public string Text { get; set; } = string.Empty;

        public bool Incoming { get; set; } = false;
        public string RemoteUser { get; set; } = string.Empty;

        public string? ImageUrl { get; set; }
        public string? ThumbnailUrl { get; set; }
        public string? ImageMimeType {  get; set; }

        public string? FileUrl { get; set; }
        public string? FileName { get; set; }
        public long? FileSize { get; set; }
        public string? EncryptionKey { get; set; }
        public string? PlaintextHash { get; set; } 

        public MessageType Type { get; set; }



        // Nav
        public int MessageSummaryId { get; set; }
        public MessageSummary? MsgSummary { get; set; }

        /// <summary>
        /// Both collections start as empty ObservableCollections, so items can be added without a
        /// null check.
        /// </summary>
        public virtual ICollection<MessageError> MessageErrors { get; set; } = new ObservableCollection<MessageError>();

        public virtual ICollection<MessageReaction> Reactions { get; set; } = new ObservableCollection<MessageReaction>();

        public string StanzaId { get; set; } = string.Empty;

        public bool Delivered { get; set; }
        public bool Read {  get; set; }

    }
}
