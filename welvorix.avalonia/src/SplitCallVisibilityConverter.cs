using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// True when the call group holds more than one call (a merged group), where single calls can be
/// split off or ended; "Invert" gives the opposite. The first value is only a trigger; the
/// second is the group.
/// </summary>
public class SplitCallVisibilityConverter : IMultiValueConverter
{
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        bool merged = values.Count > 1 && values[1] is CallCollection cc && cc.CallList.Count > 1;
        return parameter as string == "Invert" ? !merged : merged;
    }
}
