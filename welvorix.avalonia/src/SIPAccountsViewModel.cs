/*
 * View model for the account settings screen. It loads SIP and XMPP profiles from the settings
 * service into DynamicData source caches, which feed the read-only collections the view binds to.
 * After each reload it overlays live registration and XMPP connection state taken from
 * IRegistrationControl. Commands cover tapping, creating, editing, enabling, deleting and choosing
 * the default account, plus the incoming-calls push mode preference. The lists are rebuilt on
 * construction, on every navigation to the view and on registration events. Desktop operating
 * systems are routed to the tablet views in "SettingsDetailView", and other platforms to
 * "MasterDetailView".
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;

namespace welvorix.avalonia
{
    /// <summary>
    /// Every list refresh follows the same pattern: clear the cache, refill it from the settings
    /// service, then re-apply the runtime states. Those states live only on the in-memory profile
    /// objects, so a refill wipes them until the sync runs again.
    /// </summary>
    public class SIPAccountsViewModel : ViewModelBase
    {
        private ISettingsService _settingsService;
        private IStringResource _stringResource;
        private IRegistrationControl _regControl;
        private IEventAggregator _ea;
        private IDialogService _dialogService;
        private IPlatformNavigation _platformNavigation;
        ILogger<SIPAccountsViewModel> _log;
        IAppConfiguration _appConfig;
        private IRegionManager _regionManager;

        /// <summary>
        /// Filled by the Bind call in the constructor and kept in step with _sourceCache, so it
        /// must not be modified directly.
        /// </summary>
        private readonly ReadOnlyObservableCollection<Profile> _sipProfiles;

        public ReadOnlyObservableCollection<Profile> SIPProfiles
        {
            get { return _sipProfiles; }
        }

        /// <summary>
        /// Filled by the Bind call in the constructor and kept in step with _xmppSourceCache.
        /// </summary>
        private readonly ReadOnlyObservableCollection<XmppProfile> _xmppProfiles;

        public ReadOnlyObservableCollection<XmppProfile> XmppProfiles
        {
            get { return _xmppProfiles; }
        }

        public DelegateCommand NavigateToIncomingCallsCommand { get; private set; }

        // Navigation commands
        public DelegateCommand<Profile> EditSIPAccountCommand {  get; private set; }
        /// <summary>
        /// Press and release together form the tap detection for a SIP list item; release opens the
        /// detail view only when the hold was short.
        /// </summary>
        public DelegateCommand<object> AccountPressedCommand {  get; private set; }
        public DelegateCommand<object> AccountReleasedCommand { get; private set; }
        public DelegateCommand<Profile> DeleteSIPAccountCommand { get; private set; }
        public DelegateCommand<Profile> ShowDeleteSIPCommand { get; private set; }
        public DelegateCommand NavigateBackToAccountsCommand { get; private set; }
        public DelegateCommand NavigateBackToSIPAccountsCommand { get; private set; }

        public DelegateCommand NewSIPAccountCommand { get; private set; }
        public DelegateCommand<Profile> AccountEnabledCommand { get; private set; }

        public DelegateCommand<Profile> SaveProfilesCommand { get; private set; }

        /// <summary>
        /// This is the same instance as DefaultSIPAccountCommand, so selecting a list item makes
        /// that profile the default account.
        /// </summary>
        public DelegateCommand<Profile> SelectedCommand {  get; private set; }

        public DelegateCommand<Profile> DefaultSIPAccountCommand { get; private set; }

        public DelegateCommand SavePreferencesCommand { get; set; }
        public DelegateCommand<string> PushModeChangedCommand { get; set; }

        // XMPP commands
        public DelegateCommand<XmppProfile> EditXmppAccountCommand { get; private set; }
        public DelegateCommand<XmppProfile> XmppAccountEnabledCommand { get; private set; }
        public DelegateCommand NewXmppAccountCommand { get; private set; }
        public DelegateCommand<object> XmppAccountPressedCommand { get; private set; }
        public DelegateCommand<object> XmppAccountReleasedCommand { get; private set; }

        public Preferences? UserPreferences
        {
            get { return _userPreferences; }
            set { SetProperty(ref _userPreferences, value); }
        }

        /// <summary>
        /// Both caches are keyed by Id, so adding a profile with an existing Id replaces the entry
        /// instead of duplicating it.
        /// </summary>
        private SourceCache<Profile, int> _sourceCache = new SourceCache<Profile, int>(x => x.Id);
        private SourceCache<XmppProfile, int> _xmppSourceCache = new SourceCache<XmppProfile, int>(x => x.Id);
        /// <summary>
        /// Each of these three strings is used as a string-resource key, as the fallback label and
        /// as the value stored in incomingCallsMode.
        /// </summary>
        public const string Off = "Off";
        public const string Push = "Push";
        public const string RunInBackground = "RunInBackground";

        public ObservableCollection<PushMode> PushModes { get; set; } = new();

        private Preferences? _userPreferences;
        private PushMode? _selectedPushMode;
        /// <summary>
        /// Counts 200 ms ticks between an item press and its release; the value is read in
        /// AccountReleased.
        /// </summary>
        private System.Threading.Timer? _itemtimer;
        private int _itemTimedCnt;
        /// <summary>
        /// This flag is static, so it is shared by all instances and limits the
        /// RegStateNotification subscription to the first instance created in the process.
        /// </summary>
        private static bool registeredStatusHandler;
        private Config _config;
        private bool _isXmppEnabled;

        public SIPAccountsViewModel(IStringResource stringResource, ISettingsService settingsService, ISaveAllProfilesCommands saveProfilesCommands,
            IDeleteProfileCommands deleteProfileCommands, IRegistrationControl regControl, IEventAggregator ea, IRegionManager regionManager,
            IPlatformNavigation platformNavigation, IDialogService dialogService, ILogger<SIPAccountsViewModel> log)
        {
            _stringResource = stringResource;
            _settingsService = settingsService;
            _appConfig = settingsService.AppConfig();
            _regControl = regControl;
            _platformNavigation = platformNavigation;
            _dialogService = dialogService;
            _ea = ea;
            _regionManager = regionManager;
            _log = log;

            Config = _settingsService.Config.FirstOrDefault();
            // XMPP is shown when the config enables it or when the app is not a SessionCloud
            // build. For example, with no config and SessionCloud() false, the value is true.
            IsXmppEnabled = (Config?.xmppEnabled ?? false) || !_appConfig.SessionCloud();

            UserPreferences = _settingsService.UserPreferences.FirstOrDefault();

            DefaultSIPAccountCommand = new DelegateCommand<Profile>(SetSIPAccountActive);
            SelectedCommand = DefaultSIPAccountCommand;

            AccountPressedCommand = new DelegateCommand<object>(AccountPressed);
            AccountReleasedCommand = new DelegateCommand<object>(AccountReleased);
            NewSIPAccountCommand = new DelegateCommand(NewSIPAccount);

            EditSIPAccountCommand = new DelegateCommand<Profile>(EditSIPAccount);
            DeleteSIPAccountCommand = new DelegateCommand<Profile>(DeleteSIPAccount);
            ShowDeleteSIPCommand = new DelegateCommand<Profile>(ShowDeleteSIPAccount);
            AccountEnabledCommand = new DelegateCommand<Profile>(AccountEnabled);

            NavigateToIncomingCallsCommand = new DelegateCommand(NavigateToIncomingCalls);
            SavePreferencesCommand = new DelegateCommand(SavePreferences);
            PushModeChangedCommand = new DelegateCommand<string>(ChangePushMode);

            // XMPP commands
            EditXmppAccountCommand = new DelegateCommand<XmppProfile>(EditXmppAccount);
            XmppAccountEnabledCommand = new DelegateCommand<XmppProfile>(XmppAccountEnabled);
            NewXmppAccountCommand = new DelegateCommand(NewXmppAccount);
            XmppAccountPressedCommand = new DelegateCommand<object>(XmppAccountPressed);
            XmppAccountReleasedCommand = new DelegateCommand<object>(XmppAccountReleased);

            // populate observable collections that the view will see from
            // settings (database) noting that these observable collections will
            // change in real time as the source cache is updated.
            _sourceCache.Connect()
                .Bind(out _sipProfiles, resetThreshold: 25, useReplaceForUpdates: true, adaptor: null)
                .Subscribe();

            // The cache is empty at this point, so clearing it only mirrors the reload pattern
            // used elsewhere.
            _sourceCache.Clear();

            _sourceCache.AddOrUpdate(settingsService.SIPAccounts);

            _xmppSourceCache.Connect()
                .Bind(out _xmppProfiles, resetThreshold: 25, useReplaceForUpdates: true, adaptor: null)
                .Subscribe();

            _xmppSourceCache.Clear();
            _xmppSourceCache.AddOrUpdate(settingsService.XmppProfiles);

            // The sync must run after the caches are filled, because it walks the bound
            // collections and writes states onto the profiles found there.
            SyncRegStates();
            SyncXmppConnectedStates();

            NavigateBackToAccountsCommand = new DelegateCommand(NavigateBackToAccounts);
            NavigateBackToSIPAccountsCommand = new DelegateCommand(NavigateBackToSIPAccountsList);
            SaveProfilesCommand = new DelegateCommand<Profile>(SaveProfiles);

            // register with the singleton so we can externally invoke SaveProfilesCommand
            saveProfilesCommands.SaveProfilesCommand.RegisterCommand(SaveProfilesCommand);
            // With the delete command registered on the shared composite, code outside this view
            // can trigger DeleteSIPAccount.
            deleteProfileCommands.DeleteProfileCommand.RegisterCommand(DeleteSIPAccountCommand);

            // subscribe to announcements that involve updating userprofile or the reg state of any profile
            _ = ea.GetEvent<SetDefautAccountEvent>().Subscribe(SetSIPAccountActive, ThreadOption.UIThread);

            // register for profile state updates here, once
            if (!registeredStatusHandler)
            {
                // Later instances never receive this event; they pick up registration states
                // through SyncRegStates in the constructor and in OnNavigatedTo.
                _ = ea.GetEvent<RegStateNotification>().Subscribe(UpdateRegStatus, ThreadOption.UIThread);
                registeredStatusHandler = true;
            }

            // subscribe to XMPP connection state changes
            _ = ea.GetEvent<XmppConnectionStateEvent>().Subscribe(OnXmppConnectionStateChanged, ThreadOption.UIThread);

            // A published DeleteProfileEvent runs the same deletion and navigation as the
            // registered command.
            _ = ea.GetEvent<DeleteProfileEvent>().Subscribe(DeleteSIPAccount, ThreadOption.UIThread);

            Title = stringResource.GetString("SIPAccounts") ?? "SIP Accounts";

            PushModes = new ObservableCollection<PushMode>();
            PushModes.Add(new PushMode(_stringResource.GetString(Off) ?? Off, Off));
            PushModes.Add(new PushMode(_stringResource.GetString(Push) ?? Push, Push));
            PushModes.Add(new PushMode(_stringResource.GetString(RunInBackground) ?? RunInBackground, RunInBackground));
            // An empty stored mode defaults to Push. First throws if the stored mode is not one of
            // the three PushModes values.
            if (UserPreferences.incomingCallsMode == "")
                UserPreferences.incomingCallsMode = Push;
            SelectedPushMode = PushModes.First(i => i.Mode == UserPreferences.incomingCallsMode);
        }

        public PushMode? SelectedPushMode
        {
            get { return _selectedPushMode; }
            set { SetProperty(ref _selectedPushMode, value); }
        }

        private void SavePreferences()
        {
            // The mode is taken from SelectedPushMode, which overwrites any value stored earlier
            // by ChangePushMode. After saving, the user is sent back to SettingsScreen.
            UserPreferences.incomingCallsMode = SelectedPushMode.Mode;
            _settingsService.UpdatePreferences(UserPreferences);
            var parameters = new NavigationParameters();
            parameters.Add("viewtype", "SettingsScreen");
            _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", parameters);
        }

        private void ChangePushMode(string mode)
        {
            // This only changes the in-memory preferences; nothing is persisted until
            // SavePreferences runs.
            UserPreferences.incomingCallsMode = mode;
        }

        private void AccountPressed(object profile)
        {
            // If another thread holds the lock, the press is ignored and the previous timer and
            // count are left as they are.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _itemTimedCnt = 0;
                    StopItemTimer();
                    // The first tick comes after 1 ms and then every 200 ms, so the count reaches
                    // 2 about 201 ms after the press.
                    _itemtimer = new System.Threading.Timer(MobileSIPAccountTimerCallback, null, 1, 200);
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        private void AccountReleased(object profile)
        {
            StopItemTimer();
            // A short tap opens the detail view and a longer hold does not. For example, a release
            // at 150 ms sees a count of 1 and navigates, while a release at 450 ms sees a count of
            // 3 and does nothing.
            if (_itemTimedCnt < 2 && profile != null)
            {
                _platformNavigation.NavigateToSIPDetail((Profile)profile);
            }
        }

        private void NavigateToIncomingCalls()
        {
            NavigationParameters parameters = new NavigationParameters();
            // On platforms other than iOS and Android this command does nothing.
            if(OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
            {
                _regionManager.RequestNavigate("MasterDetailView", "IncomingCallOptions", parameters);
            }
        }

        public void StopItemTimer()
        {
            // If the lock is already held, the timer is neither disposed nor cleared.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _itemtimer?.Dispose();
                    _itemtimer = null;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        private void MobileSIPAccountTimerCallback(Object state)
        {
            _itemTimedCnt++;
        }

        /// <summary>
        /// The profile and state in the payload are only logged. The whole SIP list is reloaded and
        /// every state is re-applied from DisplayState.
        /// </summary>
        private void UpdateRegStatus(UpdateReg re)
        {
            _log.LogInformation("update to reg status  Profile: " + re._profile.ToString() + " status: " + re._state.ToString());
            _sourceCache.Clear();               // clear accounts collection bind
            _sourceCache.AddOrUpdate(_settingsService.SIPAccounts);
            SyncRegStates();
        }

        /// <summary>
        /// Profiles are matched to DisplayState by ProfileId, not by the cache key Id. A profile
        /// with no matching entry keeps whatever RegState it already had.
        /// </summary>
        private void SyncRegStates()
        {
            var states = _regControl?.DisplayState;
            if (states == null) return;

            foreach (var profile in SIPProfiles)
            {
                var info = states.FirstOrDefault(x => x.profileId == profile.ProfileId);
                if (info != null)
                    profile.RegState = info.state;
            }
        }

        /// <summary>
        /// Every profile is written, so an Id missing from the connected set is marked
        /// disconnected. A null set leaves all flags untouched.
        /// </summary>
        private void SyncXmppConnectedStates()
        {
            var connected = _regControl?.ConnectedXmppProfileIds;
            if (connected == null) return;

            foreach (var profile in XmppProfiles)
            {
                profile.Connected = connected.Contains(profile.Id);
            }
        }

        private void OnXmppConnectionStateChanged(XmppConnectionInfo info)
        {
            // An event for a profile that is not in the list is ignored.
            var profile = XmppProfiles.FirstOrDefault(p => p.Id == info.ProfileId);
            if (profile != null)
            {
                profile.Connected = info.Connected;
            }
        }

        /// <summary>
        /// Passes a non-null profile on to EditSIPAccountCommand, which navigates to the SIP detail
        /// view.
        /// </summary>
        private void OnItemSelected(Profile profile)
        {
            try
            {
                if (profile != null)
                {
                    EditSIPAccountCommand.Execute(profile);
                }
            }
            catch (Exception ex)
            {
            }
        }

       /// <summary>
       /// Update the default account for a profile
       /// </summary>
       /// <param name="p"></param>
       /// 
        private void SetSIPAccountActive(Profile p)
        {
            try
            {
                if (p != null)
                {
                    // The earlier value is kept so that RefreshAccountInfo is published only when
                    // the default actually changes.
                    var wasactive = p.active;
                    // update all profiles so that only this one is active
                    foreach (Profile profile in SIPProfiles)
                    {
                        // Each profile is persisted, including those whose flag did not change, so
                        // exactly one stored profile ends up active.
                        profile.active = profile.ProfileId == p.ProfileId;
                        _settingsService.UpdateSIPAccount(profile);
                    }

                    // sync ui
                    _sourceCache.Clear();               // clear profiles collection bind
                    // The list is reloaded from settings so the bound items show the new active
                    // flags, and SyncRegStates then restores the registration states that the
                    // reload removed.
                    _sourceCache.AddOrUpdate(_settingsService.SIPAccounts);
                    SyncRegStates();

                    AccountInfo? info = _regControl?.DisplayState?.FirstOrDefault(x => x.profileId == p.ProfileId);
                    if (info != null)
                    {
                        // The event carries the current state of the new default. If this instance
                        // holds the RegStateNotification subscription, UpdateRegStatus reloads the
                        // list once more.
                        UpdateReg re = new UpdateReg(info.state, p.ProfileId, -1);
                        _ea.GetEvent<RegStateNotification>().Publish(re);
                        _ea.GetEvent<DefaultProfileEvent>().Publish(info);
                    }
                    if (!wasactive)
                    {
                        _ea.GetEvent<RefreshAccountInfo>().Publish();
                    }      
                }
            }
            catch (Exception ex)
            {

            }
        }

        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }
        }

        public bool IsXmppEnabled
        {
            get { return _isXmppEnabled; }
            set { SetProperty(ref _isXmppEnabled, value); }
        }

        private string? _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private void SaveProfiles(Profile p)
        {
            try
            {
                _log.LogInformation("Saving profile" + p.ProfileId.ToString());
                // The true argument is passed through to the registration control unchanged. An
                // exception is only logged with its stack trace, so the caller gets no failure
                // signal.
                _regControl.SaveProfiles(p, true);
            }
            catch (Exception ex)
            {
                _log.LogInformation(ex.StackTrace);
            }
        }

        private void SendAccountEnabledNotification(Profile p)
        {
            _regControl.SendAccountEnabledNotification(p);
        }

        private void SendAccountDisabledNotification(Profile p)
        {
            _regControl.SendAccountDisabledNotification(p);
        }

        private System.Threading.Timer? _xmppItemTimer;
        private int _xmppItemTimedCnt;

        public event EventHandler? ClosePopup;

        /// <summary>
        /// Builds a pre-filled XMPP profile and opens the detail view in new-profile mode.
        /// </summary>
        private void NewXmppAccount()
        {
            var blank = new XmppProfile();
            var config = _settingsService.Config?.FirstOrDefault();
            // A configured XMPP domain fills both Domain and Server. Otherwise the connection
            // settings are copied from the first stored profile that has a domain; if there is
            // none, the blank defaults stay.
            if (config != null && !string.IsNullOrEmpty(config.xmppDomain))
            {
                blank.Domain = config.xmppDomain;
                blank.Server = config.xmppDomain;
            }
            else
            {
                var template = _settingsService.XmppProfiles.FirstOrDefault(p => !string.IsNullOrEmpty(p.Domain));
                if (template != null)
                {
                    blank.Domain = template.Domain;
                    blank.Server = template.Server;
                    blank.Port = template.Port;
                    blank.UseTLS = template.UseTLS;
                    blank.VerifyCert = template.VerifyCert;
                }
            }

            var parameters = new NavigationParameters();
            parameters.Add("NewProfile", true);
            parameters.Add("xmppprofile", blank);
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "XmppDetailTablet", parameters);
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "XmppDetail", parameters);
            }
        }

        private void DeleteSIPAccount(Profile p)
        {
            // After the delete, the view navigates back to the SIP account list for the current
            // platform, whether the call came from the command or from DeleteProfileEvent.
            _regControl.DeleteSIPAccount(p);

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "SIPAccountsTablet");
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts");
            }
        }

        private void InitNewSIPAccount(Profile p)
        {
            _regControl.InitNewSIPAccount(p);
        }

        private void AccountEnabled(Profile p)
        {
            SaveProfiles(p);
        }

        private void EditSIPAccount(Profile p)
        {
            if (p != null)
                _platformNavigation.NavigateToSIPDetail(p);
        }

        private void ShowDeleteSIPAccount(Profile p)
        {
            // Desktop shows the confirmation as a dialog and ignores its result. Mobile publishes
            // DeleteAccountEvent and leaves the confirmation to whichever subscriber handles it.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                // Use an inline dialog on desktop instead of switching views
                var parameters = new DialogParameters
                {
                    { "WindowName", "SmallWindow" },
                    { "profile", p }
                };

                _dialogService.ShowDialog("DeleteSIPAccount", parameters, r => { });
            }
            else
            {
                // Mobile: use PubSub to hit the delete command
                _ea.GetEvent<DeleteAccountEvent>().Publish(p);
            }
        }

        // Prism view navigation

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Reloads everything each time the view is shown, so changes made in the detail views or
        /// elsewhere appear on return.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // update ourselves
            _sourceCache.Clear();               // clear sip accounts
            _sourceCache.AddOrUpdate(_settingsService.SIPAccounts);

            _xmppSourceCache.Clear();           // clear xmpp accounts
            var xmppFromSettings = _settingsService.XmppProfiles;
            foreach (var p in xmppFromSettings)
                Console.WriteLine($"[XMPP-LIST] Id={p.Id}, AccountName='{p.AccountName}', Jid='{p.Jid}', DisplayLabel='{p.DisplayLabel}', Domain='{p.Domain}', Server='{p.Server}', Enabled={p.AccountEnabled}");
            // The settings list is read once and the same sequence is used for both the logging
            // and the cache, so both see the same profiles.
            _xmppSourceCache.AddOrUpdate(xmppFromSettings);

            SyncRegStates();
            SyncXmppConnectedStates();

            Config = _settingsService.Config.FirstOrDefault();
            // The XMPP visibility rule is re-evaluated here with the same logic as the
            // constructor, in case the config changed while the view was away.
            IsXmppEnabled = (Config?.xmppEnabled ?? false) || !_appConfig.SessionCloud();
        }

        private void EditXmppAccount(XmppProfile p)
        {
            if (p != null)
                _platformNavigation.NavigateToXmppDetail(p);
        }

        private void XmppAccountEnabled(XmppProfile p)
        {
            // The toggled state is persisted before the registration control is told, so the
            // control works with the stored profile.
            _settingsService.UpdateXmppProfile(p);
            _regControl.XmppProfileToggled(p);
        }

        private void XmppAccountPressed(object profile)
        {
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _xmppItemTimedCnt = 0;
                    // Unlike AccountPressed, the old XMPP timer is disposed directly here instead
                    // of through StopItemTimer.
                    _xmppItemTimer?.Dispose();
                    _xmppItemTimer = new System.Threading.Timer(XmppTimerCallback, null, 1, 200);
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        private void XmppAccountReleased(object profile)
        {
            _xmppItemTimer?.Dispose();
            _xmppItemTimer = null;
            // Uses the same short-tap rule as SIP items: a release before the second 200 ms tick
            // opens the XMPP detail view.
            if (_xmppItemTimedCnt < 2 && profile != null)
            {
                _platformNavigation.NavigateToXmppDetail((XmppProfile)profile);
            }
        }

        private void XmppTimerCallback(Object state)
        {
            _xmppItemTimedCnt++;
        }

        private void NewSIPAccount()
        {
            Profile? p = null;
            bool sessionCloud = _appConfig.SessionCloud();
            var config = _settingsService.Config.FirstOrDefault();
            string? sct = _appConfig.SessionCloudType();
            // For SessionCloud and Whitelabel builds, the new profile is copied from the first
            // brand profile. If there are no brand profiles, p stays null.
            if( sessionCloud && 
                ( sct == "SessionCloud" || sct == "Whitelabel"))
            {
                if (config != null && config.brandProfile.Count() > 0)
                {
                    p = new Profile(config.brandProfile.First());
                }
            }
            else
                p = new Profile();

            // For mobile on SessionCloud (unbranded) - do not allow new SIP accounts creation 
            var parameters = new NavigationParameters();
            // Navigation happens only when brand profiles exist or the build is not SessionCloud.
            // For example, a SessionCloud build with no config or no brand profiles never opens
            // the detail view.
            if ((config != null && config.brandProfile.Count() != 0) || !sessionCloud)
            {
                parameters.Add("NewProfile", true);
                parameters.Add("profile", p);
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    _regionManager.RequestNavigate("SettingsDetailView", "SIPDetailTablet", parameters);
                }
                else
                {
                    _regionManager.RequestNavigate("MasterDetailView", "SIPDetail", parameters);
                }
            }
        }

        private void NavigateBackToAccounts() 
        {
            NavigationParameters parameters = new NavigationParameters();
            // Desktop returns to the tablet settings screen and other platforms to the phone
            // screen, both in MasterDetailView with a matching viewtype.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                parameters.Add("viewtype", "SettingsScreenTablet");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet", parameters);
            }
            else
            {
                parameters.Add("viewtype", "SettingsScreen");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", parameters);
            }
        }

        private void NavigateBackToSIPAccountsList()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("viewtype", "SIPAccounts");
            // Unlike the other navigations, this one always targets the phone SIPAccounts view,
            // whatever the platform.
            _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts", parameters);
        }
    }
}
