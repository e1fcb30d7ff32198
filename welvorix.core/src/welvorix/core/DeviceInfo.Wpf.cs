// Added for the WPF program's core (WelvoRix.Core): the device-name types ISipControl's
// per-platform overloads fill in; the settings service lists the Windows devices by them.
namespace WelvoRix.Core;

public struct MacOSDeviceInfo
{
}

public struct WindowsDeviceInfo
{
    public string DeviceName;
    public string UniqueId;
}
