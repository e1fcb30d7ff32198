using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using Avalonia.Media;
using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// Multi-value converter that returns a color based on whichever sync source (BLF or Presence)
    /// is ACTIVE for the extension. When BLF sync is enabled, only BLF state determines color.
    /// When presence sync is enabled, only presence state determines color.
    ///
    /// Inputs:
    ///   values[0] = BLF collection — may be null
    ///   values[1] = presence collection — may be null
    ///   values[2] = bool (BLF sync enabled)
    ///   values[3] = bool (presence sync enabled)
    ///
    /// Returns a SolidColorBrush based on the ACTIVE source, or Gray when:
    ///   - No matching entry found for the active source (null or empty BLF/presence)
    ///   - Both sync options are disabled (values[2]/[3] both false)
    /// </summary>
    public class MergedStatusColorConverter : IMultiValueConverter
    {
        private static readonly SolidColorBrush Gray = new SolidColorBrush(Color.Parse("#9E9E9E"));
        private static readonly SolidColorBrush Green = new SolidColorBrush(Color.Parse("#4CAF50"));
        private static readonly SolidColorBrush Red = new SolidColorBrush(Color.Parse("#F44336"));
        private static readonly SolidColorBrush DarkRed = new SolidColorBrush(Color.Parse("#D32F2F"));
        private static readonly SolidColorBrush PhoneRed = new SolidColorBrush(Color.Parse("#E53935"));
        private static readonly SolidColorBrush OrangeRed = new SolidColorBrush(Color.Parse("#FF5733"));
        private static readonly SolidColorBrush Orange = new SolidColorBrush(Color.Parse("#FF9800"));

        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Fewer than four bindings always show gray.
            if (values.Count < 4)
                return Gray;

            var blfDetail = values[0] as ObservableCollection<BLFInfo>;
            var presenceDetail = values[1] as ICollection<PresenceInfo>;

            // Flags that are unset or not bool count as disabled.
            bool blfSync = false;
            if (values[2] is bool blfB) blfSync = blfB;

            bool presenceSync = false;
            if (values[3] is bool presB) presenceSync = presB;

            // BLF sync mode: only BLF state determines color, ignore presence
            if (blfSync && blfDetail != null)
            {
                // Only the first BLF entry decides the colour.
                var blfItem = blfDetail.FirstOrDefault();

                if (blfItem != null)
                {
                    if (blfItem.State == BLFState.Talking) return Green;
                    if (blfItem.State == BLFState.Ringing) return Orange;
                    // A BLF entry in any state other than confirmed or early is gray, and presence
                    // is never checked.
                    return Gray;
                }
            }

            // Presence sync mode: only presence state determines color, ignore BLF
            if (presenceSync && presenceDetail != null)
            {
                // This is reached only when BLF sync is off or gave no entry, so presence takes
                // over when BLF is enabled but empty.
                var presenceItem = presenceDetail.FirstOrDefault();

                if (presenceItem != null)
                {
                    // Ringing and do-not-disturb share orange, so the colour alone cannot tell
                    // them apart.
                    return presenceItem.State switch
                    {
                        PresenceState.Online => Green,
                        PresenceState.OnThePhone => PhoneRed,
                        PresenceState.Busy => DarkRed,
                        PresenceState.Ringing => Orange,
                        PresenceState.DoNotDisturb => Orange,
                        PresenceState.Away => Red,
                        _ => Gray
                    };
                }
            }

            return Gray;
        }
    }
}
