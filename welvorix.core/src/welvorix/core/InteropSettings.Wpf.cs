// Added for the WPF program's core (WelvoRix.Core): the engine settings
// (RegistrationControl.InitialiseSettings fills them); field order and types follow the engine's
// packed settings struct.
using System.Runtime.InteropServices;

namespace WelvoRix.Core;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct InteropSettings
{
    [MarshalAs(UnmanagedType.LPStr)] public string dns1, dns2, useragent;
    [MarshalAs(UnmanagedType.U1)] public bool forwardEnable;
    [MarshalAs(UnmanagedType.LPStr)] public string forwardNumber;
    [MarshalAs(UnmanagedType.U1)] public bool verifytls, IPV6;
    public int sipport, defaultProfile, videoQuality;
    [MarshalAs(UnmanagedType.U1)] public bool videoEnable;
    [MarshalAs(UnmanagedType.LPStr)] public string remoteip;
    [MarshalAs(UnmanagedType.U1)] public bool enableSipLog;
}
