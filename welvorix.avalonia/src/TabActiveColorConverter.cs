/*
 * Colours a tab by comparing the bound tab name with the converter parameter: a match gets the
 * application's "BrandColour" brush, or DodgerBlue without it, and a mismatch gets Silver.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace welvorix.avalonia
{
    public class TabActiveColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Null or non-string inputs become empty strings, so two missing values count as a
            // match.
            var current = value as string ?? string.Empty;
            var selected = parameter as string ?? string.Empty;

            if (string.Equals(current, selected, StringComparison.Ordinal))
            {
                // The resource must be an IBrush; a plain Color resource falls through to
                // DodgerBlue.
                if (Application.Current?.Resources.TryGetResource("BrandColour", null, out object? bg) == true
                    && bg is IBrush selectedBrush)
                    return selectedBrush;
                return Brushes.DodgerBlue;
            }

            return Brushes.Silver;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
