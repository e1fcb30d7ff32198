using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Delegate that defines the signature of the delegate invoked in the
/// event of an incoming BLF event. This gets handled by the blf event
/// handler in the telephony service.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void IncomingBLFDelegate(IntPtr state, IntPtr entity, IntPtr remote, IntPtr local, IntPtr domain, IntPtr from);
