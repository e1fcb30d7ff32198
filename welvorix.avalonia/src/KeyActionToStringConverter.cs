/*
 * Maps a key action name, bound as a string, to its localised label from the string resource. Most
 * actions use a resource key that differs from the action name. Unknown names leave the target
 * unchanged.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using System;
using System.Globalization;
using System.Text;

namespace welvorix.avalonia
{
    public class KeyActionToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // The resource is resolved before the value is checked, so even unknown inputs need
            // the container ready.
            var stringRes = ContainerLocator.Container.Resolve<IStringResource>();

            // The cast throws for a non-string value. A null value matches no name and falls
            // through to DoNothing.
            if ((string)value! == "AnswerCall")
                return stringRes.GetString("Answer");
            else if ((string)value! == "DeclineCall")
                return stringRes.GetString("Decline");
            else if ((string)value! == "EndCallOp")
                return stringRes.GetString("EndCallOp");
            else if ((string)value! == "MuteUnmute")
                return stringRes.GetString("MuteOrUnmute");
            else if ((string)value! == "MuteSpeaker")
                return stringRes.GetString("MuteSpeaker");
            else if ((string)value! == "LaunchAccounts")
                return stringRes.GetString("Accounts");

            // For example, "Hold" matches none of the names and leaves the bound label as it was.
            return BindingOperations.DoNothing;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
