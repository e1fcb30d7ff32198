/*
 * Contract to start a call-related service with push settings, and to stop it.
 */
namespace WelvoRix.Services.Interfaces
{
    public interface IAndroidService
    {
        void StartService(string callId, string sipId, bool push, string puship);

        void StopService();
    }
}
