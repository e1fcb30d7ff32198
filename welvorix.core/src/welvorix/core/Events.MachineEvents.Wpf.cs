/*
 * Defines the event objects used by the app's connection, registration, tunnel and call handling,
 * each nested inside Events and handing a fixed EventId to its base class. The base decides how an
 * event is keyed: ConnectionStateEvent types take only the id, RegMachineEvent and
 * TunnelStateEvent types add a profile id, and CallMachineEvent types add a call id. Payloads are
 * set in the constructors and read back through accessor methods or, in some classes, public
 * fields. RegDelayTimerEvent and ShutdownEvent can also finish themselves, marking completion and
 * then sending a DummyEvent through the background service.
 */
using System.Collections.Generic;

namespace WelvoRix.Core
{
    /// <summary>
    /// Holds no state of its own; it only groups the nested event types, so code outside refers to
    /// them as Events.X.
    /// </summary>
    public class Events
    {
        public Events()
        {
        }

        /// <summary>
        /// Derives straight from WelvoRixEvent, unlike every other event here, which goes through a
        /// connection, registration, tunnel or call base; it carries the media device the audio
        /// detection applies to.
        /// </summary>
        public class AudioDetectControlEvent : WelvoRixEvent
        {        
            private MediaDeviceInfo info_;

            public MediaDeviceInfo Info()
            {
                return info_;
            }
            public AudioDetectControlEvent(MediaDeviceInfo info) : base(EventId.AUDIO_DETECT_EVENT_ID)
            {
                info_ = info;
            }

        }

        // Application start, stop events sent on connection thread
        public class AppStart : ConnectionStateEvent
        {
            /// <summary>
            /// AppStart and AppExit have no payload; the APPSTART or EXIT id passed to the base is
            /// all a handler receives.
            /// </summary>
            public AppStart() : base(EventId.APPSTART)
            {
            }
        }

        public class AppExit : ConnectionStateEvent
        {
            public AppExit() : base(EventId.EXIT)
            {

            }
        }

        /// <summary>
        /// Payload-free event that RegDelayTimerEvent.TimerCompleted and
        /// ShutdownEvent.ShutdownCompleted send once they have marked themselves complete.
        /// </summary>
        public class DummyEvent : ConnectionStateEvent
        {
            public DummyEvent() : base(EventId.DUMMY_EVENT_ID)
            { 
            }
        }

        /// <summary>
        /// Carries nothing but TIMER_EVENT; unlike RegDelayTimerEvent it has no completion method.
        /// </summary>
        public class TimerEvent : ConnectionStateEvent
        {
            public TimerEvent() : base(EventId.TIMER_EVENT)
            {
            }
        }

        // Push notification events sent on connection thread - register, push and appstart events.
        public class PushRegisterEvent : ConnectionStateEvent
        {
            public PushRegisterEvent() : base(EventId.PUSH_REGISTER)
            {
            }
        }

        /// <summary>
        /// Unlike the registration events, which hand a profile id to RegMachineEvent, this one
        /// holds the whole Profile and passes only the EventId to its base.
        /// </summary>
        public class PushProfileRegisterEvent : ConnectionStateEvent
        {
            private Profile _profile;

            public PushProfileRegisterEvent(Profile p) : base(EventId.PUSH_PROFILE_REGISTER)
            {
                _profile = p;
            }
            public Profile Profile()
            {
                return _profile;
            }
        }

        public class PushExpiryEvent : ConnectionStateEvent
        {
            /// <summary>
            /// Static, so a single flag is shared across all PushExpiryEvent instances and can be
            /// read without one; this class itself never assigns it.
            /// </summary>
            public static bool Expired;
            public PushExpiryEvent() : base(EventId.PUSH_EXPIRY)
            {
            }
        }
        /// <summary>
        /// Keeps the three values exactly as passed; none are checked, so a null callId or puship
        /// comes back null from the accessors.
        /// </summary>
        public class PushAppStartEvent : ConnectionStateEvent
        {
            private int profId_;
            private string callId_;
            private string puship_;

