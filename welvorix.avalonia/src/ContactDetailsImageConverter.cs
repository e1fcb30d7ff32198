/*
 * Maps a contact detail type to the Material icon shown next to it. Any value that is not a
 * PersonDetailType, or a type with no case below, falls back to the open-email icon.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Material.Icons;
using welvorix.core;

namespace welvorix.avalonia
{
    public class ContactDetailsImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type check must come before the enum cast, so that null or other values skip the
            // switch and reach the fallback.
            if (value is PersonDetailType)
            {
            switch ((PersonDetailType)value)
            {
                case PersonDetailType.Email:
                    return MaterialIconKind.EmailOpen;
                case PersonDetailType.File:
                    return MaterialIconKind.File;
                // Phone numbers are shown with the Tablet icon.
                case PersonDetailType.PhoneNumber:
                    return MaterialIconKind.Tablet;
                // Facebook and Website have different icons: Web for Facebook, Earth for Website.
                case PersonDetailType.Facebook:
                    return MaterialIconKind.Web;
                case PersonDetailType.Website:
                    return MaterialIconKind.Earth;
            }
            }
            // The fallback is the same icon as Email, so an unmapped type looks like an email
            // entry.
            return MaterialIconKind.EmailOpen;
        }

        /// <summary>
        /// Back conversion is not supported and throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
