/*
 * Turns an ObservableDictionary keyed by int into an ObservableCollection of its CallDisplayInfo
 * values for list binding.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class CallDisplayConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value != null)
        {
            ObservableDictionary<int, CallDisplayInfo> usage = (ObservableDictionary<int, CallDisplayInfo>)value;
            // The values are copied into a new collection at conversion time, so later dictionary
            // changes show only when the binding converts again. The order follows the
            // dictionary's Values enumeration.
            ObservableCollection<CallDisplayInfo> callDisplayInfos = new ObservableCollection<CallDisplayInfo>(usage.Values);
            return callDisplayInfos;
        }
        return BindingOperations.DoNothing;
    }


    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
