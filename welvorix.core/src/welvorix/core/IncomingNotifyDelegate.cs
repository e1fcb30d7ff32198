using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Delegate for notifying the SipStackManager of incoming voicemail
/// notification indicates that there is an update to the
/// voicemail server on the other side. In this event the
/// new messages, voice mail server uri, profile ( because voicemail
/// message waiting status are tracked on a per account basis),
/// and whether to show the mail icon
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void IncomingNotifyDelegate([MarshalAs(UnmanagedType.U1)] bool showMail, IntPtr newmsg, IntPtr oldmsg, IntPtr vmuri, int profile);
