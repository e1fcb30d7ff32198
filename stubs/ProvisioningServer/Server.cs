// Part of the stand-in provisioning backend: the HTTPS server on 127.0.0.1 and its routes.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ProvisioningServer;

public sealed class ProvisioningHost : IAsyncDisposable
{
    readonly WebApplication _app;

    ProvisioningHost(WebApplication app, AccountStore accounts, PairingHub pairing, int port)
    {
        _app = app;
        Accounts = accounts;
        Pairing = pairing;
        Port = port;
    }

    public AccountStore Accounts { get; }
    public PairingHub Pairing { get; }
    public int Port { get; }

    /// <summary>The Parse server URL (cloud functions under functions/).</summary>
    public string ParseServerUri => $"https://127.0.0.1:{Port}/parse/";
    /// <summary>The host a setup link names (host=...): token provisioning is GET https://{host}/provision/v2/config.</summary>
    public string TokenHost => $"127.0.0.1:{Port}";
    public string PairingUrl => $"https://127.0.0.1:{Port}/socket.io/";

    public string SetupLink(string token) => $"scloc://provision?token={Uri.EscapeDataString(token)}&host={TokenHost}";

    /// <param name="port">0 takes a free port.</param>
    public static async Task<ProvisioningHost> StartAsync(int port, string dataFile, X509Certificate2 certificate)
    {
        var accounts = new AccountStore(dataFile);
        var pairing = new PairingHub();

        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
        var app = builder.Build();

        ProvisioningHost host = null;
        app.MapPost("/parse/functions/{name}", async (string name, HttpContext context) =>
        {
            if (context.Request.Headers["X-Parse-Application-Id"] != accounts.ApplicationId)
                return Results.Json(new { error = "unauthorized" }, statusCode: 403);
            JsonObject parameters;
            try
            {
                parameters = await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject();
            }
            catch (System.Text.Json.JsonException)
            {
                return Results.Json(new { code = 107, error = "Invalid JSON" }, statusCode: 400);
            }
            var (status, body) = CloudFunctions.Call(accounts, name, parameters, $"https://{context.Request.Host}/parse/files/{accounts.ApplicationId}/");
            return Results.Content(body.ToJsonString(), "application/json", null, status);
        });

        // The files the configs name (the operator's logo and About image), as Parse serves them.
        app.MapGet("/parse/files/{applicationId}/{name}", (string name) =>
        {
            var path = Path.Combine(AppContext.BaseDirectory, "files", Path.GetFileName(name));
            // Every file is answered as image/png whatever its name, and the application id in the
            // path is not checked. Parse Server answers with the content type the file was stored
            // with.
            return File.Exists(path) ? Results.File(path, "image/png") : Results.NotFound();
        });

        app.MapGet("/provision/v2/config", (string token) =>
        {
            var account = accounts.CheckToken(token, out var expired);
            if (account?.TokenPayload == null)
                return Results.Json(new { error = "Token not recognised" }, statusCode: 404);
            if (expired)
                return Results.Json(new { error = "Token expired" }, statusCode: 410);
            var payload = account.TokenPayload.DeepClone().AsObject();
            payload["providerId"] ??= account.AccountName;
            return Results.Content(payload.ToJsonString(), "application/json");
        });

        // Issues a setup token for an account: {accountName, username, password} -> {token, link}.
        app.MapPost("/provision/v2/token", async (HttpContext context) =>
        {
            var body = await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject();
            var account = accounts.SignIn((string)body["accountName"], (string)body["username"], (string)body["password"]);
            if (account?.TokenPayload == null)
                return Results.Json(new { error = "Invalid username or password." }, statusCode: 401);
            var token = accounts.IssueToken(account);
            return Results.Json(new { token, link = host.SetupLink(token), expiresIn = (int)accounts.TokenLifetime.TotalSeconds });
        });

        app.MapMethods("/socket.io/", new[] { "GET", "POST" }, pairing.HandleAsync);

        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        host = new ProvisioningHost(app, accounts, pairing, new Uri(address).Port);
        return host;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }
}
