/*
 * Defines call-machine, registration-machine and connection event types as nested classes of the
 * partial Events class. Each constructor hands a fixed EventId to its base, together with a call
 * id for CallMachineEvent types, a profile id for RegMachineEvent types, or nothing beyond the id
 * for ConnectionStateEvent types. It then keeps its remaining arguments in fields. Handlers read
 * those values back through getter methods or, for some types, through public fields that can also
 * be overwritten after construction. A few types reuse another type's EventId, so the id alone
 * does not always identify the class.
 */
namespace welvorix.core;

public partial class Events
{
    // Call timer
    
    public class CallTimer : CallMachineEvent
    {
        /// <summary>
        /// Carries nothing beyond the CALL_TIMER id and the call it belongs to.
        /// </summary>
        public CallTimer (int callId)
            : base (EventId.CALL_TIMER, callId)
        {
        }
    }
    
    public class StartVideoRender : CallMachineEvent
    {
        /// <summary>
        /// Public field: anyone holding the event can read or replace the render info before a
        /// handler uses it.
        /// </summary>
        public VideoRenderInfo _info;

        public StartVideoRender (int callId, VideoRenderInfo info)
            : base (EventId.START_VIDEO_RENDER, callId)
        {
            // Stored as passed, with no null check, so a null info reaches the handler as null.
            _info = info;
        }
    }

    public class RestartLocalVideoRender : CallMachineEvent
    {
        /// <summary>
        /// Holds a RenderInfo, not the VideoRenderInfo of StartVideoRender, so handlers need the
        /// matching cast.
        /// </summary>
        public RenderInfo _info;

        public RestartLocalVideoRender(int callId, RenderInfo info)
            : base(EventId.RESTART_LOCAL_VIDEO_RENDER, callId)
        {
            _info = info;
        }
    }

    // for camera and microphone 'test' operations on the prepare page
    public class StartTestVideoRender : CallMachineEvent
    {
        public TestVideoRenderInfo _info;

        /// <summary>
        /// Shares START_VIDEO_RENDER with StartVideoRender, so handlers must tell the two apart by
        /// type, not by event id.
        /// </summary>
        public StartTestVideoRender (int callId, TestVideoRenderInfo info) : base (EventId.START_VIDEO_RENDER, callId)
        {
            _info = info;
        }
    }
    
    public class TelephonyEvent : CallMachineEvent
    {
        /// <summary>
        /// No payload; the TELEPHONY_EVENT id and the call id are all it carries.
        /// </summary>
        public TelephonyEvent(int callId) : base (EventId.TELEPHONY_EVENT, callId) {}
    }
    

    
    public class UnregisterTimer : RegMachineEvent
    {
        /// <summary>
        /// Keyed by profile id rather than call id, as a RegMachineEvent.
        /// </summary>
        public UnregisterTimer(int profileId) : base(EventId.UNREGISTER_TIMER, profileId) { }
    }

    public class ReregisterTimer : RegMachineEvent 
    {
        /// <summary>
        /// The class is ReregisterTimer but its id is REGISTER_TIMER, so searching by the id name
        /// will not find the class name.
        /// </summary>
        public ReregisterTimer(int profileId) : base(EventId.REGISTER_TIMER, profileId) { }
    }

    /// <summary>
    /// Each event owns a fresh, empty dictionary; Store() hands out that same instance, so callers
    /// fill it in place.
    /// </summary>
    public class SubscriptionEvent : RegMachineEvent
    {
        /// <summary>
        /// Only the constructor assigns this field, so every Store() call on one event returns the
        /// same dictionary.
        /// </summary>
        private Dictionary<string, int> _messageStore;

        /// <summary>
        /// The profile id goes to the RegMachineEvent base, and a new dictionary is created per
        /// event, so two SubscriptionEvent objects never share entries and each starts with zero.
        /// </summary>
        public SubscriptionEvent (int profileId) : base (EventId.SUBSCRIPTION, profileId) 
        {
            _messageStore = new Dictionary<string, int>();
        }

        public Dictionary<string, int> Store()
        {
            return _messageStore;
        }
    }
    
    // for outgoing call (always have a cid at this point!)
    
