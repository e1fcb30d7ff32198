/*
 * Abstract IValueConverter base whose subclasses pass their own type as T. T must be a class with
 * a public parameterless constructor, and both conversion methods are left to subclasses.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace welvorix.avalonia
{
    public abstract class BaseValueConverter<T> : IValueConverter where T : class, new()
    {
        public abstract object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture);

        public abstract object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
}
