/*
 * Backs the info bar. It tracks the active SIP account's registration state, voicemail flag and
 * count, in-call timer text, balance and the user's own presence, and exposes commands for
 * navigation, voicemail, presence and exit. The constructor stores the injected services, builds
 * the commands and subscribes handlers on the UI thread to event aggregator events. It also
 * restores the last saved presence from the first Config and copies the registration control's
 * display state into DisplayAccountInfo. Registration updates change the matching AccountInfo and
 * the active account, then republish RefreshAccountInfo, which this class also handles by
 * rebuilding DisplayAccountInfo. Presence changes go to the background service, every enabled XMPP
 * profile and PresenceChangedEvent, and are saved in Config.lastPresenceState, which the
 * constructor reads back on the next start.
 */
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;


namespace welvorix.avalonia
{
    public class InfoBarViewModel : ViewModelBase
    {

        #region Properties
        public DelegateCommand VoicemailCommand { get; private set; }
        public DelegateCommand SIPSelectCommand { get; private set; }
        public DelegateCommand NavigateToAccountsCommand { get; private set; }
        public DelegateCommand<string> NavigateToSettingsCommand { get; private set; }
        public DelegateCommand ExitCommand { get; private set;  }
        public DelegateCommand NavigateToVoicemailCommand { get; private set; }
        public DelegateCommand<AccountInfo> ActiveAccountChangedCommand { get; set; }
        public DelegateCommand BackToCallCommand { get; set; }

        public DelegateCommand<string> SetPresenceStatusCommand { get; private set; }
        public DelegateCommand ToggleDrawerCommand { get; private set; }

        /// <summary>
        /// The collection is replaced as a whole by RefreshAccountInfo and UpdateRegStatus rather
        /// than edited in place, so bindings get a new instance through SetProperty.
        /// </summary>
        private ObservableCollection<AccountInfo> _displayAccountInfo;
        public ObservableCollection<AccountInfo> DisplayAccountInfo
        {
            get => _displayAccountInfo;
            set
            {
                SetProperty(ref _displayAccountInfo, value);
            }
        }

        private int _newVoiceMessages;
        public int NewVoiceMessages
        {
            get => _newVoiceMessages;
            set
            {
                SetProperty(ref _newVoiceMessages, value);
            }
        }

        /// <summary>
        /// Only RefreshAccountInfo writes this property in this class, and it always writes true.
        /// </summary>
        private bool _refreshing;
        public bool Refreshing
        {
            get => _refreshing;
            set
            {
                SetProperty(ref _refreshing, value);
            }
        }

        /// <summary>
        /// Holds the first entry of _settingsService.Config, or null if there is none. The
        /// constructor and SetSIPAccountActive reload it, and SetPresenceStatus writes
        /// lastPresenceState into it before saving it with UpdateConfig.
        /// </summary>
        private core.Config _config;
        public core.Config Config
        {
            get => _config;
            set
            {
                SetProperty(ref _config, value);
            }
        }

        /// <summary>
        /// Set once in the constructor. It is true when either xmppEnabled or imPresenceEnabled is
        /// set, and false when Config is null.
        /// </summary>
        private bool _isImPresenceEnabled;
        public bool IsImPresenceEnabled
        {
            get => _isImPresenceEnabled;
            set => SetProperty(ref _isImPresenceEnabled, value);
        }


        private Prism.Dialogs.IDialogService _dialogService;

        private ITabScreenCommands _tabScreenCommands;
        private IRegionManager _regionManager;
        IRegistrationControl _registrationControl;
        ISettingsService _settingsService;
        ICallControl _callcontrol;
        IMacOSUtils _macUtils;
        IMakeCall _makecall;
        IErrorMessageResource _errorResource;
        IPlatformNavigation _platformNavigation;
        core.IBackgroundService _backgroundService;
        private IEventAggregator _ea;
        private IAppConfiguration _appConfig;
        private IBalanceChecker _balanceChecker;
        private Microsoft.Extensions.Logging.ILogger<InfoBarViewModel> _log;
        /// <summary>
        /// Only NavigateToSettings writes _currentTab and _previousTab; each non-null uri moves the
        /// current value into _previousTab.
        /// </summary>
        private string _currentTab = null;
        private string _previousTab = null;

