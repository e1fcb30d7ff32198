/*
 * Five multi-binding converters turn a contact's first BLF entry, its first presence entry and two
 * enable flags into the parts of one merged status line: icon geometry, phone-icon flag, text
 * brush, text and overall visibility. The four-value converters expect their values in this order:
 * BLF collection, presence collection, BLF enabled, presence enabled. Each one lets BLF win when
 * BLF is enabled and has a first entry, and looks at presence only after that. The icon and
 * phone-icon converters work as a pair: when the first BLF entry is Ringing or Talking, the icon
 * converter returns null and the phone converter returns true.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;

namespace welvorix.avalonia;

public class MergedStatusIconConverter : IMultiValueConverter
{
    /// <summary>
    /// Geometries are parsed once into static fields and shared by every instance and every
    /// binding.
    /// </summary>
    private static readonly Geometry CheckGeometry = Geometry.Parse("M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z");
    private static readonly Geometry MinusGeometry = Geometry.Parse("M19 13H5v-2h14v2z");
    private static readonly Geometry ClockGeometry = Geometry.Parse("M11.99 2C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8zm.5-13H11v6l5.25 3.15.75-1.23-4.5-2.67z");
    private static readonly Geometry PhoneGeometry = Geometry.Parse("M6.62 10.79a15.05 15.05 0 0 0 6.59 6.59l2.2-2.2a1 1 0 0 1 1.02-.24c1.12.37 2.33.57 3.57.57a1 1 0 0 1 1 1v3.49a1 1 0 0 1-1 1A17 17 0 0 1 3 4a1 1 0 0 1 1-1h3.5a1 1 0 0 1 1 1c0 1.25.2 2.45.57 3.57a1 1 0 0 1-.25 1.02l-2.2 2.2z");
    private static readonly Geometry XGeometry = Geometry.Parse("M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z");

    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // With fewer than four bound values the binding is incomplete, so no icon is produced.
        if (values.Count < 4)
            return null;

        // The `as` casts give null for any other collection type, which skips that branch instead
        // of throwing.
        var blfs = values[0] as ObservableCollection<BLFInfo>;
        var presences = values[1] as ICollection<PresenceInfo>;
        // A flag that is unset, null or not a bool counts as false.
        var blfEnabled = values[2] is bool b && b;
        var presenceEnabled = values[3] is bool p && p;

        // BLF ringing/on call takes priority
        if (blfEnabled && blfs != null)
        {
            // Only the first BLF entry is checked; later entries are ignored.
            var blfInfo = blfs.FirstOrDefault();
            if (blfInfo != null && (blfInfo.State == BLFState.Ringing || blfInfo.State == BLFState.Talking))
                return null; // Parent TextBlock icon is shown instead
        }

        // Presence enabled: show presence icon
        if (presenceEnabled)
        {
            // A null or empty presence collection falls through to the final null.
            var presence = presences?.FirstOrDefault();
            if (presence != null)
            {
                // Busy and DoNotDisturb share one geometry, as do Away and Idle; any state not
                // listed here, Offline included, maps to XGeometry.
                return presence.State switch
                {
                    PresenceState.Online => CheckGeometry,
                    PresenceState.Busy => MinusGeometry,
                    PresenceState.OnThePhone => PhoneGeometry,
                    PresenceState.DoNotDisturb => MinusGeometry,
                    PresenceState.Away => ClockGeometry,
                    PresenceState.Idle => ClockGeometry,
                    _ => XGeometry // Offline
                };
            }
        }

        // No status to show
        return null;
    }
}

/// <summary>
/// Uses the same test that makes the icon converter return null, so exactly one of the two icons
/// shows for a ringing or talking line. Its values are the BLF collection, then the BLF enabled
/// flag.
/// </summary>
public class MergedStatusPhoneIconConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // Too few values hides the phone icon.
        if (values.Count < 2)
            return false;

        var blfs = values[0] as ObservableCollection<BLFInfo>;
        var blfEnabled = values[1] is bool b && b;

        if (blfEnabled && blfs != null)
        {
            var blfInfo = blfs.FirstOrDefault();
            if (blfInfo != null && (blfInfo.State == BLFState.Ringing || blfInfo.State == BLFState.Talking))
                return true;
        }

        return false;
    }
}

public class MergedStatusTextColorConverter : IMultiValueConverter
{
    /// <summary>
    /// Brushes are static and shared, so changing one would recolour every binding that uses it.
    /// </summary>
    private static readonly SolidColorBrush Gray = new(Color.Parse("#9E9E9E"));
    private static readonly SolidColorBrush Green = new(Color.Parse("#4CAF50"));
    private static readonly SolidColorBrush Red = new(Color.Parse("#F44336"));
    private static readonly SolidColorBrush DarkRed = new(Color.Parse("#D32F2F"));
    private static readonly SolidColorBrush PhoneRed = new(Color.Parse("#E53935"));
    private static readonly SolidColorBrush OrangeRed = new(Color.Parse("#FF5733"));
    private static readonly SolidColorBrush Orange = new(Color.Parse("#FF9800"));

    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // Gray is the result for incomplete bindings, for unknown presence states and when there
        // is nothing to show.
        if (values.Count < 4)
            return Gray;

        var blfs = values[0] as ObservableCollection<BLFInfo>;
        var presences = values[1] as ICollection<PresenceInfo>;
        var blfEnabled = values[2] is bool b && b;
        var presenceEnabled = values[3] is bool p && p;

        // BLF priority
        if (blfEnabled && blfs != null)
        {
            var blfInfo = blfs.FirstOrDefault();
            // A BLF entry in any state other than Ringing or Talking does not return here and
            // falls through to presence, unlike in the text converter. Example: BLF enabled with
            // an entry in another state, and presence Busy, gives Red.
            if (blfInfo != null)
            {
                if (blfInfo.State == BLFState.Ringing) return Orange;
                if (blfInfo.State == BLFState.Talking) return Green;
            }
        }

        // Presence
        if (presenceEnabled)
        {
            var presence = presences?.FirstOrDefault();
            if (presence != null)
            {
                // Away and Idle both use Orange, the same brush as a ringing BLF line.
                return presence.State switch
                {
                    PresenceState.Online => Green,
                    PresenceState.Busy => Red,
                    PresenceState.OnThePhone => PhoneRed,
                    PresenceState.DoNotDisturb => DarkRed,
                    PresenceState.Away => Orange,
                    PresenceState.Idle => Orange,
                    _ => Gray
                };
            }
        }

        return Gray;
    }
}

/// <summary>
/// Once BLF is enabled and has a first entry, BLF text is returned for every state, so presence
/// text never appears alongside it.
/// </summary>
public class MergedStatusTextConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // Returning null leaves a bound TextBlock empty.
        if (values.Count < 4)
            return null;

        var blfs = values[0] as ObservableCollection<BLFInfo>;
        var presences = values[1] as ICollection<PresenceInfo>;
        var blfEnabled = values[2] is bool b && b;
        var presenceEnabled = values[3] is bool p && p;

        // BLF priority
        if (blfEnabled && blfs != null)
        {
            var blfInfo = blfs.FirstOrDefault();
            if (blfInfo != null)
            {
                // These BLF labels are fixed English strings, while the presence labels below come
                // from localized resources.
                return blfInfo.State switch
                {
                    BLFState.Ringing => "RINGING",
                    BLFState.Talking => "ON CALL",
                    _ => "OFF CALL"
                };
            }
        }

        // Presence
        if (presenceEnabled)
        {
            var presence = presences?.FirstOrDefault();
            if (presence != null)
            {
                // Labels are read from AppResources, so they follow the current UI culture.
                // Example: Busy with StatusText "In a meeting" gives "Busy — In a meeting", while
                // StatusText "busy" matches the label ignoring case and gives just "Busy".
                var label = presence.State switch
                {
                    PresenceState.Online => AppResources.Available,
                    PresenceState.Away => AppResources.Away,
                    PresenceState.Idle => AppResources.Idle,
                    PresenceState.Busy => AppResources.Busy,
                    PresenceState.OnThePhone => AppResources.OnThePhone,
                    PresenceState.DoNotDisturb => AppResources.DoNotDisturb,
                    _ => AppResources.Offline
                };

                // Include custom status text, skipping it if it duplicates the label
                return string.IsNullOrWhiteSpace(presence.StatusText) || string.Equals(presence.StatusText, label, StringComparison.OrdinalIgnoreCase)
                    ? label
                    : $"{label} — {presence.StatusText}";
            }
            // When presence is enabled but there is no presence entry, the text reads Offline
            // instead of being hidden.
            return AppResources.Offline;
        }

        // Neither enabled - hide
        return null;
    }
}

/// <summary>
/// Shows the merged status when either feature is enabled. Its values are the BLF flag, then the
/// presence flag, a different order from the four-value converters.
/// </summary>
public class MergedStatusVisibilityConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Count < 2)
            return false;

        var blfEnabled = values[0] is bool b && b;
        var presenceEnabled = values[1] is bool p && p;
        return blfEnabled || presenceEnabled;
    }
}
