/*
 * Defines the core contracts and types of a telephony client. IBackgroundService accepts
 * ConcurrentMessage objects and categorised event objects through its Send methods, and lets
 * IConcurrentMessageHandler instances be registered against message ids. It runs its processing
 * either as an awaitable task stopped by a CancellationToken or through a parameterless call.
 * Enums describe call display states, call types, event ids and contact fields, and several carry
 * type-converter attributes for display text. The structs and delegates at the end form the
 * boundary with a native library, whose registration, call, busy-lamp and presence notifications
 * arrive through Cdecl function pointers grouped into Callbacks and CallCallbacks.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using welvorix.events;

namespace welvorix.core
{
    /// <summary>
    /// Handler target passed to RegisterMessageHandler together with an array of message ids, so
    /// one handler can cover several ids.
    /// </summary>
    public interface IConcurrentMessageHandler
    {
        void ProcessEventHandler(ConcurrentMessage msg);
    }
    public static class AppTerminationState
    {
        /// <summary>
        /// volatile makes a write from one thread visible to reads on other threads without a lock,
        /// but a test followed by a separate write is still not atomic.
        /// </summary>
        public static volatile bool IsTerminating;
    }
    public interface IBackgroundService
    {
        /// <summary>
        /// The Task overload takes a CancellationToken to end its work; the parameterless overload
        /// returns nothing to await and cannot be cancelled through a token.
        /// </summary>
        public Task ProcessMessage(CancellationToken stoppingToken);
        public void ProcessMessage();
        public void StartResipTimer();
        public void StopResipTimer();

        public void SendMessage(ConcurrentMessage msg);
        public void SendConnectionEvent(WelvoRixEvent ev);
        public void SendControlEvent(WelvoRixEvent ev);
        public void SendRegistrationEvent(WelvoRixEvent ev);
        public void SendTunnelEvent(WelvoRixEvent ev);
        public void SendCallEvent(WelvoRixEvent ev);
        public void RegisterMessageHandler(ConcurrentMessage.MessageId[] messageIds, IConcurrentMessageHandler handler);
        public void StopThread();

        public void FlushStaleBackgroundEvents();

        public void EnsureDefaults();
    }

    public interface IStringResource
    {
        public string GetString(string identifier);
    }

    public interface ICSVStringResource
    {
        public string GetString(string identifier);
    }

    public interface IErrorMessageResource
    {
        public string GetString(string identifier);
    }

    /// <summary>
    /// Declaring zero as 0 makes each digit member equal its numeric digit, so (int)DTMFDigit.seven
    /// is 7; star follows as 10 and hash as 11.
    /// </summary>
    public enum DTMFDigit
    {
        zero = 0,
        one,
        two,
        three,
        four,
        five,
        six,
        seven,
        eight,
        nine,
        star,
        hash
    }

    public enum BLFState
    {
        Idle,
        Ringing,
        Talking,
        Error
    }

    /// <summary>
    /// Members take implicit values from 0 in declaration order, with IDLE 0 and ESTABLISHED 5.
    /// Inserting or reordering members therefore shifts every later value wherever states are
    /// stored or exchanged as integers.
    /// </summary>
    public enum CallDisplayState
    {
        IDLE,
        ALERTING,
        RINGING,
        ACCEPTING,
        OTHERPROGRESS,
        ESTABLISHED,
        LOCALHOLD,
        REMOTEHOLD,
        INACTIVE,
        INCOMINGCALL,
        REJECTING,
        CALL_ENDING,
        CALL_ENDED,
        REFERRING,
        REFER_PROGRESSING,
        REFERRED,
        REFER_FAILED,
        FORWARDING,
        DISMISS,
        DONTCARE,
        REPLACEDCALL,
        CALLING,
        MULTIINCALL,
        RESUMECALL,
        REMOTERESUME,
        INCOMING_VIDEO,
        OUTGOING_VIDEO,
    }

    public enum CallGroupMode
    {
        ADDCALL,
        MERGE,
        SPLIT,
    }

    public enum CallType
    {
        OUTGOING,
        INCOMING,
        MISSED,
        SECOND_OUTGOING,
        SECOND_INCOMING,
        SECOND_OUTGOING_RECORD,
        SECOND_INCOMING_RECORD,
        FORWARDED,
        ANSWERED_ELSEWHERE,
        OUTBOUND_FORWARD,
        CALL_FORWARD_ALWAYS,
    }

    public enum DisconnectReason
    {
        Rejected,
        Cancelled,
        Remote,
        Missed
    }

    /// <summary>
    /// The same ordinal rule holds here: APPSTART is 0 and TIMER_EVENT is 2, and a member added
    /// mid-list renumbers every member after it.
    /// </summary>
    public enum EventId
    {
        APPSTART,
        PUSH_APPSTART,
        TIMER_EVENT,
        PUSH_EXPIRY,
        PUSH_REGISTER,
        PUSH_PROFILE_REGISTER,
        PUSH_CONNECT,
        TEXT_MESSAGE,
        TELEPHONY_EVENT,
        NETWORK_CONNECTED,
        NETWORK_UNAVAIL,
        REG_INIT,
        REG_PROFILE,
        DELETE_PROFILE,
        QUERY_STACK,
        TUNNEL_REG_INIT,
        TUNNEL_REG_RESET,
        TUNNEL_REGISTRATION,
        TUNNEL_REGISTER_RETRY,
        REG_DELAY_TIMER,
        BACKGROUND_UNREGISTER,
        REGISTER_TIMER,
        UNREGISTER_TIMER,
        NETWORK_TIMER,
        CALL_TIMER,
        SHUTDOWN,
        REGISTRATION,
        OUTGOING_CALL,
        CALL_STATE,
        CALL_STATE_ALERT,
        INCOMING_CALL,
        END_CALL,
        PROFILE_CHANGED,
        DTMF_DIGIT,
        DTMF_STOP,
        MERGE_CALL,
        SPLIT_CALL,
        SUBSCRIPTION,
        START_REG,
        UNREGISTER,
        OUTGOING_2ND_CALL_BY_REFER,
        HOLD,
        ACCEPT_CALL,
        DECLINE_CALL,
        UNHOLD,
        TRANSFER_CALL,
        MUTE,
        UNMUTE,
        DTMF_INFO,
        REFER_CALL,
        ADD_VIDEO,
        REMOVE_VIDEO,
        SEND_VIDEO,
        TOGGLE_CAMERA,
        TARGET_REFRESH,
        REMOVE_TRANSPORTS,
        ADD_TRANSPORTS,
        TERMINATE_CONNECTIONS,
        START_VIDEO_RENDER,
        RESTART_LOCAL_VIDEO_RENDER,
        DUMMY_EVENT_ID,
        DB_EVENT_ID,
        SHUTDOWN_EVENT,
        INCOMING_CALLERID,
        EXIT,
        BUSY_LAMP_SUBSCRIBE,
        BUSY_LAMP_UNSUBSCRIBE,
        PRESENCE_SUBSCRIBE,
        PRESENCE_PUBLISH,
        AUDIO_DETECT_EVENT_ID,
        FORWARD_CALL,
        BACKGROUND_EVENT,
        INCOMING_CALL_PENDING,
        RINGING,
        INCOMING_CALL_UPDATE,
        INCOMING_VIDEO_UPGRADE_REQUEST,
    }

    /// <summary>
    /// Despite its name this is an interface. ReferId refers to another collection of the same type
    /// rather than holding a number. CallList is an ObservableCollection, so it raises
    /// CollectionChanged when calls are added or removed.
    /// </summary>
    public interface CallCollectionBase
    {
        public int GroupId { get; set; }
        public CallCollectionBase ReferId { get; set; }
        public ObservableCollection<CallDisplayInfo> CallList { get; set; }
    }

    public enum IncallMode
    {
        NORMAL,
        INCALL,
        RINGING,
        COMMUNICATION
    }

    public interface IRecordPlayStartCallBack
    {
        void OnRecordPlayStart();
    }

    public interface IRecordPlayStoppedCallBack
    {
        void OnRecordPlayStopped(CallDetail detail);
    }

    public interface IRecordGetPositionCallBack
    {
        double GetSliderPosition(CallDetail detail);
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ContactDetail
    {
        [LocalizedDescription("Mobile")]
        Mobile,
        [LocalizedDescription("Home")]
        Home,
        [LocalizedDescription("Work")]
        Work,
        [LocalizedDescription("Softphone")]
        Softphone,
        [LocalizedDescription("Email")]
        Email,
        [LocalizedDescription("Fax")]
        Fax,
        [LocalizedDescription("Address")]
        Address,
        [LocalizedDescription("Other")]
        Other,
        [LocalizedDescription("Website")]
        Website,
        /// <summary>
        /// Members from here on carry no LocalizedDescription attribute.
        /// </summary>
        Telephone,
        IdPhone,
        BlfPhone,
        Twitter,
        Sip,
        EnableService,
    }
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ContextMenuItemName
    {
        [LocalizedDescription("Edit Contact")]
        EditContact,
        [LocalizedDescription("Delete Contact")]
        DeleteContact,
        [LocalizedDescription("Call")]
        Call,
        /// <summary>
        /// CallMultipleNumbers has the same "Call" description as Call, so the two share one
        /// display text and must be told apart by value, not by text.
        /// </summary>
        [LocalizedDescription("Call")]
        CallMultipleNumbers
    }
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum GroupOption
    {
        [LocalizedDescription("New Group")]
        NewGroup,
        [LocalizedDescription("Delete Group")]
        DeleteGroup,
        [LocalizedDescription("Rename Group")]
        RenameGroup
    }
    /// <summary>
    /// This enum carries the converter attribute, but none of its members has a
    /// LocalizedDescription.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ImportContactsOption
    {
        ImportCSV,
        ImportWebservice,
        ImportLDAP,
        Title,
    }

    public enum AppendContactsOption
    {
        Append,
        Erase
    }

    /// <summary>
    /// Sequential layout with Pack = 1 places fields back to back with no padding, so field order
    /// and types must match the native struct exactly. Moving or retyping one field shifts every
    /// later offset the native side reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Callbacks
    {
        /// <summary>
        /// LPStr marshals the name as a pointer to a null-terminated ANSI string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)] public string name;

        /// <summary>
        /// FunctionPtr marshals each delegate as a native function pointer. The delegate instance
        /// must stay referenced from managed code for as long as native code may call it, or the
        /// garbage collector can reclaim it.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public RegisterCallback success;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public RegisterCallback reregister;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public RegisterCallback registerretry;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public RegisterCallback fail;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public RegisterCallback removereg;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public IncomingBLFDelegate incomingBLF;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public IncomingBLFError incomingBLFError;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public IncomingPresenceDelegate incomingPresence;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public IncomingPresenceError incomingPresenceError;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PushConnectSuccess pushConnectSuccess;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PushConnectFailure pushConnectFailure;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public SetPushProfile setPushProfile;
    }

    /// <summary>
    /// U1 marshals each bool as one byte, matching a C++ bool rather than the default four-byte
    /// Win32 BOOL.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CallStateChangedCallback(int s, [MarshalAs(UnmanagedType.U1)] bool videoactive, [MarshalAs(UnmanagedType.U1)] bool sendingVideo, int callId, int code);
    /// <summary>
    /// The nint parameters are raw native pointers that the marshaller does not convert, so the
    /// handler must read any text behind them itself.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CallStateChangedAlertCallback(nint called, nint disp, int s, int callId, int statusCode, [MarshalAs(UnmanagedType.U1)] bool localring);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceChangedDelegate();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ForkedCallReceivedCallback(int existingCall, int relatedCall);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IncomingCallReceivedCallback(nint remoteAor, nint remoteUser, nint displayName, int profile, int callId, [MarshalAs(UnmanagedType.U1)] bool pushcall, nint callIdtag, [MarshalAs(UnmanagedType.U1)] bool useVideo);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IncomingNotifyDelegate([MarshalAs(UnmanagedType.U1)] bool showMail, nint newmsg, nint oldmsg, nint vmuri, int profile);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IncomingTextDelegate(int handle, nint info, int profile);

    /// <summary>
    /// The same packed-layout rule as Callbacks applies: field order here must match the native
    /// declaration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CallCallbacks
    {
        [MarshalAs(UnmanagedType.LPStr)] public string name;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public CallStateChangedCallback CallStateChanged;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public CallStateChangedAlertCallback CallStateChangedAlert;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ForkedCallReceivedCallback ForkedCallReceived;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public IncomingCallReceivedCallback IncomingCallReceived;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public UpdateCallerIdCallback UpdateCallerId;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ReferReceivedCallback ReferReceived;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public CodecsRecvObserverCallback CodecsRecvObserver;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public CodecsSendObserverCallback CodecsSendObserver;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public MissedCallNotificationCallback MissedCallNotification;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ClearMissedCallCallback ClearMissedCall;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public DeviceRegisteredCallback DeviceRegistered;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public DeviceUnregisteredCallback DeviceUnregistered;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public IncomingCallCancelledCallback IncomingCallCancelled;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CodecsRecvObserverCallback(nint codec, int callId, int rate);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CodecsSendObserverCallback(nint codec, int callId, int rate);

    /// <summary>
    /// With Pack = 1 there is no alignment padding, so the three int fields take 12 bytes and
    /// txPackets, the first 64-bit counter, starts at byte offset 12.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InteropCallStats
    {
        public int valid;
        public int callId;
        public int mediaType;
        public long txPackets;
        public long rxPackets;
        public long txBytes;
        public long rxBytes;
        public long txLoss;
        public long rxLoss;
        public long txDiscard;
        public long rxDiscard;
        public int txJitterMs;
        public int rxJitterMs;
        public int rttMs;

        /// <summary>
        /// ByValTStr stores the text inline as a fixed buffer of SizeConst characters, terminator
        /// included, so codecName holds at most 63 visible characters and each address field at
        /// most 127.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string codecName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string localRtpAddress;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string remoteRtpAddress;
    }

    /// <summary>
    /// Pack = 1 puts codecname right after the one-byte enabled flag. Without MarshalAs, codecname
    /// uses the default struct string marshalling, a pointer to an ANSI string, rather than an
    /// inline buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InteropCodec
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool enabled;

        public string codecname;

        public int seqno;
    }

    /// <summary>
    /// All six arguments are raw pointers that the handler must read itself.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IncomingBLFDelegate(nint state, nint entity, nint remote, nint local, nint domain, nint from);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IncomingBLFError(nint user, int statusCode);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IncomingPresenceDelegate(nint entity, nint status, nint note, nint activity);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IncomingPresenceError(nint user, int statusCode);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IncomingCallCancelledCallback(nint callIdTag, int profile);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ClearMissedCallCallback(nint callIdTag, int profile);
    
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceRegisteredCallback(nint aor, int profileId);
    
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceUnregisteredCallback(nint aor, int profileId);
}
