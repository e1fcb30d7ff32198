/*
 * Returns the length, in whole seconds, of the WAV file named by the bound string, read through
 * IAudioDetector.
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
    public class RecordingMaxValueConverter : BaseValueConverter<RecordingMaxValueConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var filename = (string)value;
            TimeSpan tSpan;
            // A missing file or null path returns an empty string rather than an int, so the
            // result type depends on the branch.
            if (File.Exists(filename))
            {
               
                    tSpan = ContainerLocator.Container.Resolve<IAudioDetector>().GetWavDuration(filename);

                    // The cast truncates, so 12.9 seconds becomes 12.
                    return (int)tSpan.TotalSeconds;

               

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
