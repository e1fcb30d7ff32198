using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

/// <summary>
/// Turns a count into the text of a badge.
/// </summary>
public class IntStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value?.ToString() ?? "";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
