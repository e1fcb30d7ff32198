using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

/// <summary>
/// Gives IsVisible from a bool; the parameter "Invert" shows the element when the value is false.
/// A value that is not a bool counts as false.
/// </summary>
public class BooleanToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        bool visible = value is bool b && b;
        return parameter as string == "Invert" ? !visible : visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
