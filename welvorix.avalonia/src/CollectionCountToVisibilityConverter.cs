using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

// Converter that checks if a collection has more than zero items
public class CollectionCountToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Only a boxed int counts; a collection passed directly, or a long count, is hidden.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Check if value is an int (count of items)
        if (value is int count)
        {
            // Return true to make the element visible, false to hide it
            return count > 0;
        }

        // Default to hidden if value is not an int
        return false;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
