/*
 * Builds a spoken label for a chat message in the form author, colon, content. Incoming messages
 * name the remote user, or "Incoming message" if there is none, and outgoing ones say "You".
 * Values that are not a TextMessage fall back to ToString.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia
{
    public class TextMessageAccessibilityNameConverter : BaseValueConverter<TextMessageAccessibilityNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not TextMessage message)
                return value?.ToString();

            var author = message.Incoming
                ? FirstNonEmpty(message.RemoteUser, "Incoming message")
                : "You";
            // Content falls back from the text to the file name, then to "Image" when an image URL
            // is set, then to the type name for types other than Normal, then to "Message".
            // Example: an outgoing message holding only a file "a.pdf" reads "You: a.pdf".
            var content = FirstNonEmpty(
                message.Text,
                message.FileName,
                string.IsNullOrWhiteSpace(message.ImageUrl) ? null : "Image",
                message.Type != MessageType.Normal ? message.Type.ToString() : null,
                "Message");

            return author + ": " + content;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static string FirstNonEmpty(params string[] values)
            => values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? string.Empty;
    }
}
