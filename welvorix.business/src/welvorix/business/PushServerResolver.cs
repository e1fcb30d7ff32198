using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.business;

/// <summary>
/// Fallback, single-server and best-probe results all stamp lastPushProbeUtc, so NeedsRefresh stays
/// false for 24 hours after any of them.
/// </summary>
public static class PushServerResolver
{
    private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(15);
    private static readonly TimeSpan RefreshInterval = TimeSpan.FromHours(24);

    /// <summary>
    /// Whether the cached <see cref="Preferences.resolvedpush"/> is stale and
    /// worth re-probing. A never-probed device (null resolvedpush) is always
    /// stale. After the first probe, callers should only re-resolve when this
    /// returns true - avoids paying the full server-list fetch + N HTTPS probes
    /// on every login when nothing about the answer can have changed.
    /// </summary>
    public static bool NeedsRefresh(Preferences prefs)
    {
        if (string.IsNullOrEmpty(prefs.resolvedpush)) return true;
        if (!prefs.lastPushProbeUtc.HasValue) return true;
        // Compares UTC to UTC; a clock set back makes the difference negative and keeps the cached
        // server.
        return DateTime.UtcNow - prefs.lastPushProbeUtc.Value > RefreshInterval;
    }

    /// <summary>
    /// Fetches the push server list, probes each server, and persists the
    /// best one (lowest latency) to <see cref="Preferences.resolvedpush"/>.
    /// Returns the previous value when it changed, otherwise null - callers
    /// use that to decide whether to update an already-active push subscription.
    /// </summary>
    public static async Task<string> ResolveBestPushServerAsync(Preferences prefs, ISettingsService settings, ILogger log)
    {
        // Null becomes empty here so ChangedFrom treats a first resolve as "no previous value" and
        // returns null.
        var previous = prefs.resolvedpush ?? string.Empty;
        try
        {
            // The setting WELVORIX_PUSH_DISCOVERY_URL points the discovery request elsewhere (runs and tests here).
            string listUrl = Environment.GetEnvironmentVariable("WELVORIX_PUSH_DISCOVERY_URL") ?? "https://functions.example/api/v1/web/discovery/servers-prod";
            const string fallbackDomain = "eupush.pushservice.example";

            Console.WriteLine($"PushServerResolver: fetching server list from {listUrl}");
            var servers = await FetchServerListAsync(listUrl, log);
            if (servers == null || servers.Length == 0)
            {
                Console.WriteLine($"PushServerResolver: no servers returned, using fallback={fallbackDomain}");
                prefs.resolvedpush = fallbackDomain;
                prefs.lastPushProbeUtc = DateTime.UtcNow;
                settings.UpdatePreferences(prefs);
                // An empty or failed list keeps no earlier answer; the fallback domain replaces it
                // and is cached for the full refresh interval.
                return ChangedFrom(previous, prefs.resolvedpush);
            }

            // A cached push server that is no longer in the discovery list is
            // treated as invalid: clear it before re-probing.
            if (!string.IsNullOrEmpty(previous) &&
                !servers.Any(s => string.Equals(s, previous, StringComparison.OrdinalIgnoreCase)) &&
                !string.IsNullOrEmpty(previous))
            {
                // Clearing and saving before probing means that if the code below throws, the
                // catch stores the fallback instead of a server the list no longer offers.
                Console.WriteLine($"PushServerResolver: cached '{previous}' no longer in returned list, will re-probe");
                prefs.resolvedpush = string.Empty;
                prefs.lastPushProbeUtc = null;
                settings.UpdatePreferences(prefs);
            }

            Console.WriteLine($"PushServerResolver: discovered {servers.Length} push servers, probing for latency");

            // A single server is the winner without probing.
            if (servers.Length == 1)
            {
                Console.WriteLine($"PushServerResolver: only 1 server, using {servers[0]}");
                prefs.resolvedpush = servers[0];
                prefs.lastPushProbeUtc = DateTime.UtcNow;
                settings.UpdatePreferences(prefs);
                return ChangedFrom(previous, prefs.resolvedpush);
            }

            // Probes run concurrently, so the whole step takes about as long as the slowest probe,
            // up to two 15 s timeouts per host.
            var results = await Task.WhenAll(servers.Select(async host =>
            {
                var latency = await ProbeServerAsync(host, log);
                return (Host: host, Latency: latency);
            }));

            var successful = new System.Collections.Generic.List<(string Host, long Latency)>();
            foreach (var r in results)
            {
                // -1 is the failure marker from ProbeServerAsync; any other value is a measured
                // latency, including 0.
                if (r.Latency >= 0)
                {
                    successful.Add((r.Host, r.Latency));
                    Console.WriteLine($"PushServerResolver: {r.Host} latency={r.Latency}ms");
                }
                else
                {
                    Console.WriteLine($"PushServerResolver: {r.Host} probe FAILED");
                }
            }

            if (successful.Count == 0)
            {
                Console.WriteLine($"PushServerResolver: all probes failed, using fallback={fallbackDomain}");
                prefs.resolvedpush = fallbackDomain;
                prefs.lastPushProbeUtc = DateTime.UtcNow;
                settings.UpdatePreferences(prefs);
                return ChangedFrom(previous, prefs.resolvedpush);
            }

            // OrderBy is stable, so among equal latencies the host listed first in the discovery
            // list wins.
            var best = successful.OrderBy(r => r.Latency).First();
            Console.WriteLine($"PushServerResolver: best={best.Host} ({best.Latency}ms)");

            prefs.resolvedpush = best.Host;
            prefs.lastPushProbeUtc = DateTime.UtcNow;
            settings.UpdatePreferences(prefs);
            return ChangedFrom(previous, prefs.resolvedpush);
        }
        catch (Exception ex)
        {
            log.LogError(ex, "Failed to resolve best push server");
            // Only fills the fallback when nothing is cached; lastPushProbeUtc is not touched, so
            // NeedsRefresh may ask again on the next call.
            if (string.IsNullOrEmpty(prefs.resolvedpush))
            {
                prefs.resolvedpush = "eupush.pushservice.example";
                settings.UpdatePreferences(prefs);
            }
            return ChangedFrom(previous, prefs.resolvedpush);
        }
    }

