using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Input;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Gives a call button its hot key: an enabled shortcut becomes a key gesture, a disabled or
/// missing one gives none.
/// </summary>
public class KeyEnabledConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is ShortcutKey key && key.KeyEnabled)
            return KeyGesture.Parse(key.CreateCombination().Replace(" ", ""));
        return null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value;
    }
}
