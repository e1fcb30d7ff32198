/*
 * Builds an HTTPS GET URL from a host and an escaped token, sends it, and turns the response into
 * a TokenProvisionResult. The host comes from the caller if it is non-blank, else from the
 * WELVORIX_PROVISIONING_HOST environment variable, else from a built-in name. A 200 body is
 * accepted only if it holds at least one SIP account. 404, 410 and 429 map to NotFound, Expired
 * and RateLimited, and every other outcome becomes ServerError.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia.Services;

/// <summary>
/// <see cref="ITokenProvisioningFetcher"/> that fetches the provisioning
/// payload (ProvisioningWrapper) for a fetch token with an HTTPS GET:
///   GET https://{host}/provision/v2/config?token={fetchToken}
///
/// The host falls back to the default cloud host when none is supplied.
/// </summary>
public class TokenProvisioningFetcher : ITokenProvisioningFetcher
{
    private readonly ILogger<TokenProvisioningFetcher> _log;

    public TokenProvisioningFetcher(ILogger<TokenProvisioningFetcher> log)
    {
        _log = log;
    }

    public async Task<TokenProvisionResult> FetchAsync(string token, string host, CancellationToken ct)
    {
        var resolvedHost = ResolveHost(host);
        // EscapeDataString percent-encodes the token so it cannot break the query string; for
        // example "a&b" is sent as "a%26b".
        var url = "https://" + resolvedHost + "/provision/v2/config?token="
                  + Uri.EscapeDataString(token);

        _log.LogInformation("Token provisioning fetch from {Host}", resolvedHost);

        try
        {
            // A new client is made and disposed on each call; the 20-second timeout applies on top
            // of the caller's cancellation token.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
            var resp = await http.GetAsync(url, ct).ConfigureAwait(false);

            switch (resp.StatusCode)
            {
                case HttpStatusCode.OK:
                    var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var wrapper = JsonConvert.DeserializeObject<ProvisioningWrapper>(body);
                    // A body of JSON null gives a null wrapper, and a 200 with no accounts is
                    // treated as a server error, not a success.
                    if (wrapper == null || wrapper.sipaccounts == null || wrapper.sipaccounts.Length == 0)
                    {
                        _log.LogWarning("Token provisioning 200 but payload had no sip accounts");
                        return TokenProvisionResult.Failure(TokenProvisionStatus.ServerError);
                    }
                    _log.LogInformation("Token provisioning fetched {Count} sip account(s)",
                                        wrapper.sipaccounts.Length);
                    return TokenProvisionResult.Success(wrapper);

                case HttpStatusCode.NotFound:
                    return TokenProvisionResult.Failure(TokenProvisionStatus.NotFound);

                case HttpStatusCode.Gone:
                    return TokenProvisionResult.Failure(TokenProvisionStatus.Expired);

                case HttpStatusCode.TooManyRequests:
                    return TokenProvisionResult.Failure(TokenProvisionStatus.RateLimited);

                default:
                    _log.LogWarning("Token provisioning unexpected status {Status}", (int)resp.StatusCode);
                    return TokenProvisionResult.Failure(TokenProvisionStatus.ServerError);
            }
        }
        catch (Exception ex)
        {
            // Catches everything, including timeouts, cancellation through ct and JSON parse
            // errors, so callers always get a result and never an exception.
            _log.LogError(ex, "Token provisioning fetch failed: {Message}", ex.Message);
            return TokenProvisionResult.Failure(TokenProvisionStatus.ServerError);
        }
    }

    private static string ResolveHost(string host)
    {
        // The environment variable is read again on every call rather than cached.
        var DefaultCloudHost = Environment.GetEnvironmentVariable("WELVORIX_PROVISIONING_HOST") ?? "cloud.provisioning-host.example";
        return string.IsNullOrWhiteSpace(host) ? DefaultCloudHost : host;
    }
}