    public class OutgoingCall : CallMachineEvent
    {
        /// <summary>
        /// Kept as given; nothing checks for a null or empty destination.
        /// </summary>
        private string mDest;

        public OutgoingCall (string dest, int callId) : base (EventId.OUTGOING_CALL, callId)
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
        /// Copy of the call id also given to the base; CallId() returns this copy.
        /// </summary>
        private int mCallId;

        /// <summary>
        /// The call id is kept in a field as well as being passed to the base class.
        /// </summary>
        public OutgoingSecondCallByReferEvent (ReferInfo info, int callId) : base (EventId.OUTGOING_2ND_CALL_BY_REFER, callId)
        {
            mReferInfo = info;
            mCallId = callId;
        }

        /// <summary>
        /// Returns the refer info given to the constructor.
        /// </summary>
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
        // name from remote party
        private int mProfileId;
        /// <summary>
        /// Set once from the last constructor argument and read back by VideoActive().
        /// </summary>
        private bool mVideoActive;

        /// <summary>
        /// The argument order differs from CallerIdUpdateEvent and ReferEvent, where the remote
        /// user comes before the display name; check positions when calling.
        /// </summary>
        public IncomingCallEvent (string remoteAor, string displayName, string accountName, int callId, string username, int profId, string remoteUser, bool videoActive) 
                    : base (EventId.INCOMING_CALL, callId)
        {
            // Passing (aor, name, ...) puts the first argument in mRemoteAor and the second in
            // mRemoteDisplayName, the reverse of the assignment order written here.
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
        
        /// <summary>
        /// 'new' hides an inherited DisplayName member, so a caller holding the base type gets the
        /// base version, not the remote name.
        /// </summary>
        public new string DisplayName()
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

        /// <summary>
        /// The profile id is held only here; the base event is keyed by the call id.
        /// </summary>
        public int ProfileId()
        {
            return mProfileId;
        }

        /// <summary>
        /// Returns the seventh constructor argument, which is separate from Username(), the fifth.
        /// </summary>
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
        /// Example: new CallerIdUpdateEvent(aor, user, name, 2, 7) keys the event by call 7 and
        /// reports profile 2 from ProfileId().
        /// </summary>
        public CallerIdUpdateEvent(string remoteAor, string remoteUser, string displayName, int profId, int callId)
            : base(EventId.INCOMING_CALLERID, callId)
        {
            mRemoteDisplayName = displayName;
            mRemoteAor = remoteAor;
            mRemoteUser = remoteUser;
            mProfileId = profId;
        }

        /// <summary>
        /// Returns the third constructor argument, not the second.
        /// </summary>
        public new string DisplayName()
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
        /// The account and user names are always empty here; the profile and original call id have
        /// no getters.
        /// </summary>
        public ReferEvent(string remoteAor, string remoteUser, string displayName, int callId, int profile, int origCallId)
                    : base(EventId.REFER_CALL, callId)
        {
            mRemoteDisplayName = displayName;
            mRemoteAor = remoteAor;
            mRemoteUser = remoteUser;
            mAccountName = string.Empty;
            mUserName = string.Empty;
            _profile = profile;
            _origCallId = origCallId;
        }

        public new string DisplayName()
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
        /// <summary>
        /// Duplicates the base call id; CallId() reads this field.
        /// </summary>
        private int mCallId;
        private int mCode;
        private string? mText;
        private bool mVideoactive;
        private bool mSendingvideo;

        /// <summary>
        /// Code and text are stored unchanged; text may be null, so StatusText() can return null.
        /// </summary>
        public CallStateChange (CallDisplayState state, int callId, int code, 
                                string? text, bool active, bool sending) : base (EventId.CALL_STATE, callId)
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

        public string? StatusText()
        {
            return mText;
        }
    }
    
    // state change for system calls
    public class CallStateChangeAlert : CallMachineEvent
    {
        private CallDisplayState mState;
        private int mCallId;
        private int mCode;
        private string? mText;
        private string? mDisplayname;
        private string? mCalled;
        private bool mLocalring;

