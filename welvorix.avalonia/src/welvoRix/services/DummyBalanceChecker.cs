using welvorix.avalonia;
using welvorix.core;
using welvorix.services.interfaces;
using System.Threading.Tasks;

namespace welvorix.services;

public class DummyBalanceChecker: IBalanceChecker
{
    /// <summary>
    /// Returns a completed task with no balance, so a caller that awaits it gets null.
    /// </summary>
    public Task<string> GetBalance(string url, Profile p)
    {
        return Task.FromResult<string>(null);
    }
}
