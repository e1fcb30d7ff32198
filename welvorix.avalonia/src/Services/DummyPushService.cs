/*
 * Implements push registration as no-ops: every call returns at once and nothing is sent or
 * stored.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia.Services;

public class DummyPushService : IPushService
{
    public Task RegisterPushAccount(string url, Profile p, bool foreground = false)
    {
        return Task.CompletedTask;
    }

    public Task UnregisterPushAccount(string url, List<int> identifiers, bool permanent = false)
    {
        return Task.CompletedTask;
    }

    public void EnsurePushRegistration()
    {
        // No-op.
    }
}
