namespace WelvoRix.Core;

/// <summary>
/// A grouping of all message sources to the ConcurrentMessage handler.
/// </summary>
public interface IConcurrentMessageHandler
{
    /// <summary>
    /// Called for each message whose id the handler registered for.
    /// </summary>
    public void ProcessEventHandler(ConcurrentMessage msg);
}
