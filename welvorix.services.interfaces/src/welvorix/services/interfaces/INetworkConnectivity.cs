/*
 * Reports whether a network is available and accepts a nested three-value State.
 */
namespace welvorix.services.interfaces
{
public interface INetworkConnectivity
{
    enum State
    {
        UNKNOWN,
        CONNECTED,
        NOT_CONNECTED
    }

    bool IsNetworkAvailable();
    void SetState(State state);
}
}
