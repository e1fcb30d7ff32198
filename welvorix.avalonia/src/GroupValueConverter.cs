using System;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Shows a group by its name in the edit-contact group picker.
/// </summary>
public class GroupValueConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (value as Group)?.Name;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
