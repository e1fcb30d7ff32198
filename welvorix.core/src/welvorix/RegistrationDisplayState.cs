namespace WelvoRix;

/// <summary>
/// The registration state of a SIP account as shown in the UI.
/// </summary>
public enum RegistrationDisplayState
{
    /// <summary>
    /// Order sets the underlying values; insert new states only at the end if values are stored or
    /// compared numerically.
    /// </summary>
    NETWORK_UNAVAILABLE,
    NOT_REGISTERED,
    UNREGISTERING,
    REGISTER_ERROR,
    REGISTERED,
    REREGISTER,
    REGISTERING,
    PUSH
}
