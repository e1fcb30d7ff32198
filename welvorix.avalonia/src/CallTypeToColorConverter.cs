/*
 * Maps a CallType to a solid brush for call-history colouring, parsing a hex colour into a new
 * brush on each conversion.
 */
using System;
using System.Reflection.Metadata.Ecma335;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Styling;
using welvorix.core;

namespace welvorix.avalonia;
/// <summary>
/// Picks a brush per call type; forwarded outbound calls share the plain outbound green.
/// </summary>
public class CallTypeToColorConverter : IValueConverter
{
    /// <summary>
    /// A null value returns null, so the target gets no brush instead of the fallback green.
    /// </summary>
    public object Convert(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }
        // A non-null value that is not a CallType throws InvalidCastException here.
        CallType calltype = (CallType)value;
        // A new brush is created per conversion, so bound controls do not share one brush
        // instance.
        SolidColorBrush colorBrush = new SolidColorBrush();

        if (calltype == CallType.OUTGOING)
        {
            colorBrush.Color = Color.Parse("#008000");
            return colorBrush;
        }
        if (calltype == CallType.INCOMING)
        {
            colorBrush.Color = Color.Parse("#1E90FF");
            return colorBrush;
        }
        if (calltype == CallType.MISSED)
        {
            colorBrush.Color = Color.Parse("#B22222");
            return colorBrush;
        }
        if (calltype == CallType.OUTBOUND_FORWARD)
        {
            colorBrush.Color = Color.Parse("#008000");
            return colorBrush;
        }
        if (calltype == CallType.FORWARDED)
        {
            // Forwarded inbound calls get a darker blue than plain incoming calls.
            colorBrush.Color = Color.Parse("#0000FF");
            return colorBrush;
        }
        if (calltype == CallType.CALL_FORWARD_ALWAYS)
        {
            // Call-forward-always gets a brighter green than plain outgoing calls.
            colorBrush.Color = Color.Parse("#32cd32");
            return colorBrush;
        }
        // Unlisted call types fall back to outbound green.
        colorBrush.Color = Color.Parse("#008000");
        return colorBrush;
    }


    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Converting back always throws, so this converter can be used only in one-way bindings.
        throw new NotImplementedException();
    }
}
