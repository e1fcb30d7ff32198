namespace WelvoRix;

/// <summary>
/// The lifecycle state of the SIP stack.
/// </summary>
public enum SipStackState
{
    /// <summary>
    /// Numeric values follow declaration order; keep them matched to the native stack states.
    /// </summary>
    SIP_STACK_SHUTDOWN,
    SIP_STACK_CREATED,
    SIP_STACK_RUNNING
}
