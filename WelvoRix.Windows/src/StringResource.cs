using WelvoRix.Core;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Fetches strings from the Resources resources by identifier key; an unknown key gives null.
    /// </summary>
    public class StringResource : IStringResource
    {
        public string GetString(string identifier)
        {
            return WelvoRix.Windows.Properties.Resources.ResourceManager.GetString(identifier);
        }
    }
}
