/*
 * Two converters colour a selection pill by comparing two bound values: when they are the same
 * object, the pill gets the selected background and white text, and otherwise the unselected
 * brushes. A missing or null value counts as unselected.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace welvorix.avalonia;

public class PillSelectedBackgroundConverter : IMultiValueConverter
{
    private static readonly SolidColorBrush FallbackBrush = new(Color.Parse("#52529f"));
    private static readonly SolidColorBrush UnselectedBrush = new(Color.Parse("#F5F5F5"));

    /// <summary>
    /// Looks up the "BrandColour" application resource on every call, so a change to it shows at
    /// the next conversion. Only a SolidColorBrush is accepted; anything else, or no current
    /// application, gives FallbackBrush.
    /// </summary>
    private static SolidColorBrush GetSelectedBrush()
    {
        if (Avalonia.Application.Current?.Resources.TryGetResource("BrandColour", null, out var res) == true
            && res is SolidColorBrush brush)
        {
            return brush;
        }
        return FallbackBrush;
    }

    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Count >= 2 && values[0] != null && values[1] != null)
        {
            if (values[0] != values[1])
                return UnselectedBrush;
            else
                return GetSelectedBrush();
        }

        return UnselectedBrush;
    }
}

public class PillSelectedForegroundConverter : IMultiValueConverter
{
    private static readonly SolidColorBrush SelectedBrush = new(Colors.White);

    private static readonly SolidColorBrush UnselectedBrush = new(Color.Parse("#333333"));

    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // Uses the same test as the background converter, so the text colour and the background
        // always change together.
        if (values.Count >= 2 && values[0] != null && values[1] != null)
        {
            if (values[0] != values[1])
                return UnselectedBrush;
            else
                return SelectedBrush;
        }

        return UnselectedBrush;
    }
}
