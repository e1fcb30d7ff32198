using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace welvorix.avalonia;

/// <summary>
/// Background of a call group card: a group taking part in a transfer (ReferId set) is tinted.
/// </summary>
public class TransferColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value != null
            ? new SolidColorBrush(Color.FromArgb(0x40, 100, 150, 218))
            : Brushes.Transparent;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value;
    }
}
