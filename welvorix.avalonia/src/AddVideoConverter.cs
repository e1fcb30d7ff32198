/*
 * Picks a video icon from the application resources for a bound bool. A true value maps to
 * "video_off_regular", and anything else, including null, maps to "video_regular".
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace welvorix.avalonia
{
    public class AddVideoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool videoEnabled = value is true;

            // Logs the raw value and its type name, or "null", so the chosen icon can be traced.
            System.Console.WriteLine($"AddVideoConverter: value={value} (type={value?.GetType().Name ?? "null"}) → videoEnabled={videoEnabled}");

            // If Application.Current is null, the null-conditional access returns null instead of
            // a resource.
            return videoEnabled
                ? Application.Current?.FindResource("video_off_regular")
                : Application.Current?.FindResource("video_regular");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
