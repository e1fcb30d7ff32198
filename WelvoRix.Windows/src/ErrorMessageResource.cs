using WelvoRix.Core;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Fetches strings from the ErrorMessages resources by identifier key; an unknown key gives null.
    /// </summary>
    public class ErrorMessageResource : IErrorMessageResource
    {
        public string GetString(string identifier)
        {
            return WelvoRix.Windows.Properties.ErrorMessages.ResourceManager.GetString(identifier);
        }
    }
}
