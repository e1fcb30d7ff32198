/*
 * Initialises the macOS app delegate and sets the app's original icon.
 */
namespace welvorix.services.interfaces
{
    public interface IMacOSUtils
    {
        void InitAppDelegate();
        void SetOriginalIcon();
    }
}
