// Part of the stand-in provisioning backend: desktop pairing over Socket.IO on Engine.IO v4
// long-polling (/socket.io/?EIO=4&transport=polling). A desktop asks for a session (pair-request ->
// pair-session); a phone sends its credentials for that session (pair-credentials -> pair-success
// or pair-error); the desktop then receives them (pair-complete).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using Microsoft.AspNetCore.Http;

namespace ProvisioningServer;

public sealed class PairingHub
{
    const char Separator = '\u001e';

    sealed class Socket
    {
        public string Sid { get; init; }
        public Channel<string> Outbox { get; } = Channel.CreateUnbounded<string>();
        public DateTime LastSeenUtc { get; set; } = DateTime.UtcNow;
    }

    sealed record Session(string DesktopSid, DateTime ExpiresUtc);

    readonly ConcurrentDictionary<string, Socket> _sockets = new();
    readonly ConcurrentDictionary<string, Session> _sessions = new();

    public TimeSpan PingInterval { get; set; } = TimeSpan.FromSeconds(25);
    public TimeSpan PingTimeout { get; set; } = TimeSpan.FromSeconds(20);
    public TimeSpan SessionLifetime { get; set; } = TimeSpan.FromMinutes(2);

    public async Task HandleAsync(HttpContext context)
    {
        var query = context.Request.Query;
        if (query["EIO"] != "4")
        {
            await Fail(context, 5, "Unsupported protocol version");
            return;
        }
        if (query["transport"] != "polling")
        {
            await Fail(context, 0, "Transport unknown");
            return;
        }

        string sid = query["sid"];
        if (string.IsNullOrEmpty(sid))
        {
            if (!HttpMethods.IsGet(context.Request.Method))
            {
                await Fail(context, 3, "Bad request");
                return;
            }
            DropIdleSockets();
            var socket = new Socket { Sid = NewId() };
            _sockets[socket.Sid] = socket;
            // The handshake offers no upgrades, so a client stays on long-polling. An Engine.IO
            // server with its default transports lists websocket here.
            var open = JsonSerializer.Serialize(new
            {
                sid = socket.Sid,
                upgrades = Array.Empty<string>(),
                pingInterval = (int)PingInterval.TotalMilliseconds,
                pingTimeout = (int)PingTimeout.TotalMilliseconds,
                maxPayload = 1000000
            });
            await Reply(context, "0" + open);
            return;
        }

        if (!_sockets.TryGetValue(sid, out var client))
        {
            await Fail(context, 1, "Session ID unknown");
            return;
        }
        client.LastSeenUtc = DateTime.UtcNow;

        if (HttpMethods.IsGet(context.Request.Method))
        {
            await Reply(context, await TakeAsync(client, context.RequestAborted));
            return;
        }

        using var reader = new StreamReader(context.Request.Body);
        foreach (var packet in (await reader.ReadToEndAsync()).Split(Separator))
            Receive(client, packet);
        await Reply(context, "ok");
    }

    /// <summary>Everything queued for the socket, or a ping when nothing came within the ping interval.</summary>
    async Task<string> TakeAsync(Socket socket, CancellationToken aborted)
    {
        using var wait = CancellationTokenSource.CreateLinkedTokenSource(aborted);
        wait.CancelAfter(PingInterval);
        try
        {
            var packets = new List<string> { await socket.Outbox.Reader.ReadAsync(wait.Token) };
            while (socket.Outbox.Reader.TryRead(out var more))
                packets.Add(more);
            return string.Join(Separator, packets);
        }
        catch (OperationCanceledException) when (!aborted.IsCancellationRequested)
        {
            return "2";
        }
        catch (ChannelClosedException)
        {
            return "1";
        }
    }

