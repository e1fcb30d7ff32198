using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace welvorix.avalonia;

/// <summary>
/// Text colour of a group pill: white on the brand background when selected, dark otherwise.
/// </summary>
public class PillIsSelectedForegroundConverter : IValueConverter
{
    private static readonly SolidColorBrush SelectedBrush = new SolidColorBrush(Colors.White);
    private static readonly SolidColorBrush UnselectedBrush = new SolidColorBrush(Color.Parse("#333333"));

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is bool isSelected && isSelected ? SelectedBrush : UnselectedBrush;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
