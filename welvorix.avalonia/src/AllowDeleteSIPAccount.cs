/*
 * Decides whether a bound Config allows deletion by returning the negation of an
 * external-provisioning flag. The flag comes from the app-wide settings when the session cloud
 * type is "Whitelabel", and from the Config itself otherwise. Values that are not a Config leave
 * the target unchanged.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Globalization;
using System.Reflection.Metadata;

namespace welvorix.avalonia
{
    public class AllowDeleteSIPAccount : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Config)
            {
                // Settings are resolved from the Prism container on each conversion, so the
                // container must be set up before these bindings are evaluated.
                var appConfig = ContainerLocator.Container.Resolve<ISettingsService>();
                var sct = appConfig.AppConfig().SessionCloudType();

                bool isExternalProvisioned;

                if (sct == "Whitelabel")
                {
                    isExternalProvisioned = appConfig.AppConfig().ExternalProvisioning();
                }
                else
                {
                    Config config = (Config)value;
                    isExternalProvisioned = config.externalProvisioning;
                }
                return !isExternalProvisioned;
            }
            else
            {
                return BindingOperations.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
