/*
 * Defines event objects nested in the partial Events class, grouped under three base classes. Each
 * class passes a fixed EventId to its base constructor. RegMachineEvent and TunnelStateEvent
 * subclasses also pass a profile id, while ConnectionStateEvent subclasses pass only the id.
 * Payloads are stored in the constructor and read back through accessor methods, and most keep
 * them in private fields. The timer and shutdown events finish by marking themselves complete and
 * posting a DummyEvent through the background service, so the state machine gets an event to
 * transition on.
 */
namespace welvorix.core;

using System.Collections.Concurrent;
using Parse.Infrastructure.Utilities;
using welvorix.core;

public partial class Events
{
    public class AppStart : ConnectionStateEvent
    {
        public AppStart() : base(EventId.APPSTART) {}
    }

    public class AppExit : ConnectionStateEvent
    {
        public AppExit() : base(EventId.EXIT) {}
    }

    // Dummy event used to ensure state machine states cause a state 
    // transition - The SM only transitions state when an event is fired
    // even if the event handler code causes an internal state transition
    // It can also be used to trigger an event state trasition OUT of a state
    public class DummyEvent : ConnectionStateEvent
    {
        public DummyEvent() : base(EventId.DUMMY_EVENT_ID) {}
    }

    // Start the minute timer for conditions (didn't use call timer as we dont want it
    // tied to a specific call (which will not exist here))
    public class TimerEvent : ConnectionStateEvent
    {
        public TimerEvent() : base(EventId.TIMER_EVENT) {}
    }

    public class PushRegisterEvent : ConnectionStateEvent
    {
        public PushRegisterEvent() : base(EventId.PUSH_REGISTER) {}
    }
    
    public class PushProfileRegisterEvent : ConnectionStateEvent
    {
        /// <summary>
        /// Held as given: a null profile is stored without any check and returned as null by
        /// Profile().
        /// </summary>
        Profile _profile;

        public PushProfileRegisterEvent(Profile p) : base(EventId.PUSH_PROFILE_REGISTER) {
            _profile = p;
        }

        public Profile Profile() {
            return _profile;
        }
    }

    public class PushExpiryEvent : ConnectionStateEvent
    {
        // we set the expiry event on profile and voip timeouts but only for if one push has been sent
        public static bool Expired = false;

        /// <summary>
        /// Expired is static, so every PushExpiryEvent shares the one flag and it can be read
        /// without creating an event; building a new event does not reset it.
        /// </summary>
        public PushExpiryEvent() : base(EventId.PUSH_EXPIRY) {}
    }

    public class PushAppStartEvent : ConnectionStateEvent
    {
        int profId_;
        string callId_;
        string puship_;
        string? pushToken_;

        /// <summary>
        /// Stores the values exactly as passed. Unlike PushConnectEvent, a null callId stays null
        /// here, so CallId() can return null despite its non-nullable return type.
        /// </summary>
        public PushAppStartEvent(int profId, string callId, string puship, string? pushToken = null) : base(EventId.PUSH_APPSTART)
        {
            profId_ = profId;
            callId_ = callId;
            puship_ = puship;
            pushToken_ = pushToken;
        }

        public int ProfId() { return profId_; }
        public string CallId() { return callId_; }
        public string PushIp() { return puship_; }
        public string? PushToken() { return pushToken_; }
    }

    public class PushConnectEvent : ConnectionStateEvent
    {
        /// <summary>
        /// These fields are public and writable, so the accessors below return whatever was last
        /// assigned, which need not be the constructor values.
        /// </summary>
        public int profId_;
        public string callId_;
        public string puship_;
        public string? pushToken_;
        public PushConnectEvent (int profId, string callId, string puship, string? pushToken = null) : base (EventId.PUSH_CONNECT)
        {
            profId_ = profId;
            // A null callId becomes string.Empty, so new PushConnectEvent(3, null, ip).CallId()
            // gives "" rather than null, unless callId_ is reassigned later.
            callId_ = callId != null ? callId : string.Empty;
            puship_ = puship;
            pushToken_ = pushToken;
        }

        public int ProfId() { return profId_; }
        public string CallId() { return callId_; }
        public string PushIp() { return puship_; }
        public string? PushToken() { return pushToken_; }
    }

