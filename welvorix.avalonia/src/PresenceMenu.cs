using System;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Header of a contact's presence menu item, from whether presence is enabled for the contact.
/// </summary>
public class PresenceMenu : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => AppResources.ResourceManager.GetString(value is PersonModel person && person.PresenceEnabled ? "DisablePresence" : "EnablePresence", culture);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
