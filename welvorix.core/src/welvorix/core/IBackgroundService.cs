namespace WelvoRix.Core;

/// <summary>
/// Interface that defines the operations for the SipStackManager's
/// scheduled background thread. This eventthread receives and posts
/// events defined in the EventId.cs list of events. 
/// </summary>
public interface IBackgroundService
{
    /// <summary>
    /// The async overload runs until stoppingToken is cancelled; the other overload processes the
    /// queue once.
    /// </summary>
    public Task ProcessMessage(CancellationToken stoppingToken);
    
    /// <summary>
    /// Processes the queued events that drive the call state machine.
    /// </summary>
    public void ProcessMessage();
    
    /// <summary>
    /// Starts the timer that drives the SIP stack's callbacks.
    /// </summary>
    public void StartResipTimer();

    /// <summary>
    /// Stops the timer so that no further SIP stack callbacks
    /// or events are processed.
    /// </summary>
    public void StopResipTimer();
    /// <summary>
    /// Each Send method places an event on the queue of one kind: connection, control,
    /// registration, tunnel or call.
    /// </summary>
    public void SendMessage(ConcurrentMessage msg);
    public void SendConnectionEvent(WelvoRixEvent ev);
    public void SendControlEvent(WelvoRixEvent ev);
    public void SendRegistrationEvent(WelvoRixEvent ev);
    public void SendTunnelEvent(WelvoRixEvent ev);
    public void SendCallEvent(WelvoRixEvent ev);
    
    
    /// <summary>
    /// The handler receives only the listed message ids.
    /// </summary>
    public void RegisterMessageHandler(ConcurrentMessage.MessageId[] messageIds, IConcurrentMessageHandler handler);
    public void StopThread();
}
