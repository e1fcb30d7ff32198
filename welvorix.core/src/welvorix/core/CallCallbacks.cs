using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// CallCallbacks is a struct passed from WelvoRixManager to the ResipInterop
/// layer to register the C# Callback functions that receive async events from
/// the ReSIP UserAgent.
/// This struct matches the C version as defined in CallbackInfoForInterop.h
/// line 112
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CallCallbacks
{
    /// <summary>
    /// Field order and packing must match the native struct; a mismatch makes native code call the
    /// wrong function.
    /// </summary>
    [MarshalAs(UnmanagedType.LPStr)] public string name;
    /// <summary>
    /// The delegates stored here must stay referenced from managed code for as long as native code
    /// may call them, or the garbage collector can free them and a later call crashes.
    /// </summary>
    [MarshalAs(UnmanagedType.FunctionPtr)] public CallStateChangedCallback CallStateChanged;
    [MarshalAs(UnmanagedType.FunctionPtr)] public CallStateChangedAlertCallback CallStateChangedAlert;
    [MarshalAs(UnmanagedType.FunctionPtr)] public ForkedCallReceivedCallback ForkedCallReceived;
    [MarshalAs(UnmanagedType.FunctionPtr)] public IncomingCallReceivedCallback IncomingCallReceived;
    [MarshalAs(UnmanagedType.FunctionPtr)] public UpdateCallerIdCallback UpdateCallerId;
    [MarshalAs(UnmanagedType.FunctionPtr)] public ReferReceivedCallback ReferReceived;
    [MarshalAs(UnmanagedType.FunctionPtr)] public CodecsRecvObserverCallback CodecsRecvObserver;
    [MarshalAs(UnmanagedType.FunctionPtr)] public CodecsSendObserverCallback CodecsSendObserver;
    [MarshalAs(UnmanagedType.FunctionPtr)] public MissedCallNotificationCallback MissedCallNotification;
    [MarshalAs(UnmanagedType.FunctionPtr)] public ClearMissedCallCallback ClearMissedCall;
}

/// <summary>
/// This is from SipStackStateManager interface,blockingState state function.
/// Which sets Update the current state of SipStack in UI.
/// </summary>
public enum CallDisplayState
{
    /// <summary>
    /// The integer s in the call state callbacks is cast to this enum, so the order must match the
    /// native values exactly; adding a state anywhere but the end shifts every later value.
    /// </summary>
    IDLE,
    ALERTING,
    RINGING,
    ACCEPTING,
    OTHERPROGRESS,
    ESTABLISHED,
    LOCALHOLD,
    REMOTEHOLD,
    INACTIVE,  // old remote hold (on hold before we got a 200 (holding) from remote
    INCOMINGCALL,
    REJECTING,
    CALL_ENDING,
    CALL_ENDED,
    REFERRING,
    REFER_PROGRESSING,
    REFERRED,
    REFER_FAILED,
    FORWARDING,
    DISMISS,     // Pop up or dismiss a progress dialog
    DONTCARE,    // Some response codes can just be ignored
    REPLACEDCALL, // someone pressed merge and we replaced a call with a new combined call
    CALLING,     // we are indeed making a call
    PUB_STATE_H450_HOLD_REMOTE,
    PUB_STATE_H450_HOLD_LOCAL,
}

/// <summary>
/// Enum specifying the types of conference combinations supported. 
/// ADDCALL means that a new call is being added to an existing call
/// MERGE means that 2 or more calls are being combined into a single call
/// SPLIT means that a call is being removed from an existing conference
/// </summary>
public enum CallGroupMode
{
    /// <summary>
    /// Picks how calls are combined or separated in a conference.
    /// </summary>
    ADDCALL,
    MERGE,
    SPLIT,
};

/// <summary>
/// CallStateChangedAlertCallback gets invoked when there is a change in the
/// state of a ReSIP call. Details about the call are packed into an integer
/// then passed to the calling C# application. The call into this method matches
/// the C definition in CallbackInfoForInterop.c line 245.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void CallStateChangedAlertCallback(IntPtr called, IntPtr disp, int s, int callId, int statusCode, [MarshalAs(UnmanagedType.U1)] bool localring);

/// <summary>
/// Parameters:
///		s - Indicates the state of the call - one of CallDisplayState
///		videoactive - Indicates if the video stream is active
///		sendingVideo - Indicates if we are sending video or not
///		callId - Call ID of the call this applies to
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void CallStateChangedCallback(int s, [MarshalAs(UnmanagedType.U1)] bool videoactive, [MarshalAs(UnmanagedType.U1)] bool sendingVideo, int callId, int code);

/// <summary>
/// This enum matches the same enum in interface\c\CallbackInfoForInterop.h
/// line 46. These values are used when the shared database is updated with 
/// information about a call.
/// </summary>
public enum CallType
{
    /// <summary>
    /// Values are stored in the shared call database, so the order is fixed by the native enum and
    /// by existing records.
    /// </summary>
    OUTGOING,
    INCOMING,
    MISSED,
    SECOND_OUTGOING,
    SECOND_INCOMING,
    SECOND_OUTGOING_RECORD,
    SECOND_INCOMING_RECORD,
    FORWARDED,
    ANSWERED_ELSEWHERE,
    DirectVoicemailOut,
    DirectVoicemailIn
};
