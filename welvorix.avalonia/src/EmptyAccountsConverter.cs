/*
 * Reports whether there are any accounts, from a bound account collection plus a second binding.
 * The second binding only has to be non-null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using welvorix.services.interfaces;
using System.Globalization;
using System.Runtime.CompilerServices;


namespace welvorix.avalonia
{
    public class EmptyAccountsConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Any unset binding gives false rather than leaving the target unchanged.
            if (values.Any(x => x is UnsetValueType))
            {
                return false;
            }
            // Both bindings must be non-null. Otherwise the target keeps its current value.
            if (values[0] != null && values[1] != null)
            {
                // The first binding is cast directly to ObservableCollection<AccountInfo>.
                var accounts = (ObservableCollection<AccountInfo>)values[0];
                // True for one or more accounts and false for an empty collection.
                return accounts?.Count == 0 ? false : true;
            }
            return BindingOperations.DoNothing;
        }

        /// <summary>
        /// One-way only; returns null.
        /// </summary>
        public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
