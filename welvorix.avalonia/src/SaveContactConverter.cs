/*
 * Combines a name flag and a number flag into one bool, which is true only when the first two
 * bound values are both true bools.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace welvorix.avalonia
{
    public class SaveContactConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any binding is still unset, DoNothing keeps the target's current value instead of
            // pushing false.
            if (values.Any(x => x is UnsetValueType))
            {
                return BindingOperations.DoNothing;
            }

            // Values after the first two are ignored, and a non-bool in either slot also yields
            // DoNothing.
            if (values[0] is bool name)
            {
                if (values[1] is bool number)
                {
                    return (name && number);
                }
            }

            return BindingOperations.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
