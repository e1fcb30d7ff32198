/*
 * Resolves an icon key into a path geometry from the application resources for the current theme
 * variant. It falls back to the globe icon when the key is blank or doesn't resolve to a geometry.
 * It returns null when there is no resource host or neither lookup finds a geometry.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace welvorix.avalonia
{
    public class IconResourceConverter : IValueConverter
    {
        /// <summary>
        /// Used both for blank keys and as a second lookup when the requested key fails.
        /// </summary>
        private const string FallbackIconKey = "globe_regular";

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var iconKey = value as string;
            if (string.IsNullOrWhiteSpace(iconKey))
            {
                iconKey = FallbackIconKey;
            }

            if (Application.Current is not IResourceHost host)
                return null;

            // Get the current resolved theme variant from the application
            var themeVariant = Application.Current!.ActualThemeVariant;

            // A resource found under the key but of another type counts as a miss.
            if (host.TryFindResource(iconKey, themeVariant, out var resource) &&
                resource is StreamGeometry geometry)
            {
                return geometry;
            }

            if (host.TryFindResource(FallbackIconKey, themeVariant, out resource) &&
                resource is StreamGeometry fallbackGeometry)
            {
                return fallbackGeometry;
            }

            return null;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
