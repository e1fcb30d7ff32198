using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// This callback is invoked when a forked call is received, passing
/// the existing call and the call related to it.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void ForkedCallReceivedCallback(int existingCall, int relatedCall);
