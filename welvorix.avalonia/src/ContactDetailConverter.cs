/*
 * Formats a single contact detail for display, either as the raw value or as a labelled line.
 * Anything that is not a PersonDetail shows the localized "None" text.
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
    public class ContactDetailConverter : BaseValueConverter<ContactDetailConverter> 
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is PersonDetail)
            {
                var detail = (PersonDetail)value;
                // The "NumberOnly" parameter drops the label and returns just the detail value.
                if (parameter as string == "NumberOnly")
                {
                        return detail.Detail;
                }
                else
                {
                    // The label comes from the detail name's ToName() and is joined with a colon
                    // and two spaces. For example, a label "Mobile" and the value 0123 give
                    // "Mobile:  0123".
                    return detail.DetailName.ToName() + ":  " + detail.Detail;
                }
            }
            // Null and non-PersonDetail values fall back to the localized "None" string rather
            // than an empty text.
            return Prism.Ioc.ContainerLocator.Container.Resolve<IStringResource>().GetString("None");
        }

        /// <summary>
        /// One-way only; returns null.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
