/*
 * Runs the provisioning server in process for each test and drives its three interfaces over
 * HTTPS: the Parse cloud function autoProvisioning through a ParseClient, the token endpoints
 * through plain HTTP requests, and the pairing channel through a small Engine.IO polling client.
 * InitializeAsync trusts the server's certificate before starting the server, so later requests
 * accept it. The pairing tests depend on call order: a client must finish its handshake before it
 * sends, and each poll returns what the server queued since the last one.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Parse;
using Parse.Infrastructure;
using ProvisioningServer;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// The local provisioning server (stubs/ProvisioningServer) over HTTPS, reached through the Parse
/// client stand-in and plain HttpClients that trust its certificate the way the program does.
/// </summary>
public class ProvisioningServerTests : IAsyncLifetime
{
    /// <summary>
    /// Set in InitializeAsync and disposed in DisposeAsync; xUnit makes a new instance per test, so
    /// no test sees another's sessions or tokens.
    /// </summary>
    ProvisioningHost _server;
    readonly HttpClient _http = new();

    public async ValueTask InitializeAsync()
    {
        var certificate = Certificate.LoadOrCreate(Certificate.DefaultPath);
        Certificate.Trust(certificate);
        var data = Path.Combine(Path.GetDirectoryName(typeof(ProvisioningHost).Assembly.Location)!, "accounts.json");
        // The tests reach the server only through the addresses the started host reports
        // (ParseServerUri, TokenHost, PairingUrl), never through a fixed port.
        _server = await ProvisioningHost.StartAsync(0, data, certificate);
    }

    public async ValueTask DisposeAsync()
    {
        _http.Dispose();
        await _server.DisposeAsync();
    }

    /// <summary>
    /// Calls the cloud function with the account acme and fixed device fields, so only the username
    /// and password vary; a refused sign-in surfaces as a ParseFailureException from the awaited
    /// task.
    /// </summary>
    Task<ParseObject> SignIn(string username, string password) =>
        new ParseClient(new ServerConnectionData { ApplicationID = "YOUR_PARSE_APPLICATION_ID", ServerURI = _server.ParseServerUri, Key = "" })
            .CallCloudCodeFunctionAsync<ParseObject>("autoProvisioning", new Dictionary<string, object>
            {
                ["username"] = username, ["password"] = password, ["accountName"] = "acme",
                ["device"] = "windows", ["classtype"] = "SessionCloud", ["reprovision"] = false, ["deviceId"] = "test"
            });

    [Fact]
    public async Task SignInWithKnownAccountAnswersItsSettingsAndRefusesTheLicence()
    {
        var config = await SignIn("alice", "alice-pass");

        Assert.Equal("cfgAcme01", config.ObjectId);
        Assert.Equal("acme", config["operatorcode"]);
        Assert.IsType<ParseObject>(config["operatorwingraphics"]);
        var provisioning = (IDictionary<string, object>)((IDictionary<string, object>)config["settings"])["provisioning"];
        Assert.Equal("acme.test", provisioning["domain"]);
        // Convert.ToInt32 is used because the decoded JSON number need not arrive as an int.
        Assert.Equal(300, Convert.ToInt32(provisioning["expiry"]));
        Assert.False((bool)config["licensed"]);
    }

    [Fact]
    public async Task SignInWithWrongPasswordFails()
    {
        var error = await Assert.ThrowsAsync<ParseFailureException>(() => SignIn("alice", "wrong"));

        // 141 is Parse's code for a failed cloud function; the server's own message comes through
        // unchanged.
        Assert.Equal(141, error.Code);
        Assert.Equal("Invalid username or password.", error.Message);
    }

    [Fact]
    public async Task IssuedTokenProvisionsTheAccountAndAnUnknownTokenIsNotFound()
    {
        var issue = await _http.PostAsync($"https://{_server.TokenHost}/provision/v2/token",
            new StringContent("""{"accountName":"acme","username":"alice","password":"alice-pass"}""", Encoding.UTF8, "application/json"));
        // The config request must carry the token this POST returned; a token never issued, as in
        // the second request, gets 404.
        var token = (string)JsonNode.Parse(await issue.Content.ReadAsStringAsync())!["token"];

        var known = await _http.GetAsync($"https://{_server.TokenHost}/provision/v2/config?token={token}");
        var payload = JsonNode.Parse(await known.Content.ReadAsStringAsync())!;
        var unknown = await _http.GetAsync($"https://{_server.TokenHost}/provision/v2/config?token=not-issued");

        Assert.Equal("acme", (string)payload["providerId"]);
        Assert.Equal("1001", (string)payload["sipaccounts"]![0]!["SipUsername"]);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, unknown.StatusCode);
    }

    /// <summary>One Socket.IO client over Engine.IO v4 polling, as the desktop and the phone speak it.</summary>
    sealed class PollingClient(HttpClient http, string url)
    {
        string _sid;

        public async Task ConnectAsync()
        {
            // The handshake answer is an Engine.IO open packet, one type digit followed by JSON,
            // so open[1..] reaches the sid that every later request must carry.
            var open = await http.GetStringAsync(url + "?EIO=4&transport=polling");
            _sid = JsonDocument.Parse(open[1..]).RootElement.GetProperty("sid").GetString();
            // "40" joins the default Socket.IO namespace; the poll after it drains the server's
            // connect reply, so the next PollAsync returns only events.
            await SendAsync("40");
            await PollAsync();
        }

        public Task SendAsync(string packet) =>
            http.PostAsync(url + "?EIO=4&transport=polling&sid=" + _sid, new StringContent(packet, Encoding.UTF8, "text/plain"));

        /// <summary>
        /// "42" marks a Socket.IO event whose payload is the JSON array [name, data].
        /// </summary>
        public Task EmitAsync(string name, object data) => SendAsync("42" + JsonSerializer.Serialize(new[] { name, data }));

        public Task<string> PollAsync() => http.GetStringAsync(url + "?EIO=4&transport=polling&sid=" + _sid);
    }

    [Fact]
    public async Task PairingSessionHandsThePhonesCredentialsToTheDesktop()
    {
        var desktop = new PollingClient(_http, _server.PairingUrl);
        var phone = new PollingClient(_http, _server.PairingUrl);
        await desktop.ConnectAsync();
        await desktop.EmitAsync("pair-request", new { });
        // Dropping the "42" prefix leaves [event, data]; element 1 holds the session id the phone
        // must quote.
        var session = JsonNode.Parse((await desktop.PollAsync())[2..])![1]!["sessionId"]!.GetValue<string>();

        await phone.ConnectAsync();
        await phone.EmitAsync("pair-credentials", new { sessionId = session, operatorcode = "alice:acme", password = "alice-pass" });

        Assert.StartsWith("42[\"pair-success\"", await phone.PollAsync());
        Assert.Equal("""42["pair-complete",{"operatorcode":"alice:acme","password":"alice-pass"}]""", await desktop.PollAsync());
    }

    [Fact]
    public async Task CredentialsForAnUnknownPairingSessionGetAPairError()
    {
        var phone = new PollingClient(_http, _server.PairingUrl);
        await phone.ConnectAsync();
        await phone.EmitAsync("pair-credentials", new { sessionId = "no-such-session", operatorcode = "alice:acme", password = "alice-pass" });

        // A session id that no desktop opened is answered with pair-error on the phone's own
        // channel.
        Assert.StartsWith("42[\"pair-error\"", await phone.PollAsync());
    }
}
