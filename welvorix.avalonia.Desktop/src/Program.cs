using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Prism.Ioc;
using welvorix.avalonia.Services;
using welvorix.core;
using welvorix.services;
using welvorix.services.interfaces;
using welvorix.services.windows;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;

namespace welvorix.avalonia.Desktop;

class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Protocol activation Uri, else the link given on the command line (null when launched
        // normally). It must be forwarded to an already-running instance because the protocol
        // launches a brand-new process each time.
        var activationUri = TryGetProtocolActivationUri() ?? args.FirstOrDefault();

        if (!SingleInstance.TryAcquirePrimary())
        {
            if (!string.IsNullOrEmpty(activationUri))
                SingleInstance.SendToPrimary(activationUri);
            return; // this process hands off to the running instance and exits
        }

        // Listen for forwarded protocol links while we run.
        SingleInstance.StartServer(HandleForwardedUri);

        BuildAvaloniaApp(activationUri)
            .StartWithClassicDesktopLifetime(args);
    }

    /// <summary>
    /// The <c>welvorix://</c> Uri this process was activated with, or null.
    /// </summary>
    private static string? TryGetProtocolActivationUri()
    {
        // Off Windows the WinRT call fails in a way no catch here holds: the half-made WinRT
        // module it leaves behind throws again from its finalizer and ends the process.
        if (!OperatingSystem.IsWindows())
            return null;
        try
        {
            if (AppInstance.GetActivatedEventArgs() is Windows.ApplicationModel.Activation.ProtocolActivatedEventArgs eventArgs)
                return eventArgs.Uri?.AbsoluteUri;
        }
        catch
        {
            // Not packaged / no activation info available.
        }
        return null;
    }

    /// <summary>
    /// A forwarded <c>welvorix://</c> Uri from a newly-launched process. Feed it to the
    /// credentials provider and fire the macOS provisioning event on the UI thread, then hand it to
    /// the main window's open request, which dials a <c>tel:</c>/<c>callto:</c> link and raises the window.
    /// </summary>
    private static void HandleForwardedUri(string uri)
    {
        try
        {
            var container = ContainerLocator.Container;
            var appConfig = container.Resolve<IAppConfiguration>();
            var credentialsProvider = container.Resolve<IInitialCredentialsProvider>();
            var eventAggregator = container.Resolve<Prism.Events.IEventAggregator>();

            // Build a provider that reads the Uri instead of the now-consumed activation
            // args, and copy its captured values into the live credentials provider.
            var provider = new CommandLineInitialCredentialsProvider(
                new ProtocolActivationArgumentsProvider(uri), appConfig);
            credentialsProvider.Scheme = provider.Scheme;
            credentialsProvider.ProvisioningToken = provider.ProvisioningToken;
            credentialsProvider.ProvisioningHost = provider.ProvisioningHost;
            credentialsProvider.SipAccounts = provider.SipAccounts;
            credentialsProvider.ProviderId = provider.ProviderId;
            credentialsProvider.UserName = provider.UserName;
            credentialsProvider.Password = provider.Password;
            credentialsProvider.DialledNumber = provider.DialledNumber;

            Dispatcher.UIThread.Post(() =>
            {
                eventAggregator.GetEvent<MacOSHandleURlEventProvisioning>().Publish();
                ((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow as MainWindow)
                    ?.HandleNamedPipe_OpenRequest(uri);
            });
        }
        catch
        {
            // A malformed forwarded link must not crash the running instance.
        }
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp() => BuildAvaloniaApp(null);

    /// <param name="activationUri">
    /// A <c>welvorix://</c> Uri this process was activated with, or null.
    /// </param>
    public static AppBuilder BuildAvaloniaApp(string? activationUri)
    {
        var containerRegistry = new DryIocContainerExtension();

        // Services that will eb used here.
        containerRegistry.RegisterSingleton<INativeLogger, DummyLogger>();
        containerRegistry.RegisterSingleton<IToastNotificationService, ToastNotificationService>();
        containerRegistry.RegisterSingleton<IAudioService, WindowsMediaService>();
        containerRegistry.RegisterSingleton<ISipControl, WindowsSipControl>();
        containerRegistry.RegisterSingleton<IRecordAudioService, WindowsRecordAudio>();
        containerRegistry.RegisterSingleton<ICheckForUpdates, CheckForUpdates>();
        containerRegistry.RegisterSingleton<IStoreContextAPI, StoreContextAPI>();
        containerRegistry.RegisterSingleton<INetworkConnectivity, WindowsNetworkConnectivity>();
        if (!string.IsNullOrEmpty(activationUri))
            containerRegistry.RegisterInstance<ICommandLineArgumentsProvider>(
                new ProtocolActivationArgumentsProvider(activationUri));
        
        App.ServiceContainerRegistry = containerRegistry;

        // The player makes its surface with user32's CreateWindowEx when a message view loads, and
        // the extractor opens every attached file through WinRT's StorageFile; off Windows these
        // end the process (the half-made WinRT module throws from its finalizer), so both stay unset.
        if (OperatingSystem.IsWindows())
        {
            FileVideoView.Implementation = new WindowsFileVideoPlayer();
            VideoThumbnailConverter.Extractor = new WindowsVideoThumbnailExtractor();
        }

        return AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
    }
}
