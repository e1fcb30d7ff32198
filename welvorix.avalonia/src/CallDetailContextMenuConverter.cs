/*
 * Combines a PersonDetail from the first binding and a PersonModel from the second into one
 * CallDetailMenuInfo for a context menu. The target is left untouched until both values are
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using DynamicData;
using welvorix.core;
using welvorix.services.interfaces;
using Microsoft.Extensions.Logging;
using welvorix.dbcontext;
using System.Net.Mail;
using vCardLib;

namespace welvorix.avalonia;
public class CallDetailContextMenuConverter : IMultiValueConverter
{
    public object? Convert(IList<object?> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // UnsetValue appears while either binding is still unresolved; returning DoNothing keeps
        // the previous target value instead of pushing an incomplete object.
        if ( values.Any(x => x is UnsetValueType) )
        {
            return BindingOperations.DoNothing;
        }

        var number = values[0] as PersonDetail;
        if (number is not null)
        {
            var contact = values[1] as PersonModel;
            if (contact is not null)
            {
                // Built only when both values have the expected types; a mismatch in either falls
                // through to DoNothing below.
                var menuInfo = new CallDetailMenuInfo
                {
                    Contact = contact!,
                    ContactNumber = number!
                };
                return menuInfo;
            }
        }
        return BindingOperations.DoNothing;
    }

    public object[]? ConvertBack(object? value, 
        Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }

}
