/*
 * Filters a bound contact collection into a new list for display, with the converter parameter
 * choosing the filter. It can drop the enable-service entry from a detail list, keep only phone
 * numbers, or drop addresses. Any other parameter returns the person detail collection itself,
 * unfiltered.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace welvorix.avalonia
{
    public class FilterContactDetails : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value == null)
                return BindingOperations.DoNothing;

            // This case must be tested before the cast below, because its value holds a different
            // element type.
            if ((parameter as string) == "Detail")
                return ((ObservableCollection<ContactDetail>)value).Where(x => x != ContactDetail.EnableService).ToList();

            var details = (ObservableCollection<PersonDetail>)value;

            if ((parameter as string) == "Phone")
                return details.Where(x => x.DetailType == PersonDetailType.PhoneNumber).ToList();

            if ((parameter as string) == "NotAddress")
                return details.Where(x => x.DetailType != PersonDetailType.Address).ToList();

            return details;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