    public class TextMessageEvent : ConnectionStateEvent
    {
        /// <summary>
        /// Static and separate from PushExpiryEvent.Expired: each class owns its own flag, shared
        /// by all of its instances and starting false.
        /// </summary>
        public static bool Expired = false;

        public TextMessageInfo info_;
        /// <summary>
        /// Holds a profile id, not a Profile object; ProfId() returns it.
        /// </summary>
        public int profile_;

        public TextMessageEvent(int profId, TextMessageInfo info) : base(EventId.TEXT_MESSAGE)
        {
            profile_ = profId;
            info_ = info;
        }

        public int ProfId() { return profile_; }
        public TextMessageInfo TextInfo() { return info_; }
    }

    // Registration and state machine events

    public class RegInitEvent : RegMachineEvent
    {
        public RegInitEvent (int profileId) : base (EventId.REG_INIT, profileId)
        {
        }
    }
    
    public class DeleteProfile : RegMachineEvent
    {
        public DeleteProfile (int profileId) : base (EventId.DELETE_PROFILE, profileId)
        {
        }
    }
    
    public class QueryStack : RegMachineEvent
    {
        public QueryStack (int profileId) : base (EventId.QUERY_STACK, profileId)
        {
        }
    }
    
    public class RegisterProfile : RegMachineEvent
    {
        private Profile _p;

        /// <summary>
        /// The base receives p.ProfileId before the body runs, so a null p throws
        /// NullReferenceException here.
        /// </summary>
        public RegisterProfile (Profile p) : base (EventId.REG_PROFILE, p.ProfileId)
        {
            SipProfile = p;
        }

        /// <summary>
        /// The setter can swap the profile after construction, but the profile id already handed to
        /// the base stays the one taken from the constructor's profile.
        /// </summary>
        public Profile SipProfile 
        {
            get { return _p; } set { _p = value; }
        }
    }

    public class Unregister : RegMachineEvent
    {
        public Unregister (int profileId) : base (EventId.UNREGISTER, profileId) {}
    }
    
    // ========================= BLF / PRESENCE EVENTS =========================

    // Subscribe to busy lamp field (BLF) for a colleague
    public class BusyLampSubscribeEvent : ConnectionStateEvent
    {
        private int _profileId;
        private string _aor;
        private bool _subscribe;  // true = subscribe, false = unsubscribe

        /// <summary>
        /// One event type covers both directions: subscribe false asks to drop the subscription for
        /// the same aor.
        /// </summary>
        public BusyLampSubscribeEvent(int profileId, string aor, bool subscribe)
            : base(EventId.BUSY_LAMP_SUBSCRIBE)
        {
            _profileId = profileId;
            _aor = aor;
            _subscribe = subscribe;
        }

        public int ProfileId() => _profileId;
        public string Aor() => _aor;
        public bool Subscribe() => _subscribe;
    }

    // Subscribe to presence for extension status (available, away, etc.)
    public class PresenceSubscribeEvent : ConnectionStateEvent
    {
        private int _profileId;
        private string _aor;
        private bool _subscribe;

        /// <summary>
        /// The true/false meaning is the same as in BusyLampSubscribeEvent; the two types differ
        /// only in their event id.
        /// </summary>
        public PresenceSubscribeEvent(int profileId, string aor, bool subscribe)
            : base(EventId.PRESENCE_SUBSCRIBE)
        {
            _profileId = profileId;
            _aor = aor;
            _subscribe = subscribe;
        }

        public int ProfileId() => _profileId;
        public string Aor() => _aor;
        public bool Subscribe() => _subscribe;
    }

    // Publish our own presence status (e.g., away/back, do not disturb)
    public class PresencePublishEvent : ConnectionStateEvent
    {
        private string _status;     // "open" or "closed"
        private string? _activity;  // Activity like "away", "lunch", "meeting", etc.
        private string? _note;      // Custom note text

        /// <summary>
        /// Only status is non-nullable; activity and note may be null, and the accessors return
        /// them unchanged.
        /// </summary>
        public PresencePublishEvent(string status, string? activity, string? note)
            : base(EventId.PRESENCE_PUBLISH)
        {
            _status = status;
            _activity = activity;
            _note = note;
        }

        public string Status() => _status;
        public string? Activity() => _activity;
        public string? Note() => _note;
    }

    // enable background registration of all profiles and subsequent
    // deregistration. This is following the spec for location updates.