        /// <summary>
        /// SetSIPAccountActive flips this value. SetProperty raises a change only when the value
        /// differs, so negating it guarantees a notification on every account switch.
        /// </summary>
        private bool _trigger = false;
        public bool Trigger
        {
            get => _trigger;
            set
            {
                SetProperty(ref _trigger, value);
            }
        }

        /// <summary>
        /// Mirrors the active profile's registration state. UpdateRegStatus writes it only for
        /// updates whose profile id matches the active profile.
        /// </summary>
        private RegistrationDisplayState _activeState;
        public RegistrationDisplayState ActiveAccountState
        {
            get => _activeState;
            set
            {
                SetProperty(ref _activeState, value);
            }
        }

        private AccountInfo _activeAccount;
        public AccountInfo ActiveAccount
        {
            get => _activeAccount;
            set
            {
                SetProperty(ref _activeAccount, value);
            }
        }

        private Profile _activeProfile;
        public Profile ActiveProfile
        {
            get => _activeProfile;
            set
            {
                SetProperty(ref _activeProfile, value);
            }
        }
        /// <summary>
        /// Holds the text built by UpdateIncallTime, such as "05:07" or "1:02:30".
        /// </summary>
        private string _calltime;
        public string CallTime
        {
            get => _calltime;
            set
            {
                SetProperty(ref _calltime, value);
            }
        }

        /// <summary>
        /// Set through Dispatcher.UIThread.Post because the balance is fetched on a thread-pool
        /// task.
        /// </summary>
        private string _balance;
        public string Balance
        {
            get => _balance;
            set
            {
                SetProperty(ref _balance, value);
            }
        }
        /// <summary>
        /// Shown while CallDisplayList has at least one call and hidden again by HideCallBar,
        /// ShowCallScreen and a successful BackToCall.
        /// </summary>
        private bool _backBtnVisible;
        public bool BackBtnVisibility
        {
            get => _backBtnVisible;
            set
            {
                SetProperty(ref _backBtnVisible, value);
            }
        }

        private bool _showmail;
        public bool ShowMail
        {
            get => _showmail;
            set
            {
                SetProperty(ref _showmail, value);
            }
        }
        /// <summary>
        /// Set only in the constructor, and only to true, when the active profile has a non-empty
        /// balanceUrl.
        /// </summary>
        private bool _balanceVisible;
        public bool BalanceVisible
        {
            get => _balanceVisible;
            set
            {
                SetProperty(ref _balanceVisible, value);
            }
        }

        #endregion