        /// <summary>
        /// called is the fifth argument and disp the sixth; both are nullable strings, so a swap
        /// compiles without warning.
        /// </summary>
        public CallStateChangeAlert (CallDisplayState state, int callId, int code, 
                                     string? text, string? called, string? disp, bool localring) : base (EventId.CALL_STATE_ALERT, callId)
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

        public string? StatusText()
        {
            return mText;
        }

        public string? DisplayName()
        {
            return mDisplayname;
        }

        public string? CalledParty()
        {
            return mCalled;
        }

        /// <summary>
        /// Returns the localring flag exactly as given.
        /// </summary>
        public bool LocalRing()
        {
            return mLocalring;
        }
    }
    
    public class DTMFDigit : CallMachineEvent
    {
        private int mDigit;

        /// <summary>
        /// Both arguments are int, so a swap compiles: DTMFDigit(5, 12) sends digit 5 on call 12,
        /// while DTMFDigit(12, 5) sends digit 12 on call 5. No range check is made on the digit.
        /// </summary>
        public DTMFDigit (int digit, int callId) : base (EventId.DTMF_DIGIT, callId)
        {
            mDigit = digit;
        }

        public int Digit()
        {
            return mDigit;
        }
    }
    
    // when key is released - stop the RTP packet.
    public class DTMFStop : CallMachineEvent
    {
        /// <summary>
        /// Carries only the call id; the DTMF_STOP id is the whole message.
        /// </summary>
        public DTMFStop(int callId) : base(EventId.DTMF_STOP, callId) { }
    }
    
    public class MuteEvent : CallMachineEvent
    {
        /// <summary>
        /// Mute and unmute are separate event types with separate ids, not one event with a flag.
        /// </summary>
        public MuteEvent (int callId) : base (EventId.MUTE, callId)
        {
        }
    }
    
    public class UnMuteEvent : CallMachineEvent
    {
        public UnMuteEvent (int callId) : base (EventId.UNMUTE, callId)
        {
        }
    }

    public class AddVideoEvent : CallMachineEvent
    {
        /// <summary>
        /// ADD_VIDEO and REMOVE_VIDEO are separate ids; SendVideoEvent below carries a flag
        /// instead.
        /// </summary>
        public AddVideoEvent(int callId) : base(EventId.ADD_VIDEO, callId) { }
    }

    public class RemoveVideoEvent : CallMachineEvent
    {
        public RemoveVideoEvent(int callId) : base(EventId.REMOVE_VIDEO, callId) { }
    }

    public class SendVideoEvent : CallMachineEvent
    {
        private bool mSendvideo;

        /// <summary>
        /// send is kept as given and read back through SendingVideo().
        /// </summary>
        public SendVideoEvent(int callId, bool send) : base(EventId.SEND_VIDEO, callId)
        {
            mSendvideo = send;
        }

        public bool SendingVideo() { return mSendvideo; }
    }

    public class ToggleCameraEvent : CallMachineEvent
    {
        /// <summary>
        /// Carries only the call id.
        /// </summary>
        public ToggleCameraEvent (int callId) : base(EventId.TOGGLE_CAMERA, callId) { }
    }

    // disconnect : remove all transports during a refer event transition
    public class RemoveTransports : ConnectionStateEvent
    {
        /// <summary>
        /// As a ConnectionStateEvent it takes no call or profile id; its base receives only the
        /// event id.
        /// </summary>
        public RemoveTransports() : base(EventId.REMOVE_TRANSPORTS) { }
    }

    // add transports back after a refer event.
    public class AddTransports : ConnectionStateEvent
    {
        /// <summary>
        /// Same shape as RemoveTransports, with the ADD_TRANSPORTS id.
        /// </summary>
        public AddTransports() : base(EventId.ADD_TRANSPORTS) { }
    }

    // Sent a re-invite with new IP/port info - called after the refer event has completed its
    // transport manipulation.
    public class TargetRefreshEvent : CallMachineEvent
    {
        /// <summary>
        /// Keyed by call id, unlike the two transport events above.
        /// </summary>
        public TargetRefreshEvent(int callId) : base(EventId.TARGET_REFRESH, callId) { }
    }

