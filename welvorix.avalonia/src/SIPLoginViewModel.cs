/*
 * Backs the screen for editing one SIP account profile: it holds the profile, the config and the
 * fixed option lists the form offers, plus commands to save or leave. The constructor stores the
 * injected services, reads the first stored Config, sets SessionCloud from the app configuration's
 * cloud type, and sets IsMobile from the operating system. When the view is shown, OnNavigatedTo
 * reads the config again, recolours the shared brand and accent brushes, and takes the view type
 * and profile from the navigation parameters. It then fills in default codecs when needed.
 * SaveProfile hands the profile to the registration control and then navigates to a dial pad.
 * Windows, macOS and Linux use different region targets from every other platform throughout.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Avalonia;
using Avalonia.Media;
using Avalonia.Platform;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Prism.Dialogs;
using welvorix.core;
using Microsoft.VisualBasic;
using System.Linq;
using Material.Icons;
using welvorix.services.interfaces;
using Avalonia.Controls;
using Serilog;



namespace welvorix.avalonia
{
    internal class SIPLoginViewModel : ViewModelBase
    {
        private ISettingsService _settingsService;
        private ISaveAllRulesCommands _saveAllRulesCommands;
        private IAppConfiguration _appConfig;
        private IRegionManager _regionManager;
        private IStringResource _stringResource;
        private IPhoneBookService _phoneBookService;
        private IRegistrationControl _regControl;

        /// <summary>
        /// Backing field for SIPProfile; a "profile" navigation parameter replaces its value in
        /// OnNavigatedTo.
        /// </summary>
        private Profile _profile;
        
        public ObservableCollection<AudioCodecView> AudioCodecs { get; set; }
        public ObservableCollection<VideoCodecView> VideoCodecs { get; set; }

        public ObservableCollection<DialRule> DialRules
        {
            get => _dialRules;
            set => SetProperty(ref _dialRules, value);
        }

        /// <summary>
        /// These strings are the entries of the option collections below, so a value chosen from
        /// those lists, such as IPVersion or DTMFMode, equals one of these constants.
        /// </summary>
        public const string PreferIPV4 = "PreferIPV4";
        public const string PreferIPV6 = "PreferIPV6";
        public const string IPV4 = "IPV4";
        public const string IPV6 = "IPV6";
        public const string rfc2833 = "rfc2833";
        public const string Inband = "Inband";
        public const string SIPINFO = "SIPINFO";
        public const string UDP = "UDP";
        public const string TCP = "TCP";
        public const string TLS = "TLS";
        public const string Disabled = "Disabled";
        public const string Always = "Always";

        private string _viewType = string.Empty;
        public string ViewType
        {
            get => _viewType;
            set => SetProperty(ref _viewType, value);
        }

        /// <summary>
        /// Each option list is built inline, and its entries are listed in display order.
        /// </summary>
        public ObservableCollection<string> EncryptAudioOptions { get; set; } =
            new ObservableCollection<string>() { Always, Disabled };

        public ObservableCollection<string> TransportOptions { get; set; } =
            new ObservableCollection<string>() { UDP, TCP, TLS };

        public ObservableCollection<string> DTMFOptions { get; set; } =
            new ObservableCollection<string>() { Inband, rfc2833, SIPINFO };


        public ObservableCollection<string> IPVersionOptions { get; set; } =
            new ObservableCollection<string>() { PreferIPV4, PreferIPV6, IPV4, IPV6 };


        /// <summary>
        /// Starts empty, so no IP version option matches until a value is assigned.
        /// </summary>
        private string _iPVersion = string.Empty;
        public string IPVersion
        {
            get => _iPVersion;
            set => SetProperty(ref _iPVersion, value);
        }

        private string _dTMFMode = string.Empty;
        public string DTMFMode
        {
            get => _dTMFMode;
            set => SetProperty(ref _dTMFMode, value);
        }

        /// <summary>
        /// Set once in the constructor; SaveProfile reads it to decide whether to start the phone
        /// book timer.
        /// </summary>
        private bool _sessioncloud  = false;
    
        public bool SessionCloud
        {
            get => _sessioncloud;
            set => SetProperty(ref _sessioncloud, value);
        }

        /// <summary>
        /// Backing field for DialRules; the constructor assigns it a new empty collection through
        /// the property, so change notification fires.
        /// </summary>
        private ObservableCollection<DialRule> _dialRules;
    
        /// <summary>
        /// OnNavigatedTo assigns Config and then reads this field directly, so both refer to the
        /// same object at that point.
        /// </summary>
        private Config _config;
        public Config Config
        {
            get => _config;
            set => SetProperty(ref _config, value);
        }

        public Profile SIPProfile
        {
            get => _profile;
            set => SetProperty(ref _profile, value);
        }
    
        /// <summary>
        /// True on any OS other than Windows, macOS or Linux, for example Android or iOS; the same
        /// three-OS check chooses the navigation targets below.
        /// </summary>
        private bool _isMobile;
        public bool IsMobile
        {
            get => _isMobile;
            set => SetProperty(ref _isMobile, value);
        }

        public DelegateCommand<DialRule> SelectRuleCommand
        {
            get; private set;
        }

    public DelegateCommand SaveProfileCommand
        {
            get; private set;
        }

    public DelegateCommand CancelCommand
        {
            get; private set;
        }

    public DelegateCommand CreateRuleCommand
        {
            get; private set;
        }
    
        public DelegateCommand NavigateToAdvancedCommand
        {
            get; private set;
        }
        
        public DelegateCommand NavigateToDialPlanCommand
        {
            get; private set;
        }
        
        public DelegateCommand WiFiCodecsCommand
        {
            get; private set;
        }
        
        public DelegateCommand WiFiVideoCodecsCommand
        {
            get; private set;
        }

        public DelegateCommand MobileAudioCodecsCommand
        {
            get; private set;
        }
        
        public DelegateCommand MobileVideoCodecsCommand
        {
            get; private set;
        }

        public DelegateCommand NavigatebackCommand
        {
            get; private set;
        }

        public DelegateCommand NavigateAccountsCommand
        {
            get; private set;
        }
        public DelegateCommand NavigateBackToMasterCommand
        {
            get; set;
        }
        public DelegateCommand<DialRule> SaveRulesCommand
        {
            get; private set;
        }

        public DelegateCommand<DialRule> ShowDeleteRuleCommand 
        {
            get; private set;
        }
        
        public DelegateCommand<DialRule> EditRuleCommand 
        {
            get; private set;
        }

        public DelegateCommand<DialRule> DeleteDialRuleCommand 
        {
            get; private set;
        }
        
        

    
        public SIPLoginViewModel(IRegionManager regionManager, IStringResource 
                    stringResource, ISaveAllRulesCommands saveAllRulesCommands, IDeleteRuleCommands deleteRuleCommand, ISettingsService settingsService, IRegistrationControl regControl, IPhoneBookService phoneBookService)
        {
            // Starts with a new Profile, so SIPProfile is not null even if navigation supplies no
            // "profile" parameter.
            SIPProfile = new Profile();
            _settingsService = settingsService;
            _regControl = regControl;
            // The app configuration is fetched once here; the cloud-type check below reads it.
            _appConfig = settingsService.AppConfig();
            _saveAllRulesCommands = saveAllRulesCommands;
            _regionManager = regionManager;
            _stringResource = stringResource;
            _phoneBookService = phoneBookService;
        
            // These three commands are created here and bound to the methods below.
            SaveProfileCommand = new DelegateCommand(SaveProfile); 
            NavigateAccountsCommand = new DelegateCommand(NavigateBackToAccounts);
            NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
        
            // FirstOrDefault yields null when no Config is stored, which is why OnNavigatedTo
            // reaches ThemeColor through a null-conditional.
            Config = _settingsService.Config.FirstOrDefault();
            
            var result = _appConfig.SessionCloudType();
            // The comparison is exact and case-sensitive, so a value such as "sessioncloud" in
            // lowercase leaves SessionCloud false.
            if (result == "SessionCloud" || result == "Whitelabel")
            {
                SessionCloud = true;
            }
            else
            {
                SessionCloud = false;
            }
        
            // Each new instance starts with an empty rule list.
            DialRules = new  ObservableCollection<DialRule>();

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                IsMobile = false;
            }
            else
            {
                IsMobile = true;
            }
        }
        
        /// <summary>
        /// Windows, macOS and Linux show the tablet accounts view in the SettingsDetailView region.
        /// Every other platform replaces the MasterDetailView region with the SIPAccounts view.
        /// </summary>
        private void NavigateBackToAccounts()
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "SIPAccountsTablet");
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts");
            }
        }

        /// <summary>
        /// The "viewtype" parameter carries the same name as the target view, so the settings
        /// screen receives the layout name it was opened with.
        /// </summary>
        private void NavigateBackToMaster()
        {
            var navigationParams = new NavigationParameters();

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                navigationParams.Add("viewtype", "SettingsScreenTablet");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet", navigationParams);
            }
            else
            {
                navigationParams.Add("viewtype", "SettingsScreen");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", navigationParams);
            }
        }
        
        /// <summary>
        /// The profile is saved before any navigation, so the dial pad opens after SaveProfiles has
        /// returned.
        /// </summary>
        private void SaveProfile()
        {
            _regControl.SaveProfiles(SIPProfile, true);
        
            // The phone book timer starts only when both conditions hold, SessionCloud and a
            // Windows, macOS or Linux host; other platforms never start it here.
            if (SessionCloud)
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    _phoneBookService.StartPhoneBookTimer();
            }

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                // Only the desktop dial pad receives the "fromSipLogin" flag; the other branch
                // navigates without parameters.
                var navigationParams = new NavigationParameters
                {
                    { "fromSipLogin", true }
                };
                // On each platform the MainView region is switched first and then the dial pad is
                // loaded into MasterDetailView: MainView with DialPadTablet here,
                // MobileTabsContainer with DialPad in the other branch.
                _regionManager.RequestNavigate("MainView", "MainView");
                _regionManager.RequestNavigate("MasterDetailView", "DialPadTablet", navigationParams);
            }
            else
            {
                _regionManager.RequestNavigate("MainView", "MobileTabsContainer");
                _regionManager.RequestNavigate("MasterDetailView", "DialPad");
            }
        }

        /// <summary>
        /// No cleanup happens when the view is left; the profile and view type stay on the
        /// instance.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
   
        }

        /// <summary>
        /// The order matters: the config and theme are applied first, then the parameters, and
        /// codec defaults are filled in last so they go onto whichever profile ends up in
        /// SIPProfile.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // --- Switch Avalonia resource color dynamically ---

            Config = _settingsService.Config.FirstOrDefault();
            // Both brushes are changed in place rather than replaced, so every control bound to
            // BrandColour or AccentColour takes the new colour.
            var currentBrandingBrush = (SolidColorBrush)Application.Current.FindResource("BrandColour");
            var currentAccentBrush = (SolidColorBrush)Application.Current.FindResource("AccentColour");

            // Recolouring happens only when ThemeColor is set and both brushes were found. Both
            // brushes get the same colour, and Color.Parse throws if ThemeColor is not a colour
            // string it accepts.
            if (_config?.ThemeColor != null && currentBrandingBrush != null && currentAccentBrush != null )
            {
                currentBrandingBrush.Color = Color.Parse(_config.ThemeColor);
                currentAccentBrush.Color = Color.Parse(_config.ThemeColor);
            }
            
            if (navigationContext.Parameters.ContainsKey("NewProfile"))
            {
                var isnew = navigationContext.Parameters.GetValue<bool>("NewProfile");
            }
            
            // If "viewtype" is absent, ViewType keeps its previous value, which is empty on a new
            // instance.
            if (navigationContext.Parameters.ContainsKey("viewtype"))
            {
                ViewType = navigationContext.Parameters.GetValue<string>("viewtype");
            }
            
            // Without a "profile" parameter, the profile from a previous visit, or the empty one
            // from the constructor, stays in place.
            if (navigationContext.Parameters.ContainsKey("profile"))
            {
                SIPProfile = navigationContext.Parameters.GetValue<Profile>("profile");
            }

            // Only an empty Wi-Fi audio list triggers the defaults, and video codecs are loaded in
            // the same branch. For example, a profile with two audio codecs and no video codecs
            // gets no video defaults here.
            if (SIPProfile.CodecsWifiArray.Count == 0)
            {
                Profile.LoadAudioCodecs(SIPProfile.CodecsWifiArray, SIPProfile);
                Profile.LoadVideoCodecs(SIPProfile.VideoCodecsWifiArray, SIPProfile);
            }
        }
    }
}
