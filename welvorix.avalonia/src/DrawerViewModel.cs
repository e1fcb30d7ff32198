/*
 * Backs a navigation drawer. It holds the drawer's open state, the active SIP and XMPP profiles,
 * and the account lists read from the settings service and registration control. The constructor
 * wires commands, subscribes to event-aggregator events on the UI thread, then loads data once.
 * Refresh and display-state events re-run LoadData, which swaps in new collections rather than
 * editing the old ones. On Android and iOS, opening the drawer can swap the master-detail region's
 * view and closing it restores the view through _stashedActiveView. Selecting a SIP account saves
 * the active flag on every SIP profile and publishes events so listeners, including this class,
 * reload.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class DrawerViewModel : BindableBase
{
    private readonly ISettingsService _settingsService;
    private readonly IRegistrationControl _registrationControl;
    private readonly IEventAggregator _ea;
    private readonly IRegionManager _regionManager;

    public DrawerViewModel(
        ISettingsService settingsService,
        IRegistrationControl registrationControl,
        IEventAggregator ea,
        IRegionManager regionManager)
    {
        _settingsService = settingsService;
        _registrationControl = registrationControl;
        _ea = ea;
        _regionManager = regionManager;

        OpenPresenceScreenCommand = new DelegateCommand(OpenPresenceScreen);
        NavigateToSettingsCommand = new DelegateCommand(NavigateToSettings);
        NavigateToAccountsCommand = new DelegateCommand(NavigateToAccounts);
        ExitCommand = new DelegateCommand(Exit);
        CloseDrawerCommand = new DelegateCommand(() => { IsDrawerOpen = false; });
        SelectSipAccountCommand = new DelegateCommand<AccountInfo>(SelectSipAccount);
        SelectXmppAccountCommand = new DelegateCommand<XmppProfile>(SelectXmppAccount);
        SelectUnifiedAccountCommand = new DelegateCommand<UnifiedAccountItem>(SelectUnifiedAccount);

        // UIThread delivery makes every handler below change bound properties and collections on
        // the UI thread, whichever thread published the event.
        _ea.GetEvent<ToggleDrawerEvent>().Subscribe(ToggleDrawer, ThreadOption.UIThread);
        _ea.GetEvent<CloseDrawerEvent>().Subscribe(CloseDrawer, ThreadOption.UIThread);
        _ea.GetEvent<PresenceChangedEvent>().Subscribe(OnPresenceChanged, ThreadOption.UIThread);
        _ea.GetEvent<RefreshAccountInfo>().Subscribe(RefreshAccounts, ThreadOption.UIThread);
        _ea.GetEvent<DisplayStateEvent>().Subscribe(OnDisplayState, ThreadOption.UIThread);
        _ea.GetEvent<XmppConnectionStateEvent>().Subscribe(OnXmppConnectionStateChanged, ThreadOption.UIThread);

        // Runs after the subscriptions. A failure inside is swallowed, so the drawer can start
        // with empty collections and false flags.
        LoadData();
    }

    private bool _isDrawerOpen;

    public bool IsDrawerOpen
    {
        get => _isDrawerOpen;
        set
        {
            // SetProperty returns true only on a real change, so the handoff runs once per open or
            // close. Setting false while already closed does nothing.
            if (SetProperty(ref _isDrawerOpen, value))
            {
                HandleWebViewMasterDetailHandoff(value);
            }
        }
    }

    /// <summary>
    /// Mobile-only workaround: when the drawer opens while the active master-detail
    /// view is the tab screen, navigate to the dial pad view so the WebView-based
    /// tab screen is not hidden behind the open drawer.
    /// On drawer close, restore the previous view.
    /// </summary>
    private void HandleWebViewMasterDetailHandoff(bool drawerOpening)
    {
        // Desktop platforms return here, so the stash is never set there and closing never
        // navigates.
        if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
        {
            return;
        }

        try
        {
            // If the region is not registered yet, nothing is stashed and no navigation is
            // requested.
            if (!_regionManager.Regions.ContainsRegionWithName("MasterDetailView"))
            {
                return;
            }

            var region = _regionManager.Regions["MasterDetailView"];

            if (drawerOpening)
            {
                // Only the first active view is checked, matched by runtime type name. Example:
                // active CustomTabScreenTablet stashes that name and navigates to DialPadTablet,
                // and the next close navigates back to "CustomTabScreenTablet". Any other view
                // stashes nothing, so its close is a no-op.
                var activeView = region.ActiveViews?.FirstOrDefault();
                var activeName = activeView?.GetType().Name;
                if (activeName == "CustomTabScreen")
                {
                    _stashedActiveView = "CustomTabScreen";
                    _regionManager.RequestNavigate("MasterDetailView", "DialPad");
                }
                else if (activeName == "CustomTabScreenTablet")
                {
                    _stashedActiveView = "CustomTabScreenTablet";
                    _regionManager.RequestNavigate("MasterDetailView", "DialPadTablet");
                }
            }
            else if (_stashedActiveView is not null)
            {
                // The stash is cleared before navigating, so a later close without a new stash
                // does not navigate again.
                var restore = _stashedActiveView;
                _stashedActiveView = null;
                _regionManager.RequestNavigate("MasterDetailView", restore);
            }
        }
        catch
        {
            // Any failure drops the stash, so a later close will not try to restore a view.
            _stashedActiveView = null;
        }
    }

    private string? _stashedActiveView;

    /// <summary>
    /// The exit entry is hidden on iOS and shown on every other platform.
    /// </summary>
    public bool ShowExitButton => !OperatingSystem.IsIOS();

    private bool _isImPresenceEnabled;
    public bool IsImPresenceEnabled
    {
        get => _isImPresenceEnabled;
        set => SetProperty(ref _isImPresenceEnabled, value);
    }

    private PresenceState _ownPresenceState;
    public PresenceState OwnPresenceState
    {
        get => _ownPresenceState;
        set => SetProperty(ref _ownPresenceState, value);
    }

    private Profile? _activeProfile;
    public Profile? ActiveProfile
    {
        get => _activeProfile;
        set => SetProperty(ref _activeProfile, value);
    }

    private int _activeProfileId;
    public int ActiveProfileId
    {
        get => _activeProfileId;
        set => SetProperty(ref _activeProfileId, value);
    }

    private int _activeXmppProfileId;
    public int ActiveXmppProfileId
    {
        get => _activeXmppProfileId;
        set => SetProperty(ref _activeXmppProfileId, value);
    }

    private ObservableCollection<AccountInfo> _displayAccountInfo = new();
    public ObservableCollection<AccountInfo> DisplayAccountInfo
    {
        get => _displayAccountInfo;
        set => SetProperty(ref _displayAccountInfo, value);
    }

    private ObservableCollection<XmppProfile> _xmppProfiles = new();
    public ObservableCollection<XmppProfile> XmppProfiles
    {
        get => _xmppProfiles;
        set => SetProperty(ref _xmppProfiles, value);
    }

    private ObservableCollection<UnifiedAccountItem> _unifiedAccounts = new();
    public ObservableCollection<UnifiedAccountItem> UnifiedAccounts
    {
        get => _unifiedAccounts;
        set => SetProperty(ref _unifiedAccounts, value);
    }

    private ObservableCollection<XmppProfile> _xmppAccounts = new();
    public ObservableCollection<XmppProfile> XmppAccounts
    {
        get => _xmppAccounts;
        set => SetProperty(ref _xmppAccounts, value);
    }

    private bool _hasXmppAccounts;
    public bool HasXmppAccounts
    {
        get => _hasXmppAccounts;
        set => SetProperty(ref _hasXmppAccounts, value);
    }

    public DelegateCommand OpenPresenceScreenCommand { get; }
    public DelegateCommand NavigateToSettingsCommand { get; }
    public DelegateCommand NavigateToAccountsCommand { get; }
    public DelegateCommand ExitCommand { get; }
    public DelegateCommand CloseDrawerCommand { get; }
    public DelegateCommand<AccountInfo> SelectSipAccountCommand { get; }
    public DelegateCommand<XmppProfile> SelectXmppAccountCommand { get; }
    public DelegateCommand<UnifiedAccountItem> SelectUnifiedAccountCommand { get; }

    private void LoadData()
    {
        try
        {
            // A null active profile leaves ActiveProfile and ActiveProfileId at their previous
            // values instead of clearing them.
            var activeProfile = _settingsService.ActiveProfile();
            if (activeProfile is not null)
            {
                ActiveProfile = activeProfile;
                ActiveProfileId = activeProfile.ProfileId;
            }

            // With no display state, the previous DisplayAccountInfo collection is kept.
            var accountInfo = _registrationControl.DisplayState;
            if (accountInfo is not null)
            {
                DisplayAccountInfo = new ObservableCollection<AccountInfo>(accountInfo);
            }

            // Only enabled XMPP profiles are listed. If none is marked Active, ActiveXmppProfileId
            // keeps its earlier value.
            var xmppProfiles = _settingsService.XmppProfiles.Where(p => p.AccountEnabled).ToList();
            XmppProfiles = new ObservableCollection<XmppProfile>(xmppProfiles);
            var activeXmpp = xmppProfiles.FirstOrDefault(p => p.Active);
            if (activeXmpp is not null)
            {
                ActiveXmppProfileId = activeXmpp.Id;
            }

            var config = _settingsService.Config?.FirstOrDefault();
            // Only the first config entry counts. Either flag turns presence on, and a missing
            // config gives false.
            IsImPresenceEnabled = config?.xmppEnabled == true || (config?.imPresenceEnabled ?? false);
            var connectedXmppProfileIds = _registrationControl.ConnectedXmppProfileIds;
            // XmppAccounts and HasXmppAccounts are filled only when XMPP is enabled. Otherwise
            // both are reset, so the list empties when XMPP is switched off.
            if (config?.xmppEnabled == true)
            {
                var allXmpp = _settingsService.XmppProfiles.Where(p => p.AccountEnabled).ToList();
                foreach (var profile in allXmpp)
                {
                    // Connected comes from the registration control's current ids. Later changes
                    // arrive through OnXmppConnectionStateChanged.
                    profile.Connected = connectedXmppProfileIds.Contains(profile.Id);
                }
                XmppAccounts = new ObservableCollection<XmppProfile>(allXmpp);
                HasXmppAccounts = allXmpp.Count > 0;
            }
            else
            {
                XmppAccounts = new ObservableCollection<XmppProfile>();
                HasXmppAccounts = false;
            }

            // Reads the settings again itself, so the unified list follows the same config as the
            // code above.
            RebuildUnifiedAccounts();

            // A stored 0 counts as no saved state. Offline and Connecting are not restored either,
            // so for those OwnPresenceState keeps whatever it held.
            if (config is not null && config.lastPresenceState != 0)
            {
                var lastState = (PresenceState)config.lastPresenceState;
                if (lastState is not PresenceState.Offline and not PresenceState.Connecting)
                {
                    OwnPresenceState = lastState;
                }
            }
        }
        catch (Exception)
        {
            // Best-effort data loading
        }
    }

    /// <summary>
    /// Builds the account list used for messaging. SIP profiles with SMS enabled come first, in
    /// SIPAccounts order, then enabled XMPP profiles when XMPP is on. The list is built in a new
    /// collection and assigned once, so bindings see a single replacement.
    /// </summary>
    private void RebuildUnifiedAccounts()
    {
        var unified = new ObservableCollection<UnifiedAccountItem>();

        // Add SIP accounts that have SMS enabled
        foreach (var sipProfile in _settingsService.SIPAccounts)
        {
            if (sipProfile.EnableSipSMS)
            {
                // SipAccountInfo is null when no display-state entry has this profile id, or when
                // there is no display state.
                var accountInfo = _registrationControl.DisplayState?.FirstOrDefault(a => a.profileId == sipProfile.ProfileId);
                unified.Add(new UnifiedAccountItem
                {
                    AccountType = "SIP",
                    SipProfile = sipProfile,
                    SipAccountInfo = accountInfo
                });
            }
        }

        // Add XMPP accounts if XMPP is enabled
        var config = _settingsService.Config?.FirstOrDefault();
        if (config?.xmppEnabled == true)
        {
            foreach (var xmppProfile in _settingsService.XmppProfiles)
            {
                if (xmppProfile.AccountEnabled)
                {
                    unified.Add(new UnifiedAccountItem
                    {
                        AccountType = "XMPP",
                        XmppProfile = xmppProfile
                    });
                }
            }
        }

        UnifiedAccounts = unified;
    }

    private long _lastDrawerToggleTick;

    private void ToggleDrawer()
    {
        // Guard against doubled hamburger taps: a second toggle arriving right
        // after the first would immediately reverse it and look like the drawer
        // didn't open. Toggles within 350 ms of the previous one are ignored.
        var now = Environment.TickCount64;
        // Ignored toggles do not move the timestamp, so the 350 ms window counts from the last
        // accepted toggle. Example: toggles at ticks 1000, 1200 and 1400 open the drawer, skip the
        // second (200 < 350), then close it (400 ms after 1000).
        if (now - _lastDrawerToggleTick < 350)
        {
            return;
        }
        _lastDrawerToggleTick = now;
        IsDrawerOpen = !IsDrawerOpen;
    }

    private void CloseDrawer()
    {
        IsDrawerOpen = false;
    }

    private void OnPresenceChanged(PresenceState state)
    {
        OwnPresenceState = state;
    }

    private void RefreshAccounts()
    {
        LoadData();
    }

    private void OnDisplayState(AccountInfo info)
    {
        // The payload is not used; any display-state change reloads everything.
        LoadData();
    }

    private void OnXmppConnectionStateChanged(XmppConnectionInfo info)
    {
        // Only entries in XmppAccounts are updated. When XMPP is disabled that list is empty, and
        // an unknown profile id is ignored.
        var profile = XmppAccounts.FirstOrDefault(p => p.Id == info.ProfileId);
        if (profile is not null)
        {
            profile.Connected = info.Connected;
        }
    }

    private void SelectSipAccount(AccountInfo? info)
    {
        if (info is null)
        {
            return;
        }

        try
        {
            var profiles = _settingsService.SIPAccounts;
            foreach (var profile in profiles)
            {
                // Every SIP profile is saved with active set only on the matching id. If no id
                // matches, all of them end up inactive.
                profile.active = profile.ProfileId == info.profileId;
                _settingsService.UpdateSIPAccount(profile);
            }

            ActiveProfileId = info.profileId;
            // Re-read after the updates, so it reflects the active flags just saved.
            ActiveProfile = _settingsService.ActiveProfile();

            _ea.GetEvent<DefaultProfileEvent>().Publish(info);
            // This class also listens for RefreshAccountInfo, so publishing it triggers a full
            // LoadData here as well.
            _ea.GetEvent<RefreshAccountInfo>().Publish();
        }
        catch (Exception)
        {
            // Best-effort
        }
    }

    private void SelectXmppAccount(XmppProfile? xmppProfile)
    {
        if (xmppProfile is null)
        {
            return;
        }

        try
        {
            var profiles = _settingsService.XmppProfiles;
            foreach (var profile in profiles)
            {
                // XMPP active flags change only on the in-memory profiles. Nothing is saved and no
                // event is published.
                profile.Active = profile.Id == xmppProfile.Id;
            }

            ActiveXmppProfileId = xmppProfile.Id;
        }
        catch (Exception)
        {
            // Best-effort
        }
    }

    private void SelectUnifiedAccount(UnifiedAccountItem? item)
    {
    }

    private void OpenPresenceScreen()
    {
        // Closing first lets the mobile handoff restore any stashed view before the presence
        // screen event goes out.
        IsDrawerOpen = false;
        _ea.GetEvent<ShowPresenceScreenEvent>().Publish(true);
    }

    private void NavigateToSettings()
    {
        // On mobile, closing can queue navigation back to the stashed tab screen before this
        // request to the settings screen.
        IsDrawerOpen = false;
        _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen");
    }

    private void NavigateToAccounts()
    {
        IsDrawerOpen = false;
        _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts");
    }

    private void Exit()
    {
        // Exit is handed to the registration control rather than closing the app directly.
        _registrationControl.StartControlledShutdown();
    }
}
