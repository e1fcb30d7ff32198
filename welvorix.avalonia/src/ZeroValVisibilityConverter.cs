using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

/// <summary>
/// Hides a count badge while the count is zero (or not a number).
/// </summary>
public class ZeroValVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is int count && count != 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
