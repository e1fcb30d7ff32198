/*
 * Decides whether a contact action button applies, from three bindings: a contact, the current
 * call mode details and a pass-through value. The XAML parameter names the action. Voice, Transfer
 * and Forwarding are derived from the call mode. Video and Message return the third binding
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class ContactActionButton : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // If any binding is still unset, the target is left as it is.
            if (values.Any(x => x is UnsetValueType))
            {
                return BindingOperations.DoNothing;
            }
            // Both the contact and the call mode binding must be non-null. Otherwise the target
            // keeps its current value instead of being forced to false.
            if (values[0] != null && values[1] != null)
            {
                var container = Prism.Ioc.ContainerLocator.Container;
                var contacts = container.Resolve<IContactsService>();
                var settings = container.Resolve<IStringResource>();
                // Only a PersonModel contact can enable an action. Any other object in the first
                // binding yields false.
                if (values[0] is PersonModel)
                {
                    var model = values[0] as PersonModel;
                    // The contact needs a detail flagged as primary. A contact whose details have
                    // no primary entry gets false for every action.
                    var detail =  model.ContactDetails.FirstOrDefault(x => x.PrimaryDetail == true); ;
                    if ( detail != null  )
                    {
                        // now do action conversion
                        switch (parameter)
                        {
                            // The Voice action is available while the mode is CONNECTED or CALL.
                            // For example, a mode of TRANSFER returns false here.
                            case "Voice":
                                if (values[1] is CallModeDetails)
                                {
                                    CallModeDetails details = (CallModeDetails)values[1];
                                    return details.Mode == CallMode.CONNECTED || details.Mode == CallMode.CALL;
                                }
                                else
                                    return false;
                            // Transfer is true only in TRANSFER mode, so this button state is the
                            // reverse of the Voice state in that mode.
                            case "Transfer":
                                if (values[1] is CallModeDetails)
                                {
                                    CallModeDetails details = (CallModeDetails)values[1];
                                    return details.Mode == CallMode.TRANSFER;
                                }
                                else
                                    return false;
                            // Forwarding is true only in FORWARDING mode.
                            case "Forwarding":
                                if (values[1] is CallModeDetails)
                                {
                                    CallModeDetails details = (CallModeDetails)values[1];
                                    return details.Mode == CallMode.FORWARDING;
                                }
                                else
                                    return false;
                            // Video and Message hand back the third binding as it is. That means
                            // the binding list must have at least three entries whenever these
                            // parameters are used.
                            case "Video":
                                return values[2];
                            case "Message":
                                return values[2];
                        }
                        // A parameter that matches none of the cases yields false.
                        return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            // Reached when the contact or the call mode binding is null.
            return BindingOperations.DoNothing;
        }

        public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
