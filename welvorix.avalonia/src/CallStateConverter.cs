/*
 * Builds a status line of the form "<state text>: <account>" from a CallDisplayState and an
 * account name, looking up the state text as a localised string. CallsNullConverter also calls
 * Convert directly, passing the state and account name in the same order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.services.interfaces;
using welvorix.core;
using Prism.Ioc;
using welvorix.services;


namespace welvorix.avalonia;
public class CallStateConverter : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (values.Any(x => x is UnsetValueType))
        {
            return BindingOperations.DoNothing;
        }
        if (values[0] is CallDisplayState state)
        {
            // A missing or non-string account name becomes empty, so the output still ends with ":
            // ".
            string acc = (values[1] as string) ?? "";
            return DetermineCallState(state) + ": " + acc;
        }
        return BindingOperations.DoNothing;
    }
    public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }

    public string DetermineCallState(CallDisplayState state)
    {
        // Resolved through the Prism ContainerLocator on each call, so the container must be set
        // up before the first conversion. A null lookup result below becomes an empty string.
        IStringResource stringRes = ContainerLocator.Container.Resolve<IStringResource>();

        switch (state)
        {
            // CALLING, ALERTING and RESUMECALL share the "Calling" text.
            case CallDisplayState.CALLING:
            case CallDisplayState.ALERTING:
            case CallDisplayState.RESUMECALL:
                return stringRes.GetString("Calling") ?? "";

            case CallDisplayState.INCOMINGCALL:
                return stringRes.GetString("IncomingCall") ?? "";

            case CallDisplayState.ESTABLISHED:
                return stringRes.GetString("Established") ?? "";

            case CallDisplayState.LOCALHOLD:
                return stringRes.GetString("LocalHold") ?? "";

            case CallDisplayState.REMOTEHOLD:
                return stringRes.GetString("RemoteHold") ?? "";

            case CallDisplayState.INACTIVE:
                return stringRes.GetString("Inactive") ?? "";

            case CallDisplayState.CALL_ENDED:
                return stringRes.GetString("EndCall") ?? "";
        }
        // An unlisted state gives empty text, so Convert returns ": " followed by the account.
        return "";
    }
}
