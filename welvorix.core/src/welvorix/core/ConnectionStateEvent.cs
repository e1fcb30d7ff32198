/*
 * Event type that carries a private profile number on top of the base event.
 */
namespace welvorix.core;

public class ConnectionStateEvent(EventId id) : WelvoRixEvent(id)
{
    private int mProfile;
}
