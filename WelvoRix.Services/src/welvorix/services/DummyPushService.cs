// Added for the WPF program's services (WelvoRix.Services): the push registration
// RegistrationControl calls, written from the desktop program's DummyPushService (welvorix.avalonia); push is
// not supported on Windows, so every call succeeds and does nothing.
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Services
{
    public class DummyPushService : IPushService
    {
        public Task RegisterPushAccount(string url, Profile p)
        {
            return Task.CompletedTask;
        }

        public Task UnregisterPushAccount(string url, List<int> identifiers)
        {
            return Task.CompletedTask;
        }
    }
}
