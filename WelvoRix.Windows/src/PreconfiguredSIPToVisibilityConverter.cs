/*
 * Returns Visible or Collapsed for the field named by the converter parameter, depending on which
 * PreconfiguredSIPs member the bound int value equals.
 */
using WelvoRix.Core;
using System;
using System.Globalization;
using System.Windows;

namespace WelvoRix.Windows
{
    public class PreconfiguredSIPToVisibilityConverter : BaseValueConverter<PreconfiguredSIPToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string and the value an int; other types make these casts
            // throw.
            var param = (string)parameter;
            var preconfiguredSIPs = (int)value;


            // "Auth" is Visible for exactly two enum members and Collapsed for all others.
            if (param == "Auth")
            {
                if (preconfiguredSIPs == (int)PreconfiguredSIPs.Office365 || preconfiguredSIPs == (int)PreconfiguredSIPs.Microsoft365)
                {

                    return Visibility.Visible;

                }
                else
                    return Visibility.Collapsed;
            }
            // "Subdomain" is Visible for a different pair of members, one of which is shared with
            // the Auth case.
            if (param == "Subdomain")
            {
                if (preconfiguredSIPs == (int)PreconfiguredSIPs.Microsoft365 || preconfiguredSIPs == (int)PreconfiguredSIPs.Zoom)
                {
                    return Visibility.Visible;
                }
                else
                    return Visibility.Collapsed;
            }

                // Any other parameter, including null, gives Collapsed.
                return Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
