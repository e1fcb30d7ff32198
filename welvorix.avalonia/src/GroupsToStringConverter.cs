/*
 * Builds a comma-separated line of group names from a person's group memberships. Each membership
 * identifier is looked up among the contacts service's groups. When the value is not a membership
 * list or is empty, it returns the localised "None" text instead.
 */
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace welvorix.avalonia
{
    public class GroupsToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var container = ContainerLocator.Container;
            var contactsService = container.Resolve<IContactsService>();
            var stringRes = container.Resolve<IStringResource>();
            // This default also covers a null or non-list value.
            string retVal = stringRes.GetString("None");

            var groups = value as IList<PersonGroup>;
            if (groups != null)
            {
                if (groups.Count == 0)
                    retVal = stringRes.GetString("None");
                else
                {
                    // The text starts empty here, so the "None" default no longer applies once the
                    // list has entries.
                    retVal = "";

                    for (int i = 0; i != groups.Count(); i++)
                    {
                        // Each membership does a linear search of the service's groups, and a
                        // membership with no matching group adds nothing.
                        var group = contactsService.Groups?.FirstOrDefault(x => x.GroupIdentifier == groups.ElementAt(i).GroupIdentifier);
                        if (group != null)
                        {
                            // A comma follows each name except the one at the last index. For
                            // example, groups named A and B give "A,B".
                            if (i != groups.Count() - 1)
                                retVal += group.Name + ",";
                            else
                                retVal += group.Name;
                        }
                    }
                }
            }

            return retVal;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
