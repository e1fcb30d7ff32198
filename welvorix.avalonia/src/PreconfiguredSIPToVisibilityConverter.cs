/*
 * Turns an int account type and a string target into a bool visibility flag: "Auth" is true for
 * types 1 and 3, "Subdomain" for types 2 and 3, and anything else is false.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using static System.Net.Mime.MediaTypeNames;

namespace welvorix.avalonia;

public class PreconfiguredSIPToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (parameter is string target)
        {
            // A non-int value counts as type 0, which matches neither target, so a null or unset
            // binding hides both.
            int sipAccountType = value is int i ? i : 0;

            if (target == "Auth")
            {
                return sipAccountType == 1 || sipAccountType == 3;
            }
            else if (target == "Subdomain")
            {
                return sipAccountType == 2 || sipAccountType == 3;
            }
        }

        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
