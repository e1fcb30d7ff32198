using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Delegate that defines the signature for invalidating subscriptions
/// for BLF, mainly as an error callback if subscription fails.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void IncomingBLFError(IntPtr user, int statusCode);
