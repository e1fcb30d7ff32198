using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Captions an IP version option ("PreferIPV4", "PreferIPV6", "IPV4", "IPV6") with its localised
/// text; "IPV4" and "IPV6" read the "...Only" strings.
/// </summary>
public class IPVersionLanguageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string option)
            return null;
        var strings = ContainerLocator.Container.Resolve<IStringResource>();
        string key = option == "IPV4" || option == "IPV6" ? option + "Only" : option;
        return strings.GetString(key) ?? option;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
