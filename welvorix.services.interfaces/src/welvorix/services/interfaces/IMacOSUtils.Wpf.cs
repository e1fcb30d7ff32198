/*
 * Contract for macOS app delegate setup and for restoring the original icon.
 */
namespace WelvoRix.Services.Interfaces
{
    public interface IMacOSUtils
    {
        void InitAppDelegate();

        void SetOriginalIcon();
    }
}
