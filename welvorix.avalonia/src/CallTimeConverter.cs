/*
 * Formats the hours, minutes and seconds of a CallDisplayInfo as an elapsed-time string, dropping
 * the hours part when it is zero.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using CsvHelper;
using welvorix.core;


namespace welvorix.avalonia;
public class CallTimeConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
        if (value != null)
        {
			// A null value leaves the target unchanged; any other non-CallDisplayInfo value throws
			// on this cast.
			CallDisplayInfo info = (CallDisplayInfo)value;
			string time = "";

			// Minutes and seconds are zero-padded to two digits: 0 h, 5 min, 7 s gives "05:07".
			if (info.hours == 0)
			{
				if (info.minutes <= 9)
					time += "0";
				time += info.minutes.ToString();
				time += ":";
				if (info.seconds <= 9)
					time += "0";
				time += info.seconds.ToString();
				return time;
			}
			else
			{
				// Hours are not padded: 1 h, 2 min, 3 s gives "1:02:03".
				time = "";
				time += info.hours.ToString();
				time += ":";
				if (info.minutes <= 9)
					time += "0";
				time += info.minutes.ToString();
				time += ":";
				if (info.seconds <= 9)
					time += "0";
				time += info.seconds.ToString();
				return time;
			}
        }
        return BindingOperations.DoNothing;
	}


	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return BindingOperations.DoNothing;
	}
}
