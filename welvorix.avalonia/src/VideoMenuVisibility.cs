using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Shows a recent call's "Video call" menu item when the active SIP profile has video enabled.
/// </summary>
public class VideoMenuVisibility : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var profile = ContainerLocator.Container.Resolve<ISettingsService>().ActiveProfile();
        return profile != null && profile.EnableSipVideo;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
