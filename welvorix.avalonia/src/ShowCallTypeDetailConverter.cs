/*
 * Returns the bool in values[1] when the parameter names a known detail kind, "Video" or
 * "Message". values[0] only gates the update by not being unset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia
{
    public class ShowCallTypeDetailConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object parameter, CultureInfo culture)
        {

            // If either value is unset or the second is null, DoNothing is returned. Past this
            // check the result is always a bool.
            if (!(values[0] is UnsetValueType) && !(values[1] is UnsetValueType) && values[1] != null)
            {
                // Both known parameters read the same slot, so they differ only in being
                // recognised. An unknown parameter or a non-bool slot gives false.
                if (parameter as string == "Video" && values[1] is bool video)
                    return video;          
                else if (parameter as string == "Message" && values[1] is bool message)
                    return message;
                else
                    return false;
            }

            return BindingOperations.DoNothing;
        }

        public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
