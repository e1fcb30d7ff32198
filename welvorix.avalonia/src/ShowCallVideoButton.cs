using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Shows the video call button when the configuration allows video. The bound value is only a
/// trigger that is flipped when the profiles are saved, so the setting is read again.
/// </summary>
public class ShowCallVideoButton : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var config = ContainerLocator.Container.Resolve<ISettingsService>().Config?.FirstOrDefault();
        return config?.VideoAllowed() == true;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value;
    }
}
