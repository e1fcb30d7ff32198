namespace welvorix.services.interfaces;

using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// One-shot fetch of provisioning data for a single-use token.
/// </summary>
public interface ITokenProvisioningFetcher
{
    /// <summary>
    /// The token is single-use, so it should not be fetched twice; the host names the server to
    /// ask.
    /// </summary>
    Task<TokenProvisionResult> FetchAsync(string token, string host, CancellationToken ct = default);
}

/// <summary>
/// Network covers failures with no server answer, as distinct from the server's own replies.
/// </summary>
public enum TokenProvisionStatus
{
    Success,
    NotFound,
    Expired,
    /// <summary>
    /// RateLimited suggests waiting before retrying, unlike NotFound or Expired.
    /// </summary>
    RateLimited,
    Network,
    ServerError,
}
