/*
 * Formats a read time as "Read " plus the local time, adding the date when it is not today;
 * DateTimeOffset.MinValue gives an empty string.
 */
using System;
using System.Globalization;

namespace WelvoRix.Windows
{
    public class TimeToReadTimeConverter : BaseValueConverter<TimeToReadTimeConverter>
    {

        
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dt = (DateTimeOffset)value;

            if (dt == DateTimeOffset.MinValue)
                return string.Empty;


            // As in TimeToDisplayTimeConverter, the day test uses the value's own offset date
            // against the UTC date, so a same-day value whose local time is 14:05 shows "Read
            // 14:05".
            if (dt.Date == DateTimeOffset.UtcNow.Date)
                return "Read " + dt.ToLocalTime().ToString("HH:mm");
              

            else
                return "Read " + dt.ToLocalTime().ToString("HH:mm, dd MMM yyyy");
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
