/*
 * Decides whether the generic contact icon is shown, from a contact id and the displayed name or
 * number. The icon is hidden as soon as the displayed text, or the full name of the matching
 * contact in the contacts service, contains any letter. It stays visible for numbers only, for an
 * empty id and for an unknown contact.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class ContactIdIconVisibilityConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Only an unset id binding hides the icon up front. An unset second binding is checked
            // below, and only once the id is a non-empty Guid.
            if (values[0] is UnsetValueType)
            {
                return false;
            }
            else if (values[0] is Guid)
            {
                var contactId = (Guid)values[0];
                // An empty Guid or a null name binding shows the icon without any lookup.
                if (contactId != Guid.Empty && values[1] != null)
                {
                    if (values[1] is UnsetValueType)
                    {
                        return false;
                    }
                    else
                    {
                        // A non-string second binding becomes null here, so the text check is
                        // skipped and only the contact's full name decides.
                        var nameNumber = values[1] as string;
                        PersonModel model = Prism.Ioc.ContainerLocator.Container.Resolve<IContactsService>().Contacts?.FirstOrDefault(c => c.ContactIdentifier == contactId);
                        if (nameNumber != null &&
                            nameNumber !="")
                        {
                            // if string has any letters then not showing Icon
                            if ( nameNumber.Any(char.IsLetter ) == false)
                            {
                            }
                            else
                                return false;
                        }
                        // When a contact with a non-empty full name exists, a name without letters
                        // falls through to the final true. A name with letters returns false. With
                        // no contact, or an empty name, the result is true right away.
                        if ( model != null && model.FullName !=null && model.FullName != "")
                        { 
                            if (model.FullName.Any(char.IsLetter) == false)
                            {
                            }
                            else
                                return false;
                        }
                        else  
                            return true;
                    }
                }
                else
                    return true;
            }
            // Reached by a non-Guid id and by the fall-through cases above. Each of them shows the
            // icon.
            return true;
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
