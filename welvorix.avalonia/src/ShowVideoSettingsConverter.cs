/*
 * Decides from two bools, account checked and video checked, whether video settings show. The
 * result is true unless the account is checked and video is not.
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
    public class ShowVideoSettingsConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is UnsetValueType) && !(values[1] is UnsetValueType) && values[0] != null)
            {
                // An unchecked account gives true whatever the video value, and a checked account
                // gives the video value. If either value is not a bool, DoNothing is returned.
                if (values[0] is bool accountChecked && values[1] is bool videoChecked)
                    return (!accountChecked || videoChecked);
            }

            return BindingOperations.DoNothing;
        }

        public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
