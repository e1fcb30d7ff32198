/*
 * Turns a RegistrationDisplayState into a bool that is true for REGISTERED and
 * MULTIPLE_INSTANCES_REGISTERED, and the string parameter "invert" flips it.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia
{
    public class RegistrationDisplayStateToIsRegistered : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-enum value is treated as REGISTERING, so it reads as not registered,
            // or as true when inverted.
            var state = value is RegistrationDisplayState ? (RegistrationDisplayState)value : 
                RegistrationDisplayState.REGISTERING;

            var registered = state == RegistrationDisplayState.REGISTERED ||
                             state == RegistrationDisplayState.MULTIPLE_INSTANCES_REGISTERED;
            
            if (parameter as string == "invert") return !registered;
            
            return registered;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BindingOperations.DoNothing;
    }
}
