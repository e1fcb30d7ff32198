/*
 * Turns a bound colour string into a new SolidColorBrush, using black when the value is null or
 * not a string; reverse conversion leaves the source untouched.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;

namespace welvorix.avalonia
{
    public class StringToBrushConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            string? str = value as string;
            var brush = new SolidColorBrush();

            if (str != null)
            {
                // Color.Parse throws on text it cannot read, so a malformed string fails the
                // conversion instead of falling back to black.
                brush.Color = Color.Parse(str);
            }
            else
            {
                brush.Color = Color.Parse("#000000");
            }

            return brush;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
