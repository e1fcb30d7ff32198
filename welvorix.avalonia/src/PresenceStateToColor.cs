/*
 * Maps a collection of presence entries to a status brush by reading only the first entry's State.
 * A null value, a value that is not an ICollection<PresenceInfo>, or an empty collection gets the
 * same brush as Unknown and Offline.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using welvorix.core;

namespace welvorix.avalonia;

public class PresenceStateToColor : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return new SolidColorBrush(Color.Parse("#B2BEB5"));

        var items = value as ICollection<PresenceInfo>;
        if (items is null) return new SolidColorBrush(Color.Parse("#B2BEB5"));

        // Only the first element decides the colour, so the collection's ordering controls which
        // presence is shown.
        var item = items.FirstOrDefault();
        if (item is null) return new SolidColorBrush(Color.Parse("#B2BEB5"));

        // Busy, OnThePhone and DoNotDisturb share one brush, and Away and Idle share another. A
        // new enum member falls into the default arm. A fresh brush is built on every call.
        return item.State switch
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

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
