using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// This definition must match the definition of this callback writted in C as
/// found in file CallbackInfoForInterop.c line 296.
/// This callback is invoked when the application should generate an
/// incoming call alert.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void IncomingCallReceivedCallback(IntPtr remoteAor, IntPtr remoteUser, IntPtr displayName, int profile, int callId, [MarshalAs(UnmanagedType.U1)] bool pushcall, IntPtr callIdtag, [MarshalAs(UnmanagedType.U1)] bool useVideo);
