/*
 * Maps a bool to a newly created SolidColorBrush. A true value gets the first color literal, and
 * anything else, including false, null or a value that is not a bool, gets the second.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace welvorix.avalonia
{
    public class ActiveToRegistrationColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var brush = new SolidColorBrush();
            if (value is bool isActive && isActive)
            {
                brush.Color = Color.Parse("#43A047");
            }
            else
            {
                brush.Color = Color.Parse("#FF0000");
            }
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning DoNothing leaves the source value untouched on write-back.
            return Avalonia.Data.BindingOperations.DoNothing;
        }
    }
}
