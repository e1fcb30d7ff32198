/*
 * Pairs the desktop through a Socket.IO server using hand-built Engine.IO v4 HTTP long-polling.
 * StartPairingSessionAsync opens a transport session, sends a pair-request event, reads back a
 * sessionId, and then starts a background loop. That loop answers pings and raises
 * OnCredentialsReceived or OnPairingError from pair-complete and pair-error events. The shared
 * _cts cancels both the loop and in-flight requests, and starting a new session cancels the
 * previous one first. Events are raised on a pool thread.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using welvorix.services.interfaces;
using System.Web;

namespace welvorix.avalonia.Services;

public class DesktopPairingService : IDesktopPairingService, IDisposable
{
    private CancellationTokenSource? _cts;
    private string? _currentSessionId;
    private readonly ILogger<DesktopPairingService> _log;

    /// <summary>
    /// The environment variable, when set, overrides the default server address.
    /// </summary>
    private readonly string ServerUrl = Environment.GetEnvironmentVariable("WELVORIX_PAIRING_URL") ?? "https://pairing.example/socket.io/";

    public event Action<string, string>? OnCredentialsReceived;
    public event Action<string>? OnPairingError;
    
    /// <summary>
    /// True from the moment a sessionId is received until CancelPairingSessionAsync clears it.
    /// </summary>
    public bool IsSessionActive => _currentSessionId != null;

    public DesktopPairingService(ILogger<DesktopPairingService> log)
    {
        _log = log;
    }
    
    private readonly HttpClient _http = new();

    public async Task<string> StartPairingSessionAsync()
    {
        await CancelPairingSessionAsync();
        _cts = new CancellationTokenSource();

        _log.LogInformation("Connecting to pairing server...");
        
        var openResponse = await _http.GetStringAsync(
            ServerUrl + "?EIO=4&transport=polling",
            _cts.Token);
    
        // Drops the leading Engine.IO packet type (0, open), leaving the JSON that holds the sid.
        var openJson = openResponse[1..];
        using var openDoc = JsonDocument.Parse(openJson);
    
        var sid = openDoc.RootElement.GetProperty("sid").GetString()!;
        _log.LogInformation("Engine.IO connected, sid: {Sid}", sid);

        var sidParam = HttpUtility.UrlEncode(sid);
        // "40" is an Engine.IO message (4) carrying a Socket.IO connect (0). The following GET
        // reads the server's reply, which is discarded.
        await PostPoll(sidParam, "40"); // Socket.IO connect
        await _http.GetStringAsync(ServerUrl + "?EIO=4&transport=polling&sid=" + sidParam, _cts.Token);

        // "42" is a message carrying a Socket.IO event, so the body is 42["pair-request"].
        var payload = "42" + JsonSerializer.Serialize(new object[] { "pair-request" });
        await PostPoll(sidParam, payload);

        var response = await _http.GetStringAsync(
            ServerUrl + "?EIO=4&transport=polling&sid=" + sidParam,
            _cts.Token);
        _log.LogInformation("Received: {Response}", response);

        var sessionId = "";
        // The reply is expected to look like 42["pair-session",{"sessionId":"..."}]. Parsing
        // starts at the first '[' and reads sessionId from element 1.
        if (response.Contains("pair-session"))
        {
            var json = response.Substring(response.IndexOf('['));
            using var doc = JsonDocument.Parse(json);
            sessionId = doc.RootElement[1].GetProperty("sessionId").GetString() ?? "";
        }

        if (string.IsNullOrEmpty(sessionId))
        {
            _log.LogWarning("Failed to get sessionId from server");
            return string.Empty;
        }

        _currentSessionId = sessionId;
        _log.LogInformation("Pairing session started: {SessionId}", sessionId);

        // The loop starts only after _currentSessionId is set. It reuses the same sid for every
        // later request.
        _ = Task.Run(() => PollForCredentials(sidParam), _cts.Token);

        return sessionId;
    }
    private async Task PollForCredentials(string sidParam)
    {
        try
        {
            // Ends on cancellation or on the first HTTP error. There is no retry.
            while (!_cts!.Token.IsCancellationRequested)
            {
                string response;
                try
                {
                    response = await _http.GetStringAsync(
                        ServerUrl + "?EIO=4&transport=polling&sid=" + sidParam,
                        _cts.Token);
                }
                catch (OperationCanceledException) { return; }
                catch (HttpRequestException e)
                {
                    _log.LogWarning(e, "Polling error");
                    return;
                }

                // Handle ping
                if (response == "2")
                {
                    await PostPoll(sidParam, "3"); // pong
                    continue;
                }

                // Handle multiple packets
                var packets = response.Split('\u001e');
                foreach (var packet in packets)
                {
                    if (packet == "2")
                    {
                        await PostPoll(sidParam, "3");
                        continue;
                    }

                    if (packet.StartsWith("42"))
                    {
                        HandleEvent(packet[2..]);
                    }
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception e)
        {
            _log.LogError(e, "Polling loop error");
        }
    }

    private void HandleEvent(string payload)
    {
        try
        {
            using var doc = JsonDocument.Parse(payload);
            var root = doc.RootElement;

            // A root with fewer than two elements has no data and is ignored. A root that is not
            // an array throws and is logged below.
            if (root.GetArrayLength() < 2) return;

            var eventName = root[0].GetString() ?? "";
            var eventData = root[1];
            
            _log.LogInformation("Received event: {Event}", eventName);
            
            switch (eventName)
            {
                case "pair-complete":
                    // A missing property throws, so the exception is logged and no event is
                    // raised.
                    var opCode = eventData.GetProperty("operatorcode").GetString() ?? "";
                    var password = eventData.GetProperty("password").GetString() ?? "";
                    _log.LogInformation("Pairing complete, received credentials for {OperatorCode}", opCode);
                    OnCredentialsReceived?.Invoke(opCode, password);
                    break;

                case "pair-error":
                    var err = eventData.GetProperty("error").GetString() ?? "Unknown error";
                    _log.LogWarning("Pairing error: {Error}", err);
                    OnPairingError?.Invoke(err);
                    break;
            }
        }
        catch (Exception e)
        {
            _log.LogError(e, "Error handling event: {Payload}", payload);
        }
    }

    /// <summary>
    /// Falls back to an uncancellable token when no session is active.
    /// </summary>
    private async Task PostPoll(string sidParam, string body)
    {
        var content = new StringContent(body, Encoding.UTF8, "text/plain");
        await _http.PostAsync(
            ServerUrl + "?EIO=4&transport=polling&sid=" + sidParam,
            content,
            _cts?.Token ?? CancellationToken.None);
    }

    /// <summary>
    /// Cancelling makes the polling loop's pending request throw OperationCanceledException, which
    /// ends the loop.
    /// </summary>
    public async Task CancelPairingSessionAsync()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
        _currentSessionId = null;
        await Task.CompletedTask;
    }

    /// <summary>
    /// Also disposes the shared HttpClient, after which no request can be made.
    /// </summary>
    public void Dispose()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _http.Dispose();
    }
}