    public class PushSuccessConnectEvent : CallMachineEvent
    {
        /// <summary>
        /// These fields are public, so a handler can change them after construction, and the
        /// getters below then return the new values.
        /// </summary>
        public int profId_;
        public int callId_;
        public string callIdstr_;
        public string? puship_;

        /// <summary>
        /// Uses PUSH_CONNECT, the same id as the connection-level PushConnectEvent, but it is a
        /// call-machine event keyed by call id.
        /// </summary>
        public PushSuccessConnectEvent(int callId, int profId, string callIdstr, string? puship) : base(EventId.PUSH_CONNECT, callId)
        {
            profId_ = profId;
            // callId_ repeats the id already given to the base; CallId() reads this copy.
            callId_ = callId;
            puship_ = puship;
            // A null call id string becomes empty; the push IP may stay null.
            callIdstr_ = callIdstr ?? string.Empty;
        }

        public int ProfId() { return profId_; }
        public string CallIdStr() { return callIdstr_; }
        public int CallId() { return callId_; }
        public string? PushIp() { return puship_; }
    }

    public class TerminateConnections : CallMachineEvent
    {
        /// <summary>
        /// A call-machine event keyed by call id, unlike the connection-level transport events.
        /// </summary>
        public TerminateConnections(int callId) : base(EventId.TERMINATE_CONNECTIONS, callId) { }
    }

    public class TransferCall : CallMachineEvent
    {
        private string mDestAddress;
        private bool mAttended;
        private int mAlternateId;

        /// <summary>
        /// The alternate id is passed through as given.
        /// </summary>
        public TransferCall(string destAddress, int callId, bool attended, int alternateId) : base(EventId.TRANSFER_CALL, callId)
        {
            mDestAddress = destAddress;
            mAttended = attended;
            mAlternateId = alternateId;
        }

        /// <summary>
        /// 'new' hides an inherited member of the same name.
        /// </summary>
        public new string DestinationAddress() { return mDestAddress; }
        /// <summary>
        /// Returns the fourth constructor argument.
        /// </summary>
        public int AlternateId() { return mAlternateId; }
        /// <summary>
        /// True when the third constructor argument was true.
        /// </summary>
        public bool AttendedTransfer() { return mAttended; }
    }

    // Call to a 3rd party to add into the existing call (eg conference)
    public class ForwardCall : CallMachineEvent
    {
        private string mDestAddress;
        /// <summary>
        /// Duplicates the base call id; CallId() returns this copy.
        /// </summary>
        private int mCallId;

        /// <summary>
        /// Destination first, then call id, matching the first two arguments of TransferCall.
        /// </summary>
        public ForwardCall(string destAddress, int callId) : base(EventId.FORWARD_CALL, callId)
        {
            mDestAddress = destAddress;
            mCallId = callId;
        }

        public new string DestinationAddress() { return mDestAddress; }
        public int CallId() { return mCallId; }
    }

    public class AcceptCallEvent : CallMachineEvent
    {
        private bool mAcceptVideo;

        /// <summary>
        /// acceptVideo has no default here, so every caller must say whether video is accepted.
        /// </summary>
        public AcceptCallEvent (int callId, bool acceptVideo) : base (EventId.ACCEPT_CALL, callId)
        {
            mAcceptVideo = acceptVideo;
        }

        public bool AcceptVideo()
        {
            return mAcceptVideo;
        }
    }
    
    public class DeclineCallEvent : CallMachineEvent
    {
        /// <summary>
        /// Decline, merge, split, end, hold and unhold each carry only their own event id and the
        /// call id.
        /// </summary>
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
        public EndCallEvent (int callId) : base (EventId.END_CALL, callId)
        {
        }
    }
    
    public class HoldEvent : CallMachineEvent
    {
        /// <summary>
        /// HoldEvent and UnHoldEvent are separate types, so the handler picks the action from the
        /// id, HOLD or UNHOLD.
        /// </summary>
        public HoldEvent (int callId) : base (EventId.HOLD, callId)
        {
        }
    }
    
    public class UnHoldEvent : CallMachineEvent
    {
        public UnHoldEvent (int callId) : base (EventId.UNHOLD, callId)
        {
        }
    }
}
