/*
 * Enables the send button only when the message text has non-whitespace content and the recipient
 * list has at least one entry. Its values are the text, then the recipient collection.
 */
using Avalonia.Data.Converters;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System;
using welvorix.core;

namespace welvorix.avalonia;


public class MessageSendBtnConverter :  IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // While either binding is still unset the result is false, so the button stays disabled
        // until both values arrive.
        if (values[0] is Avalonia.UnsetValueType || values[1] is Avalonia.UnsetValueType)
        {
            return false;
        }

        var txtToCopy = values[0] as string;
        var toList = values[1] as ObservableCollection<TextMessageNumberDetail>;

        if (toList != null && !string.IsNullOrWhiteSpace(txtToCopy) && toList.Count > 0)
        {
            return true;
        }

        return false;
    }


    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
