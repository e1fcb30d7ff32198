/*
 * Builds a spoken label for a call entry by joining a peer name and an in-call time with ", " and
 * skipping blank parts. It handles CallDisplayInfo and CallCollection values; other values fall
 * back to ToString, and null stays null.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class CallCollectionAccessibilityNameConverter : BaseValueConverter<CallCollectionAccessibilityNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CallDisplayInfo displayInfo)
            {
                return JoinNonEmpty(
                    FirstNonEmpty(displayInfo.calledPartyString, displayInfo.dialledNumber, "Call"),
                    displayInfo.inCallTimeString);
            }

            if (value is not CallCollection calls)
                return value?.ToString();

            // Only the first call in the list is described. Its fields take precedence over the
            // collection's own, and "Call" is the last resort, so the peer is never blank.
            var activeCall = calls.CallList?.FirstOrDefault();
            var peer = FirstNonEmpty(activeCall?.calledPartyString, activeCall?.dialledNumber, calls.calledPartyString, "Call");
            var duration = FirstNonEmpty(activeCall?.inCallTimeString, calls.inCallTimeString);

            return JoinNonEmpty(peer, duration);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static string FirstNonEmpty(params string[] values)
            => values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? string.Empty;

        /// <summary>
        /// Example: peer "1001" with a blank duration gives "1001", with no trailing comma.
        /// </summary>
        private static string JoinNonEmpty(params string[] values)
            => string.Join(", ", values.Where(value => !string.IsNullOrWhiteSpace(value)));
    }
}
