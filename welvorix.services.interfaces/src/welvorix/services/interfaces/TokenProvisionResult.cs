/*
 * Immutable outcome of token provisioning, built only through the Success and Failure factories
 * because the constructor is private.
 */
using welvorix.core;
using Prism.Events;
using System.Security.Cryptography.X509Certificates;
using Parse;

namespace welvorix.services.interfaces
{
public class TokenProvisionResult
{
    public TokenProvisionStatus  Status  { get; }
    public ProvisioningWrapper?  Wrapper { get; }
    /// <summary>
    /// Needs both a Success status and a non-null Wrapper: Success(null) yields IsSuccess false,
    /// and Failure always leaves Wrapper null.
    /// </summary>
    public bool IsSuccess => Status == TokenProvisionStatus.Success && Wrapper != null;

    private TokenProvisionResult(TokenProvisionStatus status, ProvisioningWrapper? wrapper)
        { Status = status; Wrapper = wrapper; }

    public static TokenProvisionResult Success(ProvisioningWrapper wrapper)
        => new(TokenProvisionStatus.Success, wrapper);
    public static TokenProvisionResult Failure(TokenProvisionStatus status)
        => new(status, null);
}
}
