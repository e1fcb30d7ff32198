/*
 * Picks an attachment icon from the application resources for a bound file name or URL. It gives
 * the video icon when the detector recognises a video URL and the paperclip icon otherwise.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Material.Icons;
using welvorix.core;

namespace welvorix.avalonia;

public class FileIconConverter : IValueConverter
{
    // Converts a filename/URL to an icon resource:
    // - Video URL → video_regular (video camera icon)
    // - Otherwise → attach_regular (paperclip icon)
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A null or non-string value gets the paperclip icon rather than failing.
        var url = value as string;
        if (url is not null && ImageUrlDetector.IsVideoUrl(url))
        {
            return Application.Current?.FindResource("video_regular");
        }
        // Returns null when there is no current application.
        return Application.Current?.FindResource("attach_regular");
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only one-way bindings are supported.
        throw new NotSupportedException();
    }
}
