/*
 * Produces the avatar image for a thread with exactly one recipient by finding that recipient's
 * contact and passing the contact's image bytes to AvatarImageSourceConverter. Several recipients,
 * no matching contact or empty image bytes give null, which clears the image.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class MessageListToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var lst = value as ObservableCollection<TextMessageNumberDetail>;

        if (lst == null)
        {
            // A value of another type, and an empty list, leave the target unchanged through
            // DoNothing instead of clearing it.
            return BindingOperations.DoNothing;
        }

        if (lst.Count > 1)
        {
            return null;
        }
        else if (lst.Count == 1)
        {
            var contactsService = ContainerLocator.Container.Resolve<IContactsService>();

            var numDetail = lst.FirstOrDefault();

            if (numDetail == null)
            {
                return null;
            }
            // Matching follows the same ContactIdentifier-to-ContactId rule as
            // MessageListImageVisibilityConverter, so the image and its visibility agree.
            var contact = contactsService.Contacts?.FirstOrDefault(c => c.ContactIdentifier == numDetail.ContactId);

            if (contact == null || contact.Image == null || contact.Image.Length == 0)
            {
                return null;
            }

            var converter = new AvatarImageSourceConverter();
            return converter.Convert(contact.Image, typeof(object), null, culture);
        }
        else
        {
            return BindingOperations.DoNothing;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
