using System;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// True for a plain contact, one without an XMPP buddy address; the "Invert" parameter gives true
/// for a buddy instead.
/// </summary>
public class IsBuddyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var isBuddy = value is PersonModel person && !string.IsNullOrEmpty(person.XmppJid);
        return parameter as string == "Invert" ? isBuddy : !isBuddy;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
