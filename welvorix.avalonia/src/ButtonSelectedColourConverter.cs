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
/// Picks a background brush for a selected or unselected button.
/// </summary>
public class ButtonSelectedColourConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool selected && selected)
        {
            // The brush is built on the UI thread and handed to the binding.
            return Dispatcher.UIThread.Invoke(() =>
            {
                return new SolidColorBrush()
                {
                    Color = Color.Parse("#D7D7D7")
                };
            });
        }
        // Reached for false, null or any non-bool value alike.
        return Dispatcher.UIThread.Invoke(() =>
        {
            return new SolidColorBrush()
            {
                Color = Color.Parse("#EDEDED")
            };
        });
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
