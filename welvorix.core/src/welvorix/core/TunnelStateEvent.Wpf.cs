/*
 * Pairs an event id with the profile number it concerns.
 */
namespace WelvoRix.Core;

public class TunnelStateEvent(EventId id, int profile) : WelvoRixEvent(id)
{ 
    private int mProfile = profile;

    public int ProfileId()
    {
        return mProfile;
    }
}
