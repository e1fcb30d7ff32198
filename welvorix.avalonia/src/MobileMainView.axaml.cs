/*
 * Hosts the mobile app's main Prism region and keeps its content clear of the system bars. On each
 * attach to the visual tree, the view captures the TopLevel and its insets manager, subscribes to
 * safe-area changes, sets a margin on the SafeAreaRoot grid and schedules delayed re-reads of the
 * padding; detaching unsubscribes and clears that state so pending re-reads drop out. The attach
 * handler then runs HandleSetup, which binds the MobileView ContentControl as region "MainView",
 * registers views, and picks a first screen from call state, push-call state, configuration,
 * subscription and permissions. A foreground event from the event aggregator triggers a padding
 * refresh and repeated layout invalidation. The static MobileMainLoaded flag is reset by each
 * constructor and set once views are registered.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Prism.Ioc;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public partial class MobileMainView : UserControl
    {
        private IRegionManager _regionManager;
        private ISettingsService _settingsService;
        private IBackgroundService _backgroundService;
        private INativeLogger _nativeLogger;
        /// <summary>
        /// Grid named SafeAreaRoot, looked up during XAML load; every safe-area margin is written
        /// to it, and when it is null all safe-area handling becomes a no-op.
        /// </summary>
        private Grid _safeAreaRoot;
        /// <summary>
        /// Insets manager and TopLevel of the current attachment; both are replaced on attach and
        /// nulled on detach, and pending refreshes compare against this field to decide whether
        /// they still apply.
        /// </summary>
        private IInsetsManager _insetsManager;
        private TopLevel _topLevel;

        /// <summary>
        /// Static, so it is shared by every instance: each constructor sets it to false and
        /// HandleSetup sets it to true after registering views, so heavy registration runs on the
        /// first attach after construction.
        /// </summary>
        public static bool MobileMainLoaded = false;
        /// <summary>
        /// Static, so the first-attach and first-frame debug lines are written once per process
        /// rather than once per instance.
        /// </summary>
        private static bool _firstAttachLogged = false;

        public MobileMainView(IRegionManager regionManager, ISettingsService settingsService, 
                              IBackgroundService backgroundService, INativeLogger nativeLogger)
        {
            // Only ContainerResolutionException is caught here; any other exception from XAML
            // loading or logging still propagates out of the constructor.
            try
            {
                // The logger must be assigned before InitializeComponent runs, because
                // InitializeComponent logs through _nativeLogger and would fail on a null field.
                _nativeLogger           = nativeLogger;
                _regionManager          = regionManager;
                _backgroundService      = backgroundService;  

                InitializeComponent();

                _settingsService = settingsService;

                AttachedToVisualTree += MobileMainView_AttachedToVisualTree;
                DetachedFromVisualTree += MobileMainView_Unloaded;
           
               try
                {
                    // The aggregator is resolved through the static ContainerLocator rather than
                    // injected; the cast to PubSubEvent lets a parameterless handler subscribe,
                    // and ThreadOption.UIThread marshals OnAppInForeground onto the UI thread. Any
                    // failure here is swallowed, leaving the view without foreground refreshes.
                    var foregroundEvent = ContainerLocator.Container.Resolve<IEventAggregator>()
                                  .GetEvent<welvorix.core.AppInForeground>();   // explicit namespace
                    ((PubSubEvent)foregroundEvent).Subscribe(OnAppInForeground, ThreadOption.UIThread);
                }
                catch { }

                nativeLogger.LogInfo("MobileMainView constructor");
                // Clears the shared flag so HandleSetup treats this instance's first attach as a
                // first load and registers the region views.
                MobileMainLoaded = false;
            }
            catch (ContainerResolutionException) { }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            _safeAreaRoot = this.FindControl<Grid>("SafeAreaRoot");
            _nativeLogger.LogInfo("AvaloniaXamlLoader.Load");
        }

        /// <summary>
        /// Runs on every attach, not only the first: it rebinds the insets handling to the current
        /// TopLevel, applies or seeds the margin, schedules refreshes, and then runs HandleSetup.
        /// </summary>
        private void MobileMainView_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            if (!_firstAttachLogged)
            {
                _firstAttachLogged = true;
                App.DebugLog("MobileMainView: FIRST-ATTACH");
                // Posting at Background priority defers the second log until higher-priority work
                // queued ahead of it, such as layout and render, has drained.
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    App.DebugLog("MobileMainView: FIRST-FRAME (render-priority drain)");
                }, Avalonia.Threading.DispatcherPriority.Background);
            }
            // Capture the TopLevel so the safe-area margin can use its render scaling.
            var topLevel = TopLevel.GetTopLevel(this);
            // Share the same TopLevel with services that need the active window.
            welvorix.services.ActiveTopLevelHolder.Current = topLevel;
            var insetsManager = topLevel.InsetsManager;
            // Unsubscribes from the manager of a previous attachment before replacing it, so a
            // re-attach never leaves two SafeAreaChanged handlers live.
            if (_insetsManager is not null)
            {
                _insetsManager.SafeAreaChanged -= InsetsManager_SafeAreaChanged;
            }

            _topLevel = topLevel;
            _insetsManager = insetsManager;
            // The edge-to-edge settings are applied only on Android; other platforms keep their
            // automatic safe-area behaviour apart from the manual margin applied below.
            if (OperatingSystem.IsAndroid())
            {
                // Edge-to-edge: the system bars overlay the window and the safe-area
                // insets are applied by ApplySafeAreaPadding instead of automatically.
                TopLevel.SetAutoSafeAreaPadding(this, false);
                _insetsManager.DisplayEdgeToEdgePreference = true;
                // Keep the system bars visible.
                _insetsManager.IsSystemBarVisible = true;
            }
            _insetsManager.SafeAreaChanged += InsetsManager_SafeAreaChanged;

            // On iOS, seed the safe-area root with status-bar and home-bar margins
            // while the platform has not yet reported any safe-area padding.
            bool seededSafeArea = false;
            if (OperatingSystem.IsIOS() && _safeAreaRoot is not null)
            {
                var sap = _insetsManager.SafeAreaPadding;
                // A default Thickness means the platform has reported no padding yet; only then is
                // the fixed margin seeded, and the direct apply below is skipped so it does not
                // overwrite the seed with zeros.
                if (sap == default)
                {
                    _safeAreaRoot.Margin = new Avalonia.Thickness(0, 44, 0, 34);
                    seededSafeArea = true;
                }
            }

            if (!seededSafeArea)
            {
                ApplySafeAreaPadding(_insetsManager.SafeAreaPadding);
            }
            // Two delayed re-reads, at 250 ms and 1 s, pick up padding that changes after attach
            // without needing a SafeAreaChanged event.
            ScheduleSafeAreaPaddingRefresh(250);
            ScheduleSafeAreaPaddingRefresh(1000);

            _nativeLogger.CheckAndroidVersion15();

            HandleSetup(sender);
        }

        /// <summary>
        /// Detach handler: dropping _insetsManager also makes ScheduleSafeAreaPaddingRefresh return
        /// early and causes already-queued refreshes to be discarded; with _topLevel null,
        /// ApplySafeAreaPadding falls back to a scaling of 1.0.
        /// </summary>
        private void MobileMainView_Unloaded(object sender, EventArgs e)
        {
            if (_insetsManager is not null)
            {
                _insetsManager.SafeAreaChanged -= InsetsManager_SafeAreaChanged;
                _insetsManager = null;
            }
            _topLevel = null;
        }

        private void InsetsManager_SafeAreaChanged(object sender, Avalonia.Controls.Platform.SafeAreaChangedArgs e)
        {
            // Applies the reported padding at once and re-reads it 250 ms later, in case the value
            // settles after the event.
            ApplySafeAreaPadding(e.SafeAreaPadding);
            ScheduleSafeAreaPaddingRefresh(250);
        }

        private void ScheduleSafeAreaPaddingRefresh(int delayMilliseconds)
        {
            // Captures the manager at scheduling time; the posted callback compares it with the
            // field by reference to detect a detach or re-attach in the meantime.
            var insetsManager = _insetsManager;
            if (insetsManager is null)
            {
                return;
            }

            // The delay runs on the thread pool, and the margin is then updated via a UI-thread
            // post at Loaded priority, because controls may only be touched from the UI thread.
            _ = Task.Run(async () =>
            {
                await Task.Delay(delayMilliseconds).ConfigureAwait(false);
                Dispatcher.UIThread.Post(() =>
                {
                    // Drops the refresh if the view was detached (which nulls _insetsManager) or
                    // re-attached to another insets manager after it was scheduled.
                    // On iOS the seeded margin stays until the platform reports its padding.
                    if (ReferenceEquals(_insetsManager, insetsManager)
                        && !(OperatingSystem.IsIOS() && insetsManager.SafeAreaPadding == default))
                    {
                        ApplySafeAreaPadding(insetsManager.SafeAreaPadding);
                    }
                }, DispatcherPriority.Loaded);
            });
        }

        /// <summary>
        /// Turns a platform padding into the SafeAreaRoot margin, normalizing each side separately
        /// against the TopLevel's render scaling.
        /// </summary>
        private void ApplySafeAreaPadding(Thickness safeAreaPadding)
        {
            if (_safeAreaRoot is null)
            {
                return;
            }

            // Falls back to 1.0 when detached or when the scaling is zero or negative, which
            // disables normalization for that call.
            double scaling = _topLevel?.RenderScaling ?? 1.0;
            if (scaling <= 0) scaling = 1.0;

            // Only touch the margin when it actually changes.
            var margin = new Thickness(
                NormalizeSafeAreaInset(safeAreaPadding.Left, scaling),
                NormalizeSafeAreaInset(safeAreaPadding.Top, scaling),
                NormalizeSafeAreaInset(safeAreaPadding.Right, scaling),
                NormalizeSafeAreaInset(safeAreaPadding.Bottom, scaling));
            if (_safeAreaRoot.Margin != margin)
            {
                _safeAreaRoot.Margin = margin;
            }
        }

        /// <summary>
        /// Reduces an inset that looks like it was reported in physical pixels: it keeps dividing
        /// by the scaling while one more division would still leave more than 48. For example, with
        /// inset 300 and scaling 2: 300/2=150&gt;48 gives 150, 150/2=75&gt;48 gives 75, and
        /// 75/2=37.5 stops the loop, so 75 is returned. With inset 96 and scaling 3, 96/3=32 is not
        /// above 48, so 96 is returned unchanged.
        /// </summary>
        private static double NormalizeSafeAreaInset(double inset, double scaling)
        {
            // Zero or negative insets and scalings at or below 1 are returned as they are;
            // requiring scaling above 1 also guarantees the loop below terminates.
            if (inset <= 0 || scaling <= 1.0)
            {
                return inset;
            }

            double normalized = inset;
            double maximumPlausibleDeviceInset = 48;
            while (normalized / scaling > maximumPlausibleDeviceInset)
            {
                normalized /= scaling;
            }

            return normalized;
        }

        /// <summary>
        /// Runs on the UI thread because of the subscription option: it schedules one padding
        /// re-read and invalidates layout three times, immediately and then at Loaded and Render
        /// priorities, each tagged in the log with its reason.
        /// </summary>
        private void OnAppInForeground()
        {
            ScheduleSafeAreaPaddingRefresh(250);
            RefreshForegroundLayout("immediate");

            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                RefreshForegroundLayout("loaded");
            }, Avalonia.Threading.DispatcherPriority.Loaded);

            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                RefreshForegroundLayout("render");
            }, Avalonia.Threading.DispatcherPriority.Render);

        }

        /// <summary>
        /// Invalidates measure and arrange on this view, on the MobileView content control and on
        /// its current content, top-down; any exception is logged and not rethrown.
        /// </summary>
        private void RefreshForegroundLayout(string reason)
        {
            try
            {
                var contentControl = this.FindControl<ContentControl>("MobileView");

                InvalidateMeasure();
                InvalidateArrange();
                contentControl?.InvalidateMeasure();
                contentControl?.InvalidateArrange();

                if (contentControl?.Content is Control activeContent)
                {
                    activeContent.InvalidateMeasure();
                    activeContent.InvalidateArrange();
                }

                _nativeLogger.LogInfo($"MobileMainView foreground layout refresh: {reason}");
            }
            catch (Exception ex)
            {
                _nativeLogger.LogInfo($"MobileMainView foreground layout refresh failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Order matters: bind the region, probe call and push-call state, register views, then
        /// route. An active call or a pending push call returns before the configuration-based
        /// routing at the end.
        /// </summary>
        private void HandleSetup(object sender)
        {
            _nativeLogger.LogInfo("MobileMainView_Loaded ...check flag" + MobileMainLoaded.ToString());

            bool hasActiveCallAtLoad = false;
            bool hasPushPendingAtLoad = false;
            string pushCallerNameAtLoad = string.Empty;
            CallCollection maincallAtLoad = null;

            var contentControl = this.FindControl<ContentControl>("MobileView");
            if (contentControl != null)
            {
                // Makes MobileView the Prism region "MainView"; every later registration and
                // RequestNavigate call targets that name.
                RegionManager.SetRegionManager(contentControl, _regionManager);
                RegionManager.SetRegionName(contentControl, "MainView");
            }
            else
            {
                _nativeLogger.LogInfo("MobileMainView_Loaded ... could not find MobileView ContentControl");
            }

            // Detect an active call before any view is registered with the region.
            try
            {
                // This first probe decides routing when heavy registration is skipped; when
                // registration does run, the state is probed again just before registering.
                var earlyCallControl = ContainerLocator.Container.Resolve<ICallControl>();
                hasActiveCallAtLoad = earlyCallControl?.CallDisplayList != null && earlyCallControl.CallDisplayList.Count > 0;
                if (hasActiveCallAtLoad)
                    maincallAtLoad = earlyCallControl.CallDisplayList.First();
            }
            catch (Exception exAcLoad)
            {
                _nativeLogger.LogInfo("MobileMainView_Loaded: active-call check error: " + exAcLoad.Message);
            }
            // Push-pending: probe the call kit from the app's registry first, then from the Prism container.
            try
            {
                // The app's own registry is tried first, and the Prism container is used only if
                // that yields nothing and ContainerLocator is initialized.
                ICallKit probeKit = null;
                if (App.ServiceContainerRegistry != null && App.ServiceContainerRegistry.IsRegistered<ICallKit>())
                    probeKit = App.ServiceContainerRegistry.Resolve<ICallKit>();
                if (probeKit == null && ContainerLocator.IsInitialized)
                    probeKit = ContainerLocator.Container.Resolve<ICallKit>();
                if (probeKit != null && probeKit.IsPushCallPendingAnswer)
                {
                    hasPushPendingAtLoad = true;
                    pushCallerNameAtLoad = probeKit.PendingPushCallerName ?? string.Empty;
                    _nativeLogger.LogInfo($"MobileMainView_Loaded: push call pending answer — in-call path (callKit={probeKit.GetType().Name}, caller={pushCallerNameAtLoad})");
                }
            }
            catch (Exception exPushLoad)
            {
                _nativeLogger.LogInfo("MobileMainView_Loaded: push-pending check error: " + exPushLoad.Message);
            }

            // Register the views on first load, or again when the MainView region
            // no longer holds any view.
            bool doHeavyRegister = !MobileMainLoaded;
            try
            {
                if (_regionManager.Regions.ContainsRegionWithName("MainView"))
                {
                    doHeavyRegister = doHeavyRegister || !_regionManager.Regions["MainView"].Views.Any();
                }
            }
            catch
            {
                doHeavyRegister = true;
            }

            if (doHeavyRegister)
            {
                _nativeLogger.LogInfo("MobileMainView_Loaded ... register views");

                try
                {
                    // Re-reads the call list; hasActiveCallAtLoad is overwritten here, so a call
                    // that ended since the first probe now leads to the normal view set.
                    var probeCallControl = ContainerLocator.Container.Resolve<ICallControl>();
                    hasActiveCallAtLoad = probeCallControl?.CallDisplayList != null && probeCallControl.CallDisplayList.Count > 0;
                    if (hasActiveCallAtLoad)
                    {
                        // Active-call path — register + nav to in-call BEFORE setup/perms.
                        maincallAtLoad = probeCallControl.CallDisplayList.First();
                        _nativeLogger.LogInfo("MobileMainView_Loaded: active call detected — registering + navigating to in-call screen first");
                        // The in-call screen is registered and then navigated to, with the first
                        // entry of CallDisplayList passed under the "maincall" key.
                        _regionManager.RegisterViewWithRegion("MainView", nameof(MultiInCallScreen));
                        var callParametersAC = new NavigationParameters();
                        callParametersAC.Add("maincall", maincallAtLoad);
                        _regionManager.RequestNavigate("MainView", nameof(MultiInCallScreen), callParametersAC);
                    }
                    else if (hasPushPendingAtLoad)
                    {
                        // Push path — land directly on MultiInCallScreen with a ringing
                        // placeholder call, so the dialer is never shown in between.
                        _nativeLogger.LogInfo("MobileMainView_Loaded: push pending — registering MultiInCallScreen, skipping dialer flash");
                        _regionManager.RegisterViewWithRegion("MainView", nameof(MultiInCallScreen));

                        // A placeholder incoming call in the RINGING state, passed under
                        // "callinfo" rather than "maincall"; when no caller name is pending,
                        // "Incoming Call" is shown as the called party and the dialled number is
                        // left empty.
                        var pushPlaceholderInfo = new welvorix.core.CallDisplayInfo
                        {
                            callDirection = welvorix.core.CallType.INCOMING,
                            state = welvorix.core.CallDisplayState.RINGING,
                            startDate = DateTime.Now,
                            calledPartyString = string.IsNullOrEmpty(pushCallerNameAtLoad) ? "Incoming Call" : pushCallerNameAtLoad,
                            dialledNumber = pushCallerNameAtLoad ?? string.Empty,
                            pushCall = true
                        };
                        var pushPlaceholderParams = new Prism.Navigation.NavigationParameters();
                        pushPlaceholderParams.Add("callinfo", pushPlaceholderInfo);
                        try
                        {
                            _regionManager.RequestNavigate("MainView", nameof(MultiInCallScreen), pushPlaceholderParams);
                            _nativeLogger.LogInfo("MobileMainView_Loaded: navigated to MultiInCallScreen with placeholder caller=" + pushPlaceholderInfo.calledPartyString);
                        }
                        catch (Exception exNav)
                        {
                            _nativeLogger.LogInfo("MobileMainView_Loaded: placeholder RequestNavigate failed: " + exNav.Message);
                        }
                    }
                }
                catch (Exception exEarly)
                {
                    _nativeLogger.LogInfo("MobileMainView_Loaded: early active-call check error: " + exEarly.Message);
                }

                // The regular screens are registered only when neither call state was found, yet
                // MobileMainLoaded is still set below, so later attaches register them only if the
                // region turns out to be empty.
                if (!hasActiveCallAtLoad && !hasPushPendingAtLoad)
                {
                    _regionManager.RegisterViewWithRegion("MainView", nameof(MobileTabsContainer));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(LoginScreen));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(ConfigFailed));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(SelectTransfer));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(MobileVideo));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(MicPermission));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(NotificationsPermission));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(ContactsPermission));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(CameraPermission));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(OnboardingWelcome));
                    _regionManager.RegisterViewWithRegion("MainView", nameof(SubscribeNow));
                }
                MobileMainLoaded = true;
            }

            _nativeLogger.LogInfo("MobileMainView_Loaded ...getting config");

            // An active call or a pending push call skips the normal start-up routing.
            if (hasActiveCallAtLoad)
            {
                try
                {
                    // The resolved navigation service is not kept; the call is made only for the
                    // resolution itself.
                    ContainerLocator.Container.Resolve<IPlatformNavigation>();
                    // Ensure MultiInCallScreen is registered for MainView before the follow-up nav.
                    if (!_regionManager.Regions["MainView"].Views.Any(v => v.GetType().Name == nameof(welvorix.avalonia.MultiInCallScreen)))
                        _regionManager.RegisterViewWithRegion("MainView", nameof(MultiInCallScreen));
                    var callParametersPostAC = new NavigationParameters();
                    if (maincallAtLoad != null) callParametersPostAC.Add("maincall", maincallAtLoad);
                    _regionManager.RequestNavigate("MainView", nameof(MultiInCallScreen), callParametersPostAC);
                    var evPostAC = new welvorix.core.Events.AppStart();
                    _backgroundService.SendConnectionEvent(evPostAC);
                }
                catch (Exception exPostAc)
                {
                    _nativeLogger.LogInfo("MobileMainView_Loaded: active call post-setup error: " + exPostAc.Message);
                }
                return;
            }
            // No navigation is done here: the placeholder navigation happens only inside the
            // heavy-registration block, so on a later attach with views already registered, this
            // path just sends AppStart.
            if (hasPushPendingAtLoad)
            {
                try
                {
                    ContainerLocator.Container.Resolve<IPlatformNavigation>();
                    var evPostPush = new welvorix.core.Events.AppStart();
                    _backgroundService.SendConnectionEvent(evPostPush);
                }
                catch (Exception exPostPush)
                {
                    _nativeLogger.LogInfo("MobileMainView_Loaded: push pending post-setup error: " + exPostPush.Message);
                }
                return;
            }

            try
            {
                // Without an active call, an empty region or a leftover in-call screen is replaced
                // by the tabs container before the configuration routing below, which may navigate
                // again.
                var currentViewName = _regionManager.Regions["MainView"].ActiveViews.FirstOrDefault()?.GetType().Name;
                if (currentViewName == null || currentViewName == nameof(welvorix.avalonia.MultiInCallScreen))
                {
                    _regionManager.RequestNavigate("MainView", nameof(MobileTabsContainer));
                }
            }
            catch (Exception exNca)
            {
                _nativeLogger.LogInfo("MobileMainView_Loaded: non-call fallback error: " + exNca.Message);
            }

            // Only the first config entry is checked; when there is none, or it is not
            // initialised, the unconfigured branches below choose the screen.
            welvorix.core.Config configManager = _settingsService.Config?.FirstOrDefault();
            var appconfig = _settingsService.AppConfig();

            if ((configManager == null) || (configManager.initialised == false))
            {
                string clouds = appconfig.SessionCloudType();
                bool  externalprov = appconfig.ExternalProvisioning();
                
                // Standalone (SessionCloud=false): the gate is subscription, not
                // configuration. Unconfigured+unsubscribed → OnboardingWelcome;
                // unconfigured+subscribed → MobileTabsContainer.
                if (!appconfig.SessionCloud())
                {
                    var subscriptionStandalone = ContainerLocator.Container.Resolve<ISubscriptionService>();
                    if (!subscriptionStandalone.IsSubscribed)
                    {
                        _nativeLogger.LogInfo("MobileMainView_Loaded standalone (SessionCloud=false): not subscribed -> OnboardingWelcome");
                        _regionManager.RequestNavigate("MainView", nameof(OnboardingWelcome));
                    }
                    else
                    {
                        _nativeLogger.LogInfo("MobileMainView_Loaded standalone (SessionCloud=false): subscribed -> MobileTabsContainer");
                        _regionManager.RequestNavigate("MainView", nameof(MobileTabsContainer));
                    }
                    return;
                }
                else if (clouds == "Whitelabel" && externalprov == false)
                {
                    // Permission prompts come first; navigation to the tabs container happens only
                    // once every permission is granted.
                    var _permissions = ContainerLocator.Container.Resolve<welvorix.services.interfaces.IPermissions>();
                    if (_permissions.CheckAnyPermissionNotGranted())
                    {
                        _permissions.HandleNotGrantedPermissions();
                        return;
                    }
                    _nativeLogger.LogInfo("MobileMainView_Loaded ...RequestNavigate MobileTabsContainer");
                    _regionManager.RequestNavigate("MainView", nameof(MobileTabsContainer));
                }
                else if (clouds == "Whitelabel")
                {
                    // Only reachable when external provisioning is true, because the previous
                    // branch handled the false case, so this inner check always passes.
                    if (externalprov)
                    {
                        // check that we have at least one sip-account. if we don't then go to the login-screen
                        if (_settingsService.SIPAccounts.Count == 0)
                            _regionManager.RequestNavigate("MainView", nameof(LoginScreen));
                        else
                            _regionManager.RequestNavigate("MainView", nameof(MobileTabsContainer));
                    }
                }
                else
                {
                    // Any cloud type other than Whitelabel, while unconfigured, lands on the login
                    // screen.
                    _regionManager.RequestNavigate("MainView", nameof(LoginScreen));
                }
            }
            else
            {
                // Configured: ask for any missing permission first, otherwise
                // start the connection.
                var _permissions = ContainerLocator.Container.Resolve<welvorix.services.interfaces.IPermissions>();
                // Configured start-up: missing permissions are handled first and stop the routing
                // here; otherwise AppStart is sent to the background service.
                if (_permissions.CheckAnyPermissionNotGranted())
                {
                    _permissions.HandleNotGrantedPermissions();
                    return;
                }

                var eventAppStart = new welvorix.core.Events.AppStart();
                _backgroundService.SendConnectionEvent(eventAppStart);

               // The resolved call-control and navigation services are discarded; these calls are
               // made only for the resolution itself.
               ContainerLocator.Container.Resolve<ICallControl>();
               ContainerLocator.Container.Resolve<IPlatformNavigation>();
            }
        }
    }
}
