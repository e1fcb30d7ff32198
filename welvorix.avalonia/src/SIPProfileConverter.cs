/*
 * Picks one text field out of a core.Profile for display, choosing the field by the binding's
 * converter parameter; conversion back to a profile is not supported.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;

namespace welvorix.avalonia
{
    public class SIPProfileConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
            else
            {
                // The cast is unchecked, so any non-null value that is not a core.Profile throws
                // InvalidCastException.
                core.Profile profile = (core.Profile)value;

                string? str = parameter as string;

                // Matching is exact and case-sensitive; "AuthUsername" reads the Authuser
                // property, and any other or missing parameter gives an empty string.
                if (str == "Username")
                    return profile.Username;
                else if (str == "Domain")
                    return profile.Domain;
                else if (str == "Password")
                    return profile.Password;
                else if (str == "AuthUsername")
                    return profile.Authuser;
                else return "";
            }
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
