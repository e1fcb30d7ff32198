using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

/// <summary>
/// Font size of an avatar's initials, chosen by the parameter: "Huge" for the 50 px call avatars,
/// otherwise the size of the small list avatars.
/// </summary>
public class AvatarFontSizeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return parameter as string == "Huge" ? 22d : 16d;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
