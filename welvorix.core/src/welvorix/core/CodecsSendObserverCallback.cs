using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// This delegate definition must match the signature of the C-function used in
/// ssharedconfig.c, line 350. This function gets invoked when a call is set up
/// and the Codec transmitting stream side of the call has been assigned. The
/// list of codecs that were offered is examined, and whichever one in the
/// list is the one used on the call is marked as the selected codec. This
/// enables the UI to correctly mark which codec is being used on the call. 
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void CodecsSendObserverCallback(IntPtr codec, int callId, int rate);
