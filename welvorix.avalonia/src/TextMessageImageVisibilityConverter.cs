using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace welvorix.avalonia;

/// <summary>
/// Avatar visibility in the new-message contact list, from the ContactId: without a parameter it
/// shows the picture, with one ("Invert", "Label") the initials; decided as
/// ContactIdVisibilityConverter decides CalledPartyImage and CalledPartyInitials.
/// </summary>
public class TextMessageImageVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string show = parameter == null ? "CalledPartyImage" : "CalledPartyInitials";
        return new ContactIdVisibilityConverter().Convert(value, targetType, show, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
