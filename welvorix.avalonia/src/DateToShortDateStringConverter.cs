/*
 * Formats a timestamp as relative text for lists. Dates today, yesterday and up to seven days back
 * get localized words. Older dates use the culture's short date. The "Smart" parameter adds the
 * HH:mm time to the relative forms and shows only the time for today.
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
    public class DateToShortDateStringConverter : BaseValueConverter<DateToShortDateStringConverter> 
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value leaves the target unchanged. A non-null value is cast to DateTime.
            if (value != null)
            {
                var strings = Prism.Ioc.ContainerLocator.Container.Resolve<IStringResource>();
                DateTime Incoming = (DateTime)value;
                // HH:mm is a 24-hour pattern, so 2:05 PM appears as 14:05.
                string time = Incoming.ToString("HH:mm");
                if (parameter as string == "Smart")
                {
                    // In Smart mode, today shows only the time, for example "14:05".
                    if (Incoming.Date == DateTime.Today)
                    {
                        return time;
                    } 
                    if (Incoming.Date >= DateTime.Now.AddDays(-1).Date)
                    {
                        // The English word is the fallback when no localized string exists, for
                        // example "Yesterday 09:30".
                        return (strings.GetString("Yesterday") ?? "Yesterday") + " " + time;
                    }
                    // Dates two to seven days back show the weekday, looked up by its English enum
                    // name as the resource key, for example "Monday 18:00".
                    if (Incoming.Date >= DateTime.Now.AddDays(-7).Date)
                    {
                        return (strings.GetString(Incoming.DayOfWeek.ToString()) ??
                            Incoming.DayOfWeek.ToString()) + " " + time;
                    }
                    
                    // Anything older shows the short date in the current thread culture, with no
                    // time.
                    return Incoming.ToShortDateString();
                }
                else
                {
                    // Without Smart, the relative words appear with no time, and there is no
                    // English fallback when a key is missing.
                    if (Incoming.Date == DateTime.Today)
                    {
                        return (strings.GetString("Today"));
                    }
                    if (Incoming.Date >= DateTime.Now.AddDays(-1).Date)
                    {
                        return strings.GetString("Yesterday");
                    }
                    if (Incoming.Date >= DateTime.Now.AddDays(-7).Date)
                    {
                        var val = Incoming.DayOfWeek.ToString();
                        return strings.GetString(val);
                    }

                    // Older dates are handled the same way in both modes.
                    return Incoming.ToShortDateString();
                }
            }

            return BindingOperations.DoNothing;
        }

        /// <summary>
        /// Back conversion is not supported and throws.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
