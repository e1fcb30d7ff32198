/*
 * Returns a bool that picks between the single-call and multicall layouts from the size of a call
 * list. With parameter "singlecall" the result is true only for exactly one call; with any other
 * parameter it is true only for two or more calls. A null or empty list gives false in both cases.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Determines whether a call should displays as a Multicall
/// </summary>
public class MultiCallConference : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // If any bound value is still unset, the target is left unchanged.
        if (values.Any(x => x is UnsetValueType))
        {
            return BindingOperations.DoNothing;
        }

        var theCalls = values[0] as ObservableCollection<CallDisplayInfo>;

        if (theCalls == null)
        {
            return false;
        }

        if (theCalls.Count == 1)
        {
            return (parameter as string == "singlecall" ? true : false);
        }
        else if (theCalls.Count > 1)
        {
            return !(parameter as string == "singlecall");
        }
        else
        {
            return false;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return null;
    }
}
