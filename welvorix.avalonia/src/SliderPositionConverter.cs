using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Position of a recording's playback slider: values[0] is the call detail of the row, values[1]
/// the view model's running Count. The row that is playing follows Count; the others keep the
/// position last set on their detail.
/// </summary>
public class SliderPositionConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Count >= 2 && values[0] is CallDetail detail)
        {
            if (detail.filePlaying && values[1] is double count)
                return count;
            return detail.Count;
        }
        return 0d;
    }
}
