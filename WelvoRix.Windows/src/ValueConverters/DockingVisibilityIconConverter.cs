/*
 * Maps a boolean binding value to an icon name: true gives "ArrowUpRight" and false gives
 * "ArrowBottomLeft"; converting back is not supported.
 */
using System;
using System.Globalization;

namespace WelvoRix.Windows.ValueConverters
{
    public class DockingVisibilityIconConverter : BaseValueConverter<DockingVisibilityIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws when the bound value is null or not a bool.
            if ((bool)value)
            {
                return "ArrowUpRight";
            }
            else
            {
                return "ArrowBottomLeft";
            }

        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
