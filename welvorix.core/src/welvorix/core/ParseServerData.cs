// Added for the WPF program's core (WelvoRix.Core): the payload type of the HandleServerResponse
// event; nothing in the WPF program publishes or reads one yet.
namespace WelvoRix.Core;

public class ParseServerData
{
}
