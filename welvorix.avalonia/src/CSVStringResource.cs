using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// A class to fetch strings from resources using the identifier key.
    /// The primary intent is to support core description strings in VMs.
    /// </summary>
    public class CSVStringResource : ICSVStringResource
    {
        /// <summary>
        /// Unlike the sibling resource classes, lookup exceptions propagate to the caller. An
        /// unknown key yields null.
        /// </summary>
        public CSVStringResource()
        {

        }
        public string GetString(string identifier)
        {
            return welvorix.avalonia.Resources.Languages.csvheaders.ResourceManager?.GetString(identifier);
        }
    }
}
