/*
 * Derives a pixel height from an item count at 50 per item, adding a fixed 160 unless the
 * parameter is "Row".
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;
public class CallHeightConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value != null)
        {
            var listHeight = (int)value;
            string param = ((string)parameter);
            if (param == "Row")
            {
                // With 3 items and parameter "Row", the result is 150.
                return listHeight * 50; 
            }

            // Any other parameter adds the 160 base: 3 items give 160 + 150 = 310.
            int barHeight = 160 + (listHeight * 50);
            
            return barHeight;
        }

        return BindingOperations.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
