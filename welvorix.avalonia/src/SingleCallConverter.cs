/*
 * Classifies the bound ObservableCollection<CallCollection> as a single call or several. With the
 * parameter "singlecall" the result answers whether there is exactly one call, and with any other
 * parameter whether there are several.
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


namespace welvorix.avalonia
{
    public class SingleCallConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Any unset binding leaves the target unchanged.
                if (values.Any(x => x is UnsetValueType))
                {
                    return BindingOperations.DoNothing;
                }

                if (!(values is null) &&
                    values[0] is ObservableCollection<CallCollection> calls)
                {
                    // An empty collection gives false for either parameter.
                    if (calls.Count == 0)
                    {
                        return false;
                    }
                    else if (calls.Count == 1)
                    {
                        // With one collection the loop checks just that entry. For example, one
                        // collection whose CallList holds two calls counts as several, giving
                        // false for "singlecall" and true otherwise.
                        var max = calls.Count;
                        for (int i = 0; i < max; i++)
                        {
                            if (calls[i].CallList.Count() > 1)
                            {
                                return (parameter as string == "singlecall") ? false : true;
                            }
                        }

                        return (parameter as string == "singlecall") ? true : false;
                    }
                    else
                    {
                        // Two or more collections always count as several.
                        return (parameter as string == "singlecall") ? false : true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while inspecting the collections, such as one raised while
                // enumerating a CallList, leaves the target unchanged.
                return BindingOperations.DoNothing;
            }

            // A first value that is not the expected collection type gives false.
            return false;
        }

        public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
