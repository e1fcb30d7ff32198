/*
 * Picks a button brush from a bool by looking up application resources.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace welvorix.avalonia
{
    /// <summary>
    /// A true value gives the brand colour; anything else, including null or non-bool input, gives
    /// the obsidian brush.
    /// </summary>
    public class IncallBtnColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // When Application.Current is null the lookup yields null, and a new SolidColorBrush
            // with its default colour is returned instead.
            if (value is bool boolValue && boolValue == true)
                return (SolidColorBrush?)Application.Current?.FindResource("BrandColour") ?? new SolidColorBrush();
            else
                return (SolidColorBrush?)Application.Current?.FindResource("ObsidianBrush") ?? new SolidColorBrush();
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // A brush cannot be turned back into a bool, so the source is left untouched.
            return BindingOperations.DoNothing;
        }

        /// <summary>
        /// Reads the key straight from the application's resource dictionary, giving null when
        /// there is no current application.
        /// </summary>
        private object? GetResourceValue(string keyName)
        {
            return Application.Current?.Resources[keyName];
        }
    }
}
