/*
 * Returns true when the value is non-null and its string form is not empty or whitespace; the
 * parameter "Invert" flips the result. Example: "  " gives false, or true with Invert.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace welvorix.avalonia;

public class NotNullToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        bool invert = parameter as string == "Invert";

        bool isNotNull = value != null && !string.IsNullOrWhiteSpace(value.ToString());

        bool isVisible = invert ? !isNotNull : isNotNull;

        return isVisible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
