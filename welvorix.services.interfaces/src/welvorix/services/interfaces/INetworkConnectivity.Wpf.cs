/*
 * Network availability check, plus a setter for the nested connection State enum.
 */
namespace WelvoRix.Services.Interfaces
{
    public interface INetworkConnectivity
    {
        enum State { UNKNOWN = 0, CONNECTED, NOT_CONNECTED }

        bool IsNetworkAvailable();

        void SetState(State state);
    }
}
