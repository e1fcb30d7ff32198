using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Delegate definition for the function that is invoked to clear a
/// missed call for the given call id tag and profile. This callback
/// is registered in the ClearMissedCall field of CallCallbacks.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void ClearMissedCallCallback(IntPtr callIdTag, int profile);
