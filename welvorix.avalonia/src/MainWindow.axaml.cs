/*
 * Main application window: it hosts the Prism region "MainView", runs a named pipe server that
 * receives open requests, and drives update checks through a NetSparkle updater or an injected
 * ICheckForUpdates. The constructor starts the pipe, subscribes to shortcut and update events and
 * starts the updater loop, while MainWindow_Loaded does the work that needs the loaded window:
 * region views, quit and incoming call subscriptions, the launch hotkey and removal of the
 * maximize button. _pipeManager is shared state, stopped both by the updater's close request and
 * by the QuitApplication event. Closing is always cancelled and turned into minimising.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Threading;
using Microsoft.Win32;
using NetSparkleUpdater;
using NetSparkleUpdater.Configurations;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.SignatureVerifiers;
using NetSparkleUpdater.UI.Avalonia;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using AssemblyAccessors = NetSparkleUpdater.AssemblyAccessors;
using LogWriter = NetSparkleUpdater.LogWriter;

namespace welvorix.avalonia
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set on pointer press and cleared on release; while true, every pointer move drags the
        /// window.
        /// </summary>
        private bool _mouseDownForWindowMoving = false;
        /// <summary>
        /// Pointer position relative to the window at press time; each move shifts the window by
        /// the offset of the current point from this one.
        /// </summary>
        private PointerPoint _originalPoint;
        private readonly IRegionManager _regionManager;
        private readonly ISettingsService _settingsService;
        private readonly IEventAggregator _ea;
        private readonly ICheckForUpdates _checkUpdates;
        private NamedPipeManager? _pipeManager;
        /// <summary>
        /// Assigned only in InitMSIUpdate, which the constructor calls only when SessionCloud()
        /// returns true.
        /// </summary>
        private SparkleUpdater? _sparkle;
        /// <summary>
        /// Win32 values for StripMaximizeBox: the style index for GetWindowLong/SetWindowLong, the
        /// maximize-box style bit, and SetWindowPos flags that keep size, position and z-order
        /// while making the frame be recalculated.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_FRAMECHANGED = 0x0020;

        /// <summary>
        /// user32 imports, reached only through StripMaximizeBox, which returns early on
        /// non-Windows systems.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
            int X, int Y, int cx, int cy, uint uFlags);

        public MainWindow(IRegionManager regionManager, ISettingsService settingsService, IEventAggregator ea)
        {
            InitializeComponent();

            // Grab dependencies
            _regionManager = regionManager;
            _settingsService = settingsService;
            _ea = ea;
            // The Windows host registers the package update check (App.RegisterTypes).
            if (OperatingSystem.IsWindows())
                _checkUpdates = ContainerLocator.Container.Resolve<ICheckForUpdates>();
            
            // Work that needs named controls and the DataContext is deferred to Loaded.
            Loaded += MainWindow_Loaded;

            // Check if first instance
            try
            {
                // If construction or StartServer throws, the ReceiveString handler is never
                // attached and open requests from the pipe are not handled.
                _pipeManager = new NamedPipeManager("SessionCloud");

                // Make sure we're first instance - prompt user to close otherwise - also handle fail (log!)
                _pipeManager.StartServer();

                // Setup event handler to respond to program request (for sip account or dial URIs)
                _pipeManager.ReceiveString += HandleNamedPipe_OpenRequest;
            }
            catch (Exception ex)
            {
                
            }

            // Subscribe to event to update shortcut example
            _ea.GetEvent<UpdateShortcutEvent>().Subscribe(SetLaunchShortcutKey, ThreadOption.UIThread);
            
            // Subscribe to event to check for updates
            _ea.GetEvent<CheckForUpdatesEvent>().Subscribe(CheckForUpdates, ThreadOption.UIThread);
            
            // Read once here; CheckForUpdates reads both values again on each call.
            bool sessionCloud = _settingsService.AppConfig().SessionCloud();
            string sessionCloudType = _settingsService.AppConfig().SessionCloudType();
            
            // If Whitelabel - use sparkle
            if (sessionCloud)
            {
                // Both branches call InitMSIUpdate, so the updater starts for any SessionCloudType
                // once SessionCloud() is true.
                switch (sessionCloudType)
                {
                    case "Whitelabel":
                        InitMSIUpdate();
                        break;
                    default:
                        InitMSIUpdate();
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the updater from the configured feed URL, with strict Ed25519 signature checking
        /// against the configured public key, shows its UI on the main thread without relaunching
        /// after an update, then starts its background check loop; any exception leaves _sparkle
        /// unset or partly configured.
        /// </summary>
        private void InitMSIUpdate()
        {
            try
            {
                var updateUrl = _settingsService.AppConfig().UpdateUrl();
                var updatePublicKey = _settingsService.AppConfig().UpdatePublicKey();

                // Set up sparkle updates
                _sparkle = new CustomSparkleUpdater(
                    updateUrl, new Ed25519Checker(SecurityMode.Strict, updatePublicKey)) 
                {
                    UIFactory = new UIFactory(null),
                    RelaunchAfterUpdate = false,
                    ShowsUIOnMainThread = true,
                    LogWriter = new LogWriter(true)
                };

                // Forces TLS 1.2 for the updater's feed and download requests.
                _sparkle.SecurityProtocolType = SecurityProtocolType.Tls12;
                
                // GetEntryAssembly can return null; the fallback joins BaseDirectory, which
                // normally ends in a separator, with the file name, e.g. "C:\App\" becomes
                // "C:\App\Softphone.dll".
                string? entryLocation = Assembly.GetEntryAssembly()?.Location;
                string softphoneAssemblyLocation =
                    entryLocation ?? AppDomain.CurrentDomain.BaseDirectory + "Softphone.dll";
    
                // The diagnostics accessor reads assembly details from that file, giving the
                // updater the installed version to compare against the feed.
                _sparkle.Configuration = new JSONConfiguration(
                    new AssemblyAccessors.AssemblyDiagnosticsAccessor(softphoneAssemblyLocation));

                // Subscribe clean close for updates
                _sparkle.CloseApplication += _sparkle_CloseApplication;

                // Start the loop 
                _sparkle.StartLoop(true, true);
            }
            catch (Exception ex)
            {
                
            }
            
        }

        /// <summary>
        /// Raised by the updater when it needs the app closed; the pipe server is stopped before
        /// QuitApplication is published.
        /// </summary>
        private void _sparkle_CloseApplication()
        {
            // shut down app
            _pipeManager.StopServer();

            // Publish quit event so view models can close manager etc.
            _ea.GetEvent<QuitApplication>().Publish();
        }

        /// <summary>
        /// Clears the maximize-box bit from the native window style; it returns early when the bit
        /// is already clear, so repeated calls from Activated change nothing once applied.
        /// SetWindowPos with SWP_FRAMECHANGED makes Windows redraw the title bar without moving or
        /// resizing the window.
        /// </summary>
        private void StripMaximizeBox()
        {
            if (!OperatingSystem.IsWindows())
                return;

            // Null when no native handle exists yet, in which case the call does nothing and the
            // Activated handler retries later.
            var platformHandle = TryGetPlatformHandle();
            if (platformHandle is null)
                return;

            var hwnd = platformHandle.Handle;
            var style = GetWindowLong(hwnd, GWL_STYLE);
            // For example, a style with 0x00010000 set continues, while one without it returns
            // here.
            if ((style & WS_MAXIMIZEBOX) == 0)
                return;

            SetWindowLong(hwnd, GWL_STYLE, style & ~WS_MAXIMIZEBOX);
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0,
                SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }

        private void MainWindow_Loaded(object sender, EventArgs e)
        {
            // On macOS and Linux the size is fixed at 380 by 580 and the minimums match it, so the
            // window cannot shrink below that.
            if (OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                Height = 580;
                Width = 380;
                MinHeight = 580;
                MinWidth = 380;
            }

            // Platform handle isn't available until the native window exists (Loaded may fire before
            // HWND creation), so apply after the first layout pass instead.
            Dispatcher.UIThread.Post(StripMaximizeBox, DispatcherPriority.Background);

            // Re-apply on activation as a safeguard - something can re-add styles after load.
            Activated += (_, _) => StripMaximizeBox();

            // Both handlers run on the UI thread because they touch window state.
            _ea.GetEvent<IncomingCallCreated>().Subscribe(IncomingCall, ThreadOption.UIThread);
            _ea.GetEvent<QuitApplication>().Subscribe(QuitApplication, ThreadOption.UIThread);

            // Every close request, including the title bar button, is cancelled and the window is
            // minimised instead.
            Closing += (_, e) =>
            {
                e.Cancel = true;
                WindowState = WindowState.Minimized;
            };

            // Attaches the region manager to the MainView control under the region name
            // "MainView", which must happen before views are registered and navigated.
            RegionManager.SetRegionManager(MainView, _regionManager);
            RegionManager.SetRegionName(MainView, "MainView");

            // Four views are registered with the region; the navigation that follows selects the
            // view registered as "MainView", the same name as the region.
            _regionManager.RegisterViewWithRegion("MainView", "LoginScreenTablet");
            _regionManager.RegisterViewWithRegion("MainView", "ConfigFailed");
            _regionManager.RegisterViewWithRegion("MainView", "SIPLoginTablet");
            _regionManager.RegisterViewWithRegion("MainView", "MainView");
            _regionManager.RequestNavigate("MainView", "MainView");

            // First application of the hotkey, once the DataContext is available; later changes
            // arrive through UpdateShortcutEvent.
            SetLaunchShortcutKey();

            _settingsService.AppConfig().SessionCloud();
        }

        /// <summary>
        /// Stops the pipe server so no further open requests arrive while view models shut down.
        /// </summary>
        private void QuitApplication()
        {
            _pipeManager.StopServer();
        }

        /// <summary>
        /// Restores a minimised window, then sets and clears Topmost on the lifetime's main window,
        /// bringing it to the front without leaving it always on top.
        /// </summary>
        private void IncomingCall(CallDisplayInfo info)
        {
            if (Application.Current.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
            {
                // Get main window instance
                var mainWindow = lifetime.MainWindow;
                mainWindow?.Activate();
                
                // Bring window to front
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }

                if (mainWindow != null) mainWindow.Topmost = true;
                if (mainWindow != null) mainWindow.Topmost = false;
                mainWindow?.Focus();
            }
        }

        private void SetLaunchShortcutKey()
        {
            // A null DataContext gives a null vm and so clears the hotkey; a DataContext of
            // another type makes this cast throw.
            var vm = (MainPageViewModel)DataContext;
            var launchKey = vm?.SIPAccountsKey;

            if (launchKey != null && launchKey.KeyEnabled == true)
            {
                // A KeyCombination string that Avalonia cannot parse throws here.
                var keyCombo = KeyGesture.Parse(launchKey.KeyCombination);
                HotKeyManager.SetHotKey(LaunchSIPAccounts, keyCombo);
            }
            else
            {
                // Passing null removes any hotkey previously bound to LaunchSIPAccounts.
                HotKeyManager.SetHotKey(LaunchSIPAccounts, null);
            }
        }

        /// <summary>
        /// Because the window moves with the pointer, the relative point returns near
        /// _originalPoint after each move, so each event applies only new movement; e.g. pressed at
        /// (100,20) and now at (110,25) moves the window by (10,5), with fractions truncated.
        /// </summary>
        private void InputElement_OnPointerMoved(object? sender, PointerEventArgs e)
        {
            if (_mouseDownForWindowMoving)
            {
                PointerPoint currentPoint = e.GetCurrentPoint(this);
                Position = new PixelPoint(Position.X + (int) (currentPoint.Position.X - _originalPoint.Position.X),
                    Position.Y + (int) (currentPoint.Position.Y - _originalPoint.Position.Y));
            }
        }

        private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // No drag starts while maximised or full screen, since moving those windows would
            // detach them from the screen layout.
            if (WindowState == WindowState.FullScreen || WindowState == WindowState.Maximized)
                return;
            _mouseDownForWindowMoving = true;
            _originalPoint = e.GetCurrentPoint(this);
        }

        private void InputElement_OnPointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            _mouseDownForWindowMoving = false;
        }

        /// <summary>
        /// async void, so every exception, including those after an await, must be caught here.
        /// Whitelabel and non-Windows systems use the updater's user-requested check and then
        /// navigate the "MasterDetailView" region to the settings screen; on Windows the default
        /// case uses the updater only when a named folder under Program Files exists, and otherwise
        /// calls ICheckForUpdates.
        /// </summary>
        private async void CheckForUpdates()
        {
            try
            {
                bool sessionCloud = _settingsService.AppConfig().SessionCloud();
                string sessionCloudType = _settingsService.AppConfig().SessionCloudType();
                
                // If Whitelabel - use sparkle
                if (sessionCloud)
                {
                    switch (sessionCloudType)
                    {
                        case "Whitelabel":
                            
                            await _sparkle.CheckForUpdatesAtUserRequest(false);
                            _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet");
                            break;
                        default:
                            if (OperatingSystem.IsWindows())
                            {
                                // Which source?
                                string sessionCloudDir = Path.Combine(
                                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) ?? "",
                                    "SessionCloud");
                                
                                if (Directory.Exists(sessionCloudDir))
                                {
                                    await _sparkle.CheckForUpdatesAtUserRequest(false);
                                    _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet");
                                }
                                else
                                {
                                    _checkUpdates.CheckIfUpdateAvailable();
                                }
                            }
                            else
                            {
                                await _sparkle.CheckForUpdatesAtUserRequest(false);
                                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet");
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        
        public void HandleNamedPipe_OpenRequest(string args)
        {
            try
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(args))
                        {
                            UriBuilder parsedUri = new UriBuilder(args);
                            if (parsedUri.Scheme == "tel" || parsedUri.Scheme == "callto")
                            {
                                var dialNumber = parsedUri.Host;
                                if (dialNumber == null || dialNumber == "")
                                    dialNumber = parsedUri.Path;
                                // An empty string is published when neither Host nor Path gives a
                                // number.
                                _ea.GetEvent<TeluriNotification>().Publish(dialNumber ?? "");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        
                    }
                    
                    // Activate window event
                    if (WindowState == WindowState.Minimized)
                        WindowState = WindowState.Normal;

                    // Topmost hack needed here too - brings window to front

                    Topmost = true;
                    // The window is restored and raised for every request, even when args is empty
                    // or parsing failed, because this runs outside the inner try.
                    Activate();

                    // Queued behind the current callback, so Topmost is cleared only after the
                    // window has been raised.
                    Dispatcher.UIThread.InvokeAsync(() => { Topmost = false; });
                });
            }
            catch (Exception e)
            {
                
            }
        }
        
        /// <summary>
        /// Ignores session lock and activates the window when the session is unlocked.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    break;
                case SessionSwitchReason.SessionUnlock:
                    Activate();
                    break;
            } 
        }

    }
}
