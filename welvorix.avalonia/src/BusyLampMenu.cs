using System;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Header of a contact's busy-lamp menu item: disable when the contact is monitored, add otherwise.
/// </summary>
public class BusyLampMenu : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is PersonModel person && person.BusyLamp ? AppResources.DisableBLF : AppResources.AddToBLF;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
