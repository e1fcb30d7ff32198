/*
 * Supplies a spoken label for a dial field. It uses the bound value's text when that is not blank,
 * otherwise the parameter's text, and "Phone number" when no parameter is given.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia
{
    public class DialNumberAccessibilityNameConverter : BaseValueConverter<DialNumberAccessibilityNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var number = value?.ToString();
            if (!string.IsNullOrWhiteSpace(number))
                return number;

            return parameter?.ToString() ?? "Phone number";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
