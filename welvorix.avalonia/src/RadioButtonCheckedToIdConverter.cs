/*
 * Combines a string id in values[0] and a checked flag in values[1], and returns the id only while
 * the flag is true, or null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;


namespace welvorix.avalonia;

public class RadioButtonCheckedToIdConverter : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        string id = values[0] as string;
        bool isChecked = false;

        if (id != null)
        {
            // A non-bool second value, such as an unset binding, counts as unchecked.
            if (values[1] is bool b)
            {
                isChecked = b;
            }

            return isChecked ? id : null;
        }

        return null;
    }
    
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
