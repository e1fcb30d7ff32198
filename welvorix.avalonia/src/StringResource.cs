using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// A class to fetch strings from resources using the identifier key.
    /// The primary intent is to support core description strings in VMs.
    /// </summary>
    public class StringResource : IStringResource
    {
        /// <summary>
        /// A resource lookup for a key that isn't found returns null.
        /// </summary>
        public StringResource()
        {

        }
        public string GetString(string identifier)
        {
            try
            {
                // Exceptions from the lookup are swallowed and also yield null, so callers must
                // handle null.
                return welvorix.avalonia.Resources.Languages.AppResources.ResourceManager.GetString(identifier);
            }
            catch (System.Exception)
            {
                // Lookup failures fall back to null
                return null;
            }
        }
    }
}
