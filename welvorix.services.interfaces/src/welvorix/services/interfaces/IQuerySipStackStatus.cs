/*
 * Contract for awaiting a bool SIP stack status, cancellable by token, that SetResult supplies.
 */
namespace welvorix.services.interfaces;

public interface IQuerySipStackStatus
{
    System.Threading.Tasks.Task<bool> WaitQuerySipStack(System.Threading.CancellationToken cancellationToken);
    void InitQueryStatusSource();
    void SetResult(bool status);
}
