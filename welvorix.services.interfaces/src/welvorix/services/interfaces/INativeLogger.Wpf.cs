// Added for the WPF program's interfaces (WelvoRix.Services.Interfaces): the platform log the call
// and registration code write to.
namespace WelvoRix.Services.Interfaces;

public interface INativeLogger
{
    void LogInfo(string message);
}
