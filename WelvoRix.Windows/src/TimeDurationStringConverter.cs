/*
 * Shows how long a call lasted, as endDate minus startdate of the bound CallDetail, in a compact
 * form that drops zero leading units.
 */
using WelvoRix.Core;
using System;
using System.Globalization;

namespace WelvoRix.Windows
{
    public class TimeDurationStringConverter : BaseValueConverter<TimeDurationStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var cd = (CallDetail)value;

            TimeSpan ts = cd.endDate - cd.startdate;

            // For example, a start of 10:00:00 and an end of 10:02:30 give "2m 30s", while an end
            // of 11:00:04 gives "1h 0m 4s" because inner zeros are kept.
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
