/*
 * Maps a collection of BLFInfo entries to a solid brush by the State of its first entry. Ringing,
 * Idle and Talking each get their own colour, and every other case gets one shared fallback brush.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;


namespace welvorix.avalonia;

public class BusyLampStateToColor : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value != null)
        {
            // A non-null value that is not an ObservableCollection<BLFInfo> makes this cast throw
            // InvalidCastException. Only the first entry is examined, so later entries never
            // affect the colour.
            ObservableCollection<BLFInfo>? blinfo = (ObservableCollection<BLFInfo>?)value;
            BLFInfo? info = blinfo.FirstOrDefault();
            if (info == null)
            {
                return new SolidColorBrush(Color.Parse("#B2BEB5"), 1);
            }

            switch (info.State)
            {
                case BLFState.Error:
                    return new SolidColorBrush(Color.Parse("#B2BEB5"), 1);

                case BLFState.Ringing:
                    return new SolidColorBrush(Color.Parse("#FF5733"), 1);

                case BLFState.Idle:
                    return new SolidColorBrush(Color.Parse("#00FF00"), 1);

                case BLFState.Talking:
                    return new SolidColorBrush(Color.Parse("#FF0000"), 1);

                default:
                    return new SolidColorBrush(Color.Parse("#B2BEB5"), 1);
            }
        }
        else
        {
            // A null binding value gets the same fallback brush as an empty collection, Error or
            // any unlisted state.
            return new SolidColorBrush(Color.Parse("#B2BEB5"), 1);
        }
    }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
