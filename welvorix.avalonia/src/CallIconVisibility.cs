/*
 * Decides whether a call-mode icon shows next to a person detail. It returns true only when the
 * first value is a PersonDetail of type Indicator, the second is a CallModeDetails, and its Mode
 * matches the mode named by the string parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;
using Microsoft.Extensions.Logging;

namespace welvorix.avalonia;
public class CallIconVisibility : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only the first two values are checked for UnsetValue. This converter answers false
        // rather than DoNothing, so the icon is hidden while bindings resolve.
        if (values[0] is UnsetValueType || values[1] is UnsetValueType)
        {
            return false;
        }
        if (values[0] != null)
        {
            if (values[0] is PersonDetail ind)
            {
                if (ind.DetailType == PersonDetailType.Indicator)
                {
                    // A second value of any other type, including null, hides the icon.
                    if (values[1] is not CallModeDetails call)
                    {
                        return false;
                    }
                    // The recognised parameters are "Call", "Transfer" and "Forwarding"; any other
                    // string, or a non-string parameter, yields false.
                    if (parameter is string param)
                    {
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
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }
            }
        }
        // Reached when the first value is null or not a PersonDetail.
        return false;
    }
    public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        return null;
    }
}
