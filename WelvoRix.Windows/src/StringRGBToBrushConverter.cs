/*
 * Builds a SolidColorBrush by parsing the text of the bound value with BrushConverter.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace WelvoRix.Windows
{
    public class StringRGBToBrushConverter : BaseValueConverter<StringRGBToBrushConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // string.Format turns a null value into an empty string and any other object into its
            // ToString text; text that BrushConverter cannot parse is not caught here.
            return (SolidColorBrush)(new BrushConverter().ConvertFrom(string.Format("{0}", value)));


            
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
