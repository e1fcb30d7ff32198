/*
 * Turns a registration display state into a status brush for the view. It keeps only two outcomes
 * and works one way, since ConvertBack leaves the source unchanged.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using welvorix.core;
using SolidColorBrush = Avalonia.Media.SolidColorBrush;

namespace welvorix.avalonia
{
    /// <summary>
    /// Green for Registered or MultipleInstancesRegistered, red for every other state.
    /// </summary>
    public class RegistrationDisplayStateToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-state value is treated as InProgress, so it shows red.
            var state = value is RegistrationDisplayState ? (RegistrationDisplayState)value : 
                RegistrationDisplayState.REGISTERING;
            
            // Only these two states give green, and any other value, including REGISTERING, takes
            // the else branch.
            if (state == RegistrationDisplayState.REGISTERED || state == RegistrationDisplayState.MULTIPLE_INSTANCES_REGISTERED)
            {
                // The object initializer sets Color on a new mutable brush on each call, so bound
                // elements never share a brush.
                return new SolidColorBrush { Color = Avalonia.Media.Color.Parse("#43A047") };
            }
            else
            {
                return new SolidColorBrush { Color = Avalonia.Media.Color.Parse("#FF0000") };
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BindingOperations.DoNothing;
    }
}