            public PushAppStartEvent(int profId,string callId,string puship) : base(EventId.PUSH_APPSTART)
            {
                profId_ = profId;
                callId_ = callId;
                puship_ = puship;
            }

            public int ProfId()
            {
                return profId_;
            }

            public string CallId()
            {
                return callId_;
            }

            public string PushIp()
            {
                return puship_;
            }
        }
        /// <summary>
        /// Same payload as PushAppStartEvent under PUSH_CONNECT, but the fields are public, so code
        /// may read or overwrite them directly as well as through the accessors.
        /// </summary>
        public class PushConnectEvent : ConnectionStateEvent
        {
            public int profId_;
            public string callId_;
            public string puship_;

            public PushConnectEvent(int profId, string callId, string puship) : base(EventId.PUSH_CONNECT)
            {
                profId_ = profId;
                callId_ = callId;
                puship_ = puship;
            }

            public int ProfId()
            {
                return profId_;
            }

            public string CallId()
            {
                return callId_;
            }

            public string PushIp()
            {
                return puship_;
            }
        }

        // Text message event
        public class TextMessageEvent : ConnectionStateEvent
        {
            /// <summary>
            /// A separate static flag from PushExpiryEvent.Expired; each class has its own, and
            /// nothing in this class sets this one.
            /// </summary>
            public static bool Expired;
            /// <summary>
            /// Public like profile_, so TextInfo() and ProfId() return whatever the fields hold
            /// when called, including any later overwrite.
            /// </summary>
            public TextMessageInfo info_;
            public int profile_;

            public TextMessageEvent(int profId, TextMessageInfo info) : base(EventId.TEXT_MESSAGE)
            {
                profile_ = profId;
                info_ = info;
            }

            public int ProfId()
            {
                return profile_;
            }

            public TextMessageInfo TextInfo()
            {
                return info_;
            }
        }

        // Registration queue events.
        public class RegInitEvent : RegMachineEvent
        {
            /// <summary>
            /// Passes the profile id to RegMachineEvent without keeping a copy; the other
            /// RegMachineEvent and TunnelStateEvent subclasses here hand theirs on the same way.
            /// </summary>
            public RegInitEvent(int profileId) : base(EventId.REG_INIT, profileId)
            {
            }
        }

        public class DeleteProfile : RegMachineEvent
        {
            public DeleteProfile(int profileId) : base(EventId.DELETE_PROFILE, profileId)
            {
            }
        }

        public class QueryStack : RegMachineEvent
        {
            public QueryStack(int profileId) : base(EventId.QUERY_STACK, profileId)
            {
            }
        }

        public class RegisterProfile : RegMachineEvent
        {
            private Profile _p;

            /// <summary>
            /// p.ProfileId is read while calling the base constructor, so a null p throws before
            /// the body runs; the profile then goes through the SipProfile setter into _p.
            /// </summary>
            public RegisterProfile(Profile p) : base(EventId.REG_PROFILE, p.ProfileId)
            {
                SipProfile = p;
            }
            /// <summary>
            /// Has a public setter, so the carried profile can be replaced later while the profile
            /// id already given to the base stays as it was.
            /// </summary>
            public Profile SipProfile
            {
                get
                {
                    return _p;
                }
                set
                {
                    _p = value;
                }
            }
        }

        public class Unregister : RegMachineEvent
        {
            public Unregister(int profileId) : base(EventId.UNREGISTER, profileId)
            {
            }
        }

        /// <summary>
        /// Keeps its own profile id because ConnectionStateEvent takes only an EventId; Subscribe()
        /// returns the flag exactly as passed to the constructor.
        /// </summary>
        public class BusyLampSubscribeEvent : ConnectionStateEvent
        {
            private int _profileId;
            private string _aor;
            private bool _subscribe;

            public BusyLampSubscribeEvent(int profileId, string aor, bool subscribe) : base(EventId.BUSY_LAMP_SUBSCRIBE)
            {
                _profileId = profileId;
                _aor = aor;
                _subscribe = subscribe;
            }

