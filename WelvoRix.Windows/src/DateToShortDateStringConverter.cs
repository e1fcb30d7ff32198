/*
 * Formats a DateTime as a short time for today, a weekday name for the past week, and a short date
 * for anything older.
 */
using System;
using System.Globalization;

namespace WelvoRix.Windows
{
    public class DateToShortDateStringConverter : BaseValueConverter<DateToShortDateStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dt = (DateTime)value;
            
                if (dt.Date == DateTime.Today)
                    return dt.ToShortTimeString();
                // The cutoff keeps the current time of day, so at 10:00 on a Wednesday, last
                // Wednesday's date (00:00) falls before the cutoff and shows as a short date.
                if (dt.Date < DateTime.Now.AddDays(-7))
                    return dt.ToShortDateString();
            // DayOfWeek.ToString gives the enum name whatever the culture; later dates that are
            // not today also land here.
            return dt.DayOfWeek.ToString();

        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
