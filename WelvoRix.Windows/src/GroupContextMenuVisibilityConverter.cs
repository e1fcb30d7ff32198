/*
 * Maps a Guid to Collapsed when it equals PersonGroup.NoGroupGuid, and to Visible for any other
 * Guid.
 */
using WelvoRix.Core;
using System;
using System.Globalization;
using System.Windows;

namespace WelvoRix.Windows
{
    public class GroupContextMenuVisibilityConverter : BaseValueConverter<GroupContextMenuVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-Guid value skips the test and returns null instead of a Visibility.
            if (value is Guid)
            {

                return ((Guid)value == PersonGroup.NoGroupGuid)? Visibility.Collapsed : Visibility.Visible ;

            }
            else
                return null;


        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
