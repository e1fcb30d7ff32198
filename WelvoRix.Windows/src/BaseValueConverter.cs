using System;
using System.Globalization;
using System.Windows.Data;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Base of the WPF value converters: each converter T implements Convert and ConvertBack.
    /// </summary>
    public abstract class BaseValueConverter<T> : IValueConverter where T : class, new()
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
