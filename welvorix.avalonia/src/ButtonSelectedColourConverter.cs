using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Threading;
using Material.Icons;
using Microsoft.Extensions.Configuration;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Meant to pick a background brush for a selected or unselected button.
/// </summary>
public class ButtonSelectedColourConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool selected && selected)
        {
            // The brush built inside InvokeAsync is discarded, and the binding always receives
            // DoNothing, so the target keeps its current value.
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                return new SolidColorBrush()
                {
                    Color = Color.Parse("#D7D7D7")
                };
            });
            return BindingOperations.DoNothing;
        }
        // Reached for false, null or any non-bool value alike.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            return new SolidColorBrush()
            {
                Color = Color.Parse("#EDEDED")
            };
        });
        return BindingOperations.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