    /// <summary>
    /// Returns the old host only when one existed and the new one differs ignoring case; for
    /// example "A.example" to "a.example" returns null.
    /// </summary>
    private static string? ChangedFrom(string previous, string? current)
    {
        if (string.IsNullOrEmpty(previous)) return null;
        if (string.Equals(previous, current, StringComparison.OrdinalIgnoreCase)) return null;
        return previous;
    }

    /// <summary>
    /// Downloads the push server list as a JSON string array; null on failure.
    /// </summary>
    private static async Task<string[]?> FetchServerListAsync(string url, ILogger log)
    {
        try
        {
            var handler = new HttpClientHandler();
            using var client = new HttpClient(handler) { Timeout = ProbeTimeout };
            var response = await client.GetAsync(url);
            if (!response.IsSuccessStatusCode) return null;
            var json = await response.Content.ReadAsStringAsync();
            // The body must be a JSON array of host names; a literal null deserializes to null and
            // takes the fallback path.
            return JsonSerializer.Deserialize<string[]>(json);
        }
        catch (Exception ex)
        {
            log.LogWarning(ex, "Failed to fetch server list from {Url}", url);
            return null;
        }
    }

    private static async Task<long> ProbeServerAsync(string host, ILogger log)
    {
        try
        {
            var handler = new HttpClientHandler();
            using var client = new HttpClient(handler) { Timeout = ProbeTimeout };
            var sw = Stopwatch.StartNew();
            // Any HTTP response, including an error status, counts as reachable; only an exception
            // or the timeout moves on to the HTTP attempt.
            await client.GetAsync($"https://{host}/health");
            sw.Stop();
            return sw.ElapsedMilliseconds;
        }
        catch (Exception ex)
        {
            log.LogDebug(ex, "HTTPS probe to {Host} failed, trying HTTP on port 5004", host);
        }

        try
        {
            using var client = new HttpClient { Timeout = ProbeTimeout };
            var sw = Stopwatch.StartNew();
            // Latency here includes the time already spent on the failed HTTPS attempt is not
            // counted, as the stopwatch restarts.
            await client.GetAsync($"http://{host}:5004/health");
            sw.Stop();
            return sw.ElapsedMilliseconds;
        }
        catch
        {
            // -1 marks a server as unreachable over both HTTPS and HTTP.
            return -1;
        }
    }
}
