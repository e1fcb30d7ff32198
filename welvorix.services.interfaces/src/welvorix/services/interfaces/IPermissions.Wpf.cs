// Added for the WPF program's interfaces (WelvoRix.Services.Interfaces): the microphone and
// camera permission checks MakeCall runs before a call.
namespace WelvoRix.Services.Interfaces;

public interface IPermissions
{
    bool GetMicPermissonStatus();
    bool GetCameraPermissonStatus();
    void ShowPermissionsSettings();
}
