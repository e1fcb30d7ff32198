/*
 * Logs info messages natively and checks for Android version 15.
 */
namespace welvorix.services.interfaces
{
public interface INativeLogger
{
    bool CheckAndroidVersion15();
    void LogInfo(string message);
}
}
