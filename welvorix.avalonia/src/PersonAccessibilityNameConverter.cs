/*
 * Gives a spoken label for a contact: its full name, else the first non-blank contact detail, else
 * "Unnamed contact". Values that are not a PersonModel fall back to ToString.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia
{
    public class PersonAccessibilityNameConverter : BaseValueConverter<PersonAccessibilityNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not PersonModel person)
                return value?.ToString();

            // A null ContactDetails list leaves firstDetail null, so the chain moves on to the
            // fixed fallback instead of throwing.
            var firstDetail = person.ContactDetails?
                .Select(detail => detail.Detail)
                .FirstOrDefault(detail => !string.IsNullOrWhiteSpace(detail));

            return FirstNonEmpty(person.FullName, firstDetail, "Unnamed contact");
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static string FirstNonEmpty(params string[] values)
            => values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? string.Empty;
    }
}
