/*
 * Produces the header caller text for a call view from a bound collection of calls. The text is a
 * localized "Conference" label when there are several calls, or the called party's text when there
 * is one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Prism.Ioc;
using welvorix.core;
using Avalonia.Data.Converters;

namespace welvorix.avalonia
{
    public class ConferenceCallerIdConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // If any binding has not yet produced a value, DoNothing leaves the target's current
            // text as it is instead of clearing it.
            if (values.Any(x => x is UnsetValueType))
            {
                return BindingOperations.DoNothing;
            }
            // The first binding must be an ObservableCollection<CallDisplayInfo>. Any other type
            // gives null here and falls through to DoNothing.
            var calls = values[0] as ObservableCollection<CallDisplayInfo>;
            if (calls != null)
            {
                // Two or more calls are shown as one conference label, resolved from the localized
                // string resource. A single call shows its calledPartyString. An empty collection
                // changes nothing.
                if (calls.Count > 1)
                    return Prism.Ioc.ContainerLocator.Container.Resolve<IStringResource>().GetString("Conference");
                else if (calls.Count == 1)
                    return calls[0].calledPartyString;
            }
            return BindingOperations.DoNothing;
        }

        /// <summary>
        /// The binding is one-way, so nothing is converted back.
        /// </summary>
        public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
