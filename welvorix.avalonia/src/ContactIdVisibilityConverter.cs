/*
 * Chooses which of three avatar parts is visible for a contact id: the contact's image, its
 * initials, or a generic user icon. The XAML parameter names the part and the result is a bool. A
 * known contact with image bytes shows the image. A non-empty id without an image, or with no
 * matching contact, shows the initials. A null or empty id shows only the user icon.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using welvorix.services.interfaces;
using Prism.Ioc;
using System.Linq;

namespace welvorix.avalonia
{
    public class ContactIdVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and Guid.Empty are both treated as having no contact, and go to the
            // user-icon-only branch at the end.
            if (value != null && ((Guid)value) != System.Guid.Empty)
            {
                string showProperty = parameter as string;
                Guid contactId = (Guid)value;
                var outModel = Prism.Ioc.ContainerLocator.Container.Resolve<IContactsService>().Contacts?.FirstOrDefault(c => c.ContactIdentifier == contactId);
                // A stored, non-empty image makes CalledPartyImage the only true parameter.
                if (outModel != null && outModel.Image != null && outModel.Image.Length != 0)
                {
                    switch (showProperty)
                    {
                        case "CalledPartyInitials":
                            return false;
                        case "CalledPartyImage":
                                return true;
                        case "UserIcon":
                            return false;
                    }
                    // An unknown or missing parameter is false in every branch, so an unrecognised
                    // part is hidden.
                    return false;
                }
                else
                {
                    // The contact exists here, but it has no usable image bytes.
                    if (outModel != null)
                    {
                        byte[]? photo = outModel.Image;
                        if (photo == null || photo.Length == 0)
                        {
                            // Without a photo, the initials are shown instead of the image.
                            switch (showProperty)
                            {
                                case "CalledPartyInitials":
                                    return true;
                                case "CalledPartyImage":
                                    return false;
                                case "UserIcon":
                                    return false;
                            }
                            return false;
                        }
                        else
                        {
                            switch (showProperty)
                            {
                                case "CalledPartyInitials":
                                    return false;
                                case "CalledPartyImage":
                                    return true;
                                case "UserIcon":
                                    return false;
                            }
                            return false;
                        }
                    }
                    else
                    {
                        // The id is non-empty but no contact matches it, so initials are still
                        // shown. Their text comes from elsewhere, not from a stored contact.
                        switch (showProperty)
                        {
                            case "CalledPartyInitials":
                                return true;
                            case "CalledPartyImage":
                                return false;
                            case "UserIcon":
                                return false;
                        }
                        return false;
                    }
                }
            }
            else
            {
                // With no contact id, only the generic user icon is visible. Both initials and
                // image are hidden.
                if (parameter as string == "UserIcon")
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// One-way only; DoNothing leaves the source untouched.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
