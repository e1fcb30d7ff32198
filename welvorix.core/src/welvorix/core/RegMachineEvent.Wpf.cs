/*
 * Event that adds a profile number, fixed at construction, to a WelvoRixEvent.
 */
namespace WelvoRix.Core
{
    public class RegMachineEvent : WelvoRixEvent
    {
        private int mProfile;

        public RegMachineEvent(EventId id, int profile) : base(id)
        {
            mProfile = profile;
        }

        public int ProfileId() { return mProfile; }
    }
}
