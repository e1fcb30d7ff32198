/*
 * Starts the Avalonia application: it creates a DryIoc container, fills it in RegisterTypes,
 * builds the shell for the current lifetime and then applies startup settings in OnInitialized.
 * Most services come from the host container in ServiceContainerRegistry when it has them and are
 * otherwise registered with app defaults, so each platform head can supply its own
 * implementations. OnFrameworkInitializationCompleted fixes the order: container, registrations,
 * shell (or a push-launch placeholder that PromoteToFullShell later replaces), the base call, then
 * theme colours, language and event subscriptions. Static signals and flags let other threads
 * coordinate with registration and push launches, and DebugLog writes a per-launch trail file.
 * CreateShell also keeps a single running instance through a named mutex, and desktop launches get
 * a tray icon.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using Prism.Ioc;
using Prism.Events;
using Microsoft.Extensions.Logging;
using Prism.DryIoc;
using Prism.Dialogs;
using Prism.Navigation.Regions;
using welvorix.avalonia.Resources.Languages;
using welvorix.avalonia.Services;
using welvorix.business;
using welvorix.services;
using Avalonia.Controls.Primitives;
using Avalonia.Media;


using welvorix.core;
using welvorix.services.interfaces;
using Serilog;
using System.IO;
using System.Reflection;
using System.Globalization;

using Microsoft.Extensions.Configuration;

using System.Linq;
using System.Threading;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using NetSparkleUpdater.UI.Avalonia;

using Serilog.Events;


namespace welvorix.avalonia
{
    /// <summary>
    /// The Avalonia Application, also used as a binding source for WideView, AppName and ViewMode
    /// through INotifyPropertyChanged; the public static members can be read and set without an App
    /// instance.
    /// </summary>
    public class App : Application, INotifyPropertyChanged
    {
        // Diagnostic trail — written to Documents/app_debug.log, restarted on each launch.
        // Cheap, synchronous, no IDE attachment needed.
        private static readonly string _appDebugLogPath = System.IO.Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
            "app_debug.log");

        // Returns the milliseconds elapsed since process start; when set, every DebugLog
        // entry is prefixed with it.
        public static System.Func<long>? ColdStartElapsedMs;

        /// <summary>
        /// Volatile because it is read on the UI thread while other threads may write it. When true
        /// at startup, a single-view lifetime shows the placeholder instead of the shell;
        /// PromoteToFullShell clears it after its attempt, whether the swap succeeded or threw, so
        /// the swap is tried once per wake.
        /// </summary>
        public static volatile bool PushWakeMode = false;
        /// <summary>
        /// Starts unset and is set only as the last step of a RegisterTypes run that threw nothing,
        /// so a waiter learns that the whole container is registered; if RegisterTypes throws it
        /// stays unset.
        /// </summary>
        public static readonly ManualResetEventSlim RegisterTypesCompleteSignal = new ManualResetEventSlim(false);
        /// <summary>
        /// Starts set, so RegisterTypes goes straight past its wait unless other code has reset
        /// this before registration; if it has, RegisterTypes blocks for up to 10 seconds and then
        /// carries on whether or not it was set.
        /// </summary>
        public static readonly ManualResetEventSlim PreConstructCompleteSignal = new ManualResetEventSlim(true);
        /// <summary>
        /// Read by RegisterTypes right after that wait; true makes it register fresh app-side
        /// RegistrationControl, CallControl, MakeCall and DummyDB singletons instead of taking
        /// those services from the host container.
        /// </summary>
        public static volatile bool PreConstructFailed = false;
        /// <summary>
        /// ThreadStatic gives each thread its own copy of this flag, starting at false on every
        /// thread.
        /// </summary>
        [ThreadStatic]
        public static bool PreConstructOnThisThread;
        /// <summary>
        /// In push-wake mode OnFrameworkInitializationCompleted waits on this for at most 300 ms
        /// before showing the placeholder; whether it arrived is only logged, and the placeholder
        /// is shown in both cases.
        /// </summary>
        public static readonly ManualResetEventSlim PushCallbackReceivedSignal = new ManualResetEventSlim(false);

        /// <summary>
        /// Runs once, before App is first used, and overwrites the trail file with a header line,
        /// so each launch starts a fresh log; any IO error is ignored so a missing Documents folder
        /// cannot stop the type from loading.
        /// </summary>
        static App()
        {
            try
            {
                File.WriteAllText(_appDebugLogPath, $"=== App log started {DateTime.Now:HH:mm:ss.fff} ===\n");
            }
            catch { }
        }

        /// <summary>
        /// Appends one line and closes the file on every call, so entries already written survive a
        /// crash that follows; the time prefix has no date. With ColdStartElapsedMs set and
        /// returning 1250, a line reads "HH:mm:ss.fff +1250ms message"; with it unset, the "+…ms "
        /// part is left out.
        /// </summary>
        internal static void DebugLog(string message)
        {
            try
            {
                // The null-conditional Invoke yields a null long? when no delegate is set, and the
                // pattern below turns that into an empty prefix.
                var sinceStart = ColdStartElapsedMs?.Invoke();
                var prefix = sinceStart is long s ? $"+{s}ms " : "";
                File.AppendAllText(_appDebugLogPath, $"{DateTime.Now:HH:mm:ss.fff} {prefix}{message}\n");
            }
            catch { /* never let logging take down the app */ }
        }

        /// <summary>
        /// Returns a builder configured only with platform detection; no lifetime is chosen or
        /// started here.
        /// </summary>
        public static AppBuilder BuildAvaloniaApp()
        {
            return AppBuilder.Configure<App>()
                .UsePlatformDetect();
        }

        #region PROPERTIES

        /// <summary>
        /// Reads ContainerLocator on each access, so after OnFrameworkInitializationCompleted has
        /// installed its DryIoc extension this is the same container that RegisterTypes filled.
        /// </summary>
        public IContainerProvider Container => ContainerLocator.Container;

        /// <summary>
        /// True only when a command-line argument equals exactly "--fbdev" or "--drm"; an argument
        /// with a suffix such as "--drm=x" does not match. The arguments are read again on every
        /// access.
        /// </summary>
        public static bool IsSingleViewLifetime =>
            Environment.GetCommandLineArgs().Any(a => a == "--fbdev" || a == "--drm");

        private bool _wideView;
        private string? _appName;

        private string? _viewMode;

        #endregion

        /// <summary>
        /// The host container that platform code fills before startup. RegisterTypes dereferences
        /// it in most branches without a null check, so it must be assigned before
        /// OnFrameworkInitializationCompleted runs.
        /// </summary>
        public static IContainerExtension ServiceContainerRegistry { get; set; } = null;

        #region EVENTS
        public event PropertyChangedEventHandler? PropertyChanged;
        #endregion

        #region MUTEX
        /// <summary>
        /// Held in a static field so the named Mutex created by CreateShell stays referenced for
        /// the life of the process.
        /// </summary>
        static Mutex? mutex;
        #endregion

        /// <summary>
        /// Guards InitializeXmppUiServices; it turns true only after both XMPP services resolved,
        /// so a failed attempt can be repeated by a later call.
        /// </summary>
        private static bool _xmppUiServicesInitialized = false;

        /// <summary>
        /// Loading the XAML first puts the application resources, including the brush resources
        /// that OnInitialized looks up, in place before anything else reads them.
        /// </summary>
        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
            base.Initialize();
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes; OnInitialized feeds it from
        /// WideViewNotification on the UI thread.
        /// </summary>
        public bool WideView
        {
            get { return _wideView; }
            set
            {
                if (value != _wideView)
                {
                    _wideView = value;
                    PropertyChanged?.Invoke(
                        this, 
                        new PropertyChangedEventArgs(nameof(WideView))
                    );
                }
            }
        }

        /// <summary>
        /// Set as a side effect of CreateSeriLogger from the configured product name; setting the
        /// same string again raises no event.
        /// </summary>
        public string? AppName
        {
            get => _appName;
            set
            {
                if (value != _appName)
                {
                    _appName = value;
                    PropertyChanged?.Invoke(
                        this,
                        new PropertyChangedEventArgs(nameof(AppName))
                    );
                }
            }
        }

        /// <summary>
        /// OnInitialized sets it to "MasterMode" and then follows ViewModeNotification; like the
        /// other properties it notifies only on a real change.
        /// </summary>
        public string ViewMode
        {
            get { return _viewMode; }
            set {
                if (value != _viewMode)
                {
                    _viewMode = value;
                    PropertyChanged?.Invoke(
                        this, 
                        new PropertyChangedEventArgs(nameof(ViewMode))
                    );
                }
            }
        }

        #region LOGGER

        /// <summary>
        /// Builds the ILoggerFactory that RegisterTypes registers: it reads the embedded logging
        /// JSON, works out a per-platform SIP log path, passes a dated form of that path to
        /// DummyLogger and SipEngine, and adds a Serilog file logger. If any step throws, the catch
        /// returns the factory as it stands; with no provider added, loggers made from it write
        /// nothing.
        /// </summary>
        private  ILoggerFactory CreateSeriLogger()
        {
            ILoggerFactory loggerFactory = new LoggerFactory();
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var resourceName = "welvorix.avalonia.logging.json";
                using var stream = assembly.GetManifestResourceStream(resourceName);
                var configuration = new ConfigurationBuilder()
                    .AddJsonStream(stream) // Load JSON from embedded resource
                    .Build();

                // Resolves from the container that RegisterTypes is still filling; this works
                // because IAppConfiguration is registered there before the ILoggerFactory
                // registration calls this method.
                IAppConfiguration appConfig = Prism.Ioc.ContainerLocator.Container.Resolve<IAppConfiguration>();

                var name = appConfig.AccountName();
                AppName = appConfig.ProductName();
                         
                // Windows and macOS put the log in an account-name subfolder of this base folder,
                // iOS and Android put it directly in the base folder, and any other OS leaves
                // siplogPath null, so the dated path below is never set.
                var id = EnvironmentUtils.GetFolderPath(false);

                string siplogPath = null;
                if (OperatingSystem.IsWindows())
                {
                    siplogPath = $"{id}\\{name}\\siplog.txt";
                }
                else if (OperatingSystem.IsMacOS())
                {
                    siplogPath = $"{id}/{name}/siplog.txt";
                }
                else if (OperatingSystem.IsIOS())
                {
                    siplogPath = id + "/siplog.txt";
                }
                else if (OperatingSystem.IsAndroid())
                {
                    siplogPath = id + "/siplog.txt";
                }

                if (!string.IsNullOrEmpty(siplogPath))
                {
                    // Splits the path so a date can go before the extension:
                    // "<base>/acct/siplog.txt" becomes "<base>/acct/siplog" + the current date in
                    // yyyyMMdd form + ".txt".
                    string directory = Path.GetDirectoryName(siplogPath);
                    if (directory == null) directory = "";
                    string fileName = Path.GetFileNameWithoutExtension(siplogPath);
                    string extension = Path.GetExtension(siplogPath);

                    string newFileName = fileName + DateTime.Now.ToString("yyyyMMdd") + extension;
                    string file = Path.Combine(directory, newFileName);

                    // Serilog's daily rolling also inserts yyyyMMdd before the extension, so these
                    // two receive the same file name that the Serilog sink writes to for today.
                    DummyLogger.SetLogPath(file);
                    SipEngine.SetSipLogPath(file);
                }

                // Information is the starting minimum, and the embedded JSON may override it; the
                // file sink itself accepts every level. shared lets several writers use the one
                // file, retainedFileCountLimit keeps only the newest daily file, and because
                // rollOnFileSizeLimit is false, once the 1 GB limit is hit further events are
                // dropped until the next daily roll.
                var logger = new LoggerConfiguration()
                    .MinimumLevel.Information()
                    .ReadFrom.Configuration(configuration) // Apply log configuration from the embedded logging.json
                    .Enrich.FromLogContext() // Add properties pushed onto the log context
                    .WriteTo.File(siplogPath, 
                    
                    LogEventLevel.Verbose,
                    outputTemplate: "{Timestamp:HH:mm:ss.fff} {Message:lj}{NewLine}{Exception}",
                    formatProvider: null, 
                    fileSizeLimitBytes: 1073741824,    // 1 GB
                    levelSwitch: null,
                    buffered: false,
                    shared: true,
                    flushToDiskInterval: null, 
                    rollingInterval: RollingInterval.Day, 
                    rollOnFileSizeLimit: false, 
                    retainedFileCountLimit: 1, 
                    encoding: null,
                    hooks: null,
                    retainedFileTimeLimit: null)
                    .CreateLogger();

                // Adds Serilog as a provider of the factory; when this is reached, every
                // ILogger<T> the container builds writes through the Serilog logger configured
                // above.
                loggerFactory.AddSerilog(logger);
                return loggerFactory;
            }
            catch (Exception)
            {
                return loggerFactory;
            }
        }
        #endregion

        #region REGISTRY

        // Used while the app was woken by a push: builds the shell view and assigns it to
        // MainView, replacing the push-launch placeholder. No-op for non-push launches.
        public static Action<string>? PushShellTransitionStarting { get; set; }
        public static Action<string>? PushShellTransitionCompleted { get; set; }

        /// <summary>
        /// Runs only in push-wake mode and replaces the placeholder MainView with the real shell
        /// from CreateShell. The Starting callback fires first; Completed fires after the swap or
        /// with a failure text if anything threw. Exceptions, including those CreateShell rethrows,
        /// are logged and not passed on. On a lifetime that is not single-view no view is changed,
        /// but the callbacks still fire and the flag is still cleared.
        /// </summary>
        public void PromoteToFullShell()
        {
            if (!PushWakeMode)
            {
                return;
            }

            try
            {
                // Invoked before the shell is built, so a host can react before the expensive view
                // construction starts.
                PushShellTransitionStarting?.Invoke(nameof(PromoteToFullShell));

                if (ApplicationLifetime is ISingleViewApplicationLifetime svlFull)
                {
                    DebugLog("PromoteToFullShell: building real MobileMainView");
                    var sw = System.Diagnostics.Stopwatch.StartNew();
                    var shell = CreateShell();
                    // CreateShell returns null on the second-instance path or for an unknown
                    // lifetime; the pattern skips the assignment then and the placeholder stays.
                    if (shell is Control c)
                    {
                        svlFull.MainView = c;
                        DebugLog($"PromoteToFullShell: swapped MainView in {sw.ElapsedMilliseconds}ms");
                    }
                    else
                    {
                        DebugLog("PromoteToFullShell: CreateShell returned non-Control");
                    }
                }

                PushShellTransitionCompleted?.Invoke(nameof(PromoteToFullShell));
                // Clearing the flag makes any later call return at once.
                PushWakeMode = false;
            }
            catch (Exception ex)
            {
                DebugLog("PromoteToFullShell: failed: " + ex.GetType().Name + ": " + ex.Message);
                PushShellTransitionCompleted?.Invoke("PromoteToFullShell failed");
                PushWakeMode = false;
            }
        }

        /// <summary>
        /// Fills the app container, mostly with one pattern: if the host container has a service,
        /// its instance is resolved there and registered here, so both containers share one object;
        /// otherwise an app default singleton is registered. Platform checks pick which services
        /// must come from the host and which dummies apply. Registration order matters where a
        /// later registration for the same service overrides an earlier one and where a few
        /// services are resolved eagerly during this method. Any exception is logged to every
        /// available channel and rethrown.
        /// </summary>
        private void RegisterTypes(IContainerRegistry containerRegistry)
        {
            
            DebugLog("RegisterTypes: ENTERED");
            try {
            

            {
            // Logger<T> is built from the ILoggerFactory registered further down; resolution
            // happens on demand, so registering the open generic before the factory is enough.
            containerRegistry.Register(typeof(ILogger<>), typeof(Logger<>));
            #region DIALOG_WINDOWS
            DebugLog("RegisterTypes: dialog windows");
            // The string given here is the window name a dialog request asks for, and it need not
            // match the class name, as with LocalVideoWindow under "LocalVideoHolder".
            containerRegistry.RegisterDialogWindow<SmallWindow>("SmallWindow");
            containerRegistry.RegisterDialogWindow<NoLogoWindow>("NoLogoWindow");
            containerRegistry.RegisterDialogWindow<SelectTransferWindow>("SelectTransferWindow");
            #endregion

            containerRegistry.RegisterDialogWindow<VideoWindow>("VideoWindow");
            containerRegistry.RegisterDialogWindow<LocalVideoWindow>("LocalVideoHolder");
            containerRegistry.RegisterDialogWindow<MediumWindow>("MediumWindow");
            containerRegistry.RegisterDialogWindow<AboutWindow>("AboutWindow");
            containerRegistry.RegisterDialogWindow<VideoSettingsWindow>("VideoSettingsWindow");
            containerRegistry.RegisterDialogWindow<CallStatisticsWindow>("CallStatisticsWindow");

            DebugLog("RegisterTypes: IAppConfiguration");
            // Copying the host's instance into this container means code in both containers reads
            // and changes one configuration object.
            if (ServiceContainerRegistry.IsRegistered<IAppConfiguration>())
            {
                // two containers - obtain copy of same instance - config
                var config = ServiceContainerRegistry.Resolve<IAppConfiguration>();
                
                containerRegistry.RegisterInstance<IAppConfiguration>(config);
            }
            else
            {
                containerRegistry.RegisterSingleton<IAppConfiguration, welvoRix.services.AppConfiguration>();
            }

            #region LOGGING

            DebugLog("RegisterTypes: WebView (v12 native — no init required)");
            // CreateSeriLogger runs here, once, during registration; it needs the
            // IAppConfiguration registered just above.
            containerRegistry.RegisterInstance<ILoggerFactory>(CreateSeriLogger());
            // The default aggregator; on iOS and Android the host's aggregator, if registered, is
            // registered after this one so both containers publish and subscribe on a single
            // aggregator.
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();

            // On iOS the host's event aggregator and activity provider are shared with this container.
            DebugLog("RegisterTypes: iOS EventAggregator check");
            // On iOS only the aggregator and the main activity provider are copied here; the other
            // host services for iOS are taken further down.
            if (OperatingSystem.IsIOS())
            {
                if (ServiceContainerRegistry.IsRegistered<IEventAggregator>())
                {
                    var iosAggregator = ServiceContainerRegistry.Resolve<IEventAggregator>();
                    containerRegistry.RegisterInstance<IEventAggregator>(iosAggregator);
                }
                if (ServiceContainerRegistry.IsRegistered<IMainActivityProvider>())
                {
                    var iosMainActivity = ServiceContainerRegistry.Resolve<IMainActivityProvider>();
                    containerRegistry.RegisterInstance<IMainActivityProvider>(iosMainActivity);
                }
            }

            if (OperatingSystem.IsAndroid())
            {
                // Console output is used for the Android checks alongside DebugLog.
                Console.WriteLine("[RegisterTypes] Android block entered");

                // The only branch with an explicit null check on the host container; the rest of
                // the method assumes it is set.
                if (ServiceContainerRegistry is not null)
                {
                    if (ServiceContainerRegistry.IsRegistered<IAndroidService>())
                    {
                        // Each Android host service is resolved in its own try, so one that fails
                        // to build is reported and skipped while the others are still shared.
                        try
                        {
                            var androidService = ServiceContainerRegistry.Resolve<IAndroidService>();
                            containerRegistry.RegisterInstance<IAndroidService>(androidService);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"[RegisterTypes] IAndroidService resolve failed: {ex.Message}");
                        }
                    }

                    if (ServiceContainerRegistry.IsRegistered<IAndroidNotification>())
                    {
                        try
                        {
                            var androidNotification = ServiceContainerRegistry.Resolve<IAndroidNotification>();
                            containerRegistry.RegisterInstance<IAndroidNotification>(androidNotification);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"[RegisterTypes] IAndroidNotification resolve failed: {ex.Message}");
                        }
                    }

                    if (ServiceContainerRegistry.IsRegistered<IMainActivityProvider>())
                    {
                        Console.WriteLine("[RegisterTypes] IMainActivityProvider IsRegistered=true, resolving");
                        try
                        {
                            var mainActivity = ServiceContainerRegistry.Resolve<IMainActivityProvider>();
                            containerRegistry.RegisterInstance<IMainActivityProvider>(mainActivity);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"[RegisterTypes] IMainActivityProvider resolve failed (caught): {ex.GetType().Name}: {ex.Message}");
                        }
                    }
                    else
                    {
                        // The host may not have registered its activity provider yet; the app
                        // container then has no IMainActivityProvider from this block.
                        Console.WriteLine("[RegisterTypes] IMainActivityProvider not yet registered (Activity not created)");
                    }

                    if (ServiceContainerRegistry.IsRegistered<INativeLogger>())
                    {
                        try
                        {
                            var ln = ServiceContainerRegistry.Resolve<INativeLogger>();
                            containerRegistry.RegisterInstance<INativeLogger>(ln);
                            // Logs through the host's native logger once it is shared, marking in
                            // the platform log that registration reached this point.
                            ln.LogInfo("RegisterTypes");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"[RegisterTypes] INativeLogger resolve failed: {ex.Message}");
                        }
                    }

                    if (ServiceContainerRegistry.IsRegistered<IEventAggregator>())
                    {
                        try
                        {
                            var eventAggregator = ServiceContainerRegistry.Resolve<IEventAggregator>();
                            containerRegistry.RegisterInstance<IEventAggregator>(eventAggregator);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"[RegisterTypes] IEventAggregator resolve failed: {ex.Message}");
                        }
                    }
                }
            }

            DebugLog("RegisterTypes: INativeLogger non-Android block");
            // Off Android, a host INativeLogger is shared if present; otherwise DummyLogger, the
            // class whose log path CreateSeriLogger set, becomes the singleton.
            if (!OperatingSystem.IsAndroid())
            { 
                if (ServiceContainerRegistry.IsRegistered<INativeLogger>())
                {
                    var l = ServiceContainerRegistry.Resolve<INativeLogger>();
                    containerRegistry.RegisterInstance<INativeLogger>(l);
                }
                else
                {
                    containerRegistry.RegisterSingleton<INativeLogger, DummyLogger>();
                }
            }
            #endregion


            #region DUMMY_SERVICES
            DebugLog("RegisterTypes: Dummy services non-Android block");
            // These dummy singletons cover every non-Android OS, iOS included; the iOS block later
            // registers host instances for IPermissions, IBarCodeScanner and ISubscriptionService
            // after them.
            if (!OperatingSystem.IsAndroid())
            {
                containerRegistry.RegisterSingleton<IBalanceChecker, DummyBalanceChecker>();
                containerRegistry.RegisterSingleton<IPushService, DummyPushService>();
                containerRegistry.RegisterSingleton<ICallKit, DummyCallKit>();
                containerRegistry.RegisterSingleton<IPermissions, welvorix.avalonia.dummy.DummyPermissions>();
                containerRegistry.RegisterSingleton<IAppleContacts, DummyAppleContacts>();
                containerRegistry.RegisterSingleton<IBarCodeScanner, BarcodeScanner>();
            
                 containerRegistry.RegisterSingleton<ISubscriptionService, NoopSubscriptionService>();

                // Desktop pairing and token fetching are registered only on Windows, macOS and
                // Linux.
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    containerRegistry.RegisterSingleton<IDesktopPairingService, DesktopPairingService>();
                    containerRegistry.RegisterSingleton<ITokenProvisioningFetcher, TokenProvisioningFetcher>();
                }
           }
            #endregion

            // From here on, each host-or-default block follows the same rule: a host registration
            // wins, else the named app class becomes a singleton.
            if (ServiceContainerRegistry.IsRegistered<IPlatformNavigation>())
            {
                var navService = ServiceContainerRegistry.Resolve<IPlatformNavigation>();
                containerRegistry.RegisterInstance<IPlatformNavigation>(navService);
            }
            else
            {
                containerRegistry.RegisterSingleton<IPlatformNavigation, PlatformNavigation>();
            }

            #region REGISTRATION_CLASSES
            // singletons
            if (ServiceContainerRegistry != null && ServiceContainerRegistry.IsRegistered<IFilePickerService>())
            {
                var filePickerService = ServiceContainerRegistry.Resolve<IFilePickerService>();
                containerRegistry.RegisterInstance<IFilePickerService>(filePickerService);
            }
            else
            {
                containerRegistry.RegisterSingleton<IFilePickerService, FilePickerService>();
            }

            containerRegistry.RegisterSingleton<IFileUploadService, welvorix.avalonia.utils.FileUploadService>();

            if (ServiceContainerRegistry.IsRegistered<ICommandLineArgumentsProvider>())
            {
                var cmdProvider = ServiceContainerRegistry.Resolve<ICommandLineArgumentsProvider>();
                containerRegistry.RegisterInstance<ICommandLineArgumentsProvider>(cmdProvider);
            }
            else
            {
                containerRegistry.RegisterSingleton<ICommandLineArgumentsProvider, EnvironmentCommandLineArgumentsProvider>();
            }

            if (ServiceContainerRegistry.IsRegistered<IInitialCredentialsProvider>())
            {
                var credsProvider = ServiceContainerRegistry.Resolve<IInitialCredentialsProvider>();
                containerRegistry.RegisterInstance<IInitialCredentialsProvider>(credsProvider);
            }
            else
            {
                containerRegistry.RegisterSingleton<IInitialCredentialsProvider, CommandLineInitialCredentialsProvider>();
            }

            if (ServiceContainerRegistry.IsRegistered<IParseService>())
            {
                var parseService = ServiceContainerRegistry.Resolve<IParseService>();
                containerRegistry.RegisterInstance<IParseService>(parseService);
            }
            else
            {
                containerRegistry.RegisterSingleton<IParseService, ParseService>();
            }

            if (ServiceContainerRegistry.IsRegistered<ISIPProvisioning>())
            {
                var sip = ServiceContainerRegistry.Resolve<ISIPProvisioning>();
                containerRegistry.RegisterInstance<ISIPProvisioning>(sip);
            }
            else
            {
                containerRegistry.RegisterSingleton<ISIPProvisioning, SIPProvisioning>();
            }


            if (ServiceContainerRegistry.IsRegistered<IBackgroundService>())
            {
                var backgroundService = ServiceContainerRegistry.Resolve<IBackgroundService>();
                containerRegistry.RegisterInstance<IBackgroundService>(backgroundService);
            }
            else
            {
                containerRegistry.RegisterSingleton<IBackgroundService, BackgroundService>();
            }

            if (ServiceContainerRegistry.IsRegistered<ISettingsService>())
            {
                var settingsService = ServiceContainerRegistry.Resolve<ISettingsService>();
                containerRegistry.RegisterInstance<ISettingsService>(settingsService);
            }
            else
            {
                containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
            }

          
            if (ServiceContainerRegistry.IsRegistered<ISipControl>())
            {
                var sipControl = ServiceContainerRegistry.Resolve<ISipControl>();
                containerRegistry.RegisterInstance<ISipControl>(sipControl);
            }
            else
            {
                containerRegistry.RegisterSingleton<ISipControl, SipControl>();
            }

         

            if (ServiceContainerRegistry.IsRegistered<IPhoneNumberUtils>())
            {
                var util = ServiceContainerRegistry.Resolve<IPhoneNumberUtils>();
                containerRegistry.RegisterInstance<IPhoneNumberUtils>(util);
            }
            else
            {
                containerRegistry.RegisterSingleton<IPhoneNumberUtils, PhoneNumberUtils>();
            }

           
            // These command singletons always come from the app; the host cannot replace them
            // through this method.
            containerRegistry.RegisterSingleton<ISaveAllProfilesCommands, SaveAllProfilesCommands>();
            containerRegistry.RegisterSingleton<ISaveAllRulesCommands, SaveAllRulesCommands>();
            containerRegistry.RegisterSingleton<IDeleteProfileCommands, DeleteProfileCommands>();
            containerRegistry.RegisterSingleton<IDeleteRuleCommands, DeleteRuleCommands>();
            containerRegistry.RegisterSingleton<ITabScreenCommands, TabScreenCommands>();
            if (ServiceContainerRegistry.IsRegistered<IAudioDetector>())
            {
                var aDetector = ServiceContainerRegistry.Resolve<IAudioDetector>(); 
                containerRegistry.RegisterInstance<IAudioDetector>(aDetector);
            }
            else
            {
                containerRegistry.RegisterSingleton<IAudioDetector, AudioDetector>();
            }


            if (ServiceContainerRegistry.IsRegistered<IStringResource>())
            {
                var resource = ServiceContainerRegistry.Resolve<IStringResource>();
                containerRegistry.RegisterInstance<IStringResource>(resource);
            }
            else
            {
                containerRegistry.RegisterSingleton<IStringResource, StringResource>();
            }

            if (ServiceContainerRegistry.IsRegistered<ICSVStringResource>())
            {
                var csv_resource = ServiceContainerRegistry.Resolve<ICSVStringResource>();
                containerRegistry.RegisterInstance<ICSVStringResource>(csv_resource);
            }
            else
            {
                containerRegistry.RegisterSingleton<ICSVStringResource, CSVStringResource>();
            }

            if (ServiceContainerRegistry.IsRegistered<IErrorMessageResource>())
            {
                var error_resource = ServiceContainerRegistry.Resolve<IErrorMessageResource>();
                containerRegistry.RegisterInstance<IErrorMessageResource>(error_resource);
            }
            else
            {
                containerRegistry.RegisterSingleton<IErrorMessageResource, ErrorMessageResource>();
            }

           
            if (ServiceContainerRegistry.IsRegistered<IDbContextService>())
            {
                var service = ServiceContainerRegistry.Resolve<IDbContextService>();
                containerRegistry.RegisterInstance<IDbContextService>(service);
            }
            else
            {
                // Without a host registration, MauiDbContextService is the default database
                // context service on every platform.
                containerRegistry.RegisterSingleton<IDbContextService, MauiDbContextService>();
            }

            if (ServiceContainerRegistry.IsRegistered<IPhoneBookService>())
            {
                var service = ServiceContainerRegistry.Resolve<IPhoneBookService>();
                containerRegistry.RegisterInstance<IPhoneBookService>(service);
            }
            else
            {
                containerRegistry.RegisterSingleton<IPhoneBookService, RemotePhoneBookService>();
            }

            if (ServiceContainerRegistry.IsRegistered<IContactsService>())
            {
                var service = ServiceContainerRegistry.Resolve<IContactsService>();
                containerRegistry.RegisterInstance<IContactsService>(service);
            }
            else
            {
                containerRegistry.RegisterSingleton<IContactsService, ContactsService>();
            }

            // On Android these three must come from the host, since the dummy versions were
            // registered only off Android; an unregistered one makes this throw into the outer
            // catch.
            if (OperatingSystem.IsAndroid())
            {
                var service = ServiceContainerRegistry.Resolve<IPushService>();
                containerRegistry.RegisterInstance<IPushService>(service);
                var callService = ServiceContainerRegistry.Resolve<ICallKit>();
                containerRegistry.RegisterInstance<ICallKit>(callService);
                var balance = ServiceContainerRegistry.Resolve<IBalanceChecker>();
                containerRegistry.RegisterInstance<IBalanceChecker>(balance);
            }
            if (ServiceContainerRegistry.IsRegistered<ILookupContact>())
            {
                var service = ServiceContainerRegistry.Resolve<ILookupContact>();
                containerRegistry.RegisterInstance<ILookupContact>(service);
            }
            else
            {
                containerRegistry.RegisterSingleton<ILookupContact, LookupContact>();
            }


            DebugLog("RegisterTypes: resolving INetworkConnectivity");
            // Resolved without an IsRegistered check; if it fails the error is logged, nothing is
            // registered for INetworkConnectivity here and registration carries on.
            try
            {
                var service = ServiceContainerRegistry.Resolve<INetworkConnectivity>();
                containerRegistry.RegisterInstance<INetworkConnectivity>(service);
                DebugLog("RegisterTypes: INetworkConnectivity resolved OK: " + service?.GetType().Name);
            }
            catch (Exception ex)
            {
                DebugLog("RegisterTypes: INetworkConnectivity FAILED: " + ex.GetType().Name + ": " + ex.Message);
            }

            // Mobile hosts supply their own IDeviceId; everywhere else the app's DeviceId is used.
            if ((OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                && ServiceContainerRegistry != null
                && ServiceContainerRegistry.IsRegistered<IDeviceId>())
            {
                var device = ServiceContainerRegistry.Resolve<IDeviceId>();
                containerRegistry.RegisterInstance<IDeviceId>(device);
                DebugLog("RegisterTypes: IDeviceId resolved OK: " + device?.GetType().Name);
            }
            else
            {
                containerRegistry.RegisterSingleton<IDeviceId, DeviceId>();
            }

            // Blocks for at most 10 000 ms; on a timeout it logs "TIMEOUT" and goes on, reading
            // PreConstructFailed as it stands then.
            if (!PreConstructCompleteSignal.IsSet)
            {
                var waitWatch = System.Diagnostics.Stopwatch.StartNew();
                bool preConstructDone = PreConstructCompleteSignal.Wait(10000);
                DebugLog($"RegisterTypes: PreConstructCompleteSignal {(preConstructDone ? "set" : "TIMEOUT")} after {waitWatch.ElapsedMilliseconds}ms");
            }

            // On this path the four call and registration services are built fresh in the app
            // container and IAudioService is optional; on the other path IAudioService must
            // resolve.
            if (PreConstructFailed)
            {
                DebugLog("RegisterTypes: PreConstructFailed — using fresh container fallbacks for poisoned-chain services");
                containerRegistry.RegisterSingleton<IRegistrationControl, RegistrationControl>();
                containerRegistry.RegisterSingleton<ICallControl, CallControl>();
                containerRegistry.RegisterSingleton<IMakeCall, MakeCall>();
                containerRegistry.RegisterSingleton<IStoreDB, DummyDB>();
                // Under PreConstructFailed a failure to get IAudioService is logged and skipped,
                // leaving it unregistered here.
                try
                {
                    var audioService = ServiceContainerRegistry.Resolve<IAudioService>();
                    containerRegistry.RegisterInstance<IAudioService>(audioService);
                }
                catch (Exception ex)
                {
                    DebugLog("RegisterTypes: IAudioService skipped under PreConstructFailed: " + ex.GetType().Name + ": " + ex.Message);
                }
            }
            else
            {
                DebugLog("RegisterTypes: resolving IRegistrationControl");
                if (ServiceContainerRegistry.IsRegistered<IRegistrationControl>())
                {
                    // A host IRegistrationControl that throws while being built is logged with its
                    // inner message, and the app's RegistrationControl is registered instead.
                    try
                    {
                        var service = ServiceContainerRegistry.Resolve<IRegistrationControl>();
                        containerRegistry.RegisterInstance<IRegistrationControl>(service);
                        DebugLog("RegisterTypes: IRegistrationControl resolved OK: " + service?.GetType().Name);
                    }
                    catch (Exception ex)
                    {
                        DebugLog($"RegisterTypes: IRegistrationControl FAILED: {ex.GetType().Name}: {ex.Message}\n{ex.InnerException?.Message}");
                        containerRegistry.RegisterSingleton<IRegistrationControl, RegistrationControl>();
                    }
                }
                else
                {
                    containerRegistry.RegisterSingleton<IRegistrationControl, RegistrationControl>();
                }
            

                if (ServiceContainerRegistry.IsRegistered<ICallControl>())
                {
                    var call = ServiceContainerRegistry.Resolve<ICallControl>();
                    containerRegistry.RegisterInstance<ICallControl>(call);
                }
                else
                {
                    containerRegistry.RegisterSingleton<ICallControl, CallControl>();
                }



                // IAudioService has no app default, so the host must supply it here; a failure
                // goes to the outer catch.
                var audioService = ServiceContainerRegistry.Resolve<IAudioService>();
                containerRegistry.RegisterInstance<IAudioService>(audioService);



                if (ServiceContainerRegistry.IsRegistered<IMakeCall>())
                {
                    var call = ServiceContainerRegistry.Resolve<IMakeCall>();
                    containerRegistry.RegisterInstance<IMakeCall>(call);
                }
                else
                {
                    containerRegistry.RegisterSingleton<IMakeCall, MakeCall>();
                }

                if (ServiceContainerRegistry.IsRegistered<IStoreDB>())
                {
                    var dummyDB = ServiceContainerRegistry.Resolve<IStoreDB>();
                    containerRegistry.RegisterInstance<IStoreDB>(dummyDB);
                }
                else
                {
                    containerRegistry.RegisterSingleton<IStoreDB, DummyDB>();
                }
            }

            // Registered before the eager resolves for Windows, Linux and iOS below, which depend
            // on these registrations already existing.
            containerRegistry.RegisterSingleton<IMessageUtility, MessageUtility>();
            containerRegistry.RegisterSingleton<IXmppMessageUtility, XmppMessageUtility>();
            containerRegistry.RegisterSingleton<welvorix.avalonia.Services.IXmppVcardService, welvorix.avalonia.Services.XmppVcardService>();
            containerRegistry.RegisterSingleton<Identifier>();
            #endregion

            // Register Dialogs

            // Register Dialog. This is a partial view.
            //
            // Note Prism shows how to do this the default way.
            //
            // Because we supply a viewmodel in our Prism MVVM project
            // Prism recognizes the views and viewmodels by convention
            // but we are registering them explicitly to
            // save all doubt
            containerRegistry.RegisterDialog<VideoControls, VideoControlsViewModel>();
            // RegisterDialog maps the view to its view model for the dialog service, so it can be
            // shown by the view's name.
            containerRegistry.RegisterDialog<LocalVideo, LocalVideoViewModel>();

            if (!OperatingSystem.IsAndroid())
            {
                
                if (ServiceContainerRegistry.IsRegistered<INativeLogger>())
                {
                    var l = ServiceContainerRegistry.Resolve<INativeLogger>();
                    containerRegistry.RegisterInstance<INativeLogger>(l);
                }
                else
                {
                    containerRegistry.RegisterSingleton<INativeLogger, DummyLogger>();
                }
               
            }


            // IRecordAudioService also has no app default; the host must provide it on every
            // platform.
            var recordAudioService = ServiceContainerRegistry.Resolve<IRecordAudioService>();

            containerRegistry.RegisterInstance<IRecordAudioService>(recordAudioService);

            // Platform-specific services
            if (OperatingSystem.IsWindows())
            {
                // On Windows the update checker, store API and toast service must all come from
                // the host.
                var checkForUpdates = ServiceContainerRegistry.Resolve<ICheckForUpdates>();
                containerRegistry.RegisterInstance<ICheckForUpdates>(checkForUpdates);


                var storeContextAPI = ServiceContainerRegistry.Resolve<IStoreContextAPI>();
                containerRegistry.RegisterInstance<IStoreContextAPI>(storeContextAPI);

                var toast = ServiceContainerRegistry.Resolve<IToastNotificationService>();
                containerRegistry.RegisterInstance<IToastNotificationService>(toast);

                // Eagerly resolve XMPP services at startup for proper initialisation
                var xmppMessageUtility = Prism.Ioc.ContainerLocator.Container.Resolve<IXmppMessageUtility>();
                var xmppVCardHelper = Prism.Ioc.ContainerLocator.Container.Resolve<welvorix.avalonia.Services.IXmppVcardService>();
            }

            // Here no toast service resolves MessageUtility: both message listeners are made now, as
            // on Windows, so what arrives before Messages is first opened is kept.
            if (OperatingSystem.IsLinux())
            {
                var messageUtility = Prism.Ioc.ContainerLocator.Container.Resolve<IMessageUtility>();
                var xmppMessageUtility = Prism.Ioc.ContainerLocator.Container.Resolve<IXmppMessageUtility>();
            }

            if (OperatingSystem.IsMacOS())
            {
                // On macOS these four host services are required; IAppleContacts registered here
                // overrides the dummy registered earlier for non-Android systems.
                var videoService = ServiceContainerRegistry.Resolve<INativeVideoService>();
                containerRegistry.RegisterInstance<INativeVideoService>(videoService);

                var utilsService = ServiceContainerRegistry.Resolve<IMacOSUtils>();
                containerRegistry.RegisterInstance<IMacOSUtils>(utilsService);

                var appleContacts = ServiceContainerRegistry.Resolve<IAppleContacts>();
                containerRegistry.RegisterInstance<IAppleContacts>(appleContacts);

                var notificationService = ServiceContainerRegistry.Resolve<IMacOSNotifications>();
                containerRegistry.RegisterInstance<IMacOSNotifications>(notificationService);

                // InfoBar is registered for navigation only on macOS; every platform gets
                // MobileInfoBar further down.
                containerRegistry.RegisterForNavigation<InfoBar, InfoBarViewModel>();
            }


            if (OperatingSystem.IsAndroid())
            {
                // Android takes permissions, barcode scanning and the store database from the host
                // and adds the permission screens, every one bound to PermissionsScreenViewModel.
                var permissions = ServiceContainerRegistry.Resolve<IPermissions>();
                containerRegistry.RegisterInstance<IPermissions>(permissions);
                var barCode = ServiceContainerRegistry.Resolve<IBarCodeScanner>();
                containerRegistry.RegisterInstance<IBarCodeScanner>(barCode);
                var db = ServiceContainerRegistry.Resolve<IStoreDB>();
                containerRegistry.RegisterInstance<IStoreDB>(db);
                containerRegistry.RegisterForNavigation<CameraPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<MicPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<ContactsPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<BluetoothPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<NotificationsPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<NearbyPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<CallPhonePermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<IgnoreBatteryPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<PermissionsScreen, PermissionsScreenViewModel>();

                // Register without Singleton gives a new MobilePairingSendService on each resolve.
                containerRegistry.Register<welvorix.avalonia.Services.MobilePairingSendService>();
            }
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                // Android and iOS must both supply IMobileContacts from the host.
                var mobileContacts = ServiceContainerRegistry.Resolve<IMobileContacts>();
                containerRegistry.RegisterInstance<IMobileContacts>(mobileContacts);
            }

            if (OperatingSystem.IsIOS())
            {
                var permissions = ServiceContainerRegistry.Resolve<IPermissions>();
                containerRegistry.RegisterInstance<IPermissions>(permissions);
                var barCode = ServiceContainerRegistry.Resolve<IBarCodeScanner>();
                containerRegistry.RegisterInstance<IBarCodeScanner>(barCode);
                containerRegistry.Register<welvorix.avalonia.Services.MobilePairingSendService>();

                // Share the host's subscription service and start its initialisation
                // before the shell view is constructed.
                var iosSubscriptionService = ServiceContainerRegistry.Resolve<ISubscriptionService>();
                containerRegistry.RegisterInstance<ISubscriptionService>(iosSubscriptionService);

                // The returned task is not awaited, so registration and shell construction go on
                // while initialisation runs.
                iosSubscriptionService.InitializeAsync();

                containerRegistry.RegisterForNavigation<CameraPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<MicPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<ContactsPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<NotificationsPermission, PermissionsScreenViewModel>();
                containerRegistry.RegisterForNavigation<PermissionsScreen, PermissionsScreenViewModel>();
            }

            // RegisterForNavigation registers each view under its type name; several views share a
            // view model type, and each navigation gets its own view model instance unless that
            // type is registered as a singleton.
            containerRegistry.RegisterForNavigation<MobileInfoBar, InfoBarViewModel>();
            
            containerRegistry.RegisterForNavigation<MainWindow, MainPageViewModel>();




            // IsIOS is only true when IsAndroid is false, so this condition amounts to every OS
            // except Android.
            if (!OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                containerRegistry.RegisterForNavigation<MainView, MainViewModel>();
            }

            containerRegistry.RegisterForNavigation<MobileTabsContainer, MainViewModel>();
            containerRegistry.RegisterForNavigation<DialPadTablet, DialPadViewModel>();
            containerRegistry.RegisterForNavigation<ContactsScreen, ContactsScreenViewModel>();
            containerRegistry.RegisterForNavigation<FavoritesScreen, FavoritesScreenViewModel>();
            containerRegistry.RegisterForNavigation<RecentsScreen, RecentsScreenViewModel>();
            containerRegistry.RegisterForNavigation<Messaging, MessagingViewModel>();
            containerRegistry.RegisterForNavigation<SettingsScreen, SettingsScreenViewModel>();

         


            // The mobile shell uses the same view model type as the desktop MainWindow.
            containerRegistry.RegisterForNavigation<MobileMainView, MainPageViewModel>();

            containerRegistry.RegisterForNavigation<DialPad, DialPadViewModel>();
            containerRegistry.RegisterForNavigation<ContactsScreenTablet, ContactsScreenViewModel>();
            containerRegistry.RegisterForNavigation<RecentsScreenTablet, RecentsScreenViewModel>();
            containerRegistry.RegisterForNavigation<MessagingTablet, MessagingViewModel>();

            containerRegistry.RegisterForNavigation<ChatRoomsTablet, ChatRoomsViewModel>();
            containerRegistry.RegisterForNavigation<ChatRooms, ChatRoomsViewModel>();
            containerRegistry.RegisterForNavigation<RoomActionPickerTablet, RoomActionPickerViewModel>();
            containerRegistry.RegisterForNavigation<RoomActionPicker, RoomActionPickerViewModel>();
            containerRegistry.RegisterForNavigation<CreateRoomTablet, CreateRoomViewModel>();
            containerRegistry.RegisterForNavigation<CreateRoom, CreateRoomViewModel>();
            containerRegistry.RegisterForNavigation<RoomDetailTablet, RoomDetailViewModel>();
            containerRegistry.RegisterForNavigation<RoomDetail, RoomDetailViewModel>();
            containerRegistry.RegisterForNavigation<SettingsScreenTablet, SettingsScreenViewModel>();

            // As a singleton, DrawerViewModel is one shared instance for every DrawerView and
            // anything else that resolves it.
            containerRegistry.RegisterSingleton<DrawerViewModel>();
            containerRegistry.RegisterForNavigation<DrawerView, DrawerViewModel>();
            containerRegistry.RegisterForNavigation<PresenceStatusScreen, PresenceStatusViewModel>();

            containerRegistry.RegisterForNavigation<InCallScreenEmpty, InCallScreenViewModel>();
            containerRegistry.RegisterForNavigation<EditContactTablet, EditContactViewModel>();
            containerRegistry.RegisterForNavigation<DisplayContactTablet, EditContactViewModel>();
            containerRegistry.RegisterForNavigation<AddXmppBuddyView, AddXmppBuddyViewModel>();
            containerRegistry.RegisterForNavigation<AddXmppBuddyDialog, AddXmppBuddyViewModel>();
            containerRegistry.RegisterForNavigation<AddSipBuddyView, AddSipBuddyViewModel>();
            containerRegistry.RegisterForNavigation<AddSipBuddyDialog, AddSipBuddyViewModel>();
            containerRegistry.RegisterForNavigation<AddFavoriteView, AddFavoriteViewModel>();
            containerRegistry.RegisterForNavigation<ContactPickerView, ContactPickerViewModel>();
            containerRegistry.RegisterForNavigation<DetailFavoriteView, DetailFavoriteViewModel>();
            containerRegistry.RegisterForNavigation<BuddyTypePickerView, BuddyTypePickerViewModel>();
            containerRegistry.RegisterForNavigation<FavoritesScreenTablet, FavoritesScreenViewModel>();
            containerRegistry.RegisterForNavigation<ContactsDetailTablet, EditContactViewModel>();

            containerRegistry.RegisterForNavigation<VoiceMessages, VoiceMessagesViewModel>();
            containerRegistry.RegisterForNavigation<VoiceMessagesTablet, VoiceMessagesViewModel>();

            containerRegistry.RegisterForNavigation<SIPAccounts, SIPAccountsViewModel>();

            containerRegistry.RegisterForNavigation<SIPAccountsTablet, SIPAccountsViewModel>();
            containerRegistry.RegisterForNavigation<SIPLogin, SIPLoginViewModel>();
            containerRegistry.RegisterForNavigation<SIPLoginTablet, SIPLoginViewModel>();
         

            containerRegistry.RegisterForNavigation<SIPDetailTablet, SIPDetailViewModel>();
          
            containerRegistry.RegisterForNavigation<MultiInCallScreenTablet, InCallScreenViewModel>();
            containerRegistry.RegisterForNavigation<SingleCall, InCallScreenViewModel>();
            containerRegistry.RegisterForNavigation<MultiInCallScreen, InCallScreenViewModel>();
            containerRegistry.RegisterForNavigation<MultiCallList, InCallScreenViewModel>();
            containerRegistry.RegisterForNavigation<CallStatistics, CallStatisticsViewModel>();
            containerRegistry.RegisterForNavigation<SelectTransfer, SelectTransferViewModel>();
            containerRegistry.RegisterForNavigation<MultiSplitList, MultiSplitViewModel>();

            containerRegistry.RegisterForNavigation<RecentsDetailEmpty, RecentsDetailViewModel>();
            containerRegistry.RegisterForNavigation<RecentsDetailTablet, RecentsDetailViewModel>();
            containerRegistry.RegisterForNavigation<MessageDetailTablet, MessageDetailViewModel>();
            containerRegistry.RegisterForNavigation<NewMessageTablet, NewMessageViewModel>();
            containerRegistry.RegisterForNavigation<MessageDetailEmpty, MessageDetailViewModel>();
            containerRegistry.RegisterForNavigation<PreferencesScreenTablet, PreferencesScreenViewModel>();
            containerRegistry.RegisterForNavigation<AdvancedTablet, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<Devices, PreferencesScreenViewModel>();
            containerRegistry.RegisterForNavigation<SIPLog, LogScreenViewModel>();
            containerRegistry.RegisterForNavigation<AlertsAndSounds, PreferencesScreenViewModel>();
            containerRegistry.RegisterForNavigation<AlertsAndSoundsTablet, PreferencesScreenViewModel>();
            containerRegistry.RegisterForNavigation<About, AboutScreenViewModel>();
            containerRegistry.RegisterForNavigation<Help, HelpViewModel>();
            containerRegistry.RegisterForNavigation<ShortcutKeys, PreferencesScreenViewModel>();
            containerRegistry.RegisterForNavigation<AudioCodecs, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<VideoCodecs, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<MobileAudioCodecs, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<MobileVideoCodecs, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<DialPlanTablet, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<DialPlan, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<EditRuleTablet, EditRuleViewModel>();
            containerRegistry.RegisterForNavigation<EditRule, EditRuleViewModel>();
            containerRegistry.RegisterForNavigation<LoginScreenTablet, LoginScreenViewModel>();
            containerRegistry.RegisterForNavigation<SignInScreenTablet, LoginScreenViewModel>();
            containerRegistry.RegisterForNavigation<LoginScreen, LoginScreenViewModel>();
            containerRegistry.RegisterForNavigation<SignInScreen, LoginScreenViewModel>();


            containerRegistry.RegisterForNavigation<EditShortcutKey, EditShortcutKeyViewModel>();
            containerRegistry.RegisterDialog<ImportContacts, ImportContactsViewModel>();

          
            containerRegistry.RegisterForNavigation<WebHelp, WebHelpViewModel>();
            containerRegistry.RegisterForNavigation<VoiceMessages, VoiceMessagesViewModel>();
            containerRegistry.RegisterForNavigation<CustomTabScreen, CustomTabViewModel>();
            containerRegistry.RegisterForNavigation<CustomTabScreenTablet, CustomTabViewModel>();

            containerRegistry.RegisterDialog<SetSounds, SetSoundsViewModel>();
            containerRegistry.RegisterDialog<VideoSettings, VideoSettingsViewModel>();
            containerRegistry.RegisterDialog<CallStatistics, CallStatisticsViewModel>();

            containerRegistry.RegisterForNavigation<EditContact, EditContactViewModel>();
            containerRegistry.RegisterForNavigation<DisplayContact, EditContactViewModel>();
            containerRegistry.RegisterForNavigation<NewMessage, NewMessageViewModel>();
            containerRegistry.RegisterForNavigation<MessageDetail, MessageDetailViewModel>();
            containerRegistry.RegisterForNavigation<RecentsDetail, RecentsDetailViewModel>();
            containerRegistry.RegisterForNavigation<Advanced, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<SIPDetail, SIPDetailViewModel>();
            containerRegistry.RegisterForNavigation<XmppDetail, XmppDetailViewModel>();
            containerRegistry.RegisterForNavigation<XmppDetailTablet, XmppDetailViewModel>();


            containerRegistry.RegisterForNavigation<ConfigFailed, ConfigFailedViewModel>();

            containerRegistry.RegisterForNavigation<PreferencesScreen, PreferencesScreenViewModel>();
            containerRegistry.RegisterForNavigation<PermissionsScreen, PermissionsScreenViewModel>();
            containerRegistry.RegisterForNavigation<CameraPermission, PermissionsScreenViewModel>();
            containerRegistry.RegisterForNavigation<NearbyPermission, PermissionsScreenViewModel>();
            containerRegistry.RegisterForNavigation<BluetoothPermission, PermissionsScreenViewModel>();
            containerRegistry.RegisterForNavigation<MicPermission, PermissionsScreenViewModel>();
            containerRegistry.RegisterForNavigation<NotificationsPermission, PermissionsScreenViewModel>();
            containerRegistry.RegisterForNavigation<ContactsPermission, PermissionsScreenViewModel>();
            containerRegistry.RegisterForNavigation<Subscriptions, SubscriptionsViewModel>();
            containerRegistry.RegisterForNavigation<SubscriptionsTablet, SubscriptionsViewModel>();
            containerRegistry.RegisterForNavigation<SubscribeNow, SubscribeNowViewModel>();
            containerRegistry.RegisterForNavigation<OnboardingWelcome, OnboardingWelcomeViewModel>();

            containerRegistry.RegisterForNavigation<MobileVideo, MobileVideoViewModel>();


            // On desktop these views are registered as dialogs; on other systems the else branch
            // registers the same views for navigation, so they appear inside regions instead of
            // dialog windows.
            if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
            {

                 containerRegistry.RegisterDialog<DeleteContact, DeleteContactViewModel>();
                containerRegistry.RegisterDialog<DeleteSIPAccount, DeleteSIPAccountViewModel>();
                containerRegistry.RegisterDialog<SelectTransferDialog, SelectTransferDialogViewModel>();
                containerRegistry.RegisterDialog<DeleteGroup, DeleteGroupViewModel>();
                containerRegistry.RegisterDialog<NewGroup, NewGroupViewModel>();
                containerRegistry.RegisterDialog<RenameGroup, RenameGroupViewModel>();
                containerRegistry.RegisterDialog<DisplayError, DisplayErrorViewModel>();
                containerRegistry.RegisterDialog<About, AboutScreenViewModel>();
                containerRegistry.RegisterDialog<UpdatesStatus, UpdatesStatusViewModel>();

                containerRegistry.RegisterDialog<BuddyRequestDialog, BuddyRequestDialogViewModel>();
                containerRegistry.RegisterDialog<BuddyTypePickerDialog, BuddyTypePickerDialogViewModel>();
                containerRegistry.RegisterDialog<FileOfferDialog, FileOfferDialogViewModel>();
                containerRegistry.RegisterDialog<RoomInviteDialog, RoomInviteDialogViewModel>();
                containerRegistry.RegisterDialog<VoiceMessagesTablet, VoiceMessagesViewModel>();
                containerRegistry.RegisterDialog<ImportContacts, ImportContactsViewModel>();
                containerRegistry.RegisterDialog<AddXmppBuddyDialog, AddXmppBuddyDialogViewModel>();
                containerRegistry.RegisterDialog<CallStatistics, CallStatisticsViewModel>();
                containerRegistry.RegisterDialog<ImageCropperView, ImageCropperViewModel>();
            }


            else
            {
                containerRegistry.RegisterForNavigation<SIPAccounts, SIPAccountsViewModel>();
                containerRegistry.RegisterForNavigation<IncomingCallOptions, SIPAccountsViewModel>();
                containerRegistry.RegisterForNavigation<DeleteContact, DeleteContactViewModel>();
                containerRegistry.RegisterForNavigation<DeleteSIPAccount, DeleteSIPAccountViewModel>();
                containerRegistry.RegisterForNavigation<DeleteGroup, DeleteGroupViewModel>();
                containerRegistry.RegisterForNavigation<NewGroup, NewGroupViewModel>();
                containerRegistry.RegisterForNavigation<RenameGroup, RenameGroupViewModel>();
                containerRegistry.RegisterForNavigation<DisplayError, DisplayErrorViewModel>();
                containerRegistry.RegisterForNavigation<About, AboutScreenViewModel>();
                containerRegistry.RegisterForNavigation<ImageCropperView, ImageCropperViewModel>();
            }

            // Reached only when nothing above threw; RegisterTypesCompleteSignal is set only here.
            DebugLog("RegisterTypes: COMPLETED OK");
            RegisterTypesCompleteSignal.Set();
            }

            }
            catch (Exception ex)
            {
                // Log the real exception details before rethrowing so we can diagnose platform issues
                DebugLog("RegisterTypes: EXCEPTION: " + ex.GetType().Name + ": " + ex.Message);
                // The details go to the trail file, the Android native logger and the console
                // before the rethrow, because OnFrameworkInitializationCompleted also rethrows and
                // startup stops.
                DebugLog("RegisterTypes: StackTrace: " + ex.StackTrace);
                if (ex.InnerException != null)
                    DebugLog("RegisterTypes: Inner: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message);

                if (OperatingSystem.IsAndroid())
                {
                    // Wrapped in its own try so a failing native logger cannot replace the
                    // original exception.
                    try { ServiceContainerRegistry?.Resolve<INativeLogger>()?.LogInfo($"RegisterTypes EXCEPTION: {ex.GetType().Name}: {ex.Message}"); } catch { }
                }
                Console.WriteLine($"[RegisterTypes EXCEPTION] {ex.GetType().Name}: {ex.Message}");
                Console.WriteLine($"[RegisterTypes Stack] {ex.StackTrace}");
                if (ex.InnerException != null)
                    Console.WriteLine($"[RegisterTypes Inner] {ex.InnerException.GetType().Name}: {ex.InnerException.Message}");
                throw;
            }
        
        }
        #endregion REGISTRY

        /// <summary>
        /// Returns MainWindow for a desktop lifetime or MobileMainView for a single-view lifetime
        /// when this process can take the named mutex. If another instance holds it, the
        /// command-line argument is sent over a named pipe, desktop shuts down, and null is
        /// returned; any other lifetime also gets null.
        /// </summary>
        private Control CreateShell()
        {
            IContainerProvider container = ContainerLocator.Container;
            if (OperatingSystem.IsAndroid())
            {
                ServiceContainerRegistry.Resolve<INativeLogger>().LogInfo("App...CreateShell");
            }
            // The account name is the mutex name, so instances that share an account name are
            // treated as the same app.
            string name = container.Resolve<IAppConfiguration>().AccountName();
            // Single-instance mutex named after the account name

            mutex = new Mutex(true, name);


            // With a zero timeout this tests the mutex without waiting; false means another
            // process holds it and control goes to the second-instance branch.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                mutex.ReleaseMutex();
                    if (this.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime)
                    {
                        // MainWindow was registered for navigation, so the container can build it
                        // with its dependencies.
                        return Container.Resolve<MainWindow>();
                    }
                    else if (this.ApplicationLifetime is ISingleViewApplicationLifetime)
                    {
                        try
                        {
                            // The native logger exists only on Android; elsewhere logNative is
                            // null, so the probes below still run but log nothing.
                            var logNative = OperatingSystem.IsAndroid() ? ServiceContainerRegistry.Resolve<INativeLogger>() : null;
                            try { Container.Resolve<IRegionManager>(); logNative?.LogInfo("CreateShell: IRegionManager OK"); }
                            catch (Exception x2) { logNative?.LogInfo($"CreateShell: IRegionManager FAILED: {x2.Message}"); }
                            // The resolve attempts run one by one to show in the Android log which
                            // service fails. The IDbContextService, ISipControl,
                            // IAppConfiguration, IInitialCredentialsProvider and IStringResource
                            // probes run only inside this catch, so they run only when
                            // ISettingsService fails.
                            try { Container.Resolve<ISettingsService>(); logNative?.LogInfo("CreateShell: ISettingsService OK"); }
                            catch (Exception x2) { logNative?.LogInfo($"CreateShell: ISettingsService FAILED: {x2.Message}");
                                if (x2.InnerException != null) logNative?.LogInfo($"CreateShell: ISettingsService Inner: {x2.InnerException.GetType().Name}: {x2.InnerException.Message}");
                                if (x2.InnerException?.InnerException != null) logNative?.LogInfo($"CreateShell: ISettingsService Inner2: {x2.InnerException.InnerException.GetType().Name}: {x2.InnerException.InnerException.Message}");
                            
                                   try { Container.Resolve<IDbContextService>(); logNative?.LogInfo("CreateShell: IDbContextService OK"); }
                            catch (Exception x3R) { logNative?.LogInfo($"CreateShell: IDbContextService FAILED: {x3R.Message}"); }
                            try { Container.Resolve<ISipControl>(); logNative?.LogInfo("CreateShell: ISipControl OK"); }
                            catch (Exception x4R) { logNative?.LogInfo($"CreateShell: ISipControl FAILED: {x4R.Message}"); }

                            try { Container.Resolve<IAppConfiguration>(); logNative?.LogInfo("CreateShell: IAppConfiguration OK"); }
                            catch (Exception x5R) { logNative?.LogInfo($"CreateShell: IAppConfiguration FAILED: {x5R.Message}"); }
                            try { Container.Resolve<IInitialCredentialsProvider>(); logNative?.LogInfo("CreateShell: IInitialCredentialsProvider OK"); }
                            catch (Exception x6R) { logNative?.LogInfo($"CreateShell: IInitialCredentialsProvider FAILED: {x6R.Message}"); }
                            try { Container.Resolve<IStringResource>(); logNative?.LogInfo("CreateShell: IStringResource OK"); }
                            catch (Exception x7R) { logNative?.LogInfo($"CreateShell: IStringResource FAILED: {x7R.Message}"); }
                            }
                            try { Container.Resolve<IBackgroundService>(); logNative?.LogInfo("CreateShell: IBackgroundService OK"); }
                            catch (Exception x3) { logNative?.LogInfo($"CreateShell: IBackgroundService FAILED: {x3.Message}"); }
                            try { Container.Resolve<INativeLogger>(); logNative?.LogInfo("CreateShell: INativeLogger OK"); }
                            catch (Exception x4) { logNative?.LogInfo($"CreateShell: INativeLogger FAILED: {x4.Message}"); }

                            // Only this resolve decides the result; the probes above never stop it
                            // from running.
                            return Container.Resolve<MobileMainView>();
                        }
                        catch (Exception shellEx)
                        {
                            var shellMsg = $"CreateShell MobileMainView FAILED: {shellEx.GetType().Name}: {shellEx.Message}";
                            if (shellEx.InnerException is { } inner1) shellMsg += $"\nInner: {inner1.GetType().Name}: {inner1.Message}";
                            if (shellEx.InnerException?.InnerException is { } inner2) shellMsg += $"\nInner2: {inner2.GetType().Name}: {inner2.Message}";
                            DebugLog(shellMsg);
                            if (OperatingSystem.IsAndroid())
                            {
                                try { ServiceContainerRegistry.Resolve<INativeLogger>().LogInfo(shellMsg); } catch { }
                            }
                            // Rethrown after logging, so the caller's own handling decides what a
                            // failed shell means.
                            throw;
                        }
                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                try
                {

                    // The second instance hands its first command-line argument, or null when
                    // there is none, to the running instance through a fixed pipe name; any error
                    // while sending is ignored.
                    var cmds = Environment.GetCommandLineArgs();
                    var npm = new NamedPipeManager("SessionCloud");
                    if (cmds.Length > 1)
                        npm.Write(cmds[1], 300);
                    else
                        npm.Write(null, 300);
                }
                catch(Exception) { }

                // Only a desktop lifetime is shut down here; null is returned in every case, so no
                // main window is set.
                if (this.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime)
                    (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown(0);

                return null;
            }
        }

        private void UpdateViewMode(string mode)
        {
            ViewMode = mode;
        }

        private void UpdateWideView(bool wide)
        {
            WideView = wide;
        }

        /// <summary>
        /// Applies startup state once the shell exists: background defaults, a one-time move of a
        /// legacy mobile database, view-mode and wide-view subscriptions, theme brushes and the UI
        /// culture. It throws if a brush resource is missing or has another type; the caller logs
        /// that, and the steps after it are skipped.
        /// </summary>
        private void OnInitialized()
        {
            // Any failure here is ignored so the remaining startup steps still run.
            try { Container.Resolve<IBackgroundService>()?.EnsureDefaults(); } catch (Exception) { }

            // On mobile, read and then delete a legacy database if one is present.
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                try
                {
                    var db = Container.Resolve<IStoreDB>();
                    // The legacy database is read and closed before it is deleted, so the file is
                    // not open at deletion; a failure anywhere leaves it in place for the next
                    // start.
                    if (db.IsDatabasePresent())
                    {
                        db.OpenRead();
                        db.QueryTable();
                        db.Close();
                        db.DeleteDatabase();
                    }
                }
                catch (Exception) { }
            }
      

            // 1. Default view mode
            ViewMode = "MasterMode";

            // 2. Resolve the event aggregator from the container
            var eventAggregator = Container.Resolve<IEventAggregator>();


            #region NOTIFICATION_EVENTS
            // 2a. ViewModeNotification
            eventAggregator
                .GetEvent<ViewModeNotification>()
                .Subscribe(vm =>
                {
                    // Check if we are on the UI thread
                    if (Dispatcher.UIThread.CheckAccess())
                    {
                        UpdateViewMode(vm);
                    }
                    else
                    {
                        // If not, marshal to the UI thread
                        Dispatcher.UIThread.Post(() =>
                        {
                            UpdateViewMode(vm);
                        });
                    }
                });

            // 2b. WideViewNotification
            eventAggregator
                .GetEvent<WideViewNotification>()
                .Subscribe(w =>
                {
                    // Updates coming from a background publisher are posted to the UI thread, so
                    // PropertyChanged, and any binding on it, is always raised on that thread.
                    if (Dispatcher.UIThread.CheckAccess())
                    {
                        UpdateWideView(w);
                    }
                    else
                    {
                        Dispatcher.UIThread.Post(() =>
                        {
                            UpdateWideView(w);
                        });
                    }
                });
            #endregion

            #region STARTUP_CONFIG




            // Apply configuration on startup
            var settingsService = Container.Resolve<ISettingsService>();

            // Only the first Config row is used; a null or empty list leaves cc null, and the
            // brushes are then not changed on the whitelabel path.
            var c = settingsService.Config;
            Config cc = c?.FirstOrDefault();


            // This IAppConfiguration flag picks between the ThemeColor-based colours and the fixed
            // default palette below.
            bool whitelabel = Container.Resolve<IAppConfiguration>().SessionCloud();


            #region COLOURS

            // The brushes are changed in place, so every control already using these resources
            // picks up the new colour. Each key must exist as a SolidColorBrush, or the cast
            // throws and the rest of OnInitialized is skipped.
            var brandColour = (SolidColorBrush)Avalonia.Application.Current!.FindResource("BrandColour")!;
         

            var accentColour = (SolidColorBrush)Avalonia.Application.Current!.FindResource("AccentColour")!;


            var brandPointerColour = (SolidColorBrush)Avalonia.Application.Current!.FindResource("BrandPointerColour")!;


            var accentPointerColour = (SolidColorBrush)Avalonia.Application.Current!.FindResource("AccentPointerColour")!;


            var brandPressedColour = (SolidColorBrush)Avalonia.Application.Current!.FindResource("BrandPressedColour")!;


            var accentPressedColour = (SolidColorBrush)Avalonia.Application.Current!.FindResource("AccentPressedColour")!;

            // The whitelabel path takes its colours from ThemeColor, with pointer-over shades
            // darkened to 0.7 and pressed shades to 0.9; the else branch sets a fixed palette
            // whatever ThemeColor holds.
            if (whitelabel)
            {
                if (cc?.ThemeColor != null)
                {


                    // ThemeColor must hold at least six hex digits after an optional '#'.
                    // DarkenColor reads only the first six, so an eight-digit value would have its
                    // first pair read as red. A value that is not one stops the shading there, and the start goes on.
                    try
                    {
                        brandColour.Color = Color.Parse(cc.ThemeColor);
                        accentColour.Color = Color.Parse(cc.ThemeColor);
                        brandPointerColour.Color = Color.Parse(DarkenColor(cc.ThemeColor, 0.7));
                        accentPointerColour.Color = Color.Parse(DarkenColor(cc.ThemeColor, 0.7));
                        brandPressedColour.Color = Color.Parse(DarkenColor(cc.ThemeColor, 0.9));
                        accentPressedColour.Color = Color.Parse(DarkenColor(cc.ThemeColor, 0.9));
                    }
                    catch (FormatException)
                    {
                    }
                }
            }
            else
            {
                // default brand colours

                brandColour.Color = Color.Parse("#1470A3");
                accentColour.Color = Color.Parse("#1580B4");
                brandPointerColour.Color = Color.Parse("#195F8A");
                accentPointerColour.Color = Color.Parse("#1B6D98");
                brandPressedColour.Color = Color.Parse("#1B4F72");
                accentPressedColour.Color = Color.Parse("#1D5A7D");
            }
            #endregion

            // As with Config, only the first preferences row is read, and a missing row leaves
            // language null.
            var p = settingsService.UserPreferences;

            Preferences prefs = p?.FirstOrDefault();

            var appConfig = Container.Resolve<IAppConfiguration>();
            var ccType = appConfig.SessionCloudType();

            var language = prefs?.language;




            // For a "Whitelabel" type the configured language replaces the user's choice.
            if (ccType == "Whitelabel")
            {
                language = appConfig.Language();
            }

            // === LANG-PROBE start ===
            Console.WriteLine($"[LANG-PROBE] OnInitialized read language={language ?? "<null>"} type={ccType} CurrentUICulture(before)={System.Threading.Thread.CurrentThread.CurrentUICulture.Name}");
            try { Console.WriteLine($"[LANG-PROBE] sample AppResources.Preferences (before switch) = '{welvorix.avalonia.Resources.Languages.AppResources.Preferences}'"); }
            catch (Exception se) { Console.WriteLine($"[LANG-PROBE] sample read threw: {se.Message}"); }
            // === LANG-PROBE end ===

            
            switch (language)
            {

                // Maps a language name to a culture; null or any name not listed falls to the
                // default and gives "en". Region-specific cultures such as "tr-TR" still use a
                // neutral "tr" resource set if no region-specific one exists, through the
                // ResourceManager's parent-culture fallback.
                case "English":
                    // Only the current thread, the UI thread here, gets this UI culture; threads
                    // that keep their own culture are not changed.
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en");
                    break;
                case "Spanish":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("es");
                    break;
                case "Russian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ru");
                    break;
                case "French":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fr");
                    break;
                case "Japanese":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ja");
                    break;
                case "Arabic":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ar");
                    break;
                case "BrazilianPortuguese":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("pt-BR");
                    break;
                case "Korean":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ko");
                    break;
                case "German":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de");
                    break;
                case "Turkish":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("tr-TR");
                    break;
                case "Italian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("it");
                    break;
                case "ChineseSimplified":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("zh-CN");
                    break;
                case "ChineseTraditional":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("zh-TW");
                    break;
                case "Polish":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("pl");
                    break;
                case "Malay":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ms-MY");
                    break;
                case "Bulgarian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("bg");
                    break;
                case "Czech":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("cs");
                    break;
                case "Danish":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("da");
                    break;
                case "Dutch":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("nl");
                    break;
                case "Finnish":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fi");
                    break;
                case "Filipino":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fil");
                    break;
                case "Greek":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("el");
                    break;
                case "Hungarian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("hu");
                    break;
                case "Indonesian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("id");
                    break;
                case "Norwegian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("nb");
                    break;
                case "Persian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fa");
                    break;
                case "Slovak":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("sk");
                    break;
                case "Swedish":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("sv");
                    break;
                case "Thai":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("th");
                    break;
                case "Vietnamese":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("vi");
                    break;
                case "Hindi":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("hi");
                    break;
                case "Ukrainian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("uk");
                    break;
                case "Romanian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ro");
                    break;
                case "Bengali":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("bn");
                    break;
                case "Urdu":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ur");
                    break;
                case "PortuguesePortugal":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("pt-PT");
                    break;
                case "Croatian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("hr");
                    break;
                case "Serbian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("sr");
                    break;
                case "Slovenian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("sl");
                    break;
                case "Estonian":
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("et");
                    break;
                default:
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en");
                    break;
            }
            // === LANG-PROBE start ===
            Console.WriteLine($"[LANG-PROBE] OnInitialized post-switch CurrentUICulture={System.Threading.Thread.CurrentThread.CurrentUICulture.Name} CurrentCulture={System.Threading.Thread.CurrentThread.CurrentCulture.Name}");
            // These probes write only to the console: the resource value under the new culture,
            // the satellite assembly found for it, and a forced French lookup through the
            // ResourceManager and through AppResources.Culture.
            try
            {
                Console.WriteLine($"[LANG-PROBE] sample AppResources.Preferences (after switch) = '{welvorix.avalonia.Resources.Languages.AppResources.Preferences}'");

                // Probe the satellite-assembly lookup the .resx ResourceManager uses internally
                var savedCulture = welvorix.avalonia.Resources.Languages.AppResources.Culture;
                // Setting AppResources.Culture makes the generated properties use that culture
                // instead of the thread's; the saved value is put back right after the read.
                welvorix.avalonia.Resources.Languages.AppResources.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                Console.WriteLine($"[LANG-PROBE] AppResources.Preferences via AppResources.Culture set = '{welvorix.avalonia.Resources.Languages.AppResources.Preferences}'");
                welvorix.avalonia.Resources.Languages.AppResources.Culture = savedCulture;

                // Inspect what the ResourceManager thinks is loaded
                try
                {
                    var satellite = typeof(welvorix.avalonia.Resources.Languages.AppResources).Assembly
                        .GetSatelliteAssembly(System.Threading.Thread.CurrentThread.CurrentUICulture);
                    Console.WriteLine($"[LANG-PROBE] satellite for {System.Threading.Thread.CurrentThread.CurrentUICulture.Name} loaded: {satellite?.FullName}");
                }
                catch (Exception sse) { Console.WriteLine($"[LANG-PROBE] GetSatelliteAssembly({System.Threading.Thread.CurrentThread.CurrentUICulture.Name}) threw: {sse.GetType().Name}: {sse.Message}"); }

                // Force-test: load satellite for 'fr' regardless of selected culture
                try
                {
                    var forcedFr = System.Globalization.CultureInfo.GetCultureInfo("fr");
                    var satelliteFr = typeof(welvorix.avalonia.Resources.Languages.AppResources).Assembly
                        .GetSatelliteAssembly(forcedFr);
                    Console.WriteLine($"[LANG-PROBE] FORCED satellite for fr loaded: {satelliteFr?.FullName}");

                    // Use ResourceManager directly to read 'Preferences' with fr culture
                    var rmFrResult = welvorix.avalonia.Resources.Languages.AppResources.ResourceManager.GetString("Preferences", forcedFr);
                    Console.WriteLine($"[LANG-PROBE] FORCED ResourceManager.GetString(\"Preferences\", fr) = '{rmFrResult}'");

                    // Now flip AppResources.Culture to fr and read via the property chain
                    welvorix.avalonia.Resources.Languages.AppResources.Culture = forcedFr;
                    var propFrResult = welvorix.avalonia.Resources.Languages.AppResources.Preferences;
                    Console.WriteLine($"[LANG-PROBE] FORCED AppResources.Preferences (Culture=fr) = '{propFrResult}'");
                    // Ends with AppResources.Culture null, whatever it was before the probes, so
                    // resource lookups follow the thread's CurrentUICulture from here on.
                    welvorix.avalonia.Resources.Languages.AppResources.Culture = null;
                }
                catch (Exception ffe) { Console.WriteLine($"[LANG-PROBE] FORCED fr test threw: {ffe.GetType().Name}: {ffe.Message}"); }
            }
            catch (Exception pe) { Console.WriteLine($"[LANG-PROBE] post-switch sample read threw: {pe.Message}"); }
            // === LANG-PROBE end ===
            
            #endregion
        }

        /// <summary>
        /// Scales each of the first three hex pairs by factor and returns "#RRGGBB". An optional
        /// leading '#' is removed first; fewer than six hex digits after it makes Substring throw,
        /// and a non-hex pair makes Convert throw FormatException, which the ThemeColor caller
        /// catches.
        /// </summary>
        public static string DarkenColor(string hexColor, double factor)
        {
            // Remove # if present
            hexColor = hexColor.TrimStart('#');

            // Convert hex to RGB components
            int r = Convert.ToInt32(hexColor.Substring(0, 2), 16);
            int g = Convert.ToInt32(hexColor.Substring(2, 2), 16);
            int b = Convert.ToInt32(hexColor.Substring(4, 2), 16);

            // Darken by multiplying with factor (e.g., 0.9 = slightly darker, 0.5 = half as bright)
            r = (int)Math.Round(r * factor);
            g = (int)Math.Round(g * factor);
            b = (int)Math.Round(b * factor);

            // Ensure values stay within valid 0-255 range
            r = Math.Max(0, Math.Min(255, r));
            // A factor between 0 and 1 cannot leave 0–255, so the clamp matters only for factors
            // above 1 or below 0.
            g = Math.Max(0, Math.Min(255, g));
            b = Math.Max(0, Math.Min(255, b));

            // Convert back to hex format and return with #
            return $"#{r:X2}{g:X2}{b:X2}";
        }

        #region SHELL
        /// <summary>
        /// Drives startup: installs a new DryIoc container, fills it through RegisterTypes, creates
        /// the shell for the lifetime, runs the base method and then OnInitialized. A RegisterTypes
        /// failure is logged and rethrown, while an OnInitialized failure is only logged.
        /// </summary>
        public override void OnFrameworkInitializationCompleted()
        {            
            DebugLog("OnFrameworkInitializationCompleted: ENTERED");
            var appContainer = new DryIocContainerExtension();

            // The locator must point at this container before RegisterTypes, since
            // CreateSeriLogger and the eager resolves inside it go through ContainerLocator.
            ContainerLocator.SetContainerExtension(extension: () => appContainer);

            // The shared RegionManager.Default instance is registered, so any code using
            // RegionManager.Default and the container's IRegionManager work with one region
            // manager.
            appContainer.RegisterInstance<IRegionManager>(RegionManager.Default);
            
            appContainer.RegisterSingleton<IDialogService, DialogService>();

            var sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                RegisterTypes(appContainer);
                DebugLog($"OnFrameworkInitializationCompleted: RegisterTypes took {sw.ElapsedMilliseconds}ms");
            }
            catch (Exception rex)
            {
                DebugLog("OnFrameworkInitializationCompleted: RegisterTypes threw: " + rex.GetType().Name + ": " + rex.Message);
                throw;
            }

            if (OperatingSystem.IsMacOS())
            {
                // Taken from the host container directly; on macOS the app delegate is set up
                // after registration and before any shell exists.
                var utilsService = ServiceContainerRegistry.Resolve<IMacOSUtils>();

                utilsService.InitAppDelegate();
            }

       
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {

                // With explicit shutdown, closing the main window does not end the process; the
                // tray's Exit item publishes QuitApplication for that.
                desktop.ShutdownMode = Avalonia.Controls.ShutdownMode.OnExplicitShutdown;

                // On the second-instance path CreateShell has already asked for shutdown and
                // returned null, so no main window is set.
                if (CreateShell() is Window v)
                    desktop.MainWindow = v;

                SetupTrayIcon();
            }
            else if (ApplicationLifetime is IActivityApplicationLifetime lifetime)
            {
                // Checked before the single-view case, so a lifetime that is both gets this
                // factory; MobileMainView is then built when the lifetime invokes it, not now.
                lifetime.MainViewFactory = () =>
                {
                    if (OperatingSystem.IsAndroid())
                    {
                        try { ServiceContainerRegistry?.Resolve<INativeLogger>()?.LogInfo("MainViewFactory invoked"); } catch { }
                    }
                    return Container.Resolve<MobileMainView>();
                };
            }
            else if (ApplicationLifetime is ISingleViewApplicationLifetime svl)
            {
                // A push wake shows only the light placeholder here; PromoteToFullShell later
                // builds and swaps in the real shell.
                if (PushWakeMode)
                {
                    // Wait briefly (up to 300ms) for the push callback before showing the placeholder.
                    bool pushConfirmed = PushCallbackReceivedSignal.Wait(300);
                    DebugLog($"OnFrameworkInitializationCompleted: PushWakeMode placeholder — pushConfirmed={pushConfirmed}");
                    svl.MainView = CreatePushLaunchPlaceholder();
                }
                else
                {
                    sw.Restart();
                    if (CreateShell() is Control c)
                    {
                        svl.MainView = c;
                    }
                    DebugLog($"OnFrameworkInitializationCompleted: CreateShell took {sw.ElapsedMilliseconds}ms");
                }
            }

            // The base call comes after the main window or view is assigned, and before
            // OnInitialized applies settings.
            base.OnFrameworkInitializationCompleted();

            sw.Restart();
            try
            {
                // Exceptions from OnInitialized are logged, not rethrown, so the shell stays up
                // even if theme or language setup fails part way.
                OnInitialized();
                DebugLog($"OnFrameworkInitializationCompleted: OnInitialized took {sw.ElapsedMilliseconds}ms");
            }
            catch (Exception oex)
            {
                DebugLog("OnFrameworkInitializationCompleted: OnInitialized threw: " + oex.GetType().Name + ": " + oex.Message);
                // Don't rethrow — startup continues without the remaining settings.
            }

            // On iOS, XMPP UI service initialisation is deferred to the dispatcher loop.
            if (OperatingSystem.IsIOS())
            {
                // Posting defers the XMPP service construction until the dispatcher loop runs,
                // after startup has returned.
                Dispatcher.UIThread.Post(InitializeXmppUiServices);
            }
        }

        // Placeholder shown while the app was woken by a push: the launch image on white.
        private static UserControl CreatePushLaunchPlaceholder()
        {
            // Builds a white grid with the launch image; if the image fails to load the error is
            // logged and a plain white view is returned.
            var asset = GetLaunchPlaceholderAsset();
            var root = new Grid { Background = Brushes.White };
            try
            {
                var image = new Avalonia.Controls.Image
                {
                    Source = new Bitmap(AssetLoader.Open(asset.Uri)),
                    Stretch = asset.Stretch,
                    HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center,
                    VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center
                };
                if (asset.Width.HasValue)
                {
                    image.Width = asset.Width.Value;
                }
                if (asset.Height.HasValue)
                {
                    image.Height = asset.Height.Value;
                }
                root.Children.Add(image);
            }
            catch (Exception ex)
            {
                DebugLog("CreatePushLaunchPlaceholder: icon load failed: " + ex.Message);
            }
            return new UserControl
            {
                Background = Brushes.White,
                Content = root
            };
        }

        /// <summary>
        /// Whitelabel launches use a full-bleed launch image with no fixed size; all others,
        /// including when the configuration lookup throws, get the app icon scaled uniformly in a
        /// 300×300 box.
        /// </summary>
        private static (Uri Uri,
            Stretch Stretch,
            double? Width,
            double? Height) GetLaunchPlaceholderAsset()
        {
            try
            {
                var appConfiguration = ContainerLocator.Container.Resolve<IAppConfiguration>();
                if (appConfiguration.SessionCloudType() == "Whitelabel")
                {
                    return (
                        new Uri("avares://welvorix.avalonia/Assets/Whitelabel/launch@3x.png"),
                        Stretch.UniformToFill,
                        null,
                        null);
                }
            }
            catch (Exception ex)
            {
                DebugLog("GetLaunchPlaceholderAssetUri: app config lookup failed: " + ex.Message);
            }

            return (
                new Uri("avares://welvorix.avalonia/Assets/icon1024.png"),
                Stretch.Uniform,
                300,
                300);
        }

        /// <summary>
        /// Resolves the two XMPP services so their singletons exist; repeated calls after a success
        /// return at once, and a failure is logged and left retryable.
        /// </summary>
        private void InitializeXmppUiServices()
        {
            if (_xmppUiServicesInitialized)
                return;

            try
            {
                DebugLog("InitializeXmppUiServices: ENTERED");
                var xmppMessageUtility = Prism.Ioc.ContainerLocator.Container.Resolve<IXmppMessageUtility>();
                var xmppVCardHelper = Prism.Ioc.ContainerLocator.Container.Resolve<welvorix.avalonia.Services.IXmppVcardService>();
                _xmppUiServicesInitialized = true;
                DebugLog("InitializeXmppUiServices: COMPLETED");
            }
            catch (Exception ex)
            {
                DebugLog("InitializeXmppUiServices: EXCEPTION: " + ex.GetType().Name + ": " + ex.Message);
                if (ex.InnerException != null)
                    DebugLog("InitializeXmppUiServices: Inner: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message);
            }
        }

        /// <summary>
        /// Builds the tray menu and icon and attaches them to the Application through the TrayIcons
        /// attached property; it is called only for the desktop lifetime.
        /// </summary>
        private void SetupTrayIcon()
        {
            // 1. Create the context menu
            var menu = new NativeMenu();

            var newSmsMenuItem = new NativeMenuItem("New SMS");
            newSmsMenuItem.Click += TrayAction_NewSms;
            menu.Add(newSmsMenuItem);

            var newImMenuItem = new NativeMenuItem("New IM");
            newImMenuItem.Click += TrayAction_NewIm;
            menu.Add(newImMenuItem);

            var newRoomMenuItem = new NativeMenuItem("New Room");
            newRoomMenuItem.Click += TrayAction_NewRoom;
            menu.Add(newRoomMenuItem);

            menu.Add(new NativeMenuItemSeparator());

            var exitMenuItem = new NativeMenuItem("Exit");
            // Exit publishes QuitApplication, because with explicit shutdown mode closing windows
            // does not end the app.
            exitMenuItem.Click += NativeMenuItem_OnClick;
            menu.Add(exitMenuItem); // Add the new item to the menu
            // 2. Create the TrayIcon
            var trayIcon = new TrayIcon
            {
                ToolTipText = "SessionCloud",
                Menu = menu,
                Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://welvorix.avalonia/Assets/sessioncloud.ico")))
            };
            trayIcon.Clicked += TrayIcon_OnClicked;
            // 3. Apply the TrayIcon to the application
            var trayIcons = new TrayIcons {trayIcon};
            // Setting the attached property on the Application is what shows the icon; the icons
            // stay while the Application holds this value.
            SetValue(TrayIcon.IconsProperty, trayIcons);
        }

        /// <summary>
        /// Publishes QuitApplication with no payload; subscribers of that event carry out the
        /// shutdown.
        /// </summary>
        private void NativeMenuItem_OnClick(object sender, EventArgs e)
        {

            Container.Resolve<IEventAggregator>().GetEvent<QuitApplication>().Publish();
            
        }

        private void CheckForUpdates_OnClick(object sender, EventArgs e)
        {
            Container.Resolve<IEventAggregator>().GetEvent<CheckForUpdatesEvent>().Publish();
        }
        /// <summary>
        /// Shows, un-minimises and activates the desktop main window if there is one; other
        /// lifetimes are ignored.
        /// </summary>
        private void TrayIcon_OnClicked(object sender, EventArgs e)
        {
             // Restore your main window if it was hidden on close
             if (this.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
             {
                Avalonia.Controls.Window mainWindow = desktop.MainWindow;
                if (mainWindow is not null)
                {
                    mainWindow.Show();
                    mainWindow.WindowState = WindowState.Normal; // Ensure it's not minimized
                    mainWindow.Activate(); // Bring it to the front
		          }
             }
        }

        /// <summary>
        /// Same steps as the tray click, shared by the tray menu actions so the window is visible
        /// before navigating.
        /// </summary>
        private void RestoreWindow()
        {
            if (this.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                Avalonia.Controls.Window mainWindow = desktop.MainWindow;
                if (mainWindow is not null)
                {
                    mainWindow.Show();
                    mainWindow.WindowState = WindowState.Normal;
                    mainWindow.Activate();
                }
            }
        }

        private void TrayAction_NewSms(object? sender, EventArgs e)
        {
            RestoreWindow();
            // Empty parameters open the normal new-message screen.
            OpenNewMessage(new Prism.Navigation.NavigationParameters());
        }

        private void TrayAction_NewIm(object? sender, EventArgs e)
        {
            RestoreWindow();
            // buddiesOnly set to true is passed to the new-message screen for an instant message
            // instead of SMS.
            OpenNewMessage(new Prism.Navigation.NavigationParameters { { "buddiesOnly", true } });
        }

        /// <summary>
        /// MessageDetailView is a region of MessagingTablet, so Messages opens first and the new
        /// message follows 100 ms later, once that region exists, as the contacts screen does.
        /// </summary>
        private void OpenNewMessage(Prism.Navigation.NavigationParameters parameters)
        {
            // The first request opens MessagingTablet in the master-detail region; the second
            // targets MessageDetailView, which exists only inside that screen.
            var regionManager = Container.Resolve<IRegionManager>();
            regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
            // The 100 ms delay runs on a pool thread, so the second navigation is posted back to
            // the UI thread.
            Task.Run(async () =>
            {
                await Task.Delay(100);
                Dispatcher.UIThread.Post(() => regionManager.RequestNavigate("MessageDetailView", "NewMessageTablet", parameters));
            });
        }

        private void TrayAction_NewRoom(object? sender, EventArgs e)
        {
            RestoreWindow();
            // Opens the room action picker straight in the master-detail region after restoring
            // the window.
            Container.Resolve<IRegionManager>().RequestNavigate("MasterDetailView", "RoomActionPickerTablet");
        }


        #endregion

    }
}
