using welvorix.avalonia;
using welvorix.core;
using welvorix.services.interfaces;
using System.Threading.Tasks;

namespace welvorix.services;

public class DummyBalanceChecker: IBalanceChecker
{
    /// <summary>
    /// Returns a null task rather than a completed one.
    /// </summary>
    public Task<string> GetBalance(string url, Profile p)
    {
        return null;
    }
}
