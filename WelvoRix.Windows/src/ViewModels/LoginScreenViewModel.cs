/*
 * Backs the login screen. Preferences, config and app configuration are read once in the
 * constructor. The app configuration decides the screen's brushes and placeholders: a
 * "SessionCloud" type gets fixed colors and localized placeholders, other cloud types get colors
 * and placeholders from provisioning settings, and with SessionCloud off nothing is styled.
 * Signing in passes the entered credentials to ISIPProvisioning, clears them and shows progress
 * until a SignInResultEvent arrives. The exit command sends an AppExit through the background
 * service.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using CsvHelper;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Windows.ViewModels
{
    public class LoginScreenViewModel : BindableBase, INavigationAware
    {
        IParseService _parse;
        IEventAggregator _ea;
        ISettingsService _settingsService;
        IBackgroundService _backgroundservice;
        ISIPProvisioning _sipprovisioning;
        IAppConfiguration _appConfig;
        IRegionManager _regionManager;
        IStringResource _stringResource;
        Preferences _prefs;
        Config _config;
        string _passwordPlaceholder;
        string _usernamePlaceholder;
        SolidColorBrush _signinTextColor;
        SolidColorBrush _signinColor;
        SolidColorBrush _provisioningTextColor;
        SolidColorBrush _backgroundColor;

        string _providerId;
        string _password;

        /// <summary>
        /// Drives the progress indicator; it is true from the start of a sign-in until a
        /// SignInResultEvent is received.
        /// </summary>
        bool progressValue;


        public DelegateCommand SignInCommand { get; private set; }

        public string PasswordPlaceholder
        {
            get => _passwordPlaceholder;
            set => SetProperty(ref _passwordPlaceholder, value);
        }

        public string UsernamePlaceholder
        {
            get => _usernamePlaceholder;
            set => SetProperty(ref _usernamePlaceholder, value);
        }

        public SolidColorBrush SignInTextColor
        {
            get => _signinTextColor;
            set => SetProperty(ref _signinTextColor, value);
        }

        public SolidColorBrush SignInColor
        {
            get => _signinColor;
            set => SetProperty(ref _signinColor, value);
        }

        public SolidColorBrush ProvisioningTextColor
        {
            get => _provisioningTextColor;
            set => SetProperty(ref _provisioningTextColor, value);
        }

        public SolidColorBrush BackgroundColor
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value);
        }

        public string ProviderId
        {
            get => _providerId;
            set => SetProperty(ref _providerId, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public bool ProgressValue
        {
            get => progressValue;
            set
            {
                SetProperty(ref progressValue, value);
            }
        }

        public DelegateCommand ExitCommand { get; private set; }

        public LoginScreenViewModel(ISettingsService settingsService, IBackgroundService backgroundService, IParseService parse, ISIPProvisioning sipprovisioning, IEventAggregator ea, IRegionManager regionManager, IStringResource stringResource)
        {
            _parse = parse;
            _settingsService = settingsService;
            _ea = ea;
            _sipprovisioning = sipprovisioning;
            _regionManager = regionManager;
            _backgroundservice = backgroundService;
            _stringResource = stringResource;
            // FirstOrDefault gives null for either store when it has no entries.
            _prefs = _settingsService.UserPreferences.FirstOrDefault();
            _config = _settingsService.Config.FirstOrDefault();
            _appConfig = _settingsService.AppConfig();

            SignInCommand = new DelegateCommand(SignIn);
            ExitCommand = new DelegateCommand(ExitApp);

            // These literals are shown as they are when SessionCloud is off. In the "SessionCloud"
            // branch they serve as resource keys for the localized text.
            UsernamePlaceholder = "Username";
            PasswordPlaceholder = "Password";
            Password = "";
            ProgressValue = false;

            // With SessionCloud off, none of the four brushes is assigned and they stay null.
            if (_appConfig.SessionCloud())
            {
                if (_appConfig.SessionCloudType() == "SessionCloud")
                {
                    BackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1470A3"));
                    SignInColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#009900"));
                    ProvisioningTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                    SignInTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                    UsernamePlaceholder = _stringResource.GetString(UsernamePlaceholder); 
                    PasswordPlaceholder = _stringResource.GetString(PasswordPlaceholder);
                }
                else
                {
                    // ColorConverter.ConvertFromString throws on a string it cannot parse, and
                    // nothing here catches it, so a bad provisioning color makes construction
                    // fail.
                    BackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_appConfig.ProvisioningBackgroundColor()));
                    SignInColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_appConfig.ProvisioningSignInColor()));
                    ProvisioningTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_appConfig.ProvisioningTextColor()));
                    SignInTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_appConfig.ProvisioningSignInTextColor()));
                    UsernamePlaceholder = _appConfig.UsernamePlaceholder();
                    PasswordPlaceholder = _appConfig.PasswordPlaceholder();
                }
            }            
        }

        /// <summary>
        /// Exposes the injected background service; ExitApp sends its event through this property.
        /// </summary>
        public IBackgroundService Service => _backgroundservice;

        void ExitApp()
        {
            AppExit exit = new AppExit();
            Service.SendConnectionEvent(exit);
        }

        /// <summary>
        /// Nothing happens when SessionCloud is off. The fields are cleared right after SetupConfig
        /// has taken their values, so the entered password no longer stays in the bound property.
        /// </summary>
        void SignIn()
        {
            if (_appConfig.SessionCloud())
            {
                _sipprovisioning.SetupConfig(ProviderId, Password, true, false);
                ProviderId = "";
                Password = "";
                ProgressValue = true;
                // This subscription has no thread option, so Prism calls SignInResult on the
                // thread that publishes the event.
                _ea.GetEvent<SignInResultEvent>().Subscribe(SignInResult);
            }
        }

        /// <summary>
        /// The result value is not inspected; success and failure both hide progress and clear the
        /// fields.
        /// </summary>
        void SignInResult(bool result)
        {
            ProgressValue = false;
            ProviderId = "";
            Password = "";
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the login
            // view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            
        }
    }
}
