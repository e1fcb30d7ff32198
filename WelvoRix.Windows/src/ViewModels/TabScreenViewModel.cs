/*
 * Drives the main tabbed screen, which shows the SIP accounts, the active one with its
 * registration state, a running call timer, a back-to-call button and a voicemail button. The
 * constructor subscribes to call and registration events from the event aggregator, all delivered
 * on the UI thread. Each handler either updates bound properties or forwards the call details to
 * the shared call-screen commands. DisplayAccountInfo is the registration control's own
 * collection, so state changes are written into its items and the default collection view is
 * refreshed. When no SIP account exists, OnNavigatedTo and SetSIPAccountActive route to a login
 * view chosen by the session-cloud and external-provisioning settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using WelvoRix.Windows.Views;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Serilog.Events;
using Prism.Services.Dialogs;
using MaterialDesignThemes.Wpf;
using Prism.Services;

namespace WelvoRix.Windows.ViewModels
{
    public class TabScreenViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Holds the same collection instance as the registration control's DisplayState, so edits
        /// to its items are seen by both.
        /// </summary>
        private ObservableCollection<AccountInfo> _displayAccountInfo;
        private ITabScreenCommands _tabScreenCommands;
        private IRegionManager _regionManager;
        private IRegistrationControl _registrationControl;
        private ISettingsService _settingsService;
        private ICallControl _callcontrol;
        private IMakeCall _makecall;
        private IDialogService _dialogService;
        private IErrorMessageResource _stringResource;
        private IEventAggregator _ea;
        private ILogger<TabScreenViewModel> _log;

        public DelegateCommand VoicemailCommand { get; private set; }
        public DelegateCommand SIPSelectCommand { get; private set; }
        /// <summary>
        /// Runs SetSIPAccountActive, which reads ActiveAccount, so the selected account must be
        /// stored there before the command executes.
        /// </summary>
        public DelegateCommand ActiveAccountChangedCommand { get; set; }

        public DelegateCommand BackToCallCommand { get; set; }
        

        public ObservableCollection<AccountInfo> DisplayAccountInfo
        {
            get { return _displayAccountInfo; }
            set { SetProperty<ObservableCollection<AccountInfo>>(ref _displayAccountInfo, value); }
        }

        private ICollectionView _displayAccountsView;
        private RegistrationDisplayState _activeState;
        public RegistrationDisplayState ActiveAccountState
        {
            get { return _activeState; }
            set { SetProperty(ref _activeState, value); }
        }

       

        private AccountInfo _activeAccount;
        public AccountInfo ActiveAccount
        {
            get { return _activeAccount; }
            set { SetProperty(ref _activeAccount, value); }
        }

       

        private string _calltime;
        /// <summary>
        /// Back button is shown while CallDisplayList holds any call; ShowMail follows the active
        /// account's voicemail availability.
        /// </summary>
        private bool _backBtnVisible;
        private bool _showmail;
        public string CallTime
        {
            get { return _calltime; }
            set { SetProperty(ref _calltime, value); }
        }
        
        public bool BackBtnVisibility
        {
            get { return _backBtnVisible; }
            set { SetProperty(ref _backBtnVisible, value); }
        }

        public bool ShowMail
        {
            get { return _showmail; }
            set { SetProperty(ref _showmail, value); }
        }

        public TabScreenViewModel(ITabScreenCommands tabScreenCommands, ISettingsService settingsService,
                                  IRegistrationControl registrationControl, ICallControl callcontrol, IMakeCall makecall,
                                  IDialogService dialogService, IEventAggregator ea, IRegionManager regionManager, IErrorMessageResource stringResource, ILogger<TabScreenViewModel> log)
        {
            _registrationControl = registrationControl;
            _ea = ea;
            _log = log;
            _settingsService = settingsService;
            _regionManager = regionManager;
            _callcontrol = callcontrol;
            _dialogService = dialogService;
            _stringResource = stringResource;
            _makecall = makecall;
            _tabScreenCommands = tabScreenCommands;
            ActiveAccountChangedCommand = new DelegateCommand(SetSIPAccountActive);
            SIPSelectCommand = new DelegateCommand(SIPSelect);
            VoicemailCommand = new DelegateCommand(CallVoicemail);
            // Kept local and used only for the theme below; it is null when the settings hold no
            // config, and the theme step then throws into the catch.
            Config config = settingsService.Config.FirstOrDefault();
            BackToCallCommand = new DelegateCommand(BackToCall);

            // ThreadOption.UIThread makes Prism invoke each handler on the UI thread, so handlers
            // can set bound properties even when the event is published from a background thread.
            _ea.GetEvent<RegStateNotification>().Subscribe(UpdateRegStatus,ThreadOption.UIThread);
            _ea.GetEvent<OutgoingCallCreated>().Subscribe(ShowCallScreen, ThreadOption.UIThread);
            _ea.GetEvent<IncomingCallCreated>().Subscribe(ShowIncomingCall, ThreadOption.UIThread);
            _ea.GetEvent<IncallTimerNotification>().Subscribe(UpdateIncallTime, ThreadOption.UIThread);
            _ea.GetEvent<CallStateNotification>().Subscribe(UpdateDisplay, ThreadOption.UIThread);

            _ea.GetEvent<EndCallNotification>().Subscribe(EndCallUpdate, ThreadOption.UIThread);
            _ea.GetEvent<TeluriNotification>().Subscribe(DialTelUri, ThreadOption.UIThread);

            ShowMail = false;
            BackBtnVisibility = false;
            // Without a registration control this stays null; the Count check below then throws
            // and the catch skips the rest, theme included.
            DisplayAccountInfo = registrationControl?.DisplayState;

            try
            {
                var p = settingsService.ActiveProfile();
                // Selecting the account runs only when an active profile exists and the list is
                // non-empty.
                if (p != null && DisplayAccountInfo.Count > 0)
                {
                    // Single requires exactly one entry with the active profile's id; none or
                    // several throw, and the catch then skips the theme as well.
                    ActiveAccount = DisplayAccountInfo.Single(i => i.profileId == p.ProfileId);

                    ActiveAccountState = ActiveAccount.state;

                    _log.LogInformation("Account Name " + p.AccountName);
                    _log.LogInformation("registration state " + ActiveAccount.state.ToString());

                    // Refreshing the default view makes bound lists re-read the items.
                    CollectionViewSource.GetDefaultView(DisplayAccountInfo).Refresh();
                }
                var paletteHelper = new PaletteHelper();
                ITheme theme = paletteHelper.GetTheme();
                // An empty ThemeColor is replaced by black and written back into the shared config
                // object before parsing.
                if (config.ThemeColor == "")
                {
                    config.ThemeColor = "#000000";
                }
                // ColorConverter parses strings such as "#000000"; the same colour becomes both
                // primary and secondary, and SetTheme applies it to the running application.
                Color color = (Color)ColorConverter.ConvertFromString(config.ThemeColor);
                theme.SetPrimaryColor(color);
                theme.SetSecondaryColor(color);
                paletteHelper.SetTheme(theme);

            }
            catch (Exception)
            {
            }
        }

      

        /// <summary>
        /// The call update itself is ignored; only whether CallDisplayList holds any call decides
        /// if the back button shows.
        /// </summary>
        private void UpdateDisplay(CallUpdate cu)
        {
            if(_callcontrol.CallDisplayList.Count > 0)
            {
                
                    BackBtnVisibility = true;
                
            }
            else
            {
                
                 BackBtnVisibility = false;
                
            }
        }

        /// <summary>
        /// Minutes and seconds are zero-padded but hours are not: hours 0, minutes 5, seconds 7
        /// gives "05:07", while hours 1, minutes 2, seconds 30 gives "1:02:30".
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
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Prism's Show opens the "SIPAccounts" dialog non-modally in the "NoLogoWindow" host, with
        /// no parameters and a callback that ignores the result.
        /// </summary>
        private void SIPSelect()
        {
            DialogParameters Parameters = new DialogParameters();

            _dialogService.Show("SIPAccounts", Parameters, r => { }, "NoLogoWindow");
        }

        /// <summary>
        /// Dials a number received from a TelUri notification; the same string fills the first,
        /// second and fourth arguments, with an empty Guid and both flags false, as in
        /// CallVoicemail.
        /// </summary>
        private void DialTelUri(string number)
        {
            try
            {
                _makecall.DialNumber(number, number, Guid.Empty, number, false, false);
            }
            catch (Exception)
            {
            }

        }
        
        /// <summary>
        /// Prefers the VoiceMessages view when the active account reports voicemail as available;
        /// otherwise dials the profile's VoicemailNo.
        /// </summary>
        private void CallVoicemail()
        {
            try
            {
                bool pagenav = true;
                Profile profile = _settingsService.ActiveProfile();

                if (profile != null)
                {
                    // SingleOrDefault yields null when no entry matches, which falls through to
                    // dialling, and throws when two entries share the id.
                    AccountInfo rinfo = DisplayAccountInfo.SingleOrDefault(i => i.profileId == profile.ProfileId);
                    if (rinfo != null)
                    {

                        if (rinfo.voicemail_info != null && rinfo.voicemail_info.available)
                        {
                            pagenav = false;
                            _regionManager.RequestNavigate("TabRegion", "VoiceMessages");
                        }
                    }

                    // Reached when no display entry matched, the entry has no voicemail info, or
                    // voicemail is not available.
                    if (pagenav)
                    {
                        var dialledNumber = profile.VoicemailNo;
                        if (dialledNumber != null)
                        {
                            // Null or empty numbers are skipped, so nothing happens when no
                            // voicemail number is set.
                            if (dialledNumber.Length > 0)
                            {
                                _makecall.DialNumber(dialledNumber, dialledNumber, Guid.Empty, dialledNumber, false, false);

                                var t = Task.Run(async delegate
                                {
                                    await Task.Delay(500);
                                    dialledNumber = "";
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void SetSIPAccountActive()
        {
            // Must be taken on the UI thread, because the continuation that may navigate runs on
            // it.
            TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                
            // The delayed continuation handles only the case with no accounts; its return ends
            // that lambda alone, and the code after ContinueWith runs at once, before the 500 ms
            // have passed.
            Task.Run(async () =>
            {
                await Task.Delay(500);
            }).ContinueWith((Task cw) =>
            {
                //Check if there are no SIP accounts if so go to SIP account creation
                if (_settingsService.SIPAccounts.Count == 0)
                {
                    NavigationParameters navigationParameters = new NavigationParameters();
                    Profile profile = null;

                    // Session cloud without external provisioning goes to SIPLogin with a profile
                    // built from config; session cloud with external provisioning goes to
                    // LoginScreen; otherwise a blank Profile is created and no navigation happens.
                    bool sessioncloud = _settingsService.AppConfig().SessionCloud();
                    string cloudtype = _settingsService.AppConfig().SessionCloudType();

                    bool externalprovisioning = false;
                    
                    Config config = _settingsService.Config.FirstOrDefault();

                    // For the "Whitelabel" cloud type the external-provisioning flag comes from
                    // the app config; otherwise it comes from the first Config entry, which must
                    // then be non-null.
                    if (cloudtype == "Whitelabel")
                        externalprovisioning = _settingsService.AppConfig().ExternalProvisioning();
                    else
                        externalprovisioning = config.externalProvisioning;

                    if (sessioncloud && !externalprovisioning)
                    {
                        profile = new Profile(config.GetProfile());
                        navigationParameters.Add("profile", profile);
                        _regionManager.RequestNavigate("TabRegion", "SIPLogin", navigationParameters);

                    }
                    else if (sessioncloud)
                    {
                        if (externalprovisioning)
                        {
                            profile = new Profile(config.GetProfile());
                            navigationParameters.Add("profile", profile);
                            _regionManager.RequestNavigate("TabRegion", "LoginScreen");
                        }
                    }
                    else
                    {
                        //Custom
                        profile = new Profile();
                    }
                    return;
                }
            }, scheduler);
            //Check the active menu item against the current active SIP Account
            int newActiveAccountId=-1;

            // Nothing is changed when no account is selected.
            if (ActiveAccount != null)
            {
                // Every profile is written back: the one whose id matches is marked active and all
                // others inactive.
                foreach (Profile p in _settingsService.SIPAccounts)
                {
                    if (p.ProfileId == ActiveAccount.profileId)
                    {
                        //Make this the active profile
                        p.active = true;
                        newActiveAccountId = p.ProfileId;
                        _settingsService.UpdateSIPAccount(p);
                        // ShowMail follows the new account's voicemail availability and is false
                        // when the account has no voicemail info.
                        if (ActiveAccount.voicemail_info != null)
                        {
                            ShowMail = ActiveAccount.voicemail_info.available;
                        }
                        else
                        {
                            ShowMail = false;
                        }
                    }
                    else
                    {
                        //make inactive
                        p.active = false;
                        _settingsService.UpdateSIPAccount(p);
                    }
                }

                // Published after the loop, so the save sees every updated active flag.
                _ea.GetEvent<SaveSettingsEvent>().Publish();
                    ActiveAccountState = ActiveAccount.state;
                CollectionViewSource.GetDefaultView(DisplayAccountInfo).Refresh();

                // Only profileId is set on this AccountInfo, so subscribers receive just the id of
                // the new default profile.
                AccountInfo info = new AccountInfo();
                info.profileId = newActiveAccountId;
                _ea.GetEvent<DefaultProfileEvent>().Publish(info);
            }
        }

        private void BackToCall()
        {
            try
            {
                // Looks up the current call's display entry; the call screen opens only when that
                // entry exists.
                int testid = _callcontrol.GetCurrentCallId();
                CallDisplayInfo cdinfo = _callcontrol.CallDisplayList.FindItem(testid);
                if (cdinfo != null)
                {
                    if (_callcontrol.CallDisplayList.Count > 0)
                    {
                        _tabScreenCommands.ShowCallScreenCompositeCommand.Execute(cdinfo);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same rule as UpdateDisplay: when a call ends, the back button hides if
        /// CallDisplayList is empty at the time the event arrives.
        /// </summary>
        private void EndCallUpdate(CallDisplayInfo info)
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

        /// <summary>
        /// Outgoing and incoming call events are passed unchanged to the matching shared command in
        /// ITabScreenCommands.
        /// </summary>
        private void ShowCallScreen(CallDisplayInfo info)
        {
            _tabScreenCommands.ShowCallScreenCompositeCommand.Execute(info);
        }

        private void ShowIncomingCall(CallDisplayInfo info)
        {
            _tabScreenCommands.ShowIncomingCallCompositeCommand.Execute(info);
        }

        /// <summary>
        /// A registration event carries a profile id and a state; the state is written into the
        /// matching display item, and if the id belongs to the active profile the header's account,
        /// state and ShowMail are updated too.
        /// </summary>
        private void UpdateRegStatus(UpdateReg re)
        {
            _log.LogInformation("update to reg status  Profile: " + re._profile.ToString() + " status: " + re._state.ToString());

            // The null-conditional covers a missing collection, and SingleOrDefault yields null
            // for an unknown profile id; either way the item update is skipped.
            AccountInfo found = _displayAccountInfo?.SingleOrDefault(i => i.profileId == re._profile);

            //Update the Settings UI
            if (found != null)
            {
                found.state = re._state;
                // The refresh makes the bound list re-read the changed item.
                CollectionViewSource.GetDefaultView(DisplayAccountInfo).Refresh();
            }

            Profile profile = _settingsService.ActiveProfile();

            if(profile != null && profile.ProfileId == re._profile)
            {
                 _log.LogInformation("setting Account Name: " + profile.AccountName);

                AccountInfo rinfo = DisplayAccountInfo.SingleOrDefault(i => i.profileId == profile.ProfileId);
                if (rinfo != null)
                {
                    ActiveAccount = rinfo;
                    ActiveAccountState = re._state;
                    if(ActiveAccount.voicemail_info != null)
                    {
                        ShowMail = ActiveAccount.voicemail_info.available;
                    }
                    else
                    {
                        ShowMail = false;
                    }
                }
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Each navigation here either routes like SetSIPAccountActive, but at once and without a
        /// delay, when no SIP account exists, or selects the active account again from the display
        /// list.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                if (_settingsService.SIPAccounts.Count == 0)
                {
                    NavigationParameters navigationParameters = new NavigationParameters();
                    Profile profile = null;

                    bool sessioncloud = _settingsService.AppConfig().SessionCloud();
                    string cloudtype = _settingsService.AppConfig().SessionCloudType();

                    bool externalprovisioning = false;

                    Config config = _settingsService.Config.FirstOrDefault();

                    if (cloudtype == "Whitelabel")
                        externalprovisioning = _settingsService.AppConfig().ExternalProvisioning();
                    else
                        externalprovisioning = config.externalProvisioning;

                    if (sessioncloud && !externalprovisioning)
                    {
                        profile = new Profile(config.GetProfile());
                        navigationParameters.Add("profile", profile);
                        _regionManager.RequestNavigate("TabRegion", "SIPLogin", navigationParameters);

                    }
                    else if (sessioncloud)
                    {
                        if (externalprovisioning)
                        {
                            profile = new Profile(config.GetProfile());
                            navigationParameters.Add("profile", profile);
                            _regionManager.RequestNavigate("TabRegion", "LoginScreen");
                        }
                    }

                    profile = new Profile();

                }
                else
                {

                    Profile profile = _settingsService.ActiveProfile();

                    if (profile != null)
                    {
                        if (DisplayAccountInfo.Count > 0)
                        {
                            // As in the constructor, Single needs exactly one matching entry;
                            // otherwise the catch ends the method.
                            ActiveAccount = DisplayAccountInfo.Single(i => i.profileId == profile.ProfileId);

                            ActiveAccountState = ActiveAccount.state;

                            _log.LogInformation("Account Name " + profile.AccountName);
                            _log.LogInformation("registration state " + ActiveAccount.state.ToString());

                            CollectionViewSource.GetDefaultView(DisplayAccountInfo).Refresh();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
