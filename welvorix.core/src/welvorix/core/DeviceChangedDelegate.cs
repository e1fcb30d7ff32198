using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Called on Windows only. This delegate is invoked by the media stack to
/// notify the calling application that a change has occured in the list
/// of devices being reported.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void DeviceChangedDelegate();