            public int ProfileId()
            {
                return _profileId;
            }

            public string Aor()
            {
                return _aor;
            }

            public bool Subscribe()
            {
                return _subscribe;
            }
        }

        /// <summary>
        /// Shaped like Unregister; only the EventId, BACKGROUND_UNREGISTER, sets it apart.
        /// </summary>
        public class BackgroundUnregisterEvent : RegMachineEvent
        {
            public BackgroundUnregisterEvent(int profileId) : base(EventId.BACKGROUND_UNREGISTER, profileId)
            {
            }
        }

        /// <summary>
        /// The tunnel events pass a profile id to TunnelStateEvent just as the registration events
        /// do to RegMachineEvent, but under their own tunnel event ids.
        /// </summary>
        public class StartTunnelRegEvent : TunnelStateEvent
        {
            public StartTunnelRegEvent(int profileId) : base(EventId.TUNNEL_REG_INIT, profileId)
            {
            }
        }

        public class TunnelRegRetryEvent : TunnelStateEvent
        {
            public TunnelRegRetryEvent(int profileId) : base(EventId.TUNNEL_REGISTER_RETRY, profileId)
            {
            }
        }
        public class TunnelRegReset : TunnelStateEvent
        {
            public TunnelRegReset(int profileId) : base(EventId.TUNNEL_REG_RESET, profileId)
            {
            }
        }

        /// <summary>
        /// The two-argument constructor leaves mError at its default 0, so Error() returns 0 unless
        /// the three-argument form supplied a code; a passed 0 and no code look the same.
        /// </summary>
        public class Registration : RegMachineEvent
        {
            private RegistrationDisplayState mState;
            private int mError;

            public Registration(int profileId, RegistrationDisplayState state) : base(EventId.REGISTRATION, profileId)
            {
                mState = state;
            }

            public Registration(int profileId, RegistrationDisplayState state, int code) : base(EventId.REGISTRATION, profileId)
            {
                mState = state;
                mError = code;
            }
            public RegistrationDisplayState RegDisplayState()
            {
                return mState;
            }
            public int Error()
            {
                return mError;
            }
        }

        /// <summary>
        /// Same layout and the same 0 default for Error() as Registration, under
        /// TUNNEL_REGISTRATION and the tunnel base.
        /// </summary>
        public class TunnelRegistration : TunnelStateEvent
        {
            private RegistrationDisplayState mState;
            private int mError;

            public TunnelRegistration(int profileId, RegistrationDisplayState state) : base(EventId.TUNNEL_REGISTRATION, profileId)
            {
                mState = state;
            }

            public TunnelRegistration(int profileId, RegistrationDisplayState state, int code) : base(EventId.TUNNEL_REGISTRATION, profileId)
            {
                mState = state;
                mError = code;
            }
            public RegistrationDisplayState RegDisplayState()
            {
                return mState;
            }
            public int Error()
            {
                return mError;
            }
        }

        /// <summary>
        /// NetworkDisconnected (NETWORK_UNAVAIL) and NetworkConnected (NETWORK_CONNECTED) carry no
        /// data; the id alone tells which way connectivity changed.
        /// </summary>
        public class NetworkDisconnected : ConnectionStateEvent
        {
            public NetworkDisconnected() : base(EventId.NETWORK_UNAVAIL)
            {
            }
        }

        public class NetworkConnected : ConnectionStateEvent
        {
            public NetworkConnected() : base(EventId.NETWORK_CONNECTED)
            {
            }
        }

