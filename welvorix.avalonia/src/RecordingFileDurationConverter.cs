/*
 * Formats a recording's length for display. The stored path is resolved and checked for existence,
 * then the duration is read through the IAudioDetector from the Prism container. Only units from
 * the largest non-zero one downward are printed.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using welvorix.core;
using System.IO;
using Avalonia.Media;
using Prism.Ioc;
using welvorix.services.interfaces;


namespace welvorix.avalonia
{
    public class RecordingFileDurationConverter : BaseValueConverter<RecordingFileDurationConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan duration;
            string rawValue = value as string;
            if (!string.IsNullOrEmpty(rawValue))
                rawValue = RecordingPathResolver.Resolve(rawValue);
            if (rawValue != null && File.Exists(rawValue))
            {
                // The detector is resolved from the container on every conversion, so the
                // container must be set up before any binding evaluates.
                duration = ContainerLocator.Container.Resolve<IAudioDetector>().GetWavDuration(rawValue);
                // For example, 75 seconds gives "1m 15s" and 3725 seconds gives "1h 2m 5s". Lower
                // units still print when zero, as in "1h 0m 0s".
                if (duration.Days == 0)
                {
                    if (duration.Hours == 0)
                    {
                        if (duration.Minutes == 0)
                        {
                            return duration.ToString(@"s\s");
                        }
                        return duration.ToString(@"m\m\ s\s");
                    }
                    return duration.ToString(@"h\h\ m\m\ s\s");
                }
                else
                {
                    return duration.ToString(@"d\d\ h\h\ m\m\ s\s");
                }
            }
            // A null or empty path, or a file that does not exist, shows as an empty string.
            return "";
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
