/*
 * Contract for the host activity: a native handle, dialogs, load and service status, incoming call
 * display, call integration, an asynchronous device token, and keyboard dismissal.
 */
using System.Threading.Tasks;

namespace WelvoRix.Services.Interfaces
{
    public interface IMainActivityProvider
    {

        nint GetHandle();
        void ShowDialog(string message);

        bool IsActivityLoaded();

        bool IsServiceRunning();

        void ShowCallIncomingCall(string remote, int callID);

        void EnableCallIntegration();

        Task<string> GetDeviceTokenAsync();
        void DismissKeyboard();
    }
}
