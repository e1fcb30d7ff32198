using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Input;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Gives a call button its hot key: an enabled shortcut becomes a key gesture, a disabled or
/// missing one gives none. Given a view model's ShortcutKeys, the parameter names the key's action.
/// </summary>
public class KeyEnabledConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is IEnumerable<ShortcutKey> keys)
            value = keys.FirstOrDefault(k => k.Action == parameter as string);
        if (value is ShortcutKey key && key.KeyEnabled)
            return KeyGesture.Parse(key.CreateCombination().Replace(" ", ""));
        return null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value;
    }
}