        /// <summary>
        /// Unlike TimerEvent, this timer event can complete itself and send a follow-up through the
        /// background service.
        /// </summary>
        public class RegDelayTimerEvent : ConnectionStateEvent
        {
            public RegDelayTimerEvent() : base(EventId.REG_DELAY_TIMER)
            {
            }
            /// <summary>
            /// Marks this event complete first, then wraps a new DummyEvent in a ConcurrentMessage
            /// tagged MessageId.Connection and sends it, so a payload-free event follows the
            /// completion onto the connection path.
            /// </summary>
            public void TimerCompleted(IBackgroundService service)
            {
                MarkComplete(true);
                DummyEvent e = new DummyEvent();
                ConcurrentMessage message = new ConcurrentMessage();
                message.Event = e;
                message.MessageIdentifier = ConcurrentMessage.MessageId.Connection;
                service.SendMessage(message);
            }
        }
        public class ShutdownEvent : ConnectionStateEvent
        {
            public ShutdownEvent() : base(EventId.SHUTDOWN_EVENT)
            {
            }

            /// <summary>
            /// Marks the shutdown complete, then hands a new DummyEvent straight to
            /// service.SendConnectionEvent rather than wrapping it in a ConcurrentMessage as
            /// TimerCompleted does.
            /// </summary>
            public void ShutdownCompleted(IBackgroundService service)
            {
                MarkComplete(true);
                DummyEvent e = new DummyEvent();
                service.SendConnectionEvent(e);
            }
        }

        // Call queue events
        public class CallTimer : CallMachineEvent
        {
            /// <summary>
            /// The call events pass a call id to CallMachineEvent; some, such as ForwardCall, also
            /// keep a second copy for their own accessor.
            /// </summary>
            public CallTimer(int callId) : base(EventId.CALL_TIMER, callId)
            {
            }
        }
        public class StartVideoRender : CallMachineEvent
        {
            /// <summary>
            /// Public field with no accessor, so it is read, and can be overwritten, directly.
            /// </summary>
            public VideoRenderInfo _info;

            public StartVideoRender(int callId, VideoRenderInfo info) : base(EventId.START_VIDEO_RENDER, callId)
            {

                _info = info;
            }
        }
        /// <summary>
        /// Carries a RenderInfo rather than a VideoRenderInfo and uses its own
        /// RESTART_LOCAL_VIDEO_RENDER id.
        /// </summary>
        public class RestartLocalVideoRender : CallMachineEvent
        {
            public RenderInfo _info;

            public RestartLocalVideoRender(int callId, RenderInfo info) : base(EventId.RESTART_LOCAL_VIDEO_RENDER, callId)
            {
                _info = info;
            }
        }

        /// <summary>
        /// Uses EventId.START_VIDEO_RENDER, the same id as StartVideoRender, so only the payload
        /// type, TestVideoRenderInfo, tells the two apart to code that inspects the event.
        /// </summary>
        public class StartTestVideoRender : CallMachineEvent
        {
            public TestVideoRenderInfo _info;

            public StartTestVideoRender(int callId, TestVideoRenderInfo info) : base(EventId.START_VIDEO_RENDER, callId)
            {
                _info = info;
            }
        }

        public class TelephonyEvent : CallMachineEvent
        {
            public TelephonyEvent(int callId) : base(EventId.TELEPHONY_EVENT, callId)
            {
            }
        }

        public class UnregisterTimer : RegMachineEvent
        {
            public UnregisterTimer(int profileId) : base(EventId.UNREGISTER_TIMER, profileId)
            {
            }
        }

        /// <summary>
        /// Mapped to EventId.REGISTER_TIMER, not a REREGISTER id, which matters when searching for
        /// where it is handled.
        /// </summary>
        public class ReregisterTimer : RegMachineEvent
        {
            public ReregisterTimer(int profileId) : base(EventId.REGISTER_TIMER, profileId)
            {

            }
        }

        public class SubscriptionEvent : RegMachineEvent
        {
            /// <summary>
            /// Created empty for each event; Store() returns this same dictionary rather than a
            /// copy, so entries added through it stay on the event.
            /// </summary>
            private Dictionary<string, int> _messageStore;

            public SubscriptionEvent(int profileId) : base(EventId.SUBSCRIPTION, profileId)
            {
                _messageStore = new Dictionary<string, int>();
            }

            public Dictionary<string, int> Store()
            {
                return _messageStore;
            }
        }

