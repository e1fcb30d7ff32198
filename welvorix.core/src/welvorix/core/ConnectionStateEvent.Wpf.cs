/*
 * An event that carries only its EventId, which it passes to the base class.
 */
using WelvoRix.Core;

namespace WelvoRix.Core
{
    public class ConnectionStateEvent : WelvoRixEvent
    {
        private int mProfile;

        public ConnectionStateEvent(EventId id) : base(id)
        {
        }
    }
}
