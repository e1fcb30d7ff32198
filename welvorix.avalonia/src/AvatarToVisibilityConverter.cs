/*
 * Returns a visibility bool from bound image bytes, and any non-null parameter inverts the result.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace welvorix.avalonia
{
    public class AvatarToVisibilityConverter : BaseValueConverter<AvatarToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var image = value as byte[];
            // Example: with no parameter, a missing or empty array gives false and an image gives
            // true; with any parameter, the two results swap.
            if (image == null || image.Length == 0)
                return parameter != null;
            return parameter == null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
