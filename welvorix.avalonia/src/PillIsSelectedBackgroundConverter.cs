/*
 * Picks a pill's background brush from a bool. True gives the application's BrandColour brush when
 * the application resources hold one as a SolidColorBrush, or a fixed fallback otherwise. Any
 * other value gives a fixed unselected brush.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace welvorix.avalonia;

public class PillIsSelectedBackgroundConverter : IValueConverter
{
    private static readonly SolidColorBrush FallbackBrush = new SolidColorBrush(Color.Parse("#52529f"));
    private static readonly SolidColorBrush UnselectedBrush = new SolidColorBrush(Color.Parse("#F5F5F5"));
    
    private static SolidColorBrush GetSelectedBrush()
    {
        // The lookup passes a null theme variant. A missing application, a missing key or a
        // resource of another brush type all fall through to FallbackBrush.
        if (Avalonia.Application.Current?.Resources.TryGetResource("BrandColour", null, out var resource) == true
            && resource is SolidColorBrush brush)
        {
            return brush;
        }

        return FallbackBrush;
    }
    
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isSelected && isSelected)
            return GetSelectedBrush();  // re-evaluated each time, picks up theme changes
        return UnselectedBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
