/*
 * Turns a PresenceState into its display label, with Online shown as "Available" and multi-word
 * states spaced out. Any unlisted state, including Unknown, gives "Unknown".
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

public class PresenceStateToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is PresenceState state)
        {
            return state switch
            {
                PresenceState.Online => "Available",
                PresenceState.Busy => "Busy",
                PresenceState.Away => "Away",
                PresenceState.OnThePhone => "On the Phone",
                PresenceState.DoNotDisturb => "Do Not Disturb",
                PresenceState.Idle => "Idle",
                PresenceState.Offline => "Offline",
                _ => "Unknown"
            };
        }
        // Null, or a value that is not a PresenceState, falls back to the same label as the
        // default arm.
        return "Unknown";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
