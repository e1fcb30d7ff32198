/*
 * Formats a DateTimeOffset in local time as "HH:mm" when it falls on the current day, and
 * otherwise appends day, month and year.
 */
using System;
using System.Globalization;

namespace WelvoRix.Windows
{
    public class TimeToDisplayTimeConverter : BaseValueConverter<TimeToDisplayTimeConverter>
    {

        
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dt = (DateTimeOffset)value;

            // The day test compares the date in the value's own offset with today's UTC date,
            // while the text is shown in local time, so near midnight the two calendars can
            // disagree.
            if (dt.Date == DateTimeOffset.UtcNow.Date)
                return dt.ToLocalTime().ToString("HH:mm");
              

            else
                return dt.ToLocalTime().ToString("HH:mm, dd MMM yyyy");
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


}
