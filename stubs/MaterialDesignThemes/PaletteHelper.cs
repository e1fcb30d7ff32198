// Stands in for MaterialDesignThemes' PaletteHelper and ITheme: the theme's primary and secondary colours,
// kept as the application resources "PrimaryHueMidBrush" and "SecondaryHueMidBrush".
using System.Windows;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public interface ITheme
    {
        Color PrimaryMid { get; }
        Color SecondaryMid { get; }
        void SetPrimaryColor(Color color);
        void SetSecondaryColor(Color color);
    }

    internal class Theme : ITheme
    {
        public Color PrimaryMid { get; private set; }
        public Color SecondaryMid { get; private set; }
        public void SetPrimaryColor(Color color) => PrimaryMid = color;
        public void SetSecondaryColor(Color color) => SecondaryMid = color;
    }

    public class PaletteHelper
    {
        private const string PrimaryKey = "PrimaryHueMidBrush";
        private const string SecondaryKey = "SecondaryHueMidBrush";

        /// <summary>The colours the application shows now (black where none is set).</summary>
        public ITheme GetTheme()
        {
            var theme = new Theme();
            theme.SetPrimaryColor(ColorOf(PrimaryKey));
            theme.SetSecondaryColor(ColorOf(SecondaryKey));
            return theme;
        }

        /// <summary>Puts the theme's colours into the application's resources.</summary>
        public void SetTheme(ITheme theme)
        {
            var resources = Application.Current.Resources;
            resources[PrimaryKey] = new SolidColorBrush(theme.PrimaryMid);
            resources[SecondaryKey] = new SolidColorBrush(theme.SecondaryMid);
        }

        private static Color ColorOf(string key)
            => Application.Current?.Resources[key] is SolidColorBrush brush ? brush.Color : Colors.Black;
    }
}
