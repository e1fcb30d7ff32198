/*
 * Reports whether two bound integers are equal and returns a bool; any other input, including a
 * wrong value count or a value that is not an int, yields false.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace welvorix.avalonia
{
    public class ActiveAccountConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count == 2 && 
                values[0] is int iactive &&
                values[1] is int imodel)
            {
                return iactive == imodel;
            }

            return false;
        }
    }
}
