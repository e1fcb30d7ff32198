/*
 * Declares the callback shapes that native SIP code calls into. MessageCallbacks packs a name and
 * two function pointers into one struct, and the standalone cdecl delegate types below are passed
 * to native code as raw function pointers. Native code holds only that pointer, so managed code
 * must keep each delegate object referenced for as long as native code may call it. Otherwise the
 * garbage collector can reclaim it.
 */
using System;
using System.Runtime.InteropServices;

namespace welvorix.core;

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct MessageCallbacks
	{
		[MarshalAs(UnmanagedType.LPStr)] public string name;
		[MarshalAs(UnmanagedType.FunctionPtr)] public MessageCallback msgSuccess;
		[MarshalAs(UnmanagedType.FunctionPtr)] public MessageCallback msgFail;
	}

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void MessageCallback(int handle, int code);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void RegisterCallback(int profile, int code);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void UpdateCallerIdCallback(IntPtr remoteAor, IntPtr remoteUser, IntPtr displayName, int profile, int callId);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void ReferReceivedCallback(IntPtr remoteAor, IntPtr remoteUser, IntPtr displayName, int callId, int profile, int origcallId);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void LogSipMessageDelegate(IntPtr msg);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void SetPushProfile(int real, int pp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void PushConnectSuccess();

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void PushConnectFailure();

	/// <summary>
	/// U1 marshals start as a one-byte bool instead of the default four-byte BOOL, so the native
	/// parameter must also be a one-byte bool.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void ResipTimerDelegate([MarshalAs(UnmanagedType.U1)] bool start);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void MissedCallNotificationCallback(IntPtr callIdTag, int profile);
