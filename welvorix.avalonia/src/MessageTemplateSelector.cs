/*
 * Chooses the bubble template for a text message: a file-offer template for pending offers, a
 * status template for other non-normal types, and otherwise an incoming or outgoing one by
 * direction.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;
using welvorix.core;
using System.Collections.Generic;

namespace welvorix.avalonia {
    public class MessageTemplateSelector : IDataTemplate
    {
        [Content]
        public Dictionary<string, IDataTemplate> AvailableTemplates { get; } = new();

        public Control Build(object? param) {

            TextMessage message = (TextMessage)param;

            if (message.Type == MessageType.FileOfferPending && AvailableTemplates.ContainsKey("FileOffer"))
                return AvailableTemplates["FileOffer"].Build(param);

            // A pending file offer with no FileOffer template is excluded here too and falls
            // through to an ordinary incoming or outgoing bubble.
            if (message.Type != MessageType.Normal && message.Type != MessageType.FileOfferPending && AvailableTemplates.ContainsKey("Status"))
                return AvailableTemplates["Status"].Build(param);

            if (message.Incoming)
                return AvailableTemplates["Incoming"].Build(param);
            else
                return AvailableTemplates["Outgoing"].Build(param);

        }

        public bool Match(object? data)
        {       
            return data is TextMessage;
        }
    }
}
