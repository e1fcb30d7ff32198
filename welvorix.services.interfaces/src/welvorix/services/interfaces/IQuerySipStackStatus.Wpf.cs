/*
 * Contract for awaiting a boolean SIP stack status with cancellation, plus initialising its source
 * and setting the result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace WelvoRix.Services.Interfaces
{
    public interface IQuerySipStackStatus
    {
        Task<bool> WaitQuerySipStack(CancellationToken cancellationToken);

        void InitQueryStatusSource();

        void SetResult(bool status);
    }
}
