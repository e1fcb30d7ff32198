/*
 * Turns a bound DateTime into its short time text, but gives an empty string for any value dated
 * today. Converting back is not supported.
 */
using System;
using System.Globalization;

namespace welvorix.avalonia
{
    public class DateToShortTimeStringConverter : BaseValueConverter<DateToShortTimeStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-DateTime value makes this cast throw.
            var dt = (DateTime)value;

            if (dt.Date == DateTime.Today)
                return "";
            return dt.ToShortTimeString();

        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
