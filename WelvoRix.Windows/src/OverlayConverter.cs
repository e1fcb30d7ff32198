/*
 * Maps a bound AccountInfo to a relative image path for an overlay icon, working in one direction
 * only.
 */
using System;
using System.Globalization;
using WelvoRix.Core;

namespace WelvoRix.Windows
{
    /// <summary>
    /// The voicemail icon takes priority whenever voicemail is available. Otherwise the icon
    /// follows the registration state, and a null account shows the close icon.
    /// </summary>
    public class OverlayConverter : BaseValueConverter<OverlayConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is a direct cast, so a non-null value of any other type throws
            // InvalidCastException instead of showing the close icon.
            AccountInfo account = (AccountInfo)value;
            if(account != null)
            {
                // A null voicemail_info is handled like unavailable voicemail: both branches fall
                // through to the same REGISTERED check, so any state other than REGISTERED gives
                // the close icon.
                if (account.voicemail_info != null)
                {
                    if (account.voicemail_info.available)
                            return "../Images/voicemail32.png";
                    else
                        if (account.state == RegistrationDisplayState.REGISTERED)
                        return "../Images/check.png";
                    else
                        return "../Images/close.png";
                }
                else
                    if (account.state == RegistrationDisplayState.REGISTERED)
                    return "../Images/check.png";
                else
                    return "../Images/close.png";
            }
            else
                return "../Images/close.png";


        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so bindings using this converter must not push values back
            // to the source.
            throw new NotSupportedException();
        }
    }
}
