using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

/// <summary>
/// Title of a recent call: values[0] is the stored name, values[1] the contact id. A blank name
/// shows the localised "Unknown".
/// </summary>
public class UnknownContactConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        string name = values.Count > 0 ? values[0] as string : null;
        return string.IsNullOrWhiteSpace(name) ? AppResources.Unknown : name;
    }
}
