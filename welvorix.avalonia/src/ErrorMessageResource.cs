using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// A class to fetch strings from resources using the identifier key.
    /// The primary intent is to support core description strings in VMs.
    /// </summary>
    public class ErrorMessageResource : IErrorMessageResource
    {
        /// <summary>
        /// Resolves error-message strings by key. An unknown key yields null.
        /// </summary>
        public ErrorMessageResource()
        {

        }
        public string GetString(string identifier)
        {
            try
            {
                // Lookup exceptions are swallowed and yield null, the same as an unknown key.
                return welvorix.avalonia.Resources.Languages.ErrorMessages.ResourceManager?.GetString(identifier);
            }
            catch (System.Exception)
            {
                // Lookup failures (exceptions) fall back to null
                return null;
            }
        }
    }
}
