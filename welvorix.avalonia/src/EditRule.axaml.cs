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
    /// True when the text is filled in (the views enable a Save or Add button with it); non-string
    /// values, including null, count as blank.
    /// </summary>
    public class IsNullOrWhiteSpaceConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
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
            // The views bind one value: whether the rule name is filled in.
            if (values is not null && values.Count == 1)
                return values[0] is true;

            // Otherwise fewer than two values, or a null list, always yields false.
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
