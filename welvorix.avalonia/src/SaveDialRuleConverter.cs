/*
 * Passes the first bound bool straight through as the result. Any further bound values are only
 * checked for being unset.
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
    public class SaveDialRuleConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset value in any position, not just the first, blocks the update with
            // DoNothing.
            if (values.Any(x => x is UnsetValueType))
            {
                return BindingOperations.DoNothing;
            }

            // A non-bool first value also returns DoNothing, leaving the target unchanged.
            if (values[0] is bool newRule)
            {
                return (newRule);
            }

            return BindingOperations.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
