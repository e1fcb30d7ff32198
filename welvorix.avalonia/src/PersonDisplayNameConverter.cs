/*
 * Gives a contact's display text using the same chain as PersonAccessibilityNameConverter: full
 * name, then the first non-blank contact detail, then "Unnamed contact".
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia
{
    public class PersonDisplayNameConverter : BaseValueConverter<PersonDisplayNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value is shown as its ToString text, and null stays null.
            if (value is not PersonModel person)
                return value?.ToString();

            var firstDetail = person.ContactDetails?
                .Select(detail => detail.Detail)
                .FirstOrDefault(detail => !string.IsNullOrWhiteSpace(detail));

            return FirstNonEmpty(person.FullName, firstDetail, "Unnamed contact");
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Whitespace-only strings count as empty, so a name made of spaces falls through to the
        /// next candidate.
        /// </summary>
        private static string FirstNonEmpty(params string[] values)
            => values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? string.Empty;
    }
}
