// Added for the WPF program's core (WelvoRix.Core): the engine callbacks the registration and call
// code binds its IRegistrationControl/ICallControl methods to, and the message callback set.
using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Cdecl matches the engine's calling convention; a delegate handed to the engine must stay
/// referenced from managed code while the engine may call it, or the garbage collector can reclaim
/// it.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void RegisterCallback(int profile, int code);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void SetPushProfile(int real, int pp);

/// <summary>
/// The text arguments arrive as raw IntPtr pointers, so the handler must convert them to strings
/// itself.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void UpdateCallerIdCallback(IntPtr remoteAor, IntPtr remoteUser, IntPtr displayName, int profile, int callId);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void ReferReceivedCallback(IntPtr remoteAor, IntPtr remoteUser, IntPtr displayName, int callId, int profile, int origCallId);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void MissedCallNotificationCallback(IntPtr callIdTag, int profile);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void MessageCallback(int handle, int code);

/// <summary>
/// U1 marshals the flag as a single byte instead of the default four-byte Win32 BOOL.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void ResipTimerDelegate([MarshalAs(UnmanagedType.U1)] bool start);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void LogSipMessageDelegate(IntPtr msg);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void VideoResizeDelegate(int width, int height);

/// <summary>
/// Sequential layout with Pack = 1 lays the fields out in order with no padding; name is passed as
/// a narrow C string and each callback as a native function pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MessageCallbacks
{
    [MarshalAs(UnmanagedType.LPStr)] public string name;
    [MarshalAs(UnmanagedType.FunctionPtr)] public MessageCallback msgSuccess;
    [MarshalAs(UnmanagedType.FunctionPtr)] public MessageCallback msgFail;
}
