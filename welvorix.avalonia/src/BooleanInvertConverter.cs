/*
 * Negates a bool in both directions, since negation is its own inverse; null stays null through
 * bool? lifting.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

public class BooleanInvertConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(bool?)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(bool?)value;
    }
}
