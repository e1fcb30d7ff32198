/*
 * Picks a background brush from a bool: false gets the brush parsed from "#008000", and true the
 * one parsed from "#00BFFF".
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace WelvoRix.Windows
{
    public class SentByMeToBackgroundConverter : BaseValueConverter<SentByMeToBackgroundConverter>
    {



        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            // A null or non-bool value makes the unboxing cast throw; a new BrushConverter and
            // brush are built on each call.
            if ((bool)value == false)
            {
                return (SolidColorBrush)(new BrushConverter().ConvertFrom("#008000"));
            }
            else
            
              return  (SolidColorBrush)(new BrushConverter().ConvertFrom("#00BFFF"));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
