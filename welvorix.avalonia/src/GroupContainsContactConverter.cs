/*
 * Tells whether a person belongs to a group, from a two-value binding of a group identifier and a
 * person model. It compares the identifier with each of the person's group memberships.
 */
using Avalonia.Data.Converters;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;

namespace welvorix.avalonia
{
    public class GroupContainsContactConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // An unset input means the bindings aren't ready yet, so the target stays unchanged
            // instead of becoming false.
            if(values.Any(x => x is UnsetValueType))
                return BindingOperations.DoNothing;

            Guid groupName;
            var gn = values[0];
            if (gn is Guid)
                groupName = (Guid)gn;
            else
                return BindingOperations.DoNothing;

            var contactList = values[1] as PersonModel;
            // A missing or non-person second value counts as not a member.
            if (contactList == null)
                return false;

            return contactList.Groups.Any(x => x.GroupIdentifier == groupName);
        }

        public object?[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            // Null from ConvertBack writes nothing back.
            return null;
        }
    }
}
