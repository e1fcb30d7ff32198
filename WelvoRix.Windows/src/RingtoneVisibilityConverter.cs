/*
 * Returns Collapsed when the bound string is null or empty, and Visible otherwise.
 */
using System;
using System.Globalization;
using System.Windows;

namespace WelvoRix.Windows
{
    public class RingtoneVisibilityConverter : BaseValueConverter<RingtoneVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var phoneNumAssociated = (string)value;
            // A string of only spaces is not empty here and gives Visible; a non-string value
            // makes the cast above throw.
            if (phoneNumAssociated == null || phoneNumAssociated == "")
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
