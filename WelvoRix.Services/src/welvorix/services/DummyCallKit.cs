// Added for the WPF program's services (WelvoRix.Services): the call integration MakeCall and the
// call state machine report to, written from the desktop program's DummyCallKit (welvorix.avalonia); Windows
// has none, so it does nothing.
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Services
{
    public class DummyCallKit : ICallKit
    {
        public void SetActive(CallDisplayInfo info)
        {
        }

        public void SetDisconnected(CallDisplayInfo info, DisconnectReason reason)
        {
        }

        /// <summary>
        /// As on the desktop program: no system call account, so always false.
        /// </summary>
        public bool CheckAccountEnabled()
        {
            return false;
        }

        public void StartIncomingCall(CallDisplayInfo info, string remote)
        {
        }
    }
}