        public InfoBarViewModel(IBackgroundService backgroundService,
            ITabScreenCommands tabScreenCommands,
            ISettingsService settingsService,
            IRegistrationControl registrationControl,
            ICallControl callcontrol,
            IMakeCall makecall,
            IAppConfiguration appConfig,
            IEventAggregator ea,
            IRegionManager regionManager,
            IErrorMessageResource errorResource,
            IPlatformNavigation platformNavigation,
            IDialogService dialogService,
            IBalanceChecker balanceChecker,
            ILogger<InfoBarViewModel> log)
        {
            // On macOS, IMacOSUtils is resolved from the Prism container locator instead of being
            // injected. On other platforms _macUtils stays null, so every use of it is guarded by
            // the same platform check.
            if(OperatingSystem.IsMacOS())
            {
                var container = Prism.Ioc.ContainerLocator.Container;
                _macUtils = container.Resolve<IMacOSUtils>();
            }
            _backgroundService = backgroundService;
            _registrationControl = registrationControl;
            _ea = ea;
            _log = log;

            //sip accounts
            _settingsService = settingsService;
            _regionManager = regionManager;
            _callcontrol = callcontrol;
            _platformNavigation = platformNavigation;
            _appConfig = appConfig;
            _errorResource = errorResource;
            _balanceChecker = balanceChecker;
            _dialogService = dialogService;

            _makecall = makecall;
            _tabScreenCommands = tabScreenCommands;
            // Parameterless commands map straight to the private handlers below;
            // ToggleDrawerCommand publishes ToggleDrawerEvent without a payload.
            ActiveAccountChangedCommand = new DelegateCommand<AccountInfo>(SetSIPAccountActive);
            SIPSelectCommand = new DelegateCommand(SIPSelect);
            VoicemailCommand = new DelegateCommand(CallVoicemail);
            NavigateToAccountsCommand = new DelegateCommand(NavigateToAccounts);
            NavigateToVoicemailCommand = new DelegateCommand(NavigateToVoicemail);
            NavigateToSettingsCommand = new DelegateCommand<string>(NavigateToSettings);
            ExitCommand = new DelegateCommand(ExitApp);
            SetPresenceStatusCommand = new DelegateCommand<string>(s => SetPresenceStatus(s));
            ToggleDrawerCommand = new DelegateCommand(() => _ea.GetEvent<ToggleDrawerEvent>().Publish());

            // ThreadOption.UIThread makes the handler run on the UI thread, so it can set bound
            // properties directly. The same holds for every subscription below.
            _ea.GetEvent<SetPresenceEvent>().Subscribe(OnSetPresence, ThreadOption.UIThread);
            Config = _settingsService.Config.FirstOrDefault();
            // Both flags are read through ?. because FirstOrDefault yields null when no config is
            // stored.
            IsImPresenceEnabled = (Config?.xmppEnabled ?? false) || (Config?.imPresenceEnabled ?? false);

            // Offline is excluded here and Unsupported by the switch. Any other stored integer is
            // cast and restored; a saved Busy, for example, sets OwnPresenceState to Busy and
            // PresenceSelectedIndex to 2. Nothing is published on the network at this point.
            if(Config != null && Config.lastPresenceState != (int)core.PresenceState.Offline)
            {
                core.PresenceState last = (core.PresenceState)Config.lastPresenceState;
                switch (last)
                {
                    case core.PresenceState.Offline:
                    case core.PresenceState.Unsupported:
                        break;
                    default:
                        {
                            OwnPresenceState = last;
                        }
                        break;
                }
            }
            BackToCallCommand = new DelegateCommand(BackToCall);

            //registration events
            ea.GetEvent<RegStateNotification>().Subscribe(UpdateRegStatus, ThreadOption.UIThread);
          

            // Outgoing and incoming calls are handed to the matching composite commands of
            // ITabScreenCommands with the CallDisplayInfo payload.
            ea.GetEvent<OutgoingCallCreated>().Subscribe(ShowCallScreen, ThreadOption.UIThread);
            ea.GetEvent<IncomingCallCreated>().Subscribe(ShowIncomingCall, ThreadOption.UIThread);
            ea.GetEvent<IncallTimerNotification>().Subscribe(UpdateIncallTime, ThreadOption.UIThread);
            ea.GetEvent<CallStateNotification>().Subscribe(UpdateDisplay, ThreadOption.UIThread);
            ea.GetEvent<EndCallNotification>().Subscribe(EndCallUpdate, ThreadOption.UIThread);
            ea.GetEvent<TeluriNotification>().Subscribe(DialTelUri, ThreadOption.UIThread);
            
            _ea.GetEvent<ShowCallBarButtonEvent>().Subscribe(ShowCallBar, ThreadOption.UIThread);
            _ea.GetEvent<HideCallBarButtonEvent>().Subscribe(HideCallBar, ThreadOption.UIThread);
            // A profile save is turned into a RefreshAccountInfo publish, which rebuilds
            // DisplayAccountInfo in RefreshAccountInfo.
            _ea.GetEvent<SaveProfilesEvent>().Subscribe(UpdateDisplayState, ThreadOption.UIThread);
            _ea.GetEvent<SetOverlayIcon>().Subscribe(SetMacOSOverlayIcon, ThreadOption.UIThread);
            _ea.GetEvent<RefreshAccountInfo>().Subscribe(RefreshAccountInfo, ThreadOption.UIThread);
            _ea.GetEvent<LogInfoEvent>().Subscribe(LogSipMessage, ThreadOption.UIThread);

            // The new collection is built from the items DisplayState holds right now. Entries
            // later added to or removed from DisplayState appear only after RefreshAccountInfo or
            // UpdateRegStatus rebuilds it.
            DisplayAccountInfo = new ObservableCollection<AccountInfo>(_registrationControl.DisplayState);
            
            if(OperatingSystem.IsMacOS())
            {
                _macUtils.SetOriginalIcon();
            }
            ShowMail = false;
            BackBtnVisibility = false;
 
            try
            {
                var profile = settingsService.ActiveProfile();
                ActiveProfile = _settingsService.ActiveProfile();
                if (profile != null)
                {
                    // The balance request runs on a thread-pool task that the constructor does not
                    // await. Exceptions from GetBalance are caught inside the task and only
                    // written to the console.
                    Task.Run(async () => {
                        try
                        {
                            if (profile.balanceUrl != null && profile.balanceUrl != "")
                            {
                                // This is posted before the await, so the balance field becomes
                                // visible while the request is still pending.
                                Dispatcher.UIThread.Post(() => BalanceVisible = profile.balanceUrl != null && profile.balanceUrl != "");
                                string bal = await _balanceChecker.GetBalance(profile.balanceUrl, profile);
                                Dispatcher.UIThread.Post(() => Balance = bal);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                    }); 

                    if (profile != null)
                    {
                        if (DisplayAccountInfo.Count > 0)
                        {
                            // SingleOrDefault throws if two entries share the profile id. The
                            // outer catch then only logs the message, and ActiveAccount stays
                            // unset until a RegStateNotification for this profile arrives.
                            AccountInfo info = DisplayAccountInfo.SingleOrDefault(i => i.profileId == profile.ProfileId) ?? _registrationControl.DisplayState?.FirstOrDefault(i => i.profileId == profile.ProfileId);
                            if (info != null)
                            {
                                ActiveAccount = info;
                                ActiveAccountState = ActiveAccount.state;
                                _log.LogInformation("Account Name " + profile.AccountName);
                                _log.LogInformation("registration state " + ActiveAccount.state.ToString());

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void LogSipMessage(string msg)
        {
            _log.LogInformation(msg);
        }

        /// <summary>
        /// Runs for every RefreshAccountInfo publish, including the ones this class sends from
        /// UpdateDisplayState, SetSIPAccountActive and UpdateRegStatus.
        /// </summary>
        private void RefreshAccountInfo()
        {
            Refreshing = true;
            DisplayAccountInfo = new ObservableCollection<AccountInfo>(_registrationControl.DisplayState);
        }

        private void SetMacOSOverlayIcon(OverlayIconType type)
        {
        }

        private void UpdateDisplayState()
        {
            _ea.GetEvent<RefreshAccountInfo>().Publish();
        }

        private void UpdateDisplay(CallUpdate cu)
        {
        }


        /// <summary>
        /// Shows the back button only while the call control lists at least one call.
        /// </summary>
        private void ShowCallBar()
        {
            if (_callcontrol.CallDisplayList.Count > 0)
            {
                BackBtnVisibility = true;
            }
            else
            {
                BackBtnVisibility = false;
            }
        }

        private void HideCallBar()
        {
            BackBtnVisibility = false;
        }
        /// <summary>
        /// Builds m:ss-style text with zero-padded minutes and seconds, and adds an unpadded hours
        /// field only when hours is non-zero. For example, 0 h 5 min 7 s gives "05:07" and 1 h 2
        /// min 30 s gives "1:02:30". Any exception, for instance from a null info, leaves the
        /// previous CallTime in place.
        /// </summary>
        private void UpdateIncallTime(CallDisplayInfo info)
        {
            try
            {
                string time = "";
                if (info.hours == 0)
                {
                    if (info.minutes <= 9)
                    {
                        time += "0";
                    }
                    time += info.minutes.ToString();
                    time += ":";
                    if (info.seconds <= 9)
                    {
                        time += "0";
                    }
                    time += info.seconds.ToString();
                    CallTime = time;
                }
                else
                {
                    time = "";
                    time += info.hours.ToString();
                    time += ":";
                    if (info.minutes <= 9)
                    {
                        time += "0";
                    }
                    time += info.minutes.ToString();
                    time += ":";
                    if (info.seconds <= 9)
                    {
                        time += "0";
                    }
                    time += info.seconds.ToString();
                    CallTime = time;
                }
            }
            catch (Exception ex)
            {
                //ignore
            }

        }

        private void SIPSelect()
        {

        }

        /// <summary>
        /// The same number string is passed for all three string arguments, with Guid.Empty and
        /// both flags false. A failing dial is swallowed.
        /// </summary>
        private void DialTelUri(string number)
        {
            try
            {
                _makecall.DialNumber(number, number, Guid.Empty, number, false, false);
            }
            catch (Exception ex)
            {
                //ignore
            }
        }


        /// <summary>
        /// When the active account's voicemail_info reports available, the TabRegion is navigated
        /// to VoiceMessages. Otherwise the profile's VoicemailNo is dialled, but only if it is
        /// non-null and non-empty. With no active profile, or duplicate account entries that make
        /// SingleOrDefault throw, nothing happens.
        /// </summary>
        private void CallVoicemail()
        {
            try
            {
                bool showVoicemailTab = true;
                Profile profile = _settingsService.ActiveProfile();
                ActiveProfile = _settingsService.ActiveProfile();
                if (profile != null)
                {
                    AccountInfo info = DisplayAccountInfo.SingleOrDefault(i => i.profileId == profile.ProfileId);
                    if (info != null && info.voicemail_info != null && info.voicemail_info.available)
                    {
                        showVoicemailTab = false;
                        _regionManager.RequestNavigate("TabRegion", "VoiceMessages");
                    }
                    if (showVoicemailTab)
                    {
                        var dialledNumber = profile.VoicemailNo;

                        if (dialledNumber != null)
                        {
                            if (dialledNumber.Length > 0)
                            {
                                _makecall.DialNumber(dialledNumber, dialledNumber, Guid.Empty, dialledNumber, false, false);

                                Task.Run(async () =>
                                {
                                    await Task.Delay(500);
                                    dialledNumber = "";
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //ignore
            }
        }


        /// <summary>
        /// An existing comment explains why the profiles are synced. After that, the account's
        /// current state is published as a RegStateNotification, which this class receives in
        /// UpdateRegStatus to refresh ActiveAccount and ActiveAccountState. With a null info, only
        /// Trigger, Config and the RefreshAccountInfo publish happen.
        /// </summary>
        private void SetSIPAccountActive(AccountInfo info)
        {
            Trigger = !Trigger; //force change to get update
            this.Config = _settingsService.Config.FirstOrDefault();

            try
            {
                if (info != null)
                {
                    // make sure to sync call settings accounts list too, otherwise 
                    // CallSettingsViewModel will overwrite changes

                    foreach (Profile p in _settingsService.SIPAccounts)
                    {
                        // Exactly the profiles whose id matches become active and all others
                        // inactive, and every profile is saved through UpdateSIPAccount, not just
                        // the ones that changed.
                        if (p.ProfileId == info.profileId)
                        {
                            p.active = true;
                            _settingsService.UpdateSIPAccount(p);
                        }
                        else
                        {
                            p.active = false;
                            _settingsService.UpdateSIPAccount(p);
                        }
                    }

                    UpdateReg r = new UpdateReg(info.state, info.profileId, -1);
                    _ea.GetEvent<RegStateNotification>().Publish(r);
                    _ea.GetEvent<DefaultProfileEvent>().Publish(info);
                }
                _ea.GetEvent<RefreshAccountInfo>().Publish();
            }
            catch (Exception ex)
            {
                //ignore
            }
        }


        /// <summary>
        /// The back button is hidden only when the platform navigation returns without throwing.
        /// </summary>
        private void BackToCall()
        {
            try
            {
                _platformNavigation.BackToCall();
                BackBtnVisibility = false;
            }
            catch (Exception ex)
            {
                //ignore
            }
        }
        /// <summary>
        /// Follows the same rule as CallVoicemail. The difference is that an available voicemail
        /// box opens ShowVoicemailDialog instead of navigating TabRegion; otherwise VoicemailNo is
        /// dialled when it is non-empty.
        /// </summary>
        private void NavigateToVoicemail()
        {
            try
            {

                bool showVoicemailTab = true;
                Profile profile = _settingsService.ActiveProfile();
                ActiveProfile = _settingsService.ActiveProfile();
                if (profile != null)
                {
                    AccountInfo info = DisplayAccountInfo.SingleOrDefault(i => i.profileId == profile.ProfileId);
                    if (info != null && info.voicemail_info != null && info.voicemail_info.available)
                    {
                        showVoicemailTab = false;
                        ShowVoicemailDialog();
                    }

                    if (showVoicemailTab)
                    {
                        var dialledNumber = profile.VoicemailNo;

                        if (dialledNumber != null)
                        {
                            if (dialledNumber.Length > 0)
                            {
                                _makecall.DialNumber(dialledNumber, dialledNumber, Guid.Empty, dialledNumber, false, false);

                                Task.Run(async () =>
                                {
                                    await Task.Delay(500);
                                    dialledNumber = "";
                                });
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                //ignore
            }
        }
        /// <summary>
        /// On macOS, Windows and Linux, VoiceMessagesTablet opens as a dialog, and its callback
        /// takes no action for any result. Other platforms navigate MasterDetailView to
        /// VoiceMessages instead.
        /// </summary>
        private void ShowVoicemailDialog()
        {

            if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
            {
                DialogParameters p = new DialogParameters
                {
                    { "WindowName", "VideoSettingsWindow" },
                };

                _dialogService.ShowDialog("VoiceMessagesTablet", p, r =>
                {
                    switch (r.Result)
                    {

                        case ButtonResult.OK:
                        case ButtonResult.Cancel:
                        default:
                           
                            break;
                    }

                });
                return;
            }
            _regionManager.RequestNavigate("MasterDetailView", "VoiceMessages");
        }


        /// <summary>
        /// After a call ends, the back button stays visible while other calls remain, and the
        /// balance is fetched again in the background. Unlike the constructor, this path does not
        /// change BalanceVisible.
        /// </summary>
        private void EndCallUpdate(CallDisplayInfo info)
        {
            try
            {
                if (_callcontrol.CallDisplayList.Count > 0)
                {
                    BackBtnVisibility = true;
                }
                else
                {
                    BackBtnVisibility = false;
                }
                Profile profile = _settingsService.ActiveProfile();
                ActiveProfile = _settingsService.ActiveProfile();
                if (profile != null)
                {
                    Task.Run(async () => {
                        try
                        {
                            if (profile.balanceUrl != null && profile.balanceUrl != "")
                            {
                                string bal = await _balanceChecker.GetBalance(profile.balanceUrl, profile);
                                Dispatcher.UIThread.Post(() => Balance = bal);
                            }
                        }
                        catch (Exception ex)
                        {
                            //ignore
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                //ignore
            }
        }

        /// <summary>
        /// The call screen is shown through the composite command, so the back-to-call button is
        /// hidden while that screen is on display.
        /// </summary>
        private void ShowCallScreen(CallDisplayInfo info)
        {
            _tabScreenCommands.ShowCallScreenCompositeCommand.Execute(info);
            BackBtnVisibility = false;
        }

        private void ShowIncomingCall(CallDisplayInfo info)
        {
            _tabScreenCommands.ShowIncomingCallCompositeCommand.Execute(info);
        }

        /// <summary>
        /// Updates the state of the matching entry in DisplayAccountInfo, if there is one. When the
        /// update is for the active profile, it also sets ActiveAccountState, ActiveAccount and the
        /// voicemail fields. Both events at the end are published for every update, whichever
        /// profile it is for.
        /// </summary>
        private void UpdateRegStatus(UpdateReg re)
        {
            _log.LogInformation("update to reg status  Profile: " + re._profile.ToString() + " status: " + re._state.ToString());
            AccountInfo info = DisplayAccountInfo.SingleOrDefault(i => i.profileId == re._profile);
            if (info != null)
            {
                info.state = re._state;
            }
            
            Profile profile = _settingsService.ActiveProfile();
            ActiveProfile = _settingsService.ActiveProfile();
            if (profile != null)
            {
                if (profile.ProfileId == re._profile)
                {
                    _log.LogInformation("setting Account Name: " + profile.AccountName);
                    ActiveAccountState = re._state;
                    AccountInfo i = DisplayAccountInfo.SingleOrDefault(i => i.profileId == profile.ProfileId);
                    // A missing active profile entry triggers a single rebuild from the
                    // registration control's DisplayState, followed by one retry of the lookup.
                    if (i == null)
                    {
                        DisplayAccountInfo = new ObservableCollection<AccountInfo>(_registrationControl.DisplayState);
                        i = DisplayAccountInfo.SingleOrDefault(i => i.profileId == profile.ProfileId);
                    }
                    if (i != null)
                    {
                        ActiveAccount = i;
                        // The assignment inside the condition first sets ShowMail to whether
                        // voicemail_info exists. With null voicemail_info, ShowMail ends false and
                        // NewVoiceMessages keeps its previous value.
                        if ((ShowMail = ActiveAccount.voicemail_info != null))
                        {
                            // ShowMail ends equal to the available flag. The parse below turns "3"
                            // into 3, and null or non-numeric text into 0.
                            ShowMail = ActiveAccount.voicemail_info.available;
                            // The badge count arrives as the notify's new_messages text.
                            NewVoiceMessages = int.TryParse(ActiveAccount.voicemail_info.new_messages, out var newMessages) ? newMessages : 0;
                        }
                    }
                }
            }

            // This instance also handles RefreshAccountInfo, so every registration update ends
            // with DisplayAccountInfo being rebuilt.
            _ea.GetEvent<RefreshAccountInfo>().Publish();
            _ea.GetEvent<UpdateDisplayStateNotification>().Publish();
        }

        /// <summary>
        /// On desktop platforms, MasterDetailView is first navigated to the settings screen, and
        /// then its SettingsDetailView region gets SIPAccountsTablet. Other platforms go straight
        /// to SIPAccounts. The viewtype parameter carries the target view name in both cases.
        /// </summary>
        private void NavigateToAccounts()
        {
            var p = new NavigationParameters();
            if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                p.Add("viewtype", "SIPAccountsTablet");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet");
                _regionManager.RequestNavigate("SettingsDetailView", "SIPAccountsTablet", p);
            }
            else
            {
                p.Add("viewtype", "SIPAccounts");
                _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts", p);
            }
        }

        /// <summary>
        /// The first switch maps the string to OwnPresenceState plus a basic state ("open" or
        /// "closed"), a note and XMPP text. An unmatched string leaves OwnPresenceState unchanged,
        /// publishes the defaults "open", "available" and empty text, and sends request code 0.
        /// </summary>
        private void SetPresenceStatus(string stateStr)
        {
            try
            {
                string msgState = "open";
                string msgNote = "available";
                string xmppNote = "";

                switch (stateStr)
                {
                    case "Available":
                        OwnPresenceState = PresenceState.Online;
                        msgState = "open";
                        msgNote = "available";
                        xmppNote = "Available";
                        break;
                    case "Busy":
                        OwnPresenceState = PresenceState.Busy;
                        msgState = "open";
                        msgNote = "busy";
                        xmppNote = "Busy";
                        break;
                    case "Away":
                        OwnPresenceState = PresenceState.Away;
                        msgState = "open";
                        msgNote = "away";
                        xmppNote = "Away";
                        break;
                    case "OnThePhone":
                        OwnPresenceState = PresenceState.OnThePhone;
                        msgState = "open";
                        msgNote = "on-the-phone";
                        xmppNote = "On The Phone";
                        break;
                    case "DoNotDisturb":
                        OwnPresenceState = PresenceState.DoNotDisturb;
                        msgState = "open";
                        msgNote = "dnd";
                        xmppNote = "Do Not Disturb";
                        break;
                    case "Offline":
                        OwnPresenceState = PresenceState.Offline;
                        msgState = "closed";
                        msgNote = "offline";
                        xmppNote = "Offline";
                        break;
                }

                welvorix.core.Events.PresencePublishEvent ev = new welvorix.core.Events.PresencePublishEvent(msgState, msgNote, xmppNote);
                _backgroundService.SendConnectionEvent(ev);

                // These numeric codes are sent to every enabled XMPP profile. Busy, OnThePhone and
                // DoNotDisturb all map to 3, and Offline maps to 5. For example, "Busy" yields
                // OwnPresenceState Busy, the note "busy", the text "Busy" and code 3.
                int requestState;

                switch (stateStr)
                {
                    case "Available":
                        requestState = 0;
                        break;
                    case "Away":
                        requestState = 1;
                        break;
                    case "Busy":
                        requestState = 3;
                        break;
                    case "OnThePhone":
                        requestState = 3;
                        break;
                    case "DoNotDisturb":
                        requestState = 3;
                        break;
                    case "Offline":
                        requestState = 5;
                        break;
                    default:
                        requestState = 0;
                        break;
                }
  
                //publish to message controller too
                foreach (XmppProfile xp in _settingsService.XmppProfiles.Where(p => p.AccountEnabled == true))
                {
                    _registrationControl.XmppPublishPresence(xp.Id, requestState, xmppNote);
                }

                _ea.GetEvent<PresenceChangedEvent>().Publish(OwnPresenceState);

                // The state is saved so that the constructor can restore it on the next start. A
                // null Config skips saving, but the presence has already been published.
                if(Config != null)
                {
                    Config.lastPresenceState = (int)OwnPresenceState;
                    _settingsService.UpdateConfig(Config);
                }
            }
            catch (Exception ex)
            {
                //ignore
            }
        }

        /// <summary>
        /// Handles SetPresenceEvent from elsewhere in the app by running the same path as
        /// SetPresenceStatusCommand.
        /// </summary>
        private void OnSetPresence(SetPresenceInfo info)
        {
            SetPresenceStatus(info.Status);
        }

        /// <summary>
        /// Gives the selector position in the order Online, Away, Busy, OnThePhone, DoNotDisturb,
        /// Offline. Any other state, such as Unsupported, shows as 5 (Offline). These indices
        /// differ from the XMPP request codes; Busy, for example, is index 2 but code 3.
        /// </summary>
        public int PresenceSelectedIndex
        {
            get
            {
                int presenceSelectedIndex;
                switch (OwnPresenceState)
                {
                    case PresenceState.Online:
                        presenceSelectedIndex = 0;
                        break;
                    case PresenceState.Away:
                        presenceSelectedIndex = 1;
                        break;
                    case PresenceState.Busy:
                        presenceSelectedIndex = 2;
                        break;
                    case PresenceState.OnThePhone:
                        presenceSelectedIndex = 3;
                        break;
                    case PresenceState.DoNotDisturb:
                        presenceSelectedIndex = 4;
                        break;
                    case PresenceState.Offline:
                        presenceSelectedIndex = 5;
                        break;
                    default:
                        presenceSelectedIndex = 5;
                        break;
                }
                return presenceSelectedIndex;
            }
        }

        private PresenceState _ownPresenceState;
        public PresenceState OwnPresenceState
        {
            get => _ownPresenceState;

            set
            {
                SetProperty(ref _ownPresenceState, value);
                // PresenceSelectedIndex is computed from this state, so its change has to be
                // raised here for bindings to update.
                RaisePropertyChanged("PresenceSelectedIndex");
            }
        }


        /// <summary>
        /// Announces offline to every enabled XMPP profile (code 5) and publishes closed/offline
        /// presence before starting the shutdown, which runs asynchronously. OwnPresenceState and
        /// Config.lastPresenceState are not changed, so the presence saved before exit is restored
        /// on the next start.
        /// </summary>
        public void ExitApp()
        {
            foreach (XmppProfile xp in _settingsService.XmppProfiles.Where(p => p.AccountEnabled == true))
            {
                _registrationControl.XmppPublishPresence(xp.Id, 5, "Offline");
            }

            welvorix.core.Events.PresencePublishEvent ev = new welvorix.core.Events.PresencePublishEvent("closed", "offline", "Offline");
            _backgroundService.SendConnectionEvent(ev);
            _registrationControl.StartControlledShutdown(); //asynchronous
        }

        /// <summary>
        /// A null uri is ignored. Any other uri becomes the current tab, and MasterDetailView is
        /// navigated to it.
        /// </summary>
        public void NavigateToSettings(string uri)
        {
            if (uri != null)
            {
                _previousTab = _currentTab;
                _currentTab = uri;
                
                _regionManager.RequestNavigate("MasterDetailView", uri);
            }
        }
    }
}
