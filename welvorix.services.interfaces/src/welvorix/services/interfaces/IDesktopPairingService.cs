/*
 * Runs a desktop pairing session: starting it returns a string, and events deliver the received
 * username and password or an error message.
 */
using System.Threading.Tasks;

namespace welvorix.services.interfaces;

public interface IDesktopPairingService
{
    Task<string> StartPairingSessionAsync();
    Task CancelPairingSessionAsync();
    event System.Action<string, string>? OnCredentialsReceived; // username, password
    event System.Action<string>? OnPairingError;
    bool IsSessionActive { get; }
}
