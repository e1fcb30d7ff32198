/*
 * Acts as a multi-binding converter: it returns a combined copy only when both inputs resolve to
 * group collections, and otherwise leaves the target unchanged.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// Joins the two group collections into one new collection, main groups first.
    /// </summary>
    public class GroupsConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // An unresolved binding in either slot skips the update rather than producing a
            // partial list.
            if (values.Any(x => x is UnsetValueType))
                return BindingOperations.DoNothing;

            var mainGroups = values[0] as ObservableCollection<Group>;
            if (mainGroups != null)
            {
                var frGroups = values[1] as ObservableCollection<Group>;
                // The result is a snapshot, so items later added to either source do not appear in
                // it.
                if (frGroups != null)
                    return new ObservableCollection<Group>(mainGroups.Concat(frGroups));
            }

            return BindingOperations.DoNothing;
        }
    }
}
