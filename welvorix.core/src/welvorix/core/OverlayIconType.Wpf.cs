// Added for the WPF program's core (WelvoRix.Core): the taskbar overlay icons the registration
// code sets; the engine receives the value as an int.
namespace WelvoRix.Core;

public enum OverlayIconType
{
    kOIT_Reggreen,
    kOIT_Regamber,
    kOIT_Missedcalls,
    kOIT_VoicemailNew,
    kOIT_VoicemailRead
}
