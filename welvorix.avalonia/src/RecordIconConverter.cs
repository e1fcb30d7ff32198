/*
 * Answers one of three yes/no questions, chosen by the string parameter. "Detail" asks whether a
 * CallDetail has a recording file that exists on disk, "Summary" whether any call in a CallSummary
 * was recorded, and "MissedCall" whether any was missed.
 */
using System;
using System.Globalization;
using System.IO;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System.Linq;
using welvorix.core;


namespace welvorix.avalonia
{
    public class RecordIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var paramString = parameter as string;

                if (paramString == "Detail")
                {
                    var item = (CallDetail)value;
                    // Both conditions must hold, so a file that exists but is not flagged as
                    // recorded still yields false.
                    if (File.Exists(item.recordFileName) && item.recordFile == true)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                if (paramString == "Summary")
                {
                    var item = (CallSummary)value;
                    // Unlike Detail, this checks only the recordFile flag and not whether the file
                    // still exists.
                    return item.CallDetailList.FirstOrDefault(c => c.recordFile == true) != null;
                }
                
                if (paramString == "MissedCall")
                {
                    var item = (CallSummary)value;
                    return item.CallDetailList.FirstOrDefault(c => c.callType == CallType.MISSED) != null;
                }
                
                // Unknown parameters and null values return DoNothing, leaving the target property
                // unchanged.
                return BindingOperations.DoNothing;
                
            }
            return BindingOperations.DoNothing;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            BindingOperations.DoNothing;
    }
}
