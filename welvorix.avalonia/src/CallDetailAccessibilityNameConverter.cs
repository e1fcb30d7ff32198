/*
 * Builds a spoken label for a call history entry from the peer, start time and duration, joined by
 * ", " with any blank part left out. Values that are not a CallDetail fall back to ToString.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia
{
    public class CallDetailAccessibilityNameConverter : BaseValueConverter<CallDetailAccessibilityNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not CallDetail call)
                return value?.ToString();

            var peer = FirstNonEmpty(call.name, call.number, call.remoteUser, call.sipAddress, "Unknown");
            // An unset start date gives no start time; otherwise the culture's short date and
            // short time pattern ("g") is used.
            var started = call.startdate == default ? string.Empty : call.startdate.ToString("g", culture);
            var duration = FormatDuration(call.endDate - call.startdate);

            return JoinNonEmpty(peer, started, duration);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static string FormatDuration(TimeSpan duration)
        {
            // Spans under one second, negative ones included, give no duration.
            if (duration.TotalSeconds < 1)
                return string.Empty;

            // Example: 75 seconds reads "1:15" and 3725 seconds reads "1:02:05".
            return duration.Hours > 0
                ? duration.ToString(@"h\:mm\:ss")
                : duration.ToString(@"m\:ss");
        }

        private static string FirstNonEmpty(params string[] values)
            => values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? string.Empty;

        private static string JoinNonEmpty(params string[] values)
            => string.Join(", ", values.Where(value => !string.IsNullOrWhiteSpace(value)));
    }
}
