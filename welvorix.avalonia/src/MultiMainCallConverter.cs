/*
 * Passes the first bound value through when it is a CallCollection, and otherwise leaves the
 * target unchanged. The other values are only checked for being unset and never reach the output,
 * but a change in any of them still runs the conversion again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class MultiMainCallConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {

        if (values.Any(x => x is UnsetValueType))
        {
            return BindingOperations.DoNothing;
        }

        if(values[0] == null)
        {
            return BindingOperations.DoNothing;
        }

        if (values[0] is CallCollection collection)
        {
            return collection;
        }
        else
        {
            return BindingOperations.DoNothing;
        }

    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return null;
    }
}
