/*
 * Loads the avatar image for a bound contact id. It looks up the contact in the contacts service
 * and delegates the byte decoding to AvatarImageSourceConverter.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Material.Icons;
using welvorix.core;
using welvorix.services.interfaces;
using Prism.Ioc;
using System.Linq;

namespace welvorix.avalonia
{
    public class ContactIdToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null id leaves the target unchanged through DoNothing. Any non-null value is cast
            // to Guid.
            if (value != null)
            {
                var contactId = (Guid)value;
                // The lookup uses the first contact with a matching identifier. If the contacts
                // list is null, no contact is found.
                var outModel = Prism.Ioc.ContainerLocator.Container.Resolve<IContactsService>().Contacts?.FirstOrDefault(c => c.ContactIdentifier == contactId);
                // When there is no contact or no image bytes, null is returned, which clears any
                // image shown before. This differs from the DoNothing used for a null id.
                if (outModel == null || outModel.Image == null || outModel.Image.Length == 0)
                {
                    return null;
                }
                var converter = new AvatarImageSourceConverter();
                // The converted image is whatever AvatarImageSourceConverter returns for the
                // stored bytes.
                return converter.Convert(outModel.Image, typeof(object), null, culture);
            }
            return BindingOperations.DoNothing;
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
