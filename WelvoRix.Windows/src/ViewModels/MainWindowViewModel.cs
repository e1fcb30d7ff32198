using System;
using System.Linq;
using System.Text.Json;
using System.Data;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

using Prism.Mvvm;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Prism.Events;
using WelvoRix.Core;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using MMDevice = NAudio.CoreAudioApi.MMDevice;
using MMDeviceEnumerator = NAudio.CoreAudioApi.MMDeviceEnumerator;

using System.Windows.Threading;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using WelvoRix.Services;
using System.Windows.Ink;
using System.Drawing;
using System.Reflection;
using WelvoRix.Services.Interfaces;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Configuration;
using Reg = WelvoRix.Core.ProvisioningInfo;
using Unity;
using static WelvoRix.Core.Events;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Bindable state for the main window: ProductName, Config, RegState, accountInfo and six
    /// key-gesture slots all raise change notifications through SetProperty, so views bound to them
    /// update when handlers assign new values.
    /// </summary>
    public class MainWindowViewModel : BindableBase
    {
        private readonly ILogger<MainWindowViewModel> _log;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        private readonly ISettingsService _settingsService;
        private readonly ITabScreenCommands _tabScreenCommands;
        private readonly IBackgroundService _backgroundService;
        private readonly ICallControl _callcontrol;
        private readonly IToastNotificationService _toastService;
        private readonly IRegistrationControl _registrationControl;
        private readonly ISIPProvisioning _sipprovisioning;
        /// <summary>
        /// Read once in the constructor from ISettingsService.AppConfig(). Its SessionCloud,
        /// SessionCloudType and ExternalProvisioning values select the startup path in
        /// OnInitialised.
        /// </summary>
        private readonly IAppConfiguration _appConfig;
        private readonly IDialogService _dialogService;
        private readonly IStringResource _stringResource;
        private readonly IErrorMessageResource _errorResource;
        string _productName;
        /// <summary>
        /// The navigation commands are created in OnInitialised, not in the constructor, so they
        /// stay null until that method has run.
        /// </summary>
        public DelegateCommand<CallDisplayInfo> ShowIncomingCallCommand { get; private set; }
        public DelegateCommand<CallDisplayInfo> ShowCallScreenCommand { get; private set; }
        public DelegateCommand CloseCallScreenCommand { get; private set; }
        public DelegateCommand<object> ShowMainScreenCommand { get; private set; }
        public DelegateCommand ShowSplashScreenCommand { get; private set; }
        public DelegateCommand<object> ShowProvisioningViewCommand { get; private set; }
        public DelegateCommand ShutdownCommand { get; private set; }
        /// <summary>
        /// The shortcut commands are created in the constructor. Each one only publishes an
        /// event-aggregator event, and other subscribers act on it.
        /// </summary>
        public DelegateCommand AcceptShortcutKeyCommand { get; private set; }
        public DelegateCommand DeclineShortcutKeyCommand { get; private set; }
        public DelegateCommand MuteUnmuteShortcutKeyCommand { get; private set; }
        public DelegateCommand MuteSpeakerShortcutKeyCommand { get; private set; }

        public DelegateCommand LaunchAccountsShortcutKeyCommand { get; private set; }

        /// <summary>
        /// Filled from the white-label product name, from the first Config entry's accountName, or
        /// from ProductNameUpdateNotification. A null or empty name never overwrites it.
        /// </summary>
        public string ProductName
        {
            get { return _productName; }
            set { SetProperty(ref _productName, value); }
        }

        /// <summary>
        /// Holds the first entry of the settings Config collection. It is assigned in
        /// OnInitialised, and its operatorcode and provisioningpassword can be overwritten there
        /// from the credentials provider.
        /// </summary>
        private Config _config;
        private RegistrationDisplayState _regstate;
        private AccountInfo _accountInfo;
        /// <summary>
        /// Slots 1 to 5 are filled by GetShortcutKey for the actions AnswerCall, DeclineCall,
        /// MuteUnmute, MuteSpeaker and LaunchAccounts, in that order.
        /// </summary>
        private object _keyGestureObject1;
        private object _keyGestureObject2;
        private object _keyGestureObject3;
        private object _keyGestureObject4;
        private object _keyGestureObject5;
        private object _keyGestureObject6;

        /// <summary>
        /// Set to the first stored preferences entry in OnInitialised. SetLanguage, ChangeLanguage
        /// and GetShortcutKey dereference it, so it must be set before any of them runs.
        /// </summary>
        public Preferences UserPreferences { get; set; }

        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }
        }

        /// <summary>
        /// Starts as NOT_REGISTERED in the constructor and changes only when a RegStateNotification
        /// arrives for the active profile.
        /// </summary>
        public RegistrationDisplayState RegState
        {
            get { return _regstate; }
            set { SetProperty(ref _regstate, value); }
        }
        /// <summary>
        /// Holds the active profile's entry from IRegistrationControl.DisplayState. It can be null
        /// when that profile has no entry.
        /// </summary>
        public AccountInfo accountInfo
        {
            get { return _accountInfo; }
            set { SetProperty(ref _accountInfo, value); }
        }
        /// <summary>
        /// All the setup steps share one try with an empty catch. If one step throws, for example
        /// First() on an empty Config collection, the steps after it are skipped, which can leave
        /// the shortcut commands unset.
        /// </summary>
        public MainWindowViewModel(IRegionManager regionManager, ITabScreenCommands tabScreenCommands, IStringResource stringResource, IErrorMessageResource errorResource, IEventAggregator ea, ISettingsService settingsService,
            IBackgroundService backgroundService, IDialogService dialogService, IRegistrationControl registrationControl, ISIPProvisioning sipprovisioning, ICallControl callcontrol, IToastNotificationService toastService,
            ILogger<MainWindowViewModel> log)
        {
            _log = log;
            _regionManager = regionManager;
            _ea = ea;
            _settingsService = settingsService;
            _backgroundService = backgroundService;
            _callcontrol = callcontrol;
            _tabScreenCommands = tabScreenCommands;
            _toastService = toastService;
            _registrationControl = registrationControl;
            _sipprovisioning = sipprovisioning;
            _dialogService = dialogService;
            _stringResource = stringResource;
            _appConfig = settingsService.AppConfig();
            _errorResource = errorResource;
            RegState = RegistrationDisplayState.NOT_REGISTERED;
            try
            {
                // Both ShowErrorMessageEvent and ShowBasicErrorMessageEvent go to the same
                // ShowErrorMessage handler.
                _ea.GetEvent<RegStateNotification>().Subscribe(UpdateRegStatus, ThreadOption.UIThread);
                _ea.GetEvent<SendIncomingMessageToast>().Subscribe(IncomingMessage, ThreadOption.UIThread);
                _ea.GetEvent<ShowErrorMessageEvent>().Subscribe(ShowErrorMessage, ThreadOption.UIThread);
                _ea.GetEvent<ShowBasicErrorMessageEvent>().Subscribe(ShowErrorMessage, ThreadOption.UIThread);
                _ea.GetEvent<ShowLicenseError>().Subscribe(LicenseError, ThreadOption.UIThread);
                _ea.GetEvent<ProductNameUpdateNotification>().Subscribe(UpdateProductName, ThreadOption.UIThread);

                // When the cloud type is not "Whitelabel" and accountName is null or empty,
                // ProductName stays null until a ProductNameUpdateNotification supplies a value.
                if (_appConfig.SessionCloudType() == "Whitelabel")
                    ProductName = settingsService.AppConfig().ProductName();
                else
                {
                    if ((_settingsService.Config.First()).accountName != null && (_settingsService.Config.First()).accountName != "")
                        ProductName = (_settingsService.Config.First()).accountName;
                }

                AcceptShortcutKeyCommand = new DelegateCommand(AcceptShortcutKey);
                DeclineShortcutKeyCommand = new DelegateCommand(DeclineShortcutKey);
                MuteUnmuteShortcutKeyCommand = new DelegateCommand(MuteUnmuteShortcutKey);
                MuteSpeakerShortcutKeyCommand = new DelegateCommand(MuteSpeakerShortcutKey);
                LaunchAccountsShortcutKeyCommand = new DelegateCommand(LaunchAccountsShortcutKey);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Ignores a blank published name, so the current title is kept instead of being cleared.
        /// </summary>
        private void UpdateProductName(string name)
        {
            if (name != null && name != "")
                ProductName = name;
        }

        private void UpdateRegStatus(UpdateReg re)
        {
            // Update only if the event raising profile is the active one
            Profile active_profile = _settingsService.ActiveProfile();
            // An event is also ignored when there is no active profile, so RegState only ever
            // reflects the active profile.
            if (active_profile != null && active_profile.ProfileId == re._profile)
            {
                if (re._state == RegistrationDisplayState.REGISTERED)
                    _log.LogInformation("MainVew active profile registered");
                accountInfo = new AccountInfo();
                // This replaces the AccountInfo created on the line above. SingleOrDefault returns
                // null when the profile has no display state and throws when it has more than one.
                // A null result is logged with an empty status and RegState is still updated.
                accountInfo = _registrationControl.DisplayState.SingleOrDefault(x => x.profileId == active_profile.ProfileId);
                _log.LogInformation($"MainVew update to reg status  Profile: {re._profile.ToString()} status: {accountInfo?.state.ToString()}");

                // RegState comes from the event payload, not from the accountInfo lookup. It is
                // therefore updated even when that lookup returned null.
                RegState = re._state;
            }


        }

        /// <summary>
        /// Chooses the startup path by credentials scheme. "scsc" copies UserName and Password into
        /// Config and runs the white-label or generic configuration. "scloc" runs the local
        /// variants. Any other scheme runs the configuration without credentials when SessionCloud
        /// is set; otherwise it navigates straight to TabScreen. Afterwards, whatever path ran or
        /// threw, it wires commands, events, preferences, language and theme.
        /// </summary>
        public void OnInitialised()
        {
            // FirstOrDefault returns null when no config entry exists. The configuration helpers
            // then throw NullReferenceException inside the try below, and the message is logged.
            Config = (_settingsService.Config).FirstOrDefault();
            bool sessionCloud = _appConfig.SessionCloud();
            string licenseType = _appConfig.SessionCloudType();
            bool external_provisioning = _appConfig.ExternalProvisioning();
            bool credentialsPresent = false;






            try
            {
                string credentialsSource = _settingsService.CredentialsProvider().Scheme;
                if (credentialsSource == "scsc") 
                {
                    _log.LogInformation($"OnInitialised() Scheme scsc external provisioning");

                    string provider = _settingsService.CredentialsProvider().UserName;
                    string pwd = _settingsService.CredentialsProvider().Password;

                    // Both values must be non-empty. For example, a UserName of "abc" with an
                    // empty Password leaves credentialsPresent false and Config unchanged, so the
                    // helpers see no credentials.
                    if (provider != null && provider != "" && pwd != null && pwd != "")
                    {
                        credentialsPresent = true;
                        Config.operatorcode = provider;
                        Config.provisioningpassword = pwd;
                    }

                    if (licenseType == "Whitelabel")
                    {
                        _log.LogInformation($"OnInitialised() Whitelabel external provisioning");
                        // Only the white-label path receives the external_provisioning flag.
                        // GenericConfiguration instead reads Config.externalProvisioning when it
                        // needs it.
                        WhitelabelConfiguration(external_provisioning, credentialsPresent);
                    }
                    else
                    {
                        _log.LogInformation($"OnInitialised() Generic external provisioning");
                        GenericConfiguration(credentialsPresent);
                    }
                }
                else if (credentialsSource == "scloc")
                {
                    _log.LogInformation($"OnInitialised() scheme scloc local provisioning");
                    if (licenseType == "Whitelabel")
                    {
                        _log.LogInformation($"OnInitialised() Whitelabel scloc local provisioning");
                        // For white-label local provisioning, the presence of SIP accounts alone
                        // decides the path. ProviderId is not checked here.
                        bool accountsPresent = _settingsService.CredentialsProvider().SipAccounts.Length > 0;
                        LocalWhitelabelConfiguration(accountsPresent);
                    }
                    else
                    {
                        _log.LogInformation($"OnInitialised() Generic scloc local provisioning");
                        string provider = _settingsService.CredentialsProvider().ProviderId;
                        Reg[] regs = _settingsService.CredentialsProvider().SipAccounts;
                        // A generic local setup needs a non-empty ProviderId and at least one SIP
                        // account. When both are present, the provisioning password is set to an
                        // empty string.
                        if (provider != null && provider != "" && regs.Length > 0)
                        {
                            credentialsPresent = true;
                            Config.operatorcode = provider;
                            Config.provisioningpassword = "";
                        }
                        LocalGenericConfiguration(credentialsPresent);
                    }
 
                }
                else if (sessionCloud)
                {
                    if (licenseType == "Whitelabel")
                    { 
                        // The session-cloud path runs the same helpers as "scsc", but always with
                        // credentialsPresent false.
                        WhitelabelConfiguration(external_provisioning, false);
                    }
                    else
                    {
                        GenericConfiguration(false);                    
                    }
                    // For the "tel" scheme, the dialled number is published from a thread-pool
                    // task after a 2000 ms delay, by which time OnInitialised has moved on.
                    // Subscribers registered with ThreadOption.UIThread still receive it on the
                    // dispatcher.
                    if (credentialsSource == "tel")
                    {
                        string number = _settingsService.CredentialsProvider().DialledNumber;
                         _log.LogInformation($"tel uri {number}");
                        Task.Run(async () =>
                        {
                            await Task.Delay(2000);
                            _ea.GetEvent<TeluriNotification>().Publish(number);
                        });
                    }
                }
                else
                {
                  // With no recognised scheme and no session cloud, no provisioning runs and the
                  // tab view is shown directly.
                  _regionManager.RequestNavigate("TabRegion", "TabScreen");
                }

            }
            catch (Exception er)
            {
                // Only the message is logged, at Information level. Execution then continues, so
                // commands, events and theme are set up even after a failed configuration path.
                _log.LogInformation(er.Message);
            }

            // These commands are created after the startup navigation, because that navigation
            // calls the region manager directly and does not go through them.
            ShowIncomingCallCommand = new DelegateCommand<CallDisplayInfo>(ShowIncomingCall);
            ShowCallScreenCommand = new DelegateCommand<CallDisplayInfo>(ShowCallScreen);
            CloseCallScreenCommand = new DelegateCommand(CloseCallScreen);
            ShowSplashScreenCommand = new DelegateCommand(ShowSplashScreen);
            ShowProvisioningViewCommand = new DelegateCommand<Object>(ShowProvisioningScreen);
            ShowMainScreenCommand = new DelegateCommand<object>(ShowMainScreen);

            // Tabscreen interface
            //Register Command
            _tabScreenCommands.ShowMainScreenCompositeCommand.RegisterCommand(this.ShowMainScreenCommand);
            _tabScreenCommands.ShowCallScreenCompositeCommand.RegisterCommand(this.ShowCallScreenCommand);
            _tabScreenCommands.CloseCallScreenCompositeCommand.RegisterCommand(this.CloseCallScreenCommand);
            _tabScreenCommands.ShowIncomingCallCompositeCommand.RegisterCommand(this.ShowIncomingCallCommand);
            _tabScreenCommands.ShowSplashScreenCompositeCommand.RegisterCommand(this.ShowSplashScreenCommand);
            _tabScreenCommands.ShowProvisioningViewCompositeCommand.RegisterCommand(this.ShowProvisioningViewCommand);


            // An AppStart event is sent to the background service once per OnInitialised call.
            AppStart appStart = new AppStart();
            _backgroundService.SendConnectionEvent(appStart);

            // SaveSettingsEvent and SaveProfilesEvent both end in ISettingsService.SaveChanges.
            _ea.GetEvent<SaveSettingsEvent>().Subscribe(SaveSettings, ThreadOption.UIThread);
            // a SIP account saved by RegistrationControl is only staged in the database until saved
            _ea.GetEvent<SaveProfilesEvent>().Subscribe(SaveSettings, ThreadOption.UIThread);
            _ea.GetEvent<IncomingCallCreated>().Subscribe(IncomingCall, ThreadOption.UIThread);
            _ea.GetEvent<ShowCallScreenNotification>().Subscribe(ShowCallScreen, ThreadOption.UIThread);
            _ea.GetEvent<SIPConfigInit>().Subscribe(SIPConfigReady, ThreadOption.UIThread);
            _ea.GetEvent<LanguageChangedEvent>().Subscribe(ChangeLanguage, ThreadOption.UIThread);
            // UserPreferences must be assigned here, before GetShortcutKey and SetLanguage,
            // because both read it.
            UserPreferences = _settingsService.UserPreferences.FirstOrDefault();
            GetShortcutKey();
            SetLanguage();
            // SavePreferences reruns GetShortcutKey against the UserPreferences object captured
            // above. The property is not looked up again from settings.
            _ea.GetEvent<SavePreferences>().Subscribe(GetShortcutKey, ThreadOption.UIThread);
            _ea.GetEvent<ShowMainScreenNotification>().Subscribe(ShowMainScreen, ThreadOption.UIThread);

            // Sets the theme colour from the config file
            var _paletteHelper = new PaletteHelper();
            var _theme = _paletteHelper.GetTheme();

            // The theme colour is read again from the first config entry. A null entry throws
            // here, outside any try. The colour string is parsed by WPF's ColorConverter, for
            // example "#FF2196F3" or a named colour such as "Red". An unparsable value leaves the
            // theme unchanged.
            string ThemeColour = (_settingsService.Config).FirstOrDefault().ThemeColor;

            // A null or empty colour leaves the current theme colours unchanged.
            if (ThemeColour != null && ThemeColour != "")
            {
                try
                {
                    // The same parsed colour is used for both the primary and the secondary
                    // palette, and the theme is applied with SetTheme only after both are set.
                    System.Windows.Media.Color color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(ThemeColour);
                    _theme.SetPrimaryColor(color);
                    _theme.SetSecondaryColor(color);
                    _paletteHelper.SetTheme(_theme);
                }
                catch (FormatException)
                {
                }
            }
        }

       

        /// <summary>
        /// When SIP accounts are present, each existing stored profile gets a disabled notification
        /// and is then deleted. SetupConfig then runs with the current Config values and the Setup
        /// view is shown. With no accounts, it goes straight to the tab view.
        /// </summary>
        private void LocalWhitelabelConfiguration(bool accountsPresent)
        {
            _log.LogInformation(" + LocalWhitelabelConfiguration() ");
            if (accountsPresent)
            {
                if (_settingsService.CredentialsProvider().Scheme == "scloc")
                {
                    if (_settingsService.CredentialsProvider().SipAccounts.Length > 0)
                    {                        
                        // For each profile, the disabled notification is sent before the deletion.
                        foreach (Profile p in _settingsService.SIPAccounts)
                        {                          
                            _registrationControl.SendAccountDisabledNotification(p);
                            _registrationControl.DeleteSIPAccount(p);
                        }
                    }
                }
                _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, false);
                ShowSetupScreen();
            }
            else
            {
                _regionManager.RequestNavigate("TabRegion", "TabScreen");
            }
        }

        /// <summary>
        /// Deletes the stored SIP profiles whenever the credentials provider lists accounts,
        /// whether or not credentialsPresent is true. After that, Config.initialised decides
        /// between the login or tab view and the Setup view.
        /// </summary>
        private void LocalGenericConfiguration(bool credentialsPresent)
        {
            if (_settingsService.CredentialsProvider().Scheme == ("scloc"))
            {
                if (_settingsService.CredentialsProvider().SipAccounts.Length > 0)
                {
                    foreach (Profile p in _settingsService.SIPAccounts)
                    {
                        _registrationControl.SendAccountDisabledNotification(p);
                        _registrationControl.DeleteSIPAccount(p);
                    }
                }
            }

            if (Config.initialised)
            {

                // In this initialised branch SetupConfig gets true as its fourth argument; the
                // non-initialised branch passes false. The account count is checked after the
                // call.
                _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, true);
                    if (_settingsService.SIPAccounts.Count() == 0)
                    {
                        ShowSipLogin();

                    }
                    else
                    {
                        _regionManager.RequestNavigate("TabRegion", "TabScreen");
                    }    
            }
            else
            {
                // When Config is not initialised and there are no credentials, this method
                // navigates nowhere, and TabRegion keeps whatever it already shows.
                if (credentialsPresent)
                {
                    _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, false);
                    ShowSetupScreen();
                }
            }
        }




        /// <summary>
        /// This sets the UI culture of the calling thread and overrides the default Language
        /// metadata for FrameworkElement. WPF allows OverrideMetadata only once per type, so a
        /// second language change throws there. The catch hides that; the menu has been refreshed
        /// before it.
        /// </summary>
        private void RefreshLanguage(string culturelabel)
        {
            try
            {
                // A culture name that .NET does not recognise throws here. The catch below absorbs
                // it, so the thread culture and the menus stay as they were.
                var loc = new System.Globalization.CultureInfo(culturelabel);
                System.Threading.Thread.CurrentThread.CurrentUICulture = loc;
                _ea.GetEvent<RefreshMenuStringsEvent>().Publish();
                FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(loc.Name)));
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Maps the stored language name to a culture and applies it at runtime, for example
        /// "German" to "de-DE". A name that matches no case, including null, does nothing. The
        /// mapping must stay the same as in SetLanguage.
        /// </summary>
        private void ChangeLanguage()
        {
            string uselang = UserPreferences.language;
            switch (uselang)
            {
                case "English":
                    RefreshLanguage("en");
                    break;
                case "Spanish":
                    RefreshLanguage("es-ES");
                    break;
                case "Russian":
                    RefreshLanguage("ru-RU");
                    break;
                case "French":
                    RefreshLanguage("fr-FR");
                    break;
                case "Japanese":
                    RefreshLanguage("ja-JP");
                    break;
                case "Arabic":
                    RefreshLanguage("ar-SA");
                    break;
                case "BrazilianPortuguese":
                    RefreshLanguage("pt-BR");
                    break;
                case "Korean":
                    RefreshLanguage("ko-KR");
                    break;
                case "Mongolian":
                    RefreshLanguage("mn-Mong-MN");
                    break;
                case "German":
                    RefreshLanguage("de-DE");
                    break;
                case "Turkish":
                    RefreshLanguage("tr-TR");
                    break;

            }
        }
        /// <summary>
        /// The startup counterpart of ChangeLanguage. It sets only the thread UI culture and leaves
        /// the FrameworkElement Language metadata alone, so the single allowed override is still
        /// free for a later ChangeLanguage. The menu refresh is published even when no case
        /// matched.
        /// </summary>
        private void SetLanguage()
        {
           
            string uselang = UserPreferences.language;
            switch (uselang)
            {
                case "English":
                    System.Threading.Thread.CurrentThread.CurrentUICulture= new System.Globalization.CultureInfo("en");
                    break;
                case "Spanish":
                    System.Threading.Thread.CurrentThread.CurrentUICulture= new System.Globalization.CultureInfo("es-ES");
                    break;
                case "Russian":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ru-RU");                   
                    break;
                case "French":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("fr-FR");                   
                    break;
                case "Japanese":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ja-JP");                   
                    break;
                case "Arabic":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ar-SA");                   
                    break;
                case "BrazilianPortuguese":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("pt-BR");                  
                    break;
                case "Korean":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ko-KR");                    
                    break;
                case "Mongolian":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("mn-Mong-MN");
                    break;
                case "German":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");                   
                    break;
                case "Turkish":
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("tr-TR");                  
                    break;

            }
            _ea.GetEvent<RefreshMenuStringsEvent>().Publish();
        }


        /// <summary>
        /// Shows only a toast for the incoming message. It does not navigate.
        /// </summary>
        private void IncomingMessage(MessageSummary message)
        {
            _toastService.ShowIncomingMessageToastNotification(message);
        }

        /// <summary>
        /// Decision table. With external provisioning and either an uninitialised Config or no SIP
        /// accounts, it starts the reprovision timer, then shows the login view or runs setup, and
        /// returns. Without external provisioning it always calls SetupConfig, then shows Setup
        /// when Config is uninitialised or has no accounts, and the tab view otherwise. Any other
        /// case goes straight to the tab view. For example, external provisioning with an
        /// initialised Config and two accounts ends in TabScreen.
        /// </summary>
        private void WhitelabelConfiguration(bool external_provisioning, bool credentialsPresent)
        {
            if (external_provisioning)
            {
                if (!Config.initialised || (_settingsService.SIPAccounts).Count() == 0)
                {
                    // In case the customer has changed their key card, start a background provisioning timer
                    // to check if the key card has been updated
                    _sipprovisioning.StartReprovisionTimer();
                    if (!(credentialsPresent))
                    {
                        ShowProvisioningScreen(this);
                    }           
                    else
                    {
                        _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, false);
                        ShowSetupScreen();
                    }
                    // The return keeps the non-external branches below from running after the
                    // login or Setup navigation.
                    return;
                }
            }

            // We need to create the default accounts directly here
            if (!external_provisioning && !Config.initialised)
            {             
                _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, false);
                ShowSetupScreen();
            }
            else if (!external_provisioning && Config.initialised)
            {
               
                _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, false);
                if ((_settingsService.SIPAccounts).Count() == 0)
                {
                    ShowSetupScreen();
                }              
                else
                {
                    _regionManager.RequestNavigate("TabRegion", "TabScreen");
                }
            }
            else
            {
                _regionManager.RequestNavigate("TabRegion", "TabScreen");
            }
        }

        /// <summary>
        /// Always starts the reprovision timer first. With an initialised Config it calls
        /// SetupConfig with true and shows the tab view when accounts exist. Without accounts it
        /// shows SIP login, or the login view when Config.externalProvisioning is set. With an
        /// uninitialised Config it shows the login view without credentials and runs setup with
        /// them.
        /// </summary>
        private void GenericConfiguration(bool credentialsPresent)
        {
            _sipprovisioning.StartReprovisionTimer();
            if (Config.initialised)
            {
               
                _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, true);
                if ((_settingsService.SIPAccounts).Count() == 0)
                {
                    if (!Config.externalProvisioning)
                    {
                        ShowSipLogin();                            
                    }
                    else
                    {
                        ShowProvisioningScreen(this);
                    }
                }
                else
                {
                    _regionManager.RequestNavigate("TabRegion", "TabScreen");
                }
            }
            else
            {
                // This branch runs only when Config is not initialised, so without credentials the
                // login view is always shown and the method returns.
                if (!credentialsPresent)
                {
                    if (!Config.initialised || (_settingsService.SIPAccounts).Count() == 0)
                    {
                        ShowProvisioningScreen(this);
                        return;
                    }
                }
                if (credentialsPresent)
                {
                    _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, false);
                    ShowSetupScreen();
                }
            }
        }




        /// <summary>
        /// Shows only a toast. The IncomingCall view is reached through ShowIncomingCallCommand
        /// instead.
        /// </summary>
        private void IncomingCall(CallDisplayInfo info)
        {
            _toastService.ShowIncomingCallToastNotification(info);
        }

        private void SaveSettings()
        {
            _settingsService.SaveChanges();
        }

        /// <summary>
        /// Both the accept and the decline shortcut publish an empty string as the event payload.
        /// </summary>
        private void AcceptShortcutKey()
        {
            _ea.GetEvent<AcceptCall>().Publish("");
        }

        private void DeclineShortcutKey()
        {
            _ea.GetEvent<Core.DeclineCall>().Publish("");
        }

        private void MuteUnmuteShortcutKey()
        {
            _ea.GetEvent<MuteUnmute>().Publish();
        }

        private void MuteSpeakerShortcutKey()
        {
            _ea.GetEvent<MuteSpeaker>().Publish();
        }

        private void LaunchAccountsShortcutKey()
        {
            _ea.GetEvent<LaunchAccounts>().Publish();
        }

        /// <summary>
        /// Builds the "profile" parameter for the SIPLogin view. In session-cloud mode it copies
        /// the first Config entry's profile when that entry is initialised and passes null
        /// otherwise. In other modes it passes a new blank Profile.
        /// </summary>
        private void ShowSipLogin()
        {           
            NavigationParameters providerParameters = new NavigationParameters();
            Profile p = null;
            if (_appConfig.SessionCloud())
            {
                // This reads the first Config entry again instead of using the Config property,
                // and it throws when no entry exists.
                Config config = (_settingsService.Config).FirstOrDefault();
                if (config.initialised)
                {
                    p = new Profile(config.GetProfile());
                }
            }
            else
            {
                p = new Profile();
            }
            providerParameters.Add("profile", p);
                _regionManager.RequestNavigate("TabRegion", "SIPLogin", providerParameters);
        }

        private void ShowSetupScreen()
        {
            _log.LogInformation($"ShowSetupScreen ");
            NavigationParameters providerParameters = new NavigationParameters();
            // Navigates to Setup with an empty parameter set.
            _regionManager.RequestNavigate("TabRegion", "Setup", providerParameters);
        }
        /// <summary>
        /// The target view receives the call details under the "callinfo" key; ShowCallScreen uses
        /// the same key.
        /// </summary>
        private void ShowIncomingCall(CallDisplayInfo info)
        {           
            NavigationParameters callinfoparameter = new NavigationParameters();
            callinfoparameter.Add("callinfo", info);
            _regionManager.RequestNavigate("TabRegion", "IncomingCall", callinfoparameter);

        }

        /// <summary>
        /// Runs when SIPConfigInit is raised. It sends the user to SIP login only when Config is
        /// initialised and no SIP accounts are stored. In every other case the current view is left
        /// alone.
        /// </summary>
        private void SIPConfigReady()
        {
            if (_settingsService.SIPAccounts.Count == 0 && Config.initialised)
            {
                _log.LogInformation($"No SIP accounts , config initialised,ShowSipLogin ");
                ShowSipLogin();
            }
        }

        /// <summary>
        /// Serves both ShowCallScreenCommand and ShowCallScreenNotification.
        /// </summary>
        private void ShowCallScreen(CallDisplayInfo info)
        {
            NavigationParameters callinfoparameter = new NavigationParameters();
            callinfoparameter.Add("callinfo", info);
            _regionManager.RequestNavigate("TabRegion", "InCallScreen", callinfoparameter);
        }

        /// <summary>
        /// The argument is ignored. Callers pass this only to match the command's parameter type.
        /// </summary>
        private void ShowProvisioningScreen(Object obj)
        {
            _log.LogInformation($"ShowProvisioningScreen ");
            _regionManager.RequestNavigate("TabRegion", "LoginScreen");
        }

        private void ShowSplashScreen()
        {
            _regionManager.RequestNavigate("TabRegion", "SplashScreen");
        }

        /// <summary>
        /// Leaving a call returns to the same TabScreen view that ShowMainScreen opens.
        /// </summary>
        private void CloseCallScreen()
        {
            _regionManager.RequestNavigate("TabRegion", "TabScreen");
        }

        private void ShowMainScreen(object obj)
        {
            _log.LogInformation($"Show Tab view ");
            _regionManager.RequestNavigate("TabRegion", "TabScreen");
        }

        /// <summary>
        /// Walks every stored shortcut entry. An enabled entry has its combination parsed by
        /// KeyGestureConverter into the matching slot; a disabled one clears the slot. For example,
        /// Action "MuteUnmute", KeyCombination "Ctrl+M", enabled, sets KeyGestureObject3 to Ctrl+M.
        /// Later entries for the same action override earlier ones. Actions missing from the list,
        /// or a null or empty list, leave the existing slots as they are.
        /// </summary>
        public void GetShortcutKey()
        {
            KeyGestureConverter kgc = new KeyGestureConverter();
            var keyCombinations = UserPreferences.ShortcutKeys;
            if (keyCombinations != null && keyCombinations.Count > 0)
            {
                foreach (var comb in keyCombinations)
                {
                    if (comb.Action == "AnswerCall" && comb.KeyEnabled)
                    {
                        // An unparsable combination makes ConvertFrom throw. GetShortcutKey does
                        // not catch the exception, so the slots after the failing entry are not
                        // updated.
                        KeyGestureObject1 = kgc.ConvertFrom(comb.KeyCombination);
                    }
                    if (comb.Action == "AnswerCall" && !comb.KeyEnabled)
                    {
                        KeyGestureObject1 = null;
                    }
                    if (comb.Action == "DeclineCall" && comb.KeyEnabled)
                    {
                        KeyGestureObject2 = kgc.ConvertFrom(comb.KeyCombination);
                    }
                    if (comb.Action == "DeclineCall" && !comb.KeyEnabled)
                    {
                        KeyGestureObject2 = null;
                    }
                    if (comb.Action == "MuteUnmute" && comb.KeyEnabled)
                    {
                        KeyGestureObject3 = kgc.ConvertFrom(comb.KeyCombination);
                    }
                    if (comb.Action == "MuteUnmute" && !comb.KeyEnabled)
                    {
                        KeyGestureObject3 = null;
                    }
                    if (comb.Action == "MuteSpeaker" && comb.KeyEnabled)
                    {
                        KeyGestureObject4 = kgc.ConvertFrom(comb.KeyCombination);
                    }
                    if (comb.Action == "MuteSpeaker" && !comb.KeyEnabled)
                    {
                        KeyGestureObject4 = null;
                    }


                    if (comb.Action == "LaunchAccounts" && comb.KeyEnabled)
                    {
                        KeyGestureObject5 = kgc.ConvertFrom(comb.KeyCombination);
                    }
                    if (comb.Action == "LaunchAccounts" && !comb.KeyEnabled)
                    {
                        KeyGestureObject5 = null;
                    }
                }
            }
        }
        /// <summary>
        /// The slots are typed as object and hold either a parsed KeyGesture or null. Each
        /// assignment raises a change notification so that bound input gestures follow it.
        /// </summary>
        public object KeyGestureObject1
        {
            get { return _keyGestureObject1; }
            set { SetProperty(ref _keyGestureObject1, value); }
        }

        public object KeyGestureObject2
        {
            get { return _keyGestureObject2; }
            set { SetProperty(ref _keyGestureObject2, value); }
        }

        public object KeyGestureObject3
        {
            get { return _keyGestureObject3; }
            set { SetProperty(ref _keyGestureObject3, value); }
        }

        public object KeyGestureObject4
        {
            get { return _keyGestureObject4; }
            set { SetProperty(ref _keyGestureObject4, value); }
        }

        public object KeyGestureObject5
        {
            get { return _keyGestureObject5; }
            set { SetProperty(ref _keyGestureObject5, value); }
        }

        public object KeyGestureObject6
        {
            get { return _keyGestureObject6; }
            set { SetProperty(ref _keyGestureObject6, value); }
        }

        /// <summary>
        /// Shows the "ErrorMessage" dialog in the "NoLogoWindow" window, with the message under the
        /// "text" key. The callback takes no action for any result.
        /// </summary>
        private void ShowErrorMessage(string MessageText)
        {
            var param = new DialogParameters { { "text", MessageText } };         
            _dialogService.ShowDialog("ErrorMessage", param, r =>
            {
                if (r.Result == ButtonResult.None)
                {
                    // Do nothing
                }
                else if (r.Result == ButtonResult.OK)
                {
                    // Do nothing
                }
            }, "NoLogoWindow");
        }

        /// <summary>
        /// The event payload is ignored. The localised "LicenseMessage" string is shown in the
        /// "LicenseInvalid" dialog, and the callback takes no action for any result.
        /// </summary>
        private void LicenseError(string dummy)
        {

            string message = _stringResource.GetString("LicenseMessage");
            var param = new DialogParameters { { "text", message } };
           _dialogService.ShowDialog("LicenseInvalid", param, r =>
            {
                if (r.Result == ButtonResult.None)
                {
                    // Do nothing
                }
                else if (r.Result == ButtonResult.OK)
                {
                    // Do nothing
                }
            }, "NoLogoWindow");

        }       
    }
}