        public class OutgoingCall : CallMachineEvent
        {
            private string mDest;

            /// <summary>
            /// Takes the destination first and the call id second; the destination string is stored
            /// as given and returned by Destination().
            /// </summary>
            public OutgoingCall(string dest, int callId) : base(EventId.OUTGOING_CALL, callId)
            {
                mDest = dest;
            }

            public string Destination()
            {
                return mDest;
            }

        }

        public class OutgoingSecondCallByReferEvent : CallMachineEvent
        {
            private ReferInfo mReferInfo;
            /// <summary>
            /// Duplicates the call id also given to CallMachineEvent, so CallId() reads this copy.
            /// </summary>
            private int mCallId;

            public OutgoingSecondCallByReferEvent(ReferInfo info, int callId) : base(EventId.OUTGOING_2ND_CALL_BY_REFER, callId)
            {
                mReferInfo = info;
                mCallId = callId;
            }

            public ReferInfo GetReferInfo()
            {
                return mReferInfo;
            }

            public int CallId()
            {
                return mCallId;
            }
        }

        public class IncomingCallEvent : CallMachineEvent
        {
            private string mRemoteDisplayName;
            private string mRemoteAor;
            private string mAccountName;
            private string mUserName;
            private string mRemoteUser;
            private int mProfileId;
            private bool mVideoActive;

            /// <summary>
            /// Argument order is remoteAor, displayName, accountName, callId, username, profId,
            /// remoteUser, videoActive; with this many adjacent strings a swapped pair still
            /// compiles, so check call sites against it.
            /// </summary>
            public IncomingCallEvent(string remoteAor, string displayName, string accountName, int callId, string username, int profId, string remoteUser, bool videoActive) : base(EventId.INCOMING_CALL, callId)
            {
                mRemoteDisplayName = displayName;
                mRemoteAor = remoteAor;
                mAccountName = accountName;
                mUserName = username;
                mRemoteUser = remoteUser;
                mProfileId = profId;
                mVideoActive = videoActive;
            }

            public bool VideoActive()
            {
                return mVideoActive;
            }
            public string DisplayName()
            {
                return mRemoteDisplayName;
            }

            public string RemoteAor()
            {
                return mRemoteAor;
            }

            public string AccountName()
            {
                return mAccountName;
            }

            public string Username()
            {
                return mUserName;
            }

            public int ProfileId()
            {
                return mProfileId;
            }

            public string RemoteUsername()
            {
                return mRemoteUser;
            }
        }


        public class CallerIdUpdateEvent : CallMachineEvent
        {
            private string mRemoteDisplayName;
            private string mRemoteAor;
            private string mRemoteUser;
            private int mProfileId;

            /// <summary>
            /// Order is remoteAor, remoteUser, displayName, profId, callId, which differs from
            /// IncomingCallEvent: there displayName comes second and remoteUser near the end.
            /// </summary>
            public CallerIdUpdateEvent(string remoteAor, string remoteUser, string displayName, int profId, int callId) : base(EventId.INCOMING_CALLERID, callId)
            {
                mRemoteDisplayName = displayName;
                mRemoteAor = remoteAor;
                mRemoteUser = remoteUser;
                mProfileId = profId;
            }
            public string DisplayName()
            {
                return mRemoteDisplayName;
            }

            public string RemoteAor()
            {
                return mRemoteAor;
            }

            public int ProfileId()
            {
                return mProfileId;
            }

            public string RemoteUsername()
            {
                return mRemoteUser;
            }
        }


        public class ReferEvent : CallMachineEvent
        {
            private string mRemoteDisplayName;
            private string mRemoteAor;
            private string mAccountName;
            private string mUserName;
            private string mRemoteUser;
            private int _profile;
            private int _origCallId;

