/*
 * Reports whether the bound PresenceState equals the state named by the string parameter, so
 * several controls can bind the same status, each with its own parameter.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

public class PresenceStatusSelectedConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is PresenceState status && parameter is string str)
        {
            // Names are matched case-sensitively. "Idle" and any other unlisted string map to
            // Unknown, so they compare true only when the status is Unknown.
            var target = str switch
            {
                "Online" => PresenceState.Online,
                "Away" => PresenceState.Away,
                "Busy" => PresenceState.Busy,
                "DoNotDisturb" => PresenceState.DoNotDisturb,
                "OnThePhone" => PresenceState.OnThePhone,
                "Offline" => PresenceState.Offline,
                _ => PresenceState.Unknown
            };
            
            return status == target;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
