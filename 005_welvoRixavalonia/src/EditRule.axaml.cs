using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace welvorix.avalonia
{
    public partial class EditRule : UserControl
    {
        public EditRule()
        {
            InitializeComponent();
        }
    }
        
    /// <summary>
    /// Non-string values, including null, count as blank, so this returns true for them.
    /// </summary>
    public class IsNullOrWhiteSpaceConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value as string);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class SaveDialRuleConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Fewer than two values, or a null list, always yields false.
            if (values is not null && values.Count >= 2) {
                // The name counts as filled only when it holds a non-whitespace string.
                bool rulenamenotempty = !string.IsNullOrWhiteSpace(values[0] as string);
                bool rulednotnull = values[1] is not null;

                return rulenamenotempty && rulednotnull;
            }

            return false;
        }
    }
}
