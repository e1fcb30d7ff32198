using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace welvorix.avalonia;

/// <summary>
/// Pause-video button icon: play while the video is paused, pause while it runs.
/// </summary>
public class VideoPausedIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Application.Current?.FindResource(value is bool b && b ? "play_regular" : "pause_regular");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
