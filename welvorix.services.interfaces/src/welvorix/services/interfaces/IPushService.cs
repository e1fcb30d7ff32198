/*
 * Registers and unregisters push accounts and ensures that registration is in place.
 * NonVoIPDeviceToken has a default body, so implementers may leave it out.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welvorix.core;

namespace welvorix.services.interfaces;

public interface IPushService
{
    public string NonVoIPDeviceToken => "";

    Task RegisterPushAccount(string url, Profile p, bool foreground = false);

    Task UnregisterPushAccount(string url, List<int> identifiers, bool permanent = false);

    void EnsurePushRegistration();
}
