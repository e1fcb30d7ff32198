/*
 * Chooses an application resource for a CallType, looking it up by key through
 * Application.Current, so the result is null when there is no current application.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Material.Icons;
using welvorix.core;

namespace welvorix.avalonia;
public class CallTypeToIconConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }
        // A value of an unrelated type throws on this cast.
        CallType calltype = (CallType)value;
        if (calltype == CallType.OUTGOING)
            return Application.Current?.FindResource("call_outbound_regular");

        if (calltype == CallType.INCOMING)
            return Application.Current?.FindResource("call_inbound_regular");

        if (calltype == CallType.MISSED)
            return Application.Current?.FindResource("call_missed_regular"); 

        // OUTBOUND_FORWARD shares the outgoing icon and FORWARDED shares the incoming one; only
        // CALL_FORWARD_ALWAYS uses the forward icon.
        if (calltype == CallType.OUTBOUND_FORWARD)
            return Application.Current?.FindResource("call_outbound_regular");

        if (calltype == CallType.FORWARDED)
            return Application.Current?.FindResource("call_inbound_regular");

        if (calltype == CallType.CALL_FORWARD_ALWAYS)
            return Application.Current?.FindResource("call_forward_regular");

        // Any other CallType falls back to the outgoing icon.
        return Application.Current?.FindResource("call_outbound_regular");

    }


    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
