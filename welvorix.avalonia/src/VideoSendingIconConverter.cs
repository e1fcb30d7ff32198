using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace welvorix.avalonia;

/// <summary>
/// Send-video button icon: the camera while video is being sent, the crossed-out camera otherwise.
/// </summary>
public class VideoSendingIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Application.Current?.FindResource(value is bool b && b ? "video_regular" : "video_off_regular");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