    void Receive(Socket socket, string packet)
    {
        if (packet == "1")
        {
            Close(socket);
            return;
        }
        if (packet.Length < 2 || packet[0] != '4')
            return; // pong "3", noop "6"

        // The namespace is not read. 40/name, and 42/name,[...] are handled as the main namespace
        // here, while Socket.IO routes them to that namespace.
        switch (packet[1])
        {
            case '0': // Socket.IO connect
                Send(socket, "40" + JsonSerializer.Serialize(new { sid = NewId() }));
                break;
            // Here 41 closes the whole Engine.IO socket and its pairing sessions. In Socket.IO it
            // leaves only that namespace, and the connection stays open.
            case '1': // Socket.IO disconnect
                Close(socket);
                break;
            case '2': // Socket.IO event: 42[name, data], an ack id may stand before the array
                var start = packet.IndexOf('[');
                if (start < 0)
                    return;
                JsonArray message;
                try
                {
                    message = JsonNode.Parse(packet[start..]) as JsonArray;
                }
                catch (JsonException)
                {
                    return;
                }
                if (message is { Count: > 0 })
                    OnEvent(socket, (string)message[0], message.Count > 1 ? message[1] as JsonObject : null);
                break;
        }
    }

    void OnEvent(Socket socket, string name, JsonObject data)
    {
        switch (name)
        {
            case "pair-request":
                var sessionId = NewId();
                _sessions[sessionId] = new Session(socket.Sid, DateTime.UtcNow + SessionLifetime);
                Emit(socket, "pair-session", new JsonObject
                {
                    ["sessionId"] = sessionId,
                    ["expiresIn"] = (int)SessionLifetime.TotalSeconds
                });
                break;

            case "pair-credentials":
                var id = (string)data?["sessionId"];
                var operatorcode = (string)data?["operatorcode"];
                var password = (string)data?["password"] ?? "";
                if (id == null || !_sessions.TryRemove(id, out var session) || session.ExpiresUtc <= DateTime.UtcNow
                    || !_sockets.TryGetValue(session.DesktopSid, out var desktop))
                {
                    Emit(socket, "pair-error", new JsonObject { ["error"] = "Unknown or expired pairing session" });
                    return;
                }
                if (string.IsNullOrEmpty(operatorcode))
                {
                    Emit(socket, "pair-error", new JsonObject { ["error"] = "No credentials sent" });
                    Emit(desktop, "pair-error", new JsonObject { ["error"] = "The phone sent no credentials" });
                    return;
                }
                Emit(desktop, "pair-complete", new JsonObject { ["operatorcode"] = operatorcode, ["password"] = password });
                Emit(socket, "pair-success", new JsonObject { ["sessionId"] = id });
                break;
        }
    }

    void Emit(Socket socket, string name, JsonObject data) =>
        Send(socket, "42" + new JsonArray(name, data).ToJsonString());

    static void Send(Socket socket, string packet) => socket.Outbox.Writer.TryWrite(packet);

    void Close(Socket socket)
    {
        _sockets.TryRemove(socket.Sid, out _);
        foreach (var session in _sessions.Where(s => s.Value.DesktopSid == socket.Sid).ToList())
            _sessions.TryRemove(session.Key, out _);
        socket.Outbox.Writer.TryComplete();
    }

    void DropIdleSockets()
    {
        // An Engine.IO server closes a socket whose pong misses pingTimeout. Here pongs are
        // ignored, and a socket is dropped only on a later handshake, once it has been silent
        // longer than 25 + 20 + 20 = 65 seconds by default.
        var idle = DateTime.UtcNow - PingInterval - PingTimeout - PingTimeout;
        foreach (var socket in _sockets.Values.Where(s => s.LastSeenUtc < idle).ToList())
            Close(socket);
        foreach (var session in _sessions.Where(s => s.Value.ExpiresUtc <= DateTime.UtcNow).ToList())
            _sessions.TryRemove(session.Key, out _);
    }

    static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(10)).ToLowerInvariant();

    static Task Reply(HttpContext context, string body)
    {
        context.Response.ContentType = "text/plain; charset=UTF-8";
        return context.Response.WriteAsync(body);
    }

    static Task Fail(HttpContext context, int code, string message)
    {
        context.Response.StatusCode = 400;
        return context.Response.WriteAsJsonAsync(new { code, message });
    }
}
