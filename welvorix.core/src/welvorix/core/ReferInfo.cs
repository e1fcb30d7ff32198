/*
 * Holds a refer target, the referring party and a call number. The constructor, CallId and
 * SetCallId are private, so only ReferTo and ReferredBy are reachable from outside.
 */
namespace welvorix.core;

public class ReferInfo
{
    private string mReferTo;
    private string mReferredBy;
    private int mCallId;

    private ReferInfo (string referTo, string referredBy, int callId)
    {
        mReferTo = referTo;
        mReferredBy = referredBy;
        mCallId = callId;
    }

    public string ReferTo ()
    {
        return mReferTo;
    }

    public string ReferredBy ()
    {
        return mReferredBy;
    }

    private int CallId ()
    {
        return mCallId;
    }

    private void SetCallId (int callId)
    {
        mCallId = callId;
    }
}
