/*
 * Delivers pairing credentials to a Socket.IO server by speaking its HTTP long-polling transport
 * by hand over a new HttpClient. SendCredentialsAsync first runs the handshake to get a session
 * id. It then sends CONNECT, drains one poll, emits the pair-credentials event and reads one more
 * poll for the outcome. PostPoll writes each packet. Every request after the handshake carries the
 * session id, so the order matters. Any exception is logged and reported as false.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace welvorix.avalonia.Services;

/// <summary>
/// Client side service to send credentials to the mobile pairing server via socket.io
/// </summary>
public class MobilePairingSendService
{
    private readonly ILogger<MobilePairingSendService> _log;

    public MobilePairingSendService(ILogger<MobilePairingSendService> log)
    {
        _log = log;
    }

    public async Task<bool> SendCredentialsAsync(string serverUrl, string sessionId, string operatorcode, string password)
    {
            using var http = new System.Net.Http.HttpClient();

        try
        {

            // serverUrl must be given without a scheme, because HTTPS is always prefixed here.
            var baseUrl = $"https://{serverUrl}/socket.io/";

            // Socket.IO v4 polling handshake
            var openResponse = await http.GetStringAsync($"{baseUrl}?EIO=4&transport=polling");
            var openJson = openResponse.Substring(1); // skip '0' prefix
            using var openDoc = JsonDocument.Parse(openJson);
            // A handshake reply without a sid property throws here, and the outer catch turns that
            // into false.
            var sid = openDoc.RootElement.GetProperty("sid").GetString()!;
            var sidParam = HttpUtility.UrlEncode(sid);
            _log.LogInformation("Mobile pairing connected, sid: {Sid}", sid);

            // Socket.IO: send CONNECT, then wait for server to process it before sending the event
            await PostPoll(http, baseUrl, sidParam, "40");

            // Server needs to respond to CONNECT (40) before it will process events
            await http.GetStringAsync($"{baseUrl}?EIO=4&transport=polling&sid={sidParam}");

            // Socket.IO: send the event
            var eventPacket = "42" + JsonSerializer.Serialize(new object[] { "pair-credentials", new { sessionId, operatorcode, password } });
            // The event packet is "42" followed by a JSON array holding the event name and
            // payload, for example
            // 42["pair-credentials",{"sessionId":…,"operatorcode":…,"password":…}].
            await PostPoll(http, baseUrl, sidParam, eventPacket);
            _log.LogInformation("Sent pair-credentials for session {SessionId}", sessionId);

            // Wait for pair-success or pair-error
            using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(10));
            try
            {
                // Only this poll is bounded, by the 10-second token. A poll may carry several
                // packets, so the reply is searched by substring. A reply naming neither event, or
                // a timeout, ends in false.
                var response = await http.GetStringAsync($"{baseUrl}?EIO=4&transport=polling&sid={sidParam}", cts.Token);
                _log.LogInformation("Mobile pairing response: {Response}", response);

                if (response.Contains("pair-success"))
                {
                    _log.LogInformation("Pairing credentials sent successfully");
                    return true;
                }
                if (response.Contains("pair-error"))
                {
                    _log.LogWarning("Pairing send error: {Response}", response);
                    return false;
                }
            }
            catch (OperationCanceledException)
            {
                _log.LogWarning("Timed out waiting for pairing response");
            }

            return false;
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Failed to send pairing credentials");
            return false;
        }
    }

    /// <summary>
    /// The HTTP response is not inspected. Only an exception thrown by PostAsync reaches the
    /// caller's catch.
    /// </summary>
    private static async System.Threading.Tasks.Task PostPoll(System.Net.Http.HttpClient http, string baseUrl, string sidParam, string body)
    {
        var content = new StringContent(body, Encoding.UTF8, "text/plain");
        await http.PostAsync($"{baseUrl}?EIO=4&transport=polling&sid={sidParam}", content);
    }
}
