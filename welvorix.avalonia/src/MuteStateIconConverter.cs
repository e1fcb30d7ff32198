/*
 * Maps a bool to an application resource: true gives "mic_on_regular", and anything else, null
 * included, gives "mic_off_regular". Without a current application the result is null, and
 * converting back throws.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace welvorix.avalonia;

public class MuteStateIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool b && b)
        {
            return Application.Current?.FindResource("mic_on_regular");
        }
        else
        {
            return Application.Current?.FindResource("mic_off_regular");
        }
    }
    
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
