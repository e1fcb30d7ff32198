/*
 * Builds a comma-separated list of group names for a contact's group memberships. Each
 * membership's identifier is resolved against the group list held by the contacts service. An
 * empty list shows the localized "None".
 */
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Material.Icons;
using Prism.Ioc;

namespace welvorix.avalonia
{
    public class EditGroupsStringConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // An unset binding leaves the target unchanged.
            if (values.Any(x => x is UnsetValueType))
            {
                return BindingOperations.DoNothing;
            }
            // A null first binding also leaves the target unchanged. Only the first binding is
            // read.
            if (values[0] != null)
            {
                var container = Prism.Ioc.ContainerLocator.Container;
                var contact = container.Resolve<IContactsService>();
                // This starts as "None", so a non-list value returns that text too.
                string groupCategories = container.Resolve<IStringResource>().GetString("None");
                if (values[0] is IList<PersonGroup>)
                {
                    IList<PersonGroup> groups = (IList<PersonGroup>)values[0];
                    // An empty membership list returns "None". Otherwise the text is reset before
                    // names are appended.
                    if (groups.Count() == 0)
                        return groupCategories;
                    else
                        groupCategories = "";
                    // For memberships naming groups "Family" and "Work", the result is
                    // "Family,Work", with no space after the comma.
                    for (int i = 0; i != groups.Count(); i++)
                    {
                        // A membership whose identifier matches no group in the service is
                        // skipped. If none match, the result is an empty string.
                        var group = contact.Groups?.FirstOrDefault(x => x.GroupIdentifier == groups.ElementAt(i).GroupIdentifier);
                        if (group != null)
                        {
                            // The separator is left off for the last index, so the list ends
                            // without a trailing comma.
                            if (i != groups.Count() - 1)
                                groupCategories += group.Name + ",";
                            else
                                groupCategories += group.Name;
                        }
                    }
                }
                return groupCategories;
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
