/*
 * Formats a CallSummary as its display name followed by the number of its call details in
 * parentheses.
 */
using System;
using System.Globalization;
using welvorix.core;


namespace welvorix.avalonia;


public class CallSummaryNameConverter : BaseValueConverter<CallSummaryNameConverter>
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return null;

        var summary = (CallSummary)value;

        // Name wins, then Number, then "Unknown". For example, an empty Name, Number "1001" and
        // three details give "1001 (3)".
        var name = (string.IsNullOrWhiteSpace(summary.Name) ? summary.Number : summary.Name);
        if (string.IsNullOrWhiteSpace(name))
            name = "Unknown";

        return name + " (" + summary.CallDetailList.Count.ToString() + ")";
    }
    public override object ConvertBack(object value, Type targetType,
                object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
