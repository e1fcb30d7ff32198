using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

/// <summary>
/// Checks the call-integration radio button whose parameter ("Disabled", "Default", "SystemUI")
/// equals the stored TelecomMode.
/// </summary>
public class TelecomModeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is string mode && mode == parameter as string;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
