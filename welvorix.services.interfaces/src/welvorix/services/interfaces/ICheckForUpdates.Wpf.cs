/*
 * Contract for an asynchronous check for whether an update is available.
 */
using System.Threading.Tasks;

namespace WelvoRix.Services.Interfaces
{
    public interface ICheckForUpdates
    {
        Task CheckIfUpdateAvailable();
    }
}
