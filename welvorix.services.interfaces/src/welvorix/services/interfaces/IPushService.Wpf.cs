/*
 * Asynchronous push registration for a profile, and unregistration by a list of identifiers, both
 * against a URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IPushService
    {
        Task RegisterPushAccount(string url, Profile p);

        Task UnregisterPushAccount(string url, List<int> identifiers);
    }
}
