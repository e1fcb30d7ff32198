/*
 * Returns whether the CallModeDetails in the first binding value has the mode named by the string
 * parameter, for toggling mode-specific controls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;
using Microsoft.Extensions.Logging;

namespace welvorix.avalonia;
public class CallModeVisibility : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Any unresolved binding leaves the target as it was.
        if (values.Any(x => x is UnsetValueType))
        {
            return BindingOperations.DoNothing;
        }
        // Values after the first are ignored, apart from the UnsetValue check above.
        if (values[0] is CallModeDetails call)
        {
            // A non-string parameter throws InvalidCastException here; a null one passes and falls
            // through to DoNothing.
            string? param = (string)parameter!;
            if (param == "Call")
            {
                return (call.Mode == CallMode.CALL || call.Mode == CallMode.CALL) ? true : false;
            }
            else
            {
                if (param == "Transfer")
                {
                    return (call.Mode == CallMode.TRANSFER) ? true : false;
                }
                else
                {
                    if (param == "Forwarding")
                    {
                        return (call.Mode == CallMode.FORWARDING) ? true : false;
                    }
                    else
                    {
                        // An unrecognised parameter gives DoNothing rather than false, so the
                        // target keeps whatever value it already had.
                        return BindingOperations.DoNothing;
                    }
                }
            }
        }
        return BindingOperations.DoNothing;
    }
    public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        return null;
    }
}
