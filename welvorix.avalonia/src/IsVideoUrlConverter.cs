using System;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// True when the bound URL or file name looks like a video; "Invert" gives the opposite.
/// </summary>
public class IsVideoUrlConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var isVideo = value is string url && !string.IsNullOrEmpty(url) && ImageUrlDetector.IsVideoUrl(url);
        return parameter as string == "Invert" ? !isVideo : isVideo;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
