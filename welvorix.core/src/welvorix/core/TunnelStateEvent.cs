/*
 * A WelvoRixEvent that also carries the integer profile it concerns, read back through
 * ProfileId().
 */
namespace welvorix.core
{
    public class TunnelStateEvent : WelvoRixEvent
    {
        private int mProfile;

        public TunnelStateEvent(EventId id, int profile) : base(id)
        {
            mProfile = profile;
        }

        public int ProfileId()
        {
            return mProfile;
        }
    }
}
