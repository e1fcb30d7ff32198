/*
 * Maps a group identifier to the matching group object in a bound group collection, using a
 * two-value binding. ConvertBack reverses this by sending the chosen group's identifier to the
 * first source.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace welvorix.avalonia
{
    public class GroupIdToGroupConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Unlike the other exits, unset inputs give false rather than DoNothing.
            if (values.Any(x => x is UnsetValueType))
                return false;

            var gn = values[0];
            if (gn is Guid)
            {
                Guid groupId = (Guid)gn;
                var groups = values[1] as ObservableCollection<Group>;
                if (groups != null)
                    return groups.SingleOrDefault(x => x.GroupIdentifier == groupId)
                        ?? BindingOperations.DoNothing;
            }

            return BindingOperations.DoNothing;
        }

        public object?[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var group = (Group)value;
                // The second slot is DoNothing, so the group collection source is never
                // overwritten.
                return new object[] { group.GroupIdentifier, BindingOperations.DoNothing };
            }

            return null;
        }
    }
}
