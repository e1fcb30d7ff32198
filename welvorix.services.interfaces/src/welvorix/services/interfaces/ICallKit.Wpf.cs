// Added for the WPF program's interfaces (WelvoRix.Services.Interfaces): the system call
// integration the call state machine reports calls to, with the members its callers use.
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces;

public interface ICallKit
{
    void SetActive(CallDisplayInfo info);
    void SetDisconnected(CallDisplayInfo info, DisconnectReason reason);
    bool CheckAccountEnabled();
    void StartIncomingCall(CallDisplayInfo info, string remote);
}
