/*
 * Gives the length in whole seconds of a recording. The bound value is resolved to a WAV path, and
 * the audio detector reads the file's duration.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using System;
using System.Globalization;
using System.IO;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class RecordingMaxValueConverter : BaseValueConverter<RecordingMaxValueConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {

            // An unresolvable path or a missing file gives an empty string rather than a number.
            var wavFilePath = RecordingPathResolver.Resolve(value as string);
            if (wavFilePath != null && File.Exists(wavFilePath))
            {
                var audioUtils = ContainerLocator.Container.Resolve<IAudioDetector>();
                var duration = audioUtils.GetWavDuration(wavFilePath);
                // The cast truncates, so a 12.9-second recording gives 12.
                return ((int)duration.TotalSeconds);
            }

            return "";
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
