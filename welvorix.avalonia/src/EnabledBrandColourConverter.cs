/*
 * Picks a brush for a control from an enabled flag. Enabled controls get the application's
 * "BrandColour" resource. Disabled or non-bool values get one fixed color when the parameter is
 * "edit" and another otherwise.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System.Runtime.CompilerServices;


namespace welvorix.avalonia
{
    public class EnabledBrandColourConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Only a boxed true uses the brand color. False, null and other values go on to the
            // fallback colors.
            if (value is bool)
            {
                var enabled = (bool)value;
                if (enabled)
                {
                    // The resource is looked up on the current application. A null application or
                    // a missing key gives null.
                    var colour = Application.Current?.FindResource("BrandColour");
                    var solidcolour = new SolidColorBrush();
                    // The resource is turned into text with ToString and parsed as a color. A
                    // missing resource falls back to "#000000".
                    solidcolour.Color = Color.Parse(colour?.ToString() ?? "#000000"); ;
                    return solidcolour;
                }
            }
            // The "edit" parameter picks its own color for the not-enabled case.
            if (parameter as string == "edit")
            {
                var defaultError2 = new SolidColorBrush();
                defaultError2.Color = Color.Parse("#020403"); ;
                return defaultError2;
            }
            // Every other parameter, including none, uses this default color when not enabled.
            var defaultError = new SolidColorBrush();
            defaultError.Color = Color.Parse("#C0C0C0"); ;
            return defaultError;
        }

        /// <summary>
        /// Back conversion is not supported and throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