    public class BackgroundUnregisterEvent : RegMachineEvent
    {
        public BackgroundUnregisterEvent (int profileId) : base (EventId.BACKGROUND_UNREGISTER, profileId) {
        }
    }

    // =================================================

    // Events have to be -1 (from sessiosession.cs) for paths
    // that are tunnel only. No SIP based registration is performed.

    public class StartTunnelRegEvent : TunnelStateEvent
    {
        public StartTunnelRegEvent(int profileId) : base (EventId.TUNNEL_REG_INIT, profileId) {}
    }

    public class TunnelRegRetryEvent : TunnelStateEvent
    {
        public TunnelRegRetryEvent(int profileId) : base (EventId.TUNNEL_REGISTER_RETRY, profileId) {}
    }

    public class TunnelRegReset : TunnelStateEvent
    {
        public TunnelRegReset(int profileId) : base (EventId.TUNNEL_REG_RESET, profileId) {}
    }
    
    public class Registration : RegMachineEvent
    {
        private RegistrationDisplayState mState;
        /// <summary>
        /// mError stays 0 when the two-argument constructor is used, so Error() cannot tell a
        /// missing code from an explicit code of 0.
        /// </summary>
        private int mError;

        public Registration (int profileId, RegistrationDisplayState state) : base (EventId.REGISTRATION, profileId)
        {
            mState = state;
        }

        public Registration (int profileId, RegistrationDisplayState state, int code) : base (EventId.REGISTRATION, profileId)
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
    /// Mirrors Registration field for field but derives from TunnelStateEvent and uses the
    /// TUNNEL_REGISTRATION id, so handlers can tell tunnel results apart by type and id.
    /// </summary>
    public class TunnelRegistration : TunnelStateEvent
    {
        private RegistrationDisplayState mState;
        private int mError;

        public TunnelRegistration (int profileId, RegistrationDisplayState state) : base (EventId.TUNNEL_REGISTRATION, profileId)
        {
            mState = state;
        }

        /// <summary>
        /// As with Registration, the two-argument form leaves the error at 0.
        /// </summary>
        public TunnelRegistration (int profileId, RegistrationDisplayState state, int code) : base (EventId.TUNNEL_REGISTRATION, profileId)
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
    
    public class NetworkDisconnected : ConnectionStateEvent
    {
        public NetworkDisconnected() : base(EventId.NETWORK_UNAVAIL) { }
    }

    public class NetworkConnected : ConnectionStateEvent
    {
        private string ip_;

        /// <summary>
        /// The address string is stored as given; it is not parsed or validated here.
        /// </summary>
        public NetworkConnected(string ip) : base(EventId.NETWORK_CONNECTED) { ip_ = ip; }

        public string IpAddress() { return ip_; }
    }

    public class RegDelayTimerEvent : ConnectionStateEvent
    {
        public RegDelayTimerEvent() : base(EventId.REG_DELAY_TIMER) {}

        /// <summary>
        /// Marks this timer event complete, then posts a DummyEvent, because the state machine only
        /// moves when some event arrives.
        /// </summary>
        public void TimerCompleted(IBackgroundService service)
        {
            MarkComplete(true);

            var evt = new Events.DummyEvent();
            // The event is wrapped in a ConcurrentMessage tagged Connection and sent with
            // SendMessage, whereas ShutdownCompleted passes its DummyEvent straight to
            // SendConnectionEvent.
            ConcurrentMessage mess = new ConcurrentMessage();

            mess.Event = evt;
            mess.MessageIdentifier = ConcurrentMessage.MessageId.Connection;
            service.SendMessage(mess);
        }
    }
    
    public class ShutdownEvent : ConnectionStateEvent
    {
        public ShutdownEvent() : base(EventId.SHUTDOWN_EVENT){}

        /// <summary>
        /// Same two steps as TimerCompleted: mark this event complete first, then post a DummyEvent
        /// so the waiting state can transition out.
        /// </summary>
        public void ShutdownCompleted(IBackgroundService service)
        {
            MarkComplete(true);

            var evt = new Events.DummyEvent();

            service.SendConnectionEvent(evt);
        }
    }

    public class BackgroundEvent : ConnectionStateEvent
    {
        public BackgroundEvent() : base(EventId.BACKGROUND_EVENT) {}
    }
}
