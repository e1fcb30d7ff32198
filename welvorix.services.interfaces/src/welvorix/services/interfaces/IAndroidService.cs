/*
 * Starts and stops an Android service, optionally with call, SIP and push details.
 */
namespace welvorix.services.interfaces
{
public interface IAndroidService
{
    void StartService(string callId = null, string sipId = null, bool push = false, string puship = null);
    void StopService();
}
}
