/*
 * Looks up a profile by its int id through the settings service and returns that profile's
 * Username.
 */
using Prism.Ioc;
using WelvoRix.Services.Interfaces;
using System;
using System.Globalization;

namespace WelvoRix.Windows
{
    public class ProfileIdToUsernameConverter : BaseValueConverter<ProfileIdToUsernameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any exception inside is caught and turns into a null result, for example a value
            // that is not an int or reading Username from a null profile.
            try {
                var profileId = (int) value;
                // The settings service is resolved from the container on each call rather than
                // held in a field.
                var settings = ContainerLocator.Container.Resolve<ISettingsService>();
                var prof = settings.GetProfile(profileId);
                return prof.Username;
            }
                catch (Exception)
            {
                return null;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
  
}
