/*
 * Pairs a CallMode, such as a transfer or full-screen state, with the CallCollection it applies to
 * and an optional CallDisplayInfo that defaults to null.
 */
using welvorix.core;

namespace welvorix.services.interfaces
{
public enum CallMode
{
    CALL,
    TRANSFER,
    ATTENDEDTRANSFER,
    FORWARDING,
    CONNECTED,
    FULLSCREEN,
}

public struct CallModeDetails
{
    public CallMode			Mode;
    public CallDisplayInfo	Info;
    public CallCollection	Call;

    public CallModeDetails(CallMode mode, CallCollection call, CallDisplayInfo info=null)
    {
        Call = call;
        Mode = mode;
        Info = info;
    }
}
}
