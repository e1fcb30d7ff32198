/*
 * Decides which of three avatar elements for a message thread is visible; the parameter names the
 * element: "PathIcon", "Image" or "Label". With zero recipients, several recipients, or a
 * recipient with no matching contact, only PathIcon is visible. A single matched contact that has
 * image bytes shows Image. Without image bytes it shows Label, and PathIcon as well when the
 * recipient's name has no letters.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class MessageListImageVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var lst = value as ObservableCollection<TextMessageNumberDetail>;

        if (lst == null || lst.Count == 0)
        {
            return parameter as string == "PathIcon" ? true : false;
        }
        else if (lst.Count == 1)
        {
            // The contacts service is resolved from the Prism container on every call that has
            // exactly one recipient.
            var contactsService = ContainerLocator.Container.Resolve<IContactsService>();

            var numDetail = lst.FirstOrDefault();

            if (numDetail == null)
            {
                return parameter as string == "PathIcon" ? true : false;
            }

            string name = numDetail.Name ?? "";

            // Contacts are matched by ContactIdentifier against the recipient's ContactId; a null
            // Contacts list counts as no match.
            var contact = contactsService.Contacts?.FirstOrDefault(c => c.ContactIdentifier == numDetail.ContactId);

            if (contact == null)
            {
                return parameter as string == "PathIcon" ? true : false;
            }

            if (contact.Image == null || contact.Image.Length == 0)
            {
                if (parameter as string == "Label")
                {
                    return true;
                }

                // Example: Name "+1 555 0100" has no letters, so PathIcon and Label are both true,
                // while "Ann" gives Label only. A null Name is treated as empty and also has no
                // letters.
                if (name.Any(char.IsLetter) == false && parameter as string == "PathIcon")
                {
                    return true;
                }
                return false;
            }
            return parameter as string == "Image" ? true : false;
        }
        else
        {
            return parameter as string == "PathIcon" ? true : false;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
