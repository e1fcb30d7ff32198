/*
 * Maps a CallDisplayState to a bool that shows the call panel for calling, established, held and
 * inactive calls and hides it otherwise.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using Material.Icons;

namespace welvorix.avalonia;

public class CallPanelStateVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value != null)
        {
            string param = ((string)parameter);
            // A value of an unrelated type makes this cast throw InvalidCastException.
            CallDisplayState callState = ((CallDisplayState)value);

            // Alerting, incoming and ended calls return false, as does any state not listed here,
            // such as RESUMECALL.
            switch(callState)
            {
                case CallDisplayState.CALLING:
                    return true;

                case CallDisplayState.ALERTING:
                    return false;

                case CallDisplayState.INCOMINGCALL:
                    return false;

                case CallDisplayState.ESTABLISHED:
                case CallDisplayState.REMOTEHOLD:
                    return true;


                case CallDisplayState.LOCALHOLD:
                case CallDisplayState.INACTIVE:
                    return true;


                case CallDisplayState.CALL_ENDED:
                    return false;
            }
            return false;
                
        }
        return false;
    }


    public object ConvertBack(object value, Type targetType, 
        object parameter, System.Globalization.CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
