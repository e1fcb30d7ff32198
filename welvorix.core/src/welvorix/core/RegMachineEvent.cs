/*
 * An event carrying a profile number along with the event id passed to WelvoRixEvent.
 */
using System.Runtime;

namespace welvorix.core;

public class RegMachineEvent : WelvoRixEvent
{
    private int mProfile;
    public RegMachineEvent (EventId id, int profile) : base (id)
    {
        mProfile = profile;
    }

    public int ProfileId()
    {
        return mProfile;
    }

}
