/*
 * Turns a connection flag into a brush, using one fixed color for true and another for everything
 * else.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class ConnectedToColor : IValueConverter
    { 
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new brush is created on each call, so no brush instance is shared between bound
            // elements.
            var color = new SolidColorBrush();

            // Only a boxed true picks the first color. False, null and non-bool values all get the
            // second color.
            if (value is bool &&
                (bool)value == true)
                color.Color = Color.Parse("#43A047");
            else
            {
                color.Color = Color.Parse("#FF0000");
            }

            return color;
        }

        /// <summary>
        /// One-way only; DoNothing leaves the source untouched.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
