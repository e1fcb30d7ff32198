using System.Reflection;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Prism.Ioc;
using Prism.Navigation.Regions;
using welvorix.avalonia;
using welvorix.core;
using welvorix.services.interfaces;
using Xunit;

// The headless tests run under the program's own App (its theme, resources and container).
[assembly: AvaloniaTestApplication(typeof(welvorix.Tests.AppShellTestApp))]

namespace welvorix.Tests;

/// <summary>
/// Starts the real App on the headless platform with a host container that holds what the desktop
/// program gives it (audio, recording and network services), and a home folder of its own for the database.
/// </summary>
public static class AppShellTestApp
{
    public static AppBuilder BuildAvaloniaApp()
    {
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("welvorix-home").FullName);
        // The servers the code names are never contacted: each setting points at this machine.
        foreach (var (name, url) in new[] {
            ("WELVORIX_PARSE_SERVER_URL", "http://127.0.0.1:9/parse/"), ("WELVORIX_PAIRING_URL", "http://127.0.0.1:9/socket.io/"),
            ("WELVORIX_PROVISIONING_HOST", "127.0.0.1:9"), ("WELVORIX_PUSH_DISCOVERY_URL", "http://127.0.0.1:9/discovery"),
            ("WELVORIX_UPLOAD_URL", "http://127.0.0.1:9/upload") })
            Environment.SetEnvironmentVariable(name, Environment.GetEnvironmentVariable(name) ?? url);
        var host = new DryIocContainerExtension();
        host.RegisterInstance<IAudioService>(DispatchProxy.Create<IAudioService, NothingProxy>());
        host.RegisterInstance<IRecordAudioService>(DispatchProxy.Create<IRecordAudioService, NothingProxy>());
        host.RegisterInstance<INetworkConnectivity>(DispatchProxy.Create<INetworkConnectivity, NothingProxy>());
        App.ServiceContainerRegistry = host;
        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }

    /// <summary>A host service that does nothing (no sound device here).</summary>
    public class NothingProxy : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args)
            => method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}

/// <summary>
/// The desktop shell as App joins it: MainWindow, its MainView region and the first screen that
/// MainPageViewModel picks.
/// </summary>
public class AppShellTests : IDisposable
{
    /// <summary>
    /// Each test has an App of its own; its background service runs a foreground thread until it is
    /// stopped, as the program does on exit.
    /// </summary>
    public void Dispose() => Container.Resolve<IBackgroundService>().StopThread();

    private static IContainerProvider Container => ContainerLocator.Container;

    private static object ActiveView(string region)
        => Container.Resolve<IRegionManager>().Regions[region].ActiveViews.FirstOrDefault();

    private static MainWindow ShowMainWindow()
    {
        var window = Container.Resolve<MainWindow>();
        window.Show();
        for (var i = 0; i < 5; i++)
            Dispatcher.UIThread.RunJobs();
        return window;
    }

    [AvaloniaFact]
    public void TheAppContainerResolvesMainWindowWithItsViewModel()
    {
        var window = Container.Resolve<MainWindow>();

        Assert.IsType<MainPageViewModel>(window.DataContext);
    }

    /// <summary>A fresh install: never provisioned, no SIP account.</summary>
    private static (ISettingsService settings, Config config) FreshInstall()
    {
        var settings = Container.Resolve<ISettingsService>();
        foreach (var account in settings.SIPAccounts.ToList())
            settings.RemoveSIPAccount(account);
        var config = settings.Config.First();
        config.initialised = false;
        settings.UpdateConfig(config);
        return (settings, config);
    }

    [AvaloniaFact]
    public void WithNoAccountTheFirstScreenIsTheSignInScreen()
    {
        FreshInstall();

        ShowMainWindow();

        Assert.IsType<LoginScreenTablet>(ActiveView("MainView"));
    }

    /// <summary>Provisioned, with a stored SIP account.</summary>
    private static void StoredSipAccount()
    {
        var settings = Container.Resolve<ISettingsService>();
        var config = settings.Config.First();
        config.initialised = true;
        settings.UpdateConfig(config);
        settings.UpdateSIPAccount(new Profile { AccountName = "test", Username = "100", Password = "secret", Domain = "127.0.0.1" });
    }

    [AvaloniaFact]
    public void WithAStoredSipAccountTheFirstScreenIsMainViewWithTheDialPad()
    {
        StoredSipAccount();

        ShowMainWindow();

        Assert.IsType<MainView>(ActiveView("MainView"));
        Assert.IsType<DialPadTablet>(ActiveView("MasterDetailView"));
    }

