/*
 * Reads the duration of the WAV file named by the bound string through IAudioDetector and formats
 * it compactly; a missing file gives an empty string.
 */
using NAudio.Wave;
using Prism.Ioc;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Globalization;
using System.IO;

namespace WelvoRix.Windows
{
    public class RecordingFileDurationConverter : BaseValueConverter<RecordingFileDurationConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var filename = (string)value;
            TimeSpan tSpan;
            // File.Exists is false for a null or empty path, so such values also return the empty
            // string.
            if (File.Exists(filename))
            {

                // The detector is resolved from the container on each call, and the file is read
                // again every time the binding updates.
                tSpan = ContainerLocator.Container.Resolve<IAudioDetector>().GetWavDuration(filename);

                // Leading zero units are dropped as in RecordDurationStringConverter; a 130-second
                // file gives "2m 10s" and a 9-second one gives "9s".
                if (tSpan.Days == 0)
                {
                    if (tSpan.Hours == 0)
                    {
                        if (tSpan.Minutes == 0)
                        {
                            return tSpan.ToString(@"s\s");
                        }
                        else
                            return tSpan.ToString(@"m\m\ s\s");
                    }
                    else
                        return tSpan.ToString(@"h\h\ m\m\ s\s");

                }
                else
                    return tSpan.ToString(@"d\d\ h\h\ m\m\ s\s");
            }
            else
            return "";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
