/*
 * Reads one field of the first call in an ObservableCollection<CallCollection>, chosen by the
 * string parameter, and reuses the avatar, visibility and call-state converters to shape it. A
 * null or empty collection, or an unknown parameter, returns DoNothing so the target keeps its
 * value.
 */
using System;
using System.Text;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Material.Icons;
using welvorix.services.interfaces;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using Avalonia.Threading;
using Microsoft.Extensions.Logging.Abstractions;

namespace welvorix.avalonia;
public class CallsNullConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return BindingOperations.DoNothing;
        }
        ObservableCollection<CallCollection> calls = (ObservableCollection<CallCollection>)value;
        if (calls.Count == 0)
        {
            return BindingOperations.DoNothing;
        }

        // "Count" is answered before any element is accessed, so it is the only parameter that
        // needs no first CallList entry.
        if ((parameter as string) == "Count")
        {
            return calls.Count;
        }

        if ((parameter as string) == "AvatarName")
        {
            // This and the following parameters read calls[0].CallList[0], so the first
            // collection's CallList must hold at least one call or the indexer throws.
            return new AvatarInitialsTextConverter().Convert(calls[0].CallList[0].calledPartyString!, typeof(object), null!, culture);
        }

        if ((parameter as string) == "AvatarImage")
        {
            return new ContactIdToImageConverter().Convert(calls[0].CallList[0].contactId, typeof(object), "CalledPartyImage", culture);
        }

        if ((parameter as string) == "AvatarImageVisibility")
        {
            return new ContactIdVisibilityConverter().Convert(calls[0].CallList[0].contactId, typeof(object), "CalledPartyImage", culture);
        }

        if ((parameter as string) == "AvatarLabelVisibility")
        {
            return new ContactIdVisibilityConverter().Convert(calls[0].CallList[0].contactId, typeof(object), "CalledPartyInitials", culture);
        }

        if ((parameter as string) == "AvatarPathIconVisibility")
        {
            // The array order, contact id then called-party text, is the order
            // ContactIdIconVisibilityConverter receives as its multi-binding values.
            var objs = new object[]
            {
                calls[0].CallList[0].contactId,
                calls[0].CallList[0].calledPartyString!
            };
            return new ContactIdIconVisibilityConverter().Convert(objs, typeof(object), null, culture);
        }

        if ((parameter as string) == "CalledPartyString")
        {
            return calls[0].CallList[0].calledPartyString;
        }

        if ((parameter as string) == "CallState")
        {
            var cc = calls[0];
            // Passed in the order CallStateConverter expects from its bindings, state first and
            // account name second, giving "<state text>: <account>".
            object[] objs = [cc.State, cc.AccountName];
            return new CallStateConverter().Convert(objs, typeof(object), null, culture);
        }

        if ((parameter as string) == "TimeString")
        {
            return calls[0].inCallTimeString;
        }

        return BindingOperations.DoNothing;

    }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
