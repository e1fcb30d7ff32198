/*
 * Presence values 0 to 10. default(PresenceState) is Offline, and Unknown sits at 7, not at the
 * end.
 */
namespace welvorix.core;

    public enum PresenceState
    {
        Offline,
        Online,
        Away,
        Busy,
        OnThePhone,
        DoNotDisturb,
        Idle,
        Unknown,
        Connecting,
        Ringing,
        Unsupported,
    }