    /// <summary>The tab bar's Favourites tab opens FavoritesScreenTablet; its "+" opens AddFavoriteView, which goes back to it.</summary>
    [AvaloniaFact]
    public void TheFavouritesTabOpensTheFavouritesScreenAndItsAddView()
    {
        StoredSipAccount();
        var tab = ShowMainWindow().GetVisualDescendants().OfType<Avalonia.Controls.Button>().Single(b => b.Name == "FavoritesScreenTabletTab");

        tab.Command!.Execute(tab.CommandParameter);
        var favourites = Assert.IsType<FavoritesScreenTablet>(ActiveView("MasterDetailView"));
        ((FavoritesScreenViewModel)favourites.DataContext!).AddFavoriteCommand.Execute();
        var add = Assert.IsType<AddFavoriteView>(ActiveView("MasterDetailView"));
        ((AddFavoriteViewModel)add.DataContext!).GoBackCommand.Execute();

        Assert.IsType<FavoritesScreenTablet>(ActiveView("MasterDetailView"));
    }

    /// <summary>The Accounts shortcut on the dial pad, in the default (narrow) window, shows the accounts list at once.</summary>
    [AvaloniaFact]
    public void TheAccountsShortcutShowsTheAccountsListInTheNarrowWindow()
    {
        StoredSipAccount();
        var window = ShowMainWindow();

        ((MainPageViewModel)window.DataContext!).LaunchAccountsShortcutKeyCommand.Execute();
        for (var i = 0; i < 5; i++)
            Dispatcher.UIThread.RunJobs();

        Assert.True(window.Bounds.Width < 1000);
        Assert.True(Assert.IsType<SIPAccountsTablet>(ActiveView("SettingsDetailView")).Bounds.Width > 0);
    }

    [AvaloniaFact]
    public void ASignInWithNoSipAccountShowsTheSipLoginWhoseAccountGoesToRegistration()
    {
        var (settings, config) = FreshInstall();
        ShowMainWindow();

        // SIPProvisioning publishes a successful sign-in from the UI thread once the config is stored.
        config.initialised = true;
        settings.UpdateConfig(config);
        Container.Resolve<Prism.Events.IEventAggregator>().GetEvent<SignInResultEvent>().Publish(true);
        for (var i = 0; i < 5; i++)
            Dispatcher.UIThread.RunJobs();
        var login = Assert.IsType<SIPLoginTablet>(ActiveView("MainView"));

        var form = (SIPLoginViewModel)login.DataContext;
        form.SIPProfile.Username = "1001";
        form.SIPProfile.Password = "secret";
        form.SaveProfileCommand.Execute();

        var saved = Assert.Single(settings.SIPAccounts);
        Assert.Contains(Container.Resolve<IRegistrationControl>().DisplayState, a => a.profileId == saved.ProfileId);
        Assert.IsType<MainView>(ActiveView("MainView"));
    }

    [AvaloniaFact]
    public void TheTraysNewSmsOpensMessagesWithANewMessageFromTheDialPad()
    {
        StoredSipAccount();
        ShowMainWindow();

        // The tray menu item's Click handler (no tray host here).
        typeof(App).GetMethod("TrayAction_NewSms", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(Avalonia.Application.Current, new object[] { null, EventArgs.Empty });
        var regions = Container.Resolve<IRegionManager>().Regions;
        for (var i = 0; i < 100 && !(regions.ContainsRegionWithName("MessageDetailView") && ActiveView("MessageDetailView") is NewMessageTablet); i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(20);
        }

        Assert.IsType<MessagingTablet>(ActiveView("MasterDetailView"));
        Assert.IsType<NewMessageTablet>(ActiveView("MessageDetailView"));
    }

    [AvaloniaFact]
    public void AnSmsArrivingBeforeMessagesIsFirstOpenedIsKept()
    {
        var text = "before Messages " + Guid.NewGuid();
        // Message sounds off, as to message here: once the Windows media service is loaded (DesktopStartTests),
        // its message tone throws off Windows.
        ((MessageUtility)Container.Resolve<IMessageUtility>()).UserPreferences?.MessageSounds = false;

        // As the registration control publishes the engine's incoming text; no messaging screen exists yet.
        Container.Resolve<Prism.Events.IEventAggregator>().GetEvent<IncomingMessageNotification>().Publish(new TextMessageNotification(
            new TextMessageInfo { mRemoteUser = "1002", mRemoteAor = "sip:1002@127.0.0.1", mText = text }, 1));
        // The database keeps a new conversation asynchronously, then lists it on the UI thread.
        var summaries = Container.Resolve<ISettingsService>().MessageSummaries;
        for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end && !summaries.Any(s => s.MessageList.Any(m => m.Text == text)); Thread.Sleep(20))
            Dispatcher.UIThread.RunJobs();

        Assert.Contains(summaries, s => s.MessageList.Any(m => m.Text == text));
    }
}
