/*
 * Returns values[0] when it is an ObservableCollection of CallCollection, but only after checking
 * that no bound value is still unset. Any other first value, null included, leaves the target
 * unchanged instead of clearing it. The other values are never read, yet a change to any of them
 * makes the binding call this again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Passes the bound call collections through once all values are set
/// </summary>
public class NumCallsConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Any(x => x is UnsetValueType))
        {
            return BindingOperations.DoNothing;
        }

        var callDisplay = values[0] as ObservableCollection<CallCollection>;

        if(callDisplay != null)
        {
            return callDisplay;
        }
        return BindingOperations.DoNothing;

    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return null;
    }
}
