/*
 * Maps a single PresenceState to a brush for presence indicators. Online is green, Away and Idle
 * are orange, and Busy, OnThePhone and DoNotDisturb are red. Unknown, Offline and anything else
 * are grey. Each call builds a new brush by parsing a hex string.
 */
using System;
using System.Globalization;
using Avalonia.Media;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Same colour mapping as PresenceStateToColor, but for a single PresenceState value instead of a
/// collection.
/// </summary>
public class PresenceStateToSingleColor : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The pattern match also unboxes the enum, so a boxed int or a string holding a state's
        // name does not match and falls through.
        if (value is PresenceState state)
        {
            // The discard arm catches numeric values outside the named members, such as a cast of
            // 99, and gives them the grey.
            return state switch
            {
                PresenceState.Unknown => new SolidColorBrush(Color.Parse("#B2BEB5")),
                PresenceState.Online => new SolidColorBrush(Color.Parse("#00FF00")),
                PresenceState.Away => new SolidColorBrush(Color.Parse("#FFA500")),
                PresenceState.Busy => new SolidColorBrush(Color.Parse("#FF0000")),
                PresenceState.OnThePhone  => new SolidColorBrush(Color.Parse("#FF0000")),
                PresenceState.DoNotDisturb  => new SolidColorBrush(Color.Parse("#FF0000")),
                PresenceState.Idle  => new SolidColorBrush(Color.Parse("#FFA500")),
                PresenceState.Offline  => new SolidColorBrush(Color.Parse("#B2BEB5")),
                _ => new SolidColorBrush(Color.Parse("#B2BEB5"))
            };
        }

        // A non-PresenceState value, including null, gets the Unknown grey.
        return new SolidColorBrush(Color.Parse("#B2BEB5"));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