            /// <summary>
            /// The first three strings follow CallerIdUpdateEvent's order; callId goes to the base,
            /// while profile and origCallId are kept in fields.
            /// </summary>
            public ReferEvent(string remoteAor, string remoteUser, string displayName, int callId, int profile, int origCallId) : base(EventId.REFER_CALL, callId)
            {
                mRemoteDisplayName = displayName;
                mRemoteAor = remoteAor;
                mRemoteUser = remoteUser;
                _profile = profile;
                _origCallId = origCallId;
            }
            public string DisplayName()
            {
                return mRemoteDisplayName;
            }

            public string RemoteAor()
            {
                return mRemoteAor;
            }

            public string RemoteUsername()
            {
                return mRemoteUser;
            }
        }
        public class CallStateChange : CallMachineEvent
        {
            private CallDisplayState mState;
            private int mCallId;
            private int mCode;
            private string mText;
            private bool mVideoactive;
            private bool mSendingvideo;

            /// <summary>
            /// The two trailing bools arrive as active then sending and are returned by
            /// VideoActive() and SendingVideo() respectively; mCallId repeats the id given to the
            /// base.
            /// </summary>
            public CallStateChange(CallDisplayState state, int callId, int code, string text, bool active, bool sending) : base(EventId.CALL_STATE, callId)
            {
                mState = state;
                mCallId = callId;
                mCode = code;
                mText = text;
                mVideoactive = active;
                mSendingvideo = sending;
            }

            public bool SendingVideo()
            {
                return mSendingvideo;
            }
            public bool VideoActive()
            {
                return mVideoactive;
            }
            public CallDisplayState CallState()
            {
                return mState;
            }

            public int CallId()
            {
                return mCallId;
            }
            public int Code()
            {
                return mCode;
            }
            public string StatusText()
            {
                return mText;
            }
        }

        public class CallStateChangeAlert : CallMachineEvent
        {
            private CallDisplayState mState;
            private int mCallId;
            private int mCode;
            private string mText;
            private string mDisplayname;
            private string mCalled;
            private bool mLocalring;

            /// <summary>
            /// The called party comes before the display name in the arguments; both are strings,
            /// so swapping them still compiles.
            /// </summary>
            public CallStateChangeAlert(CallDisplayState state, int callId, int code, string text, string called, string disp, bool localring) : base(EventId.CALL_STATE_ALERT, callId)
            {
                mState = state;
                mCallId = callId;
                mCode = code;
                mText = text;
                mCalled = called;
                mDisplayname = disp;
                mLocalring = localring;
            }

            public CallDisplayState CallState()
            {
                return mState;
            }

            public int CallId()
            {
                return mCallId;
            }
            public int Code()
            {
                return mCode;
            }
            public string StatusText()
            {
                return mText;
            }
            public string DisplayName()
            {
                return mDisplayname;
            }
            public string CalledParty()
            {
                return mCalled;
            }
            public bool LocalRing()
            {
                return mLocalring;
            }
        }

        public class DTMFDigit : CallMachineEvent
        {
            private int mDigit;

            /// <summary>
            /// Puts the digit before the call id, whereas SendVideoEvent and AcceptCallEvent take
            /// the call id first.
            /// </summary>
            public DTMFDigit(int digit, int callId) : base(EventId.DTMF_DIGIT, callId)
            {
                mDigit = digit;
            }
            public int Digit()
            {
                return mDigit;
            }
        }

        public class DTMFStop : CallMachineEvent
        {
            // Stop any active DTMF
            public DTMFStop(int callId) : base(EventId.DTMF_STOP, callId)
            {
            }
        }

        /// <summary>
        /// Mute and unmute are separate payload-free events rather than one event with a flag; the
        /// same holds for hold and unhold below.
        /// </summary>
        public class MuteEvent : CallMachineEvent
        {
            public MuteEvent(int callId) : base(EventId.MUTE, callId)
            {
            }
        }

        public class UnMuteEvent : CallMachineEvent
        {
            public UnMuteEvent(int callId) : base(EventId.UNMUTE, callId)
            {
            }
        }

        /// <summary>
        /// Adding and removing video are payload-free; SendVideoEvent, by contrast, carries a bool.
        /// </summary>
        public class AddVideoEvent : CallMachineEvent
        {
            public AddVideoEvent(int callId) : base(EventId.ADD_VIDEO, callId)
            {
            }
        }

