using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

/// <summary>
/// Shows the voicemail count badge: values[0] is the count of messages, values[1] whether messages
/// are waiting; both must hold.
/// </summary>
public class VoicemailBadgeVisibilityConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        return values.Count >= 2 && values[0] is int count && count > 0 && values[1] is bool waiting && waiting;
    }
}
