using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Delegate for notifying the SipStackManager of incoming text messages.
/// The message is identified by a handle, and its details are passed
/// in an InteropTextMessageInfo structure together with the profile
/// it was received on.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void IncomingTextDelegate(int handle, IntPtr info, int profile);
