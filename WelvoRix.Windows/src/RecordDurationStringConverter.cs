/*
 * Formats a TimeSpan as a compact duration, leaving out leading units that are zero.
 */
using WelvoRix.Core;
using System;
using System.Globalization;

namespace WelvoRix.Windows
{
    public class RecordDurationStringConverter : BaseValueConverter<RecordDurationStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ts = (TimeSpan)value;

            // Leading zero units are dropped from the largest down: 45 s gives "45s", 75 s gives
            // "1m 15s", and 90061 s gives "1d 1h 1m 1s". Inner zeros stay, so 3605 s gives "1h 0m
            // 5s".
            if (ts.Days == 0)
            {
                if (ts.Hours == 0)
                { if (ts.Minutes == 0)
                    {
                        return ts.ToString(@"s\s");
                    }
                    else
                        return ts.ToString(@"m\m\ s\s");
                                }
                else
                    return ts.ToString(@"h\h\ m\m\ s\s");
            
            }
            else
                return ts.ToString(@"d\d\ h\h\ m\m\ s\s");
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
