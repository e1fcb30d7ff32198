using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Prism.Ioc;
using ProvisioningServer;
using welvorix.avalonia;
using welvorix.avalonia.Services;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services;
using welvorix.services.interfaces;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// Sign-in, the token link and desktop pairing through the app's own services (SIPProvisioning on
/// ParseService, TokenProvisioningFetcher, DesktopPairingService) against the local provisioning
/// server, which the WELVORIX_* settings point them at. A home folder of its own gives a new
/// database; the registration control only stores a saved profile and the phone book is not reached,
/// save where the app itself starts with a setup link.
/// </summary>
[Collection(nameof(DatabaseServicesTests))]
public class ProvisioningServicesTests : IAsyncLifetime
{
    private readonly string _home = Environment.GetEnvironmentVariable("HOME");
    private readonly EventAggregator _ea = new();
    private readonly welvoRix.services.AppConfiguration _appConfig = new();
    private ProvisioningHost _server;
    private X509Certificate2 _certificate;
    private SettingsService _settings;
    private SIPProvisioning _provisioning;
    private bool _trustedBefore;

    public async ValueTask InitializeAsync()
    {
        // The server's certificate is trusted in the user's store of both home folders.
        var certificate = _certificate = Certificate.LoadOrCreate(Certificate.DefaultPath);
        _trustedBefore = RootStore().Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count > 0;
        Certificate.Trust(certificate);
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("welvorix-prov").FullName);
        Certificate.Trust(certificate);
        var data = Path.Combine(Path.GetDirectoryName(typeof(ProvisioningHost).Assembly.Location)!, "accounts.json");
        _server = await ProvisioningHost.StartAsync(0, data, certificate);
        Environment.SetEnvironmentVariable("WELVORIX_PARSE_SERVER_URL", _server.ParseServerUri);
        Environment.SetEnvironmentVariable("WELVORIX_PROVISIONING_HOST", _server.TokenHost);
        Environment.SetEnvironmentVariable("WELVORIX_PAIRING_URL", _server.PairingUrl);
    }

    public async ValueTask DisposeAsync()
    {
        await _server.DisposeAsync();
        // .NET keeps the store of the home folder it first opened: a certificate trusted here leaves it again.
        if (!_trustedBefore)
            RootStore().Remove(_certificate);
        SqliteConnection.ClearAllPools();
        foreach (var name in new[] { "WELVORIX_PARSE_SERVER_URL", "WELVORIX_PROVISIONING_HOST", "WELVORIX_PAIRING_URL" })
            Environment.SetEnvironmentVariable(name, null);
        Environment.SetEnvironmentVariable("HOME", _home);
    }

    private static X509Store RootStore()
    {
        var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        return store;
    }

    private SettingsService Settings() => new(new MauiDbContextService(_ea, _appConfig, new DummyLogger(), NullLogger<IDbContextService>.Instance),
        null, _appConfig, Credentials(), new StringResource(), NullLogger<ISettingsService>.Instance, new DummyLogger());

    private CommandLineInitialCredentialsProvider Credentials(params string[] args) =>
        new(Fake.Of<ICommandLineArgumentsProvider>(new() { ["Arguments"] = _ => new List<string> { "welvorix" }.Concat(args).ToList().AsReadOnly() }), _appConfig);

    /// <summary>Signs in as the login screen does and runs the UI thread's jobs until the result comes.</summary>
    private (bool? signedIn, string error) SignIn(string code, string password, IParseService parse = null)
    {
        // A second sign-in in one test goes through the same services, as the app's reprovision does.
        var settings = _settings ??= Settings();
        // BackgroundService.EnsureDefaults gives a new database its Config and Preferences rows.
        var background = new BackgroundService(settings, new StringResource(), NullLogger<BackgroundService>.Instance, new DummyLogger());
        background.EnsureDefaults();
        background.StopThread();
        for (var i = 0; i < 50 && settings.UserPreferences.Count == 0; i++) { Dispatcher.UIThread.RunJobs(); Thread.Sleep(20); }

        // The registration control stores a saved profile as the real one does.
        var registration = Fake.Of<IRegistrationControl>(new() { ["SaveProfiles"] = a => { settings.UpdateSIPAccount((Profile)a[0]); return null; } });
        var provisioning = _provisioning ??= new SIPProvisioning(settings, settings.CredentialsProvider(), registration, parse ?? new ParseService(), _ea,
            new ErrorMessageResource(), new DeviceId(), Fake.Of<IPhoneBookService>(new()), NullLogger<SIPProvisioning>.Instance, new DummyLogger());
        bool? signedIn = null;
        string error = null;
        _ea.GetEvent<SignInResultEvent>().Subscribe(ok => signedIn = ok, ThreadOption.PublisherThread);
        _ea.GetEvent<ShowErrorMessageEvent>().Subscribe(message => error = message, ThreadOption.PublisherThread);
        provisioning.SetupConfig(code, password, true, false, null, null);
        // A failure publishes the result and then the message, from the request's thread.
        for (var i = 0; i < 500 && (signedIn == null || signedIn == false && error == null); i++) { Dispatcher.UIThread.RunJobs(); Thread.Sleep(20); }
        return (signedIn, error);
    }

    [AvaloniaFact]
    public void SignInStoresTheProvidersConfigAndTheLicenceStaysRefused()
    {
        Assert.True(SignIn("alice:acme", "alice-pass").signedIn);

        var config = Assert.Single(Settings().Config);
        Assert.Equal("acme", config.operatorcode);
        Assert.Equal(3, config.version);
        Assert.True(config.initialised);
        Assert.False(Assert.Single(Settings().UserPreferences).licensed);
    }

    [AvaloniaFact]
    public void AReprovisionLeavesTheBrandProfileWithItsCodecsInTheConfigTheAppReads()
    {
        SignIn("acme", "alice-pass");
        // Signing in again with the version unchanged is the reprovision that runs at every start.
        Assert.True(SignIn("acme", "alice-pass").signedIn);

        var brand = Assert.Single(Assert.Single(_settings.Config).brandProfile);
        Assert.Equal("acme.test", brand.Domain);
        Assert.NotEmpty(brand.CodecsWifiArray);
    }

    [AvaloniaFact]
    public void SignInKeepsThePrefixesOfTheProvidersDialRules()
    {
        var provisioning = _server.Accounts.FindByAccountName("acme").Config["settings"]!["provisioning"]!;
        provisioning["ruleslist"] = new JsonArray(new JsonObject { ["Name"] = "intl", ["MatchNumber"] = "00", ["PrefixAdd"] = "+", ["PrefixRemove"] = "00" });

        Assert.True(SignIn("acme", "alice-pass").signedIn);
        _provisioning.HandleLocalProvisionedSettings(new[] { new ProvisioningInfo { SipUsername = "1001", SipPassword = "secret", Domain = "acme.test" } });

        var rule = Assert.Single(Assert.Single(Settings().SIPAccounts).DialRules);
        Assert.Equal(("00", "+", "00"), (rule.MatchPattern, rule.PrefixAdd, rule.PrefixRemove));
        // After a restart an account added from the brand profile (SIP accounts "+") takes them too.
        Assert.Equal("+", Assert.Single(new Profile(Settings().Config.Single().brandProfile.Single()).DialRules).PrefixAdd);
    }

    [AvaloniaFact]
    public void TheFirstAccountOfASetupLinkIsStoredAsTheActiveAccount()
    {
        SignIn("acme", "alice-pass");

        _provisioning.HandleLocalProvisionedSettings(new[] { new ProvisioningInfo { SipUsername = "1001", SipPassword = "secret", Domain = "acme.test" } });

        Assert.True(Assert.Single(Settings().SIPAccounts).active);
    }

    [AvaloniaFact]
    public void TheXmppAccountOfTheSetupLinkTheAppStartsWithIsStored()
    {
        var link = Credentials(_server.SetupLink("acme-alice-setup"));
        var credentials = ContainerLocator.Container.Resolve<IInitialCredentialsProvider>();
        (credentials.Scheme, credentials.ProvisioningToken, credentials.ProvisioningHost) = (link.Scheme, link.ProvisioningToken, link.ProvisioningHost);
        var settings = ContainerLocator.Container.Resolve<ISettingsService>();
        // The sign-in screen's pairing session would hold a long poll open on the server.
        Environment.SetEnvironmentVariable("WELVORIX_PAIRING_URL", "https://127.0.0.1:9/socket.io/");

        ContainerLocator.Container.Resolve<MainWindow>().Show();
        for (var i = 0; i < 250 && settings.XmppProfiles.Count == 0; i++) { Dispatcher.UIThread.RunJobs(); Thread.Sleep(20); }
        ContainerLocator.Container.Resolve<IBackgroundService>().StopThread();

        Assert.Equal("1001@acme.test", Assert.Single(settings.XmppProfiles).Jid);
    }

    [AvaloniaFact]
    public void SignInDownloadsTheOperatorsAboutImageFromTheServer()
    {
        string about = null;
        _ea.GetEvent<UpdateAboutImageNotification>().Subscribe(url => about = url, ThreadOption.PublisherThread);

        SignIn("acme", "alice-pass");
        // The image is published once it has been downloaded, in the background.
        for (var i = 0; i < 250 && about == null; i++) { Dispatcher.UIThread.RunJobs(); Thread.Sleep(20); }

        Assert.StartsWith(_server.ParseServerUri + "files/", about);
    }

    [AvaloniaFact]
    public void SignInWithAWrongPasswordFailsWithTheServersMessage()
    {
        var (signedIn, error) = SignIn("alice:acme", "wrong");

        Assert.False(signedIn);
        Assert.Contains("Invalid username or password.", error);
        Assert.False(Assert.Single(Settings().Config).initialised);
    }

    [AvaloniaFact]
    public void SignInThatTheServerAnswersWithNoProviderFailsWithAMessage()
    {
        // The provisioning function answers without an object.
        var (signedIn, error) = SignIn("acme", "alice-pass", Fake.Of<IParseService>(new()));

        Assert.False(signedIn);
        Assert.Equal("Provider not found on server", error);
    }

    [AvaloniaFact]
    public void APairingWhoseSignInIsRefusedEndsTheSpinner()
    {
        var container = ContainerLocator.Container;
        var pairing = container.Resolve<IDesktopPairingService>();
        var login = container.Resolve<LoginScreenViewModel>();
        for (var i = 0; i < 250 && !pairing.IsSessionActive; i++) { Dispatcher.UIThread.RunJobs(); Thread.Sleep(20); }
        var ea = container.Resolve<IEventAggregator>();
        string error = null;
        ea.GetEvent<ShowErrorMessageEvent>().Subscribe(message => error = message, ThreadOption.PublisherThread, true);
        // An earlier refused sign-in has had its result.
        ea.GetEvent<SignInResultEvent>().Publish(false);

        // The phone sends a wrong password for the desktop's session.
        var session = Task.Run(pairing.StartPairingSessionAsync).Result;
        Assert.True(Task.Run(() => new MobilePairingSendService(NullLogger<MobilePairingSendService>.Instance)
            .SendCredentialsAsync(_server.TokenHost, session, "alice:acme", "wrong")).Result);
        for (var i = 0; i < 500 && error == null; i++) { Dispatcher.UIThread.RunJobs(); Thread.Sleep(20); }
        Dispatcher.UIThread.RunJobs();
        container.Resolve<IBackgroundService>().StopThread();

        Assert.Contains("Invalid username or password.", error);
        Assert.False(login.ProgressValue);
        Assert.Equal("", login.PairingStatus);
    }

    [Fact]
    public async Task TheTokenOfASetupLinkFetchesTheAccountsAndAnUnknownTokenIsNotFound()
    {
        var link = Credentials(_server.SetupLink("acme-alice-setup"));
        ITokenProvisioningFetcher fetcher = new TokenProvisioningFetcher(NullLogger<TokenProvisioningFetcher>.Instance);

        var known = await fetcher.FetchAsync(link.ProvisioningToken, link.ProvisioningHost);
        var unknown = await fetcher.FetchAsync("not-issued", null);

        Assert.Equal(TokenProvisionStatus.Success, known.Status);
        Assert.Equal("1001", Assert.Single(known.Wrapper.sipaccounts).SipUsername);
        Assert.Equal(TokenProvisionStatus.NotFound, unknown.Status);
    }

    [Fact]
    public async Task PairingHandsThePhonesCredentialsToTheDesktop()
    {
        using var desktop = new DesktopPairingService(NullLogger<DesktopPairingService>.Instance);
        var received = new TaskCompletionSource<(string, string)>();
        desktop.OnCredentialsReceived += (code, password) => received.TrySetResult((code, password));

        var session = await desktop.StartPairingSessionAsync();
        var sent = await new MobilePairingSendService(NullLogger<MobilePairingSendService>.Instance)
            .SendCredentialsAsync(_server.TokenHost, session, "alice:acme", "alice-pass");

        Assert.True(sent);
        Assert.Equal(("alice:acme", "alice-pass"), await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }
}
