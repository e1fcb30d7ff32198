/*
 * Sets up a Prism application backed by Unity that lets only one instance run at a time.
 * CreateShell tries a named mutex without waiting. If it gets the mutex, it shows a splash screen
 * and resolves MainWindow from the container; if not, it sends its first command-line argument
 * over the "DorriNix" named pipe and shuts down. Prism calls RegisterTypes before CreateShell, so
 * every service, navigation screen, dialog and named dialog host window is registered by the time
 * MainWindow is resolved. CreateSeriLogger builds the logger factory behind every ILogger<T>,
 * reading settings from logging.json beside the executable.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Prism.Unity;
using Notifications.Wpf.Core;
using WelvoRix.Business;
using WelvoRix.Core;
using Serilog;
using WelvoRix.Services;
using WelvoRix.Services.Interfaces;
using WelvoRix.Windows.ViewModels;
using WelvoRix.Windows.Views;
using WelvoRix.Windows.Views.Dialogs;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System.Threading;

namespace WelvoRix.Windows
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Win32 ShowWindow command value that restores a minimized window to its earlier size and
        /// position; it is meant to be passed as nCmdShow to ShowWindow below.
        /// </summary>
        public const int SW_RESTORE = 9;

        /// <summary>
        /// The name is system-wide, so every process running this app opens the same mutex and can
        /// see whether another process holds it. Passing true asks for ownership as soon as the
        /// type initializes.
        /// </summary>
        private static Mutex mutex = new Mutex(true, "{2E9C0AC5-B3A1-45fd-A8CF-91346A7BEE8F}");

        /// <summary>
        /// Returns true when the given window is minimized.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Asks Windows to bring the given window to the front and give it input focus.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Changes how the window is shown, for example restoring it when nCmdShow is SW_RESTORE.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        /// <summary>
        /// Standard App constructor.
        /// </summary>
        private App()
        {
        }

        protected override Window CreateShell()
        {
            // A zero timeout makes this a test that does not block. It returns true when this
            // thread can own the mutex now and false at once when another process holds it.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                SplashScreen splashScreen = new SplashScreen("Images/splashscreen.png");
                // Passing true closes the splash screen on its own once the application has
                // finished loading.
                splashScreen.Show(true);

                mutex.ReleaseMutex();

                // Resolving through the container fills MainWindow's constructor dependencies from
                // the registrations made in RegisterTypes.
                return Container.Resolve<MainWindow>();
            }
            else
            {
                // notify other instances
                try
                {
                    // Element 0 is the program path, so args[1] is the first argument the user
                    // passed.
                    string[] args = Environment.GetCommandLineArgs();
                    NamedPipeManager pipeManager = new NamedPipeManager("DorriNix");

                    // Only args[1] is forwarded and any later arguments are dropped. For example,
                    // launching with "a b" sends only "a".
                    if (args.Length > 1)
                    {
                        pipeManager.Write(args[1], 300); 
                    }
                    else
                    {
                        // A null message is still written when there are no arguments, so the
                        // running instance is signalled in both cases.
                        pipeManager.Write(null, 300);
                    }
                } catch (Exception) 
                {
                }

                // The empty catch means a failure to reach the pipe never stops this shutdown.
                // Returning null gives Prism no shell window to show while the shutdown goes
                // ahead.
                App.Current.Shutdown();
                return null;
            }
        }

        /// <summary>
        /// Registers the services, the screens the "TabRegion" navigates to, the dialogs and the
        /// named windows dialogs are shown in.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registering one factory instance means every logger resolved through the open
            // generic on the next line writes through the same Serilog pipeline.
            containerRegistry.RegisterInstance<ILoggerFactory>(CreateSeriLogger());
            // The open generic mapping lets any ILogger<T> request resolve to Logger<T>, which
            // gets its output from the ILoggerFactory registered above.
            containerRegistry.Register(typeof(ILogger<>), typeof(Logger<>));

            // Each RegisterSingleton below gives one shared instance per container, created on
            // first resolve. State kept in these services is therefore seen by every consumer.
            containerRegistry.RegisterSingleton<IStringResource, StringResource>();
            containerRegistry.RegisterSingleton<IErrorMessageResource, ErrorMessageResource>();
            containerRegistry.RegisterSingleton<ICSVStringResource, CSVStringResource>();
            containerRegistry.RegisterSingleton<IDbContextService, DbContextService>();
            containerRegistry.RegisterSingleton<IAppConfiguration, AppConfiguration>();
            containerRegistry.RegisterSingleton<ICommandLineArgumentsProvider, EnvironmentCommandLineArgumentsProvider>();
            containerRegistry.RegisterSingleton<IInitialCredentialsProvider, CommandLineInitialCredentialsProvider>();
            containerRegistry.RegisterSingleton<ISipControl, WindowsSipControl>();
            // the platform services RegistrationControl, CallControl, MakeCall and SIPProvisioning take
            containerRegistry.RegisterSingleton<IDeviceId, DeviceId>();
            containerRegistry.RegisterSingleton<ICallKit, DummyCallKit>();
            containerRegistry.RegisterSingleton<INativeLogger, DummyLogger>();
            containerRegistry.RegisterSingleton<IPushService, DummyPushService>();
            containerRegistry.RegisterSingleton<INetworkConnectivity, WindowsNetworkConnectivity>();
            containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
            containerRegistry.RegisterSingleton<IContactsService, ContactsService>();
            containerRegistry.RegisterSingleton<IBackgroundService, BackgroundService>();
            containerRegistry.RegisterSingleton<IParseService, ParseService>();
            containerRegistry.RegisterSingleton<IPhoneNumberUtils, PhoneNumberUtils>();
            containerRegistry.RegisterSingleton<ILookupContact, LookupContact>();
            containerRegistry.RegisterSingleton<IAudioDetector, AudioDetector>();
            containerRegistry.RegisterSingleton<IAudioService, AudioService>();
            containerRegistry.RegisterSingleton<IRegistrationControl, RegistrationControl>();
            containerRegistry.RegisterSingleton<IMakeCall, MakeCall>();
            containerRegistry.RegisterSingleton<ICallControl, CallControl>();
            containerRegistry.RegisterSingleton<ISIPProvisioning, SIPProvisioning>();
            containerRegistry.RegisterSingleton<IMessageUtility, MessageUtility>();
            containerRegistry.RegisterSingleton<IToastNotificationService, ToastNotificationService>();
            containerRegistry.RegisterSingleton<ICheckForUpdates, CheckForUpdates>();
            containerRegistry.RegisterSingleton<INotificationManager, NotificationManager>();
            containerRegistry.RegisterSingleton<ITabScreenCommands, TabScreenCommands>();
            containerRegistry.RegisterSingleton<ISaveAllProfilesCommands, SaveAllProfilesCommands>();
            containerRegistry.RegisterSingleton<ISaveAllRulesCommands, SaveAllRulesCommands>();
            containerRegistry.RegisterSingleton<IDeleteProfileCommands, DeleteProfileCommands>();
            containerRegistry.RegisterSingleton<IDeleteRuleCommands, DeleteRuleCommands>();

            // the screens of the main window's "TabRegion"
            containerRegistry.RegisterForNavigation<TabScreen>();
            // With no explicit name, each view is registered under its class name, such as
            // "LoginScreen", and a navigation request must use that exact string.
            containerRegistry.RegisterForNavigation<LoginScreen>();
            containerRegistry.RegisterForNavigation<SIPLogin>();
            containerRegistry.RegisterForNavigation<Setup>();
            containerRegistry.RegisterForNavigation<IncomingCall>();
            containerRegistry.RegisterForNavigation<InCallScreen>();
            containerRegistry.RegisterForNavigation<VoiceMessages>();

            // dialogs, by the names the view models show them under
            containerRegistry.RegisterDialog<ErrorMessage, ErrorMessageViewModel>();
            // Each dialog is registered under its view's class name and paired with the view model
            // that becomes its DataContext when the dialog is shown.
            containerRegistry.RegisterDialog<LicenseInvalid, LicenseInvalidViewModel>();
            containerRegistry.RegisterDialog<AboutScreen, AboutScreenViewModel>();
            containerRegistry.RegisterDialog<ContactsScreen, ContactsScreenViewModel>();
            containerRegistry.RegisterDialog<Favourites, FavouritesViewModel>();
            containerRegistry.RegisterDialog<RecentsScreen, RecentsScreenViewModel>();
            containerRegistry.RegisterDialog<EditContact, EditContactViewModel>();
            containerRegistry.RegisterDialog<DeleteContact, DeleteContactViewModel>();
            containerRegistry.RegisterDialog<NewGroup, NewGroupViewModel>();
            containerRegistry.RegisterDialog<RenameGroup, RenameGroupViewModel>();
            containerRegistry.RegisterDialog<DeleteGroup, DeleteGroupViewModel>();
            containerRegistry.RegisterDialog<Messaging, MessagingViewModel>();
            containerRegistry.RegisterDialog<NewMessage, NewMessageViewModel>();
            containerRegistry.RegisterDialog<ImportContacts, ImportContactsViewModel>();
            containerRegistry.RegisterDialog<SIPAccounts, SIPAccountsViewModel>();
            containerRegistry.RegisterDialog<SIPDetail, SIPDetailViewModel>();
            containerRegistry.RegisterDialog<DeleteSIPAccount, DeleteSIPAccountViewModel>();
            containerRegistry.RegisterDialog<EditRule, EditRuleViewModel>();
            containerRegistry.RegisterDialog<DeleteDialRule, DeleteDialRuleViewModel>();
            containerRegistry.RegisterDialog<PreferencesScreen, PreferencesScreenViewModel>();
            containerRegistry.RegisterDialog<EditShortcutKey, EditShortcutKeyViewModel>();
            containerRegistry.RegisterDialog<LogScreen, LogScreenViewModel>();
            containerRegistry.RegisterDialog<TestVideoWindow, TestVideoWindowViewModel>();
            containerRegistry.RegisterDialog<UpdatesStatus, UpdatesStatusViewModel>();
            containerRegistry.RegisterDialog<VideoWindow, VideoWindowViewModel>();

            // the windows dialogs name as their host
            containerRegistry.RegisterDialogWindow<NoLogoWindow>(nameof(NoLogoWindow));
            // Using nameof keeps the registration key equal to the class name, so a dialog that
            // asks for the host "LogoWindow" is shown inside a LogoWindow.
            containerRegistry.RegisterDialogWindow<LogoWindow>(nameof(LogoWindow));
            containerRegistry.RegisterDialogWindow<DockableWindow>(nameof(DockableWindow));
            containerRegistry.RegisterDialogWindow<MessagingWindow>(nameof(MessagingWindow));
            containerRegistry.RegisterDialogWindow<AboutWindow>(nameof(AboutWindow));
            containerRegistry.RegisterDialogWindow<VideoWindowHolder>(nameof(VideoWindowHolder));
        }

        protected override void OnStartup(StartupEventArgs e) 
        {
            // Prism's OnStartup runs its bootstrapping, including RegisterTypes and CreateShell,
            // so code added after this call runs after the container is filled.
            base.OnStartup(e);
        }

        protected override void OnInitialized()
        {
            // The base implementation is where Prism shows the shell window, so work that needs
            // MainWindow on screen belongs after this call.
            base.OnInitialized();
        }

        /// <summary>
        /// Creates and configures the logger to use.
        /// </summary>
        /// <returns>A LoggerFactory instance.</returns>
        private ILoggerFactory CreateSeriLogger()
        {
            var factory = new LoggerFactory();
            // Resolves to %APPDATA%\WelvoRix\siplog.txt in the user's roaming profile.
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"WelvoRix\siplog.txt");

            // Uses the assembly's folder rather than the current directory, so logging.json is
            // found wherever the app is launched from. AddJsonFile is not marked optional, so
            // Build throws if the file is missing.
            var baseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var configuration = new ConfigurationBuilder()
                .SetBasePath(baseDir)
                .AddJsonFile("logging.json")
                .Build();

            // Information is only the starting level, and ReadFrom.Configuration can override it
            // from the "Serilog" section of logging.json. Setting shared to true lets more than
            // one process write to siplog.txt at the same time.
            var Log = new LoggerConfiguration()
                .MinimumLevel.Information()
                .ReadFrom.Configuration(configuration)
                .Enrich.FromLogContext()
                .WriteTo.File(file, shared: true)
                .CreateLogger();

            // Adds Serilog as a provider, so calls made through the Microsoft ILogger interfaces
            // are routed to this Serilog logger.
            factory.AddSerilog(Log);
            return factory;
        }
    }
}
