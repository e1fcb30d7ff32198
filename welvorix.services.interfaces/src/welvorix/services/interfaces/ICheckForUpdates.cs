/*
 * Asynchronously checks whether an application update is available.
 */
using System.Threading.Tasks;

namespace welvorix.services.interfaces
{
    public interface ICheckForUpdates
    {
        Task CheckIfUpdateAvailable();
    }
}
