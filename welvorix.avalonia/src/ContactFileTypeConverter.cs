/*
 * Checks whether a selected import source name belongs to the option group named by the XAML
 * parameter. The source names are compared against localized strings, so the bound text must be
 * the same localized text the string resource returns.
 */
using System;
using System.Data;
using System.Globalization;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;

namespace welvorix.avalonia
{
    public class ContactFileTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The string resource is resolved on every conversion, so the comparison always uses
            // the currently loaded localized names.
            var strings = Prism.Ioc.ContainerLocator.Container.Resolve<IStringResource>();

            var incoming = value as string;
            var check = parameter as string;

            // The comparison is an exact, case-sensitive string equality. The "csvvcf" group
            // accepts both the comma-separated and the vCard names. For example, the localized
            // vCard name with the parameter "csvvcf" returns true.
            if (incoming == strings.GetString("CommaSeparatedValues") &&
                check == "csvvcf")
                return true;
            else
            if (incoming == strings.GetString("vCard") &&
                check == "csvvcf")
                return true;
            else
            if (incoming== strings.GetString("OutlookExchange") &&
                check == "oe")
                return true;
            else
            if (incoming == strings.GetString("GoogleContacts") &&
                check == "gc")
                return true;
            else
            if (incoming == strings.GetString("ActiveDirectory") &&
                check == "ad")
                return true;
            else
                return false;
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
