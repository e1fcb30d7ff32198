/*
 * Routes the app's screens through Prism region navigation, and each method picks between a phone
 * layout (Android or iOS) and a desktop/tablet layout by checking the operating system at call
 * time. The constructor subscribes several of these methods to event-aggregator events, so other
 * components can trigger navigation either by publishing an event or by calling the method
 * directly. MainView is the top-level region, and MasterDetailView, SettingsDetailView,
 * RecentsDetailView and DialpadIncallView are nested regions. The class keeps three pieces of
 * state: a flag recording manual tab navigation, a one-shot flag for settings view registration,
 * and a locked set of call keys that suppresses duplicate phone call-screen navigations while one
 * is still queued. Several methods register a view only after checking by type name that the
 * region does not already hold it. Others defer a second navigation through the Avalonia
 * dispatcher so that it runs after the first one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Threading;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia.Services
{
    public class PlatformNavigation : IPlatformNavigation
    {
        IRegionManager _regionManager;
        IEventAggregator _ea;
        private INativeLogger _nativelogger;
        IDialogService _dialogService;
        ICallControl _callControl;
        private ISettingsService _settingsService;
        /// <summary>
        /// Becomes true on the first RegisterSettingsViews call, which makes every later call
        /// return at once; nothing in this class sets it back to false.
        /// </summary>
        private bool _settingsViewsRegistered;

        /// <summary>
        /// Holds the keys of phone call-screen navigations that are queued on the dispatcher but
        /// have not run yet. The key is added on the caller's thread and removed inside the
        /// dispatched callback, so every access goes through _pendingCallNavigateLock.
        /// </summary>
        private readonly HashSet<int> _pendingCallNavigates = new HashSet<int>();
        private readonly object _pendingCallNavigateLock = new object();
        

        public PlatformNavigation(IRegionManager regionManager, ICallControl callControl, IEventAggregator ea,IDialogService dialogService,INativeLogger nativeLogger,ISettingsService settingsService)
        {
            _regionManager = regionManager; 
            _dialogService=dialogService;
            _ea = ea;
            _callControl = callControl;
            _settingsService = settingsService;

            // With ThreadOption.UIThread, Prism invokes each handler on the UI thread whatever
            // thread publishes the event, so the region requests below run where Avalonia expects
            // them. UnregisterCallScreenEvent is handled by NavigateToDialPad.
            _ea.GetEvent<NavigateMultiCallListEvent>().Subscribe(NavigateMultiCallList, ThreadOption.UIThread);
            _ea.GetEvent<NavigateMultiTransferCallListEvent>().Subscribe(NavigateMultiTransferCallList, ThreadOption.UIThread);
            _ea.GetEvent<NavigateMultiSplitListEvent>().Subscribe(NavigateMultiSplitList, ThreadOption.UIThread);
            _ea.GetEvent<NavigateMultiInCallScreen>().Subscribe(NavigateMultiInCallScreen, ThreadOption.UIThread);
            _ea.GetEvent<NavigateMobileTabsContainer>().Subscribe(NavigateMobileTabsContainer, ThreadOption.UIThread);
            _ea.GetEvent<UnregisterCallScreenEvent>().Subscribe(NavigateToDialPad, ThreadOption.UIThread);
            _nativelogger=nativeLogger;
        }
        

        /// <summary>
        /// Only the phone layout has a MultiCallList page; on desktop this event is ignored.
        /// </summary>
        public void NavigateMultiCallList()
        {

            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("MainView", "MultiCallList");
            }

        }
        /// <summary>
        /// On phones the call collection is passed as the "transfercall" navigation parameter to a
        /// SelectTransfer page in MainView. On desktop the same collection goes into a modal
        /// SelectTransferDialog, along with a window name, and the dialog's result is discarded.
        /// </summary>
        public void NavigateMultiTransferCallList(CallCollection cc)
        {

            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("transfercall", cc);
                _regionManager.RequestNavigate("MainView", "SelectTransfer", navigationParameters);
            }
            else
            {
                var navigationParameters = new DialogParameters();
                navigationParameters.Add("WindowName", "SelectTransferWindow");
                navigationParameters.Add("transfercall", cc);

                _dialogService.ShowDialog("SelectTransferDialog", navigationParameters, result =>
                {
                });

            }

        }
        /// <summary>
        /// Both branches set manualNavigate before navigating, so IsNavigatedToTabsManual reports
        /// true until the parameterless NavigateToCallScreen clears it.
        /// </summary>
        public void NavigateMobileTabsContainer()
        {
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                manualNavigate=true;
                _regionManager.RequestNavigate("MainView", "MobileTabsContainer");
            }
            else
            {
                manualNavigate=true;
                _regionManager.RequestNavigate("MasterDetailView", "DialPadTablet");
            }
        }
        /// <summary>
        /// Set by NavigateMobileTabsContainer, cleared by NavigateToCallScreen(), and read through
        /// IsNavigatedToTabsManual.
        /// </summary>
        private bool manualNavigate=false;
        public bool IsNavigatedToTabsManual()
        {
            return manualNavigate;
        }
        /// <summary>
        /// Callers can invoke this unconditionally: on desktop it does nothing, and on phones it
        /// publishes CloseDrawerEvent.
        /// </summary>
        private void CloseMobileDrawer()
        {
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                _ea.GetEvent<CloseDrawerEvent>().Publish();
        }
        /// <summary>
        /// Forwards the caller's parameters unchanged, on phones only.
        /// </summary>
        public void NavigateMultiSplitList(NavigationParameters parameters)
        {


            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {

                _regionManager.RequestNavigate("MainView", "MultiSplitList",parameters);
            }
        }
        /// <summary>
        /// The drawer is closed first so the call screen is not covered. The view is registered
        /// only when MainView holds no view whose short type name is MultiInCallScreen, which keeps
        /// a second instance from being added; the navigation then runs in both cases.
        /// </summary>
        public void NavigateMultiInCallScreen(NavigationParameters parameters)
        {

            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                CloseMobileDrawer();

                var exists = _regionManager.Regions["MainView"].Views
                .Any(v => v.GetType().Name == "MultiInCallScreen");

                if (!exists)
                {
                    _regionManager.RegisterViewWithRegion("MainView", "MultiInCallScreen");
                }

                _regionManager.RequestNavigate("MainView", "MultiInCallScreen", parameters);

            }

        }

        public void NavigateToPermissions()
        {

            _regionManager.RequestNavigate("MainView", "MicPermission");

        }

        /// <summary>
        /// Builds a login profile from the first Config in settings. Cloud session with brand
        /// profiles: the first brand entry becomes the profile and navigation happens. Cloud
        /// session without brand profiles: the method returns early if the config is missing or
        /// uninitialised, and if it is initialised it still does not navigate, because the test
        /// further down fails. Non-cloud session: an empty Profile is always used and navigation
        /// always happens. In every case that navigates, NewProfile is true.
        /// </summary>
        public void NavigateToSipLogin()
        {
            var container=ContainerLocator.Container;
            var _settingsService=container.Resolve<ISettingsService>();
            var _appConfiguration=container.Resolve<IAppConfiguration>();
            NavigationParameters parameters = new NavigationParameters();

            Profile p = null;
            // Config may be null, in which case config is null and the cloud branch below is
            // skipped.
            Config? config = _settingsService.Config?.FirstOrDefault();

            var isCloud = _appConfiguration.SessionCloud();

            if (isCloud && config != null)
            {
                if (config.brandProfile?.Count() > 0)
                {
                    p = new Profile(config.brandProfile
                    .First());
                }

            }

            if (p == null && isCloud)
            {
                // The != true test is met by a null config as well as by an initialised value of
                // false or null.
                if(config?.initialised!=true)
                return;
            }
            
            if (p == null)
                p = new Profile();


            // Example: isCloud true with a brandProfile count of 0 gives false || false, so
            // nothing is navigated even though p was set to a new Profile just above.
            if ((config != null && (config.brandProfile?.Count() ?? 0) != 0) || !isCloud)
            {
                parameters.Add("profile", p);
                parameters.Add("NewProfile", true);
                // Only macOS, Windows and Linux take the tablet view, which is registered on every
                // call. Every other platform uses SIPLogin, registered only when no view of that
                // type is already present.
                if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
                {
                    _regionManager.RegisterViewWithRegion("MainView", "SIPLoginTablet");
                    _regionManager.RequestNavigate("MainView", "SIPLoginTablet", parameters);
                }
                else
                {
                    var exists = _regionManager.Regions["MainView"].Views
                    .Any(v => v.GetType().Name == "SIPLogin");

                    if (!exists)
                    {
                        _regionManager.RegisterViewWithRegion("MainView", "SIPLogin");
                    }

                    _regionManager.RequestNavigate("MainView", "SIPLogin", parameters);
                }
            }

        }
        /// <summary>
        /// Applies the same platform view selection as the parameterless overload, but sends the
        /// caller's parameters as they are, with no profile or cloud logic.
        /// </summary>
        public void NavigateToSipLogin(NavigationParameters parameters)
        {

            if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
            {
                _regionManager.RegisterViewWithRegion("MainView", "SIPLoginTablet");
                _regionManager.RequestNavigate("MainView", "SIPLoginTablet", parameters);
            }
            else
            {
                var exists = _regionManager.Regions["MainView"].Views
                .Any(v => v.GetType().Name == "SIPLogin");

                if (!exists)
                {
                    _regionManager.RegisterViewWithRegion("MainView", "SIPLogin");
                }

                _regionManager.RequestNavigate("MainView", "SIPLogin", parameters);
            }

        }
        
        /// <summary>
        /// Phones register their settings pages into MasterDetailView. Every other platform
        /// registers them into SettingsDetailView, using Tablet variants for some pages and adding
        /// a WebHelp page.
        /// </summary>
        public void RegisterSettingsViews()
        {
            if (_settingsViewsRegistered)
                return;

            _settingsViewsRegistered = true;

            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                _regionManager.RegisterViewWithRegion("MasterDetailView", "SIPAccounts");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "IncomingCallOptions");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "PreferencesScreen");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "Devices");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "SIPDetail");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "XmppDetail");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "Advanced");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "AudioCodecs");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "VideoCodecs");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "DialPlan");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "EditRule");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "SIPLog");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "Help");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "ShortcutKeys");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "AlertsAndSounds");
            }
            else
            {
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "SIPAccountsTablet");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "PreferencesScreenTablet");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "Devices");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "SIPDetailTablet");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "XmppDetailTablet");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "AdvancedTablet");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "AudioCodecs");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "VideoCodecs");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "DialPlanTablet");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "EditRuleTablet");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "SIPLog");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "WebHelp");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "Help");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "ShortcutKeys");
                _regionManager.RegisterViewWithRegion("SettingsDetailView", "AlertsAndSoundsTablet");
            }
        }

        /// <summary>
        /// NewProfile is false here, which marks an edit of an existing profile; NavigateToSipLogin
        /// passes true.
        /// </summary>
        public void NavigateToSIPDetail(Profile p)
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("NewProfile", false);
            navigationParameters.Add("profile", p);
            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "SIPDetailTablet", navigationParameters);
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "SIPDetail", navigationParameters);
            }


        }
        /// <summary>
        /// Same pattern as NavigateToSIPDetail, but the profile travels under the "xmppprofile" key
        /// and goes to the XMPP detail views.
        /// </summary>
        public void NavigateToXmppDetail(XmppProfile p)
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("NewProfile", false);
            navigationParameters.Add("xmppprofile", p);
            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "XmppDetailTablet", navigationParameters);
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "XmppDetail", navigationParameters);
            }


        }

        /// <summary>
        /// On desktop the recents detail goes into its own RecentsDetailView region, and
        /// ViewModeNotification "DetailMode" is then published to subscribers. On phones the detail
        /// replaces the MasterDetailView content and no notification is sent.
        /// </summary>
        public void NavigateToRecentsDetail(CallSummary summary)
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("CallSummary", summary);
            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("RecentsDetailView", "RecentsDetailTablet", navigationParameters);
                _ea.GetEvent<ViewModeNotification>().Publish("DetailMode");
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "RecentsDetail", navigationParameters);

            }


        }

        public void NavigateToSIPAccounts()
        {

            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                // The accounts list sits in the settings screen's detail region, so the settings
                // screen is opened first (from the dial pad, say).
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet");
                // SettingsDetailView is named when the settings screen has loaded (it then shows
                // its menu), so the accounts list is requested after that, in detail mode.
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    _ea.GetEvent<ViewModeNotification>().Publish("DetailMode");
                    _regionManager.RequestNavigate("SettingsDetailView", "SIPAccountsTablet");
                }, DispatcherPriority.Loaded);
            }
            else
            {
                // On phones SIPAccounts is registered directly in MasterDetailView by
                // RegisterSettingsViews, so a single request is enough.
                _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts");
            }


        }

        /// <summary>
        /// On desktop, MainView hosts a view that is also named MainView. On phones the tab
        /// container is the main screen.
        /// </summary>
        public void NavigateToMainView()
        {

            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("MainView", "MainView");
            }
            else
            {
                _regionManager.RequestNavigate("MainView", "MobileTabsContainer");
            }

        }
        /// <summary>
        /// Opens the settings screen in MasterDetailView, using the tablet variant everywhere
        /// except Android and iOS.
        /// </summary>
        public void NavigateToSettings()
        {

            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet");
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen");
            }

        }

        /// <summary>
        /// On desktop both nested regions are reset: the dial pad goes into MasterDetailView and an
        /// empty placeholder replaces the call screen in DialpadIncallView. On phones the tab
        /// container is shown first. The dial pad request is posted at Loaded priority so it runs
        /// after that navigation, and any exception from the posted request is swallowed.
        /// </summary>
        public void CloseCallScreen()
        {
            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("MasterDetailView", "DialPadTablet");
                _regionManager.RequestNavigate("DialpadIncallView", "InCallScreenEmpty");
            }
            else
            {
                _nativelogger.LogInfo("Platform Navigation......CloseCallScreen Navigate to DialPad");
                _regionManager.RequestNavigate("MainView", "MobileTabsContainer");
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    try
                    {
                        _regionManager.RequestNavigate("MasterDetailView", "DialPad");
                    }
                    catch { }
                }, DispatcherPriority.Loaded);
            }

        }

        /// <summary>
        /// Same region pairs as NavigateToCallScreen, but no view is registered and no parameters
        /// are passed, so the in-call view must already be known to the region manager.
        /// </summary>
        public void BackToCall()
        {
            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("MasterDetailView", "DialPadTablet");
                _regionManager.RequestNavigate("DialpadIncallView", "MultiInCallScreenTablet");
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "DialPad");
                _regionManager.RequestNavigate("MainView", "MultiInCallScreen");
            }
        }

        /// <summary>
        /// Returns without navigating when the tab name is null or empty or when no MainView region
        /// exists. Otherwise it restores the platform's main view and then puts the named tab into
        /// MasterDetailView. Exceptions are written to the console, not rethrown.
        /// </summary>
        public void NavigateToPreviousTab(string previousTab)
        {
            try
            {
                if (string.IsNullOrEmpty(previousTab))
                {
                    return;
                }
                if (!_regionManager.Regions.ContainsRegionWithName("MainView"))
                {
                    return;
                }
                if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                {
                    _regionManager.RequestNavigate("MainView", "MainView");
                    _regionManager.RequestNavigate("MasterDetailView", previousTab);
                }
                else
                {
                    _regionManager.RequestNavigate("MainView", "MobileTabsContainer");
                    _regionManager.RequestNavigate("MasterDetailView", previousTab);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }


        public void UnregisterMultiInCallScreen()
        {
            // Indexing Regions requires MainView to exist; unlike the tablet variant, this method
            // does not check for the region first.
            var region = _regionManager.Regions["MainView"];


            var view = region.Views
                .FirstOrDefault(v => v.GetType().Name == "MultiInCallScreen");

            if (view != null)
            {
                // Removes only the first view whose type name matches.
                region.Remove(view);
            }

            // The pattern is false for a null view. For a removed Control, clearing DataContext
            // detaches its view model from the view.
            if (view is Control c)
            {
                c.DataContext = null;
            }
        }
        /// <summary>
        /// Guarded by IsRegionPresent, so this does nothing when DialpadIncallView has not been
        /// created.
        /// </summary>
        public void UnregisterMultiInCallScreenTablet()
        {
            if (IsRegionPresent(_regionManager, "DialpadIncallView"))
            {

                var region = _regionManager.Regions["DialpadIncallView"];


                var view = region.Views
                    .FirstOrDefault(v => v.GetType().Name == "MultiInCallScreenTablet");

                if (view != null)
                {
                    region.Remove(view);
                }

                if (view is Control c)
                {
                    c.DataContext = null;
                }
            }
        }

        /// <summary>
        /// On desktop this resets the top view, the dial pad and the empty call placeholder, in
        /// that order. On phones it navigates only when CallDisplayList is empty and the tab
        /// container is not already active, so with one or more calls still listed nothing happens.
        /// Exceptions go to the console.
        /// </summary>
        public void NavigateToDialPad()
        {
            try
            {
                if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                {
                    _regionManager.RequestNavigate("MainView", "MainView");
                    _regionManager.RequestNavigate("MasterDetailView", "DialPadTablet");
                    _regionManager.RequestNavigate("DialpadIncallView", "InCallScreenEmpty");
                }
                else
                {
                    var activeView = _regionManager.Regions["MainView"].ActiveViews.FirstOrDefault();

                    if (_callControl.CallDisplayList.Count == 0)
                    {
                        if (activeView?.GetType().Name == "MobileTabsContainer")
                            return;

                        _nativelogger.LogInfo("PlatformNavigaion....Navigate to MobileTabsContainer ");
                        _regionManager.RequestNavigate("MainView", "MobileTabsContainer");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Stack frame 1 names the calling method in the log entry. Example: with a SIPAccounts
        /// count of 0 the login screen for the platform is shown; with a count of 2 the method
        /// returns after logging.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            var trace = new System.Diagnostics.StackTrace(true);
            _nativelogger.LogInfo($"NavigateToLoginScreen CALLED, SIPAccounts.Count={_settingsService.SIPAccounts.Count}, caller={trace.GetFrame(1)?.GetMethod()?.Name ?? "unknown"}");
            if (_settingsService.SIPAccounts.Count > 0)
                return;

            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                _regionManager.RequestNavigate("MainView", "LoginScreenTablet");
            }
            else
            {
                _nativelogger.LogInfo("NavigateToLoginScreen: navigating to LoginScreen on mobile");
                _regionManager.RequestNavigate("MainView", "LoginScreen");
            }
        }

        /// <summary>
        /// On desktop, the in-call tablet view is registered if absent, and the dial pad is placed
        /// in MasterDetailView. The call-info navigation is then queued through InvokeAsync so it
        /// runs after that request. When DialpadIncallView does not exist, nothing happens. On
        /// phones, repeated requests for the same call are collapsed while one is still queued.
        /// </summary>
        public void NavigateToCallScreen(CallDisplayInfo info)
        {
            int? reservedCallKey = null;
            try
            {
                var navigationParameters = new NavigationParameters();
                navigationParameters.Add("callinfo", info);

                if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                {
                    if (IsRegionPresent(_regionManager, "DialpadIncallView"))
                    {
                        var exists = _regionManager.Regions["DialpadIncallView"].Views
                        .Any(v => v.GetType().Name == "MultiInCallScreenTablet");

                        if (!exists)
                        {
                            _regionManager.RegisterViewWithRegion("DialpadIncallView", "MultiInCallScreenTablet");
                        }

                        _regionManager.RequestNavigate("MasterDetailView", "DialPadTablet");
                        Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            _regionManager.RequestNavigate("DialpadIncallView", "MultiInCallScreenTablet", navigationParameters);
                        });
                    }
                }
                else
                {
                    // callKey is the first entry of callId. A null info, a null callId or an empty
                    // callId all yield 0, so those requests share a single key.
                    int callKey = info?.callId?.FirstOrDefault() ?? 0;
                    lock (_pendingCallNavigateLock)
                    {
                        // Example: two requests for callId [7] that arrive before the dispatcher
                        // runs. The first adds 7 and queues a navigation; the second finds 7
                        // already present, logs the duplicate and returns.
                        if (!_pendingCallNavigates.Add(callKey))
                        {
                            _nativelogger.LogInfo($"NavigateToCallScreen: duplicate suppressed for callId={callKey}");
                            return;
                        }
                        // Recording the reserved key lets the catch block release it if anything
                        // throws before the dispatch.
                        reservedCallKey = callKey;
                    }
                    _nativelogger.LogInfo("NavigateToCallScreen: mobile path entered");
                    CloseMobileDrawer();

                    var mainViewRegion = _regionManager.Regions["MainView"];

                    var exists = mainViewRegion.Views.Any(v => v.GetType().Name == "MultiInCallScreen");
                    if (!exists)
                    {
                        _nativelogger.LogInfo("NavigateToCallScreen: registering MultiInCallScreen view");
                        _regionManager.RegisterViewWithRegion("MainView", "MultiInCallScreen");
                    }
                    var currentView = mainViewRegion.ActiveViews.FirstOrDefault()?.GetType().Name ?? "null";
                    _nativelogger.LogInfo("NavigateToCallScreen: currentView=" + currentView);

                    // Both branches queue the same navigation with the new parameters; the current
                    // view only changes the log message.
                    if (currentView != "MultiInCallScreen")
                    {
                        _nativelogger.LogInfo("NavigateToCallScreen: requesting navigate to MultiInCallScreen");
                        Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            // The finally block releases the key whether or not RequestNavigate
                            // throws, so a later request for the same call is accepted again.
                            try { _regionManager.RequestNavigate("MainView", "MultiInCallScreen", navigationParameters); }
                            finally { lock (_pendingCallNavigateLock) { _pendingCallNavigates.Remove(callKey); } }
                        });
                    }
                    else
                    {
                        _nativelogger.LogInfo("NavigateToCallScreen: already on MultiInCallScreen, refreshing navigation context");
                        Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            try { _regionManager.RequestNavigate("MainView", "MultiInCallScreen", navigationParameters); }
                            finally { lock (_pendingCallNavigateLock) { _pendingCallNavigates.Remove(callKey); } }
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception thrown before the dispatch, for example a missing MainView region,
                // releases the reserved callKey so later requests for that call can proceed.
                if (reservedCallKey.HasValue)
                {
                    lock (_pendingCallNavigateLock) { _pendingCallNavigates.Remove(reservedCallKey.Value); }
                }
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Checks the regionManager argument it receives, not the _regionManager field.
        /// </summary>
        public bool IsRegionPresent(IRegionManager regionManager, string regionName)
        {
            return regionManager.Regions.ContainsRegionWithName(regionName);
        }

        /// <summary>
        /// Clears manualNavigate. On desktop it navigates synchronously without parameters. On
        /// phones it navigates only when MainView has an active view that is not MultiInCallScreen,
        /// so it does nothing when the region has no active view.
        /// </summary>
        public void NavigateToCallScreen()
        {

            try
            {
                manualNavigate = false;
                if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                {
                    if (IsRegionPresent(_regionManager, "DialpadIncallView"))
                    {
                        var exists = _regionManager.Regions["DialpadIncallView"].Views
                        .Any(v => v.GetType().Name == "MultiInCallScreenTablet");

                        if (!exists)
                        {
                            _regionManager.RegisterViewWithRegion("DialpadIncallView", "MultiInCallScreenTablet");
                        }


                        _regionManager.RequestNavigate("MasterDetailView", "DialPadTablet");
                        _regionManager.RequestNavigate("DialpadIncallView", "MultiInCallScreenTablet");
                    }
                }
                else
                {
                    CloseMobileDrawer();

                    var exists = _regionManager.Regions["MainView"].Views
                    .Any(v => v.GetType().Name == "MultiInCallScreen");

                    if (!exists)
                    {
                        _regionManager.RegisterViewWithRegion("MainView", "MultiInCallScreen");
                    }

                    var currentView = _regionManager.Regions["MainView"].ActiveViews.FirstOrDefault();

                    if (currentView != null && currentView.GetType().Name != "MultiInCallScreen")
                    {
                        _nativelogger.LogInfo("Navigate to MultiInCallScreen ");
                        _regionManager.RequestNavigate("MainView", "MultiInCallScreen");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }





    }
}
