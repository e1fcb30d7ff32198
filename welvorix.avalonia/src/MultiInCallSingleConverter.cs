/*
 * Returns true only when the bound display state is MULTIINCALL and the bound count is exactly
 * one; its values are the state, then an int count. An unset value, or values of other types,
 * leave the target unchanged through DoNothing instead of setting it to false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class MultiInCallSingleConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Any(x => x is UnsetValueType))
        {
            return BindingOperations.DoNothing;
        }

        if (values[0] is CallDisplayState state && values[1] is int count)
        {
            if (count == 1 && state == CallDisplayState.MULTIINCALL)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return BindingOperations.DoNothing;

    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return null;
    }
}
