using System;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Rename and delete apply to a real group: true when the selected group is not the "All" group.
/// </summary>
public class GroupOptionVisibilityConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is Group group && group.GroupIdentifier != PersonGroup.NoGroupGuid;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
