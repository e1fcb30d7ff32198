using WelvoRix.Core;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Fetches strings from the csvheaders resources by identifier key; an unknown key gives null.
    /// </summary>
    public class CSVStringResource : ICSVStringResource
    {
        public string GetString(string identifier)
        {
            return WelvoRix.Windows.Properties.csvheaders.ResourceManager.GetString(identifier);
        }
    }
}
