/*
 * Turns a call display state into a boolean that is true outside the incoming-call state. The
 * "Empty" parameter inverts it, so a second element can be true only during an incoming call.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using System;
using System.Globalization;

namespace welvorix.avalonia
{
    public class IncomingCallState : IValueConverter
    {
        // Optional logging hook to capture resolved converter output
        public static Action<string>? ConvertLogger;

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value != null)
            {
                CallDisplayState state = (CallDisplayState)value;

                // For example, INCOMINGCALL with "Empty" gives true and without a parameter gives
                // false. Any other state gives the opposite.
                bool retVal = state == CallDisplayState.INCOMINGCALL
                    ? ((parameter as string) == "Empty" ? true : false)
                    : ((parameter as string) == "Empty" ? false : true);

                ConvertLogger?.Invoke($"[IncomingCallState.Convert] state={state} param={parameter} → {retVal}");

                return retVal;
            }

            // A null state leaves the target unchanged.
            return BindingOperations.DoNothing;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