        public class RemoveVideoEvent : CallMachineEvent
        {
            public RemoveVideoEvent(int callId) : base(EventId.REMOVE_VIDEO, callId)
            {

            }
        }

        public class SendVideoEvent : CallMachineEvent
        {
            private bool mSendvideo;
            public SendVideoEvent(int callId, bool send) : base(EventId.SEND_VIDEO, callId)
            {
                mSendvideo = send;
            }

            public bool SendingVideo()
            {
                return mSendvideo;
            }
        }

        public class ToggleCameraEvent : CallMachineEvent
        {
            public ToggleCameraEvent(int callId) : base(EventId.TOGGLE_CAMERA, callId)
            {
            }
        }

        public class TargetRefreshEvent : CallMachineEvent
        {
            public TargetRefreshEvent(int callId) : base(EventId.TARGET_REFRESH, callId)
            {
            }
        }

        public class TransferCall : CallMachineEvent
        {
            private string mDestAddress;
            private bool mAttended;
            private int mAlternateId;

            /// <summary>
            /// The call to transfer goes to the base; the destination, the attended flag and
            /// alternateId are kept here for the accessors.
            /// </summary>
            public TransferCall(string destAddress, int callId, bool attended, int alternateId) : base(EventId.TRANSFER_CALL, callId)
            {
                mDestAddress = destAddress;
                mAttended = attended;
                mAlternateId = alternateId;
            }

            public string DestinationAddress()
            {
                return mDestAddress;
            }

            public int AlternateId()
            {
                return mAlternateId;
            }

            // True for attended transfer
            public bool AttendedTransfer()
            {
                return mAttended;
            }
        }

        public class ForwardCall : CallMachineEvent
        {
            private string mDestAddress;
            private int mCallId;

            /// <summary>
            /// Keeps a copy of the call id alongside the one given to the base, as
            /// OutgoingSecondCallByReferEvent does.
            /// </summary>
            public ForwardCall(string destAddress, int callId) : base(EventId.FORWARD_CALL, callId)
            {
                mDestAddress = destAddress;
                mCallId = callId;
            }

            public string DestinationAddress()
            {
                return mDestAddress;
            }

            public int CallId()
            {
                return mCallId;
            }
        }
        public class AcceptCallEvent : CallMachineEvent
        {
            private bool mAcceptVideo;
            /// <summary>
            /// acceptVideo defaults to false, so AcceptCallEvent(callId) yields AcceptVideo() ==
            /// false.
            /// </summary>
            public AcceptCallEvent(int callId, bool acceptVideo = false) : base(EventId.ACCEPT_CALL, callId)
            {
                mAcceptVideo = acceptVideo;
            }

            public bool AcceptVideo()
            {
                return mAcceptVideo;
            }
        }

        /// <summary>
        /// Decline, merge, split and end carry nothing but their EventId and the call id.
        /// </summary>
        public class DeclineCallEvent : CallMachineEvent
        {
            public DeclineCallEvent(int callId) : base(EventId.DECLINE_CALL, callId)
            {
            }
        }

        public class MergeCallEvent : CallMachineEvent
        {
            public MergeCallEvent(int callId) : base(EventId.MERGE_CALL, callId)
            {
            }
        }

        public class SplitCallEvent : CallMachineEvent
        {
            public SplitCallEvent(int callId) : base(EventId.SPLIT_CALL, callId)
            {
            }
        }

        public class EndCallEvent : CallMachineEvent
        {
            public EndCallEvent(int callId) : base(EventId.END_CALL, callId)
            {

            }
        }

        public class HoldEvent : CallMachineEvent
        {
            public HoldEvent(int callId) : base(EventId.HOLD, callId)
            {
            }
        }

        public class UnHoldEvent : CallMachineEvent
        {
            public UnHoldEvent(int callId) : base(EventId.UNHOLD, callId)
            {
            }
        }
    }
}
