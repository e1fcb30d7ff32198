namespace WelvoRix.Core;

/// <summary>
/// This enum of reasons an outbound call isn't connected.
/// DisconnectReason adds precise information to what ReSIP
/// causes indicates via its call and incoming call state
/// transfers. 
/// For instance a ReSIP callstate and incoming call state
/// of CALL_ENDED maps to either Rejected, Cancelled, Remote
/// and Missed on the C# side. 
/// </summary>
public enum DisconnectReason
{
    /// <summary>
    /// Only the Missed reason counts a call as missed; the other three say which side ended the
    /// call.
    /// </summary>
    Rejected,				// the remote UAC is cancelling the call
    Cancelled,				// we are cancelling the call locally
    Remote,					// the remote UAC sent an ended message
    Missed,					// we didn't get an answer in time
}
