/*
 * Declares the cdecl entry points of the native "engine" library for SIP signaling, profiles,
 * calls, video rendering, call recording and messaging. CreateEngine returns the engine pointer
 * that every later import takes as its first argument, and DestroyEngine ends the use of that
 * pointer. StartConnection hands the engine its timer, registration, text, message and notify
 * callbacks, and SetCallingCallbacks adds the call-control callbacks. These run from native code,
 * so each delegate passed must stay referenced from managed code for as long as the engine can
 * call it. Profiles are addressed by integer ids and calls by integer call ids.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using WelvoRix.Core;

namespace WelvoRix.Business
{
	internal static class SipEngineNative
	{
	    /// <summary>
	    /// mediacore and deviceModule are raw native pointers of the kinds the media core and
	    /// device module creators return; the log delegate becomes a function pointer, and that
	    /// conversion alone does not keep the delegate alive.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern IntPtr CreateEngine(IntPtr mediacore, IntPtr deviceModule, [MarshalAs(UnmanagedType.FunctionPtr)] LogSipMessageDelegate logfunc, InteropSettings settings);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern void StopSIPConnection(IntPtr ptr);

	    /// <summary>
	    /// The result is marshaled as a one-byte bool (U1) to match a native C++ bool; without it
	    /// the marshaler would read a four-byte Win32 BOOL and could misread the upper bytes.
	    /// </summary>
	    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
	    [return: MarshalAsAttribute(UnmanagedType.U1)]
	    internal static extern bool StartConnection(IntPtr ptr, [MarshalAs(UnmanagedType.FunctionPtr)] ResipTimerDelegate timefunc, Callbacks registercallbacks, [MarshalAs(UnmanagedType.FunctionPtr)] IncomingTextDelegate textfunc, MessageCallbacks msgCallbacks, [MarshalAs(UnmanagedType.FunctionPtr)] IncomingNotifyDelegate notifyfunc);

	    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern void DestroyEngine(IntPtr ptr);
		
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern void ProcessSIPStack(IntPtr ptr);

	    /// <summary>
	    /// AddProfile and RegisterProfile pass the whole InteropProfile, while RemoveProfile and
	    /// UnregisterProfile pass only an integer id.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    [return: MarshalAsAttribute(UnmanagedType.U1)]
	    internal static extern bool AddProfile(IntPtr ptr, InteropProfile p);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern void RemoveProfile(IntPtr ptr, int profileId);

	    /// <summary>
	    /// The address is marshaled as a null-terminated ANSI string (LPStr), so characters outside
	    /// the current code page are not carried over; subscribe is sent as a single byte.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern void SubscribeBusyLamp(IntPtr ptr, InteropProfile p, [MarshalAs(UnmanagedType.LPStr)] string aor, [MarshalAs(UnmanagedType.U1)] bool subscribe);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    [return: MarshalAsAttribute(UnmanagedType.U1)]
	    internal static extern bool RegisterProfile(IntPtr ptr, InteropProfile p);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern void UnregisterProfile(IntPtr ptr, int profile);

	    /// <summary>
	    /// Declared public, but as a member of an internal class it is still reachable only from
	    /// inside this assembly.
	    /// </summary>
	    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetCallingCallbacks(IntPtr ptr, CallCallbacks callcontrolCallbacks);		

		// interrogate the SIP stack.
		[DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern int QuerySipStack(IntPtr ptr, int param);

		[DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern void SetOutgoingProfile(IntPtr ptr, int profile);

		// take one profile out of the Running state without destroying the profile. 
		[DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    internal static extern void UnregisterTerminateProfile(IntPtr ptr, int profile, [MarshalAs(UnmanagedType.U1)] bool stopregister);

	    /// <summary>
	    /// callId is supplied by the caller rather than returned; success comes back as a one-byte
	    /// bool.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    [return: MarshalAsAttribute(UnmanagedType.U1)]
	    public static extern bool MakeNativeOutgoingCall(IntPtr ptr, [MarshalAs(UnmanagedType.LPStr)] string dest, int callId, [MarshalAs(UnmanagedType.U1)] bool useVideo);

	    /// <summary>
	    /// Returns a C# long, which is 64 bits wide, so the native function has to return a 64-bit
	    /// integer for the value to be read correctly.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern long SendSMSMessage(IntPtr ptr, [MarshalAs(UnmanagedType.LPStr)] string dest, int profId, [MarshalAs(UnmanagedType.LPStr)] string text);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void EndCall(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void CancelCall(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void SendProvisionalResponse(IntPtr ptr, int callId, [MarshalAs(UnmanagedType.U1)] bool useVideo);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void AddVideo(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void RemoveVideo(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void HoldCall(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void SendVideoForCall(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool send, int callId);

	    /// <summary>
	    /// videoStats is passed by reference, so the native side receives the address of the
	    /// caller's variable and can write its results there.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void CheckRenderRate(IntPtr ptr, int callId, ref InteropVideoStats videoStats);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void UnHoldCall(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void MergeCall(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void SplitCall(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void AnswerCall(IntPtr ptr, int callId, [MarshalAs(UnmanagedType.U1)] bool acceptVideo);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void ForwardCall(IntPtr ptr, [MarshalAs(UnmanagedType.LPStr)] string dest, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void DeclineCall(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void MuteCall(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool mute, int callId);

	    /// <summary>
	    /// The DTMF character travels as an int, so it is passed as its numeric value rather than
	    /// as a char.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void SendDtmfChar(IntPtr ptr, int callId, int dtmfch, int mode);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void StopDtmf(IntPtr ptr, int callId);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void ResizeRenderView(IntPtr ptr, int width, int height);

	    /// <summary>
	    /// Takes three window handles and a resize callback; the callback becomes a function
	    /// pointer the native renderer may keep, so the managed delegate must stay referenced while
	    /// it can still be called.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void SetRemoteRenderer(IntPtr ptr, int callId, IntPtr remotewindow, int width, int height, IntPtr buttonswindow, IntPtr localwindow, [MarshalAs(UnmanagedType.FunctionPtr)] VideoResizeDelegate  videoResizeFunc);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void SetTaskbarOverlayIcon(IntPtr ptr, IntPtr window, int icon, [MarshalAs(UnmanagedType.LPStr)] string description);

	    /// <summary>
	    /// Same shape as SetRemoteRenderer but without the separate local window handle.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetLocalRenderer(IntPtr ptr, int callId, IntPtr remotewindow, int width, int height, IntPtr buttonswindow, [MarshalAs(UnmanagedType.FunctionPtr)] VideoResizeDelegate  videoResizeFunc);

	    /// <summary>
	    /// StartCallRecording, StopCallRecording and EndCallRecording all return 64-bit values; the
	    /// file name is passed as an ANSI string.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern long StartCallRecording(IntPtr ptr, [MarshalAs(UnmanagedType.LPStr)] string file, int callId);

	    /// <summary>
	    /// endcall is marshaled as a single byte.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern long StopCallRecording(IntPtr ptr, int callId, [MarshalAs(UnmanagedType.U1)] bool endcall);

	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern long EndCallRecording(IntPtr ptr, int callId);

	    /// <summary>
	    /// attended is a one-byte bool; alternate is passed through as a plain int.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void ReferCall(IntPtr ptr, [MarshalAs(UnmanagedType.LPStr)] string dest, int callId, [MarshalAs(UnmanagedType.U1)] bool attended, int alternate);

	    /// <summary>
	    /// Unlike the other call functions, the call id here is a string rather than an int.
	    /// </summary>
	    [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
	    public static extern void SendPushConnect(IntPtr ptr, int profId, [MarshalAs(UnmanagedType.LPStr)] string callId, [MarshalAs(UnmanagedType.LPStr)] string pushuri);
	}
}
