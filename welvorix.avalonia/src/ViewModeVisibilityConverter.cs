using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

/// <summary>
/// Shows a detail page's back button: values[0] is App.ViewMode, values[1] is App.WideView. Only a
/// narrow window in "DetailMode" shows it; a wide window shows master and detail side by side.
/// </summary>
public class ViewModeVisibilityConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Count >= 2 && values[0] is string mode && values[1] is bool wide)
        {
            return !wide && mode == "DetailMode";
        }
        return false;
    }
}
