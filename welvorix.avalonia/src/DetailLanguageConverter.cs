/*
 * Translates a contact detail label enum into its localized display word by looking up a resource
 * key for each enum value. Values without a case fall back to the "Home" text.
 */
using System;
using System.Data;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;

namespace welvorix.avalonia
{
    public class DetailLanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value leaves the target unchanged and skips the resource lookup. Any non-null
            // value must be a ContactDetail, because it is unboxed directly.
            if (value == null) return BindingOperations.DoNothing;
            var strings = Prism.Ioc.ContainerLocator.Container.Resolve<IStringResource>();
            // Each case uses the enum member's name as the resource key, so keys and member names
            // have to stay in step.
            switch ((ContactDetail)value)
            {
                case ContactDetail.Home:
                    return strings.GetString("Home");
                case ContactDetail.Mobile:
                    return strings.GetString("Mobile");
                case ContactDetail.Work:
                    return strings.GetString("Work");
                case ContactDetail.Softphone:
                    return strings.GetString("Softphone");
                case ContactDetail.Email:
                    return strings.GetString("Email");
                case ContactDetail.Fax:
                    return strings.GetString("Fax");
                case ContactDetail.Other:
                    return strings.GetString("Other");
                case ContactDetail.Website:
                    return strings.GetString("Website");
                // Undefined numeric values cast into the enum also land here and show as "Home".
                default:
                    return strings.GetString("Home");
            }
        }

        /// <summary>
        /// Back conversion is not supported and throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
