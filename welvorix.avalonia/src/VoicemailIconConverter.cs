using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Material.Icons;

namespace welvorix.avalonia;

/// <summary>
/// Voicemail button icon: a message-waiting phone while messages wait, the plain voicemail icon
/// otherwise.
/// </summary>
public class VoicemailIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool waiting && waiting ? MaterialIconKind.PhoneMessage : MaterialIconKind.Voicemail;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
