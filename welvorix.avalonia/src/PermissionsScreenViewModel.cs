/*
 * Drives the permission onboarding screens. It reads the grant state of eight device permissions
 * from an IPermissions service into bindable flags, and exposes commands that request a
 * permission, skip one, or move between per-permission pages in the "MainView" region.
 * OnNavigatedTo must run first for the Allow commands to behave as expected, because each Allow
 * method only asks for a permission while its flag is still false. The ungranted-permissions flow
 * is driven by a permission name passed from the view, and any name it does not recognise ends the
 * flow by routing to the dial pad. That exit sends an AppStart connection event, then picks SIP
 * login, the platform login screen or the dial pad based on stored SIP accounts and configuration.
 */
using Prism;
using System;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Navigation.Regions;
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;
using static welvorix.core.Events;
using welvorix.services;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.SignatureVerifiers;
using System.Runtime;
using System.Net.WebSockets;
using controls = Avalonia.Controls;
using NAudio.CoreAudioApi;

namespace welvorix.avalonia
{
    /// <summary>
    /// Overrides OnNavigatedTo from ViewModelBase, so its state is refreshed each time the page is
    /// shown.
    /// </summary>
    public class PermissionsScreenViewModel : ViewModelBase
    {
        IRegionManager _regionManager;
        IStringResource _stringResource;
        IEventAggregator _ea;
        /// <summary>
        /// Every permission read, grant, check and skip in this class goes through this one
        /// service.
        /// </summary>
        IPermissions? _androidPermissions;
        ISettingsService _settingsService;
        IPlatformNavigation _platformNavigation;
        IBackgroundService _backgroundService;
        IAppConfiguration _appConfig;

        private bool _micAllowed;
        private bool _cameraAllowed;
        private bool _contactsAllowed;
        private bool _notificationsAllowed;
        private bool _nearbyDevicesAllowed;
        private bool _bluetoothAllowed;
        private bool _callPhoneAllowed;
        private bool _ignoreBatteryAllowed;
        private bool _fromSettings;
        /// <summary>
        /// Static, so a count stored during one navigation is shared by every instance of this view
        /// model.
        /// </summary>
        static int _permissionCount;

        public DelegateCommand NavigateBluetoothCommand { get; private set; }
        public DelegateCommand NavigateCameraCommand { get; private set; }
        public DelegateCommand NavigateContactsCommand { get; private set; }
        public DelegateCommand NavigateNotificationsCommand { get; private set; }
        public DelegateCommand NavigateMicCommand { get; private set; }
        public DelegateCommand NavigateNearbyDevicesCommand { get; private set; }
        public DelegateCommand NavigateBackToMasterCommand { get; set; }
        public DelegateCommand NavigateToDialPadCommand { get; set; }
        public DelegateCommand NavigateToSipLoginCommand { get; set; }
        public DelegateCommand AllowMicCommand { get; set; }
        public DelegateCommand AllowNearbyDevicesCommand { get; set; }
        public DelegateCommand AllowNotificationsCommand { get; set; }
        public DelegateCommand AllowCameraCommand { get; set; }
        public DelegateCommand AllowContactsCommand { get; set; }
        public DelegateCommand AllowBluetoothCommand { get; set; }
        public DelegateCommand AllowCallPhoneCommand { get; set; }
        public DelegateCommand AllowIgnoreBatteryCommand { get; set; }
        /// <summary>
        /// Receives the permission name as the command parameter; AllowUnGrantedPermissions lists
        /// the names it accepts.
        /// </summary>
        public DelegateCommand<string> AllowUnGrantedPermissionsCommand { get; set; }
        public DelegateCommand<string> SkipPermissionCommand { get; set; }
        /// <summary>
        /// Stores the injected services and wires each command to its private handler. No
        /// permission state is read here, so the flags stay false until OnNavigatedTo runs.
        /// </summary>
        public PermissionsScreenViewModel(IRegionManager regionManager, IStringResource stringResource, IEventAggregator ea, IPermissions? androidPermissions, IBackgroundService backgroundService, IPlatformNavigation platformNavigation, IAppConfiguration appConfig, ISettingsService settingsService)
        {
            _ea = ea;
            _regionManager = regionManager;
            _stringResource = stringResource;
            _androidPermissions = androidPermissions;
            _settingsService = settingsService;
            _platformNavigation = platformNavigation;
            _backgroundService = backgroundService;
            _appConfig = appConfig;

            NavigateBluetoothCommand = new DelegateCommand(NavigateBluetooth);
            NavigateCameraCommand = new DelegateCommand(NavigateCamera);
            NavigateContactsCommand = new DelegateCommand(NavigateContacts);
            NavigateNotificationsCommand = new DelegateCommand(NavigateNotifications);
            NavigateMicCommand = new DelegateCommand(NavigateMic);
            NavigateNearbyDevicesCommand = new DelegateCommand(NavigateNearbyDevices);
            NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
            NavigateToSipLoginCommand = new DelegateCommand(NavigateToSipLogin);
            NavigateToDialPadCommand = new DelegateCommand(NavigateToDialPad);
            AllowMicCommand = new DelegateCommand(AllowMic);
            AllowNearbyDevicesCommand = new DelegateCommand(AllowNearbyDevices);
            AllowNotificationsCommand = new DelegateCommand(AllowNotifications);
            AllowCameraCommand = new DelegateCommand(AllowCamera);
            AllowContactsCommand = new DelegateCommand(AllowContacts);
            AllowBluetoothCommand = new DelegateCommand(AllowBluetooth);
            AllowUnGrantedPermissionsCommand = new DelegateCommand<string>(AllowUnGrantedPermissions);
            SkipPermissionCommand = new DelegateCommand<string>(SkipPermission);
            AllowCallPhoneCommand = new DelegateCommand(AllowCallPhone);
            AllowIgnoreBatteryCommand = new DelegateCommand(AllowIgnoreBattery);

        }

        /// <summary>
        /// Each Navigate method pairs one check call with one page. Here the nearby-devices check
        /// runs before the Bluetooth page is shown.
        /// </summary>
        private void NavigateBluetooth()
        {
            _androidPermissions.CheckNearbyDevicesPermission();
            _regionManager.RequestNavigate("MainView", "BluetoothPermission");
        }
        private void NavigateCamera()
        {
            _androidPermissions.CheckContactsPermission();
            _regionManager.RequestNavigate("MainView", "CameraPermission");
        }
        private void NavigateContacts()
        {
            _androidPermissions.CheckNotificationsPermission(Permissions.NOTIFICATIONS_STARTUP_PERMISSIONS_REQUEST_CODE);
            _regionManager.RequestNavigate("MainView", "ContactsPermission");
        }
        private void NavigateNotifications()
        {
            // The notifications page is preceded by the microphone check, the same check
            // NavigateMic makes.
            _androidPermissions.CheckMicPermission();
            _regionManager.RequestNavigate("MainView", "NotificationsPermission");
        }
        private void NavigateMic()
        {
            _androidPermissions.CheckMicPermission();
            _regionManager.RequestNavigate("MainView", "MicPermission");
        }
        private void NavigateNearbyDevices()
        {
            _androidPermissions.CheckCameraPermission();
            _regionManager.RequestNavigate("MainView", "NearbyPermission");
        }
        /// <summary>
        /// Targets the "MasterDetailView" region rather than "MainView", and passes a viewtype
        /// parameter of "SettingsScreen" alongside the target.
        /// </summary>
        private void NavigateBackToMaster()
        {
            NavigationParameters navigationParams = new NavigationParameters();
            navigationParams.Add("viewtype", "SettingsScreen");
            _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", navigationParams);
        }
        /// <summary>
        /// Final step of the flow. It runs the Bluetooth check, announces app start, then routes on
        /// whether any SIP account exists.
        /// </summary>
        private void NavigateToDialPad()
        {
            _androidPermissions.CheckBluettoothPermission();
            // Sent before the routing decision, so the AppStart event goes out on every path,
            // including the login paths.
            SendAppStartEvent();
            // With zero stored SIP accounts, the user is routed to a login instead of the dial
            // pad.
            if (_settingsService.SIPAccounts.Count <= 0)
            {
                // First() throws InvalidOperationException if Config is empty. An
                // externalProvisioning value of false leads to ShowSipLogin; true leads to the
                // platform login screen.
                if (_settingsService.Config.First().externalProvisioning == false)
                {
                    ShowSipLogin();
                    
                    return;
                    
                }
                _platformNavigation.NavigateToLoginScreen();
                return;
            }
            _platformNavigation.NavigateToDialPad();
        }

        /// <summary>
        /// Builds a Profile and opens the SIP login page with it, flagged through "NewProfile" as a
        /// new profile.
        /// </summary>
        private void ShowSipLogin()
        {
            var navigationParams = new NavigationParameters();
            Profile profile = null;
            // In session-cloud mode, the profile is seeded from the first config's first brand
            // profile. If there is no config, or it is not initialised, the method returns and
            // nothing is navigated.
            if (_appConfig.SessionCloud())
            {
                var config = _settingsService.Config.FirstOrDefault();
                if (config != null && config.initialised)
                {
                    // First() throws if brandProfile is empty, even when the config is
                    // initialised.
                    profile = new Profile(config.brandProfile.First());
                }
                else
                {
                    return;
                }
            }
            else
              profile = new Profile();
            navigationParams.Add("profile", profile);
            navigationParams.Add("NewProfile", true);
            // On macOS, Windows and Linux, the tablet login view is registered with "MainView" and
            // then navigated to. Every other system, such as Android or iOS, hands the same
            // parameters to platform navigation.
            if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
            {
                _regionManager.RegisterViewWithRegion("MainView", "SIPLoginTablet");
                _regionManager.RequestNavigate("MainView", "SIPLoginTablet", navigationParams);
            }
            else
              _platformNavigation.NavigateToSipLogin(navigationParams);
        }
        /// <summary>
        /// Wraps an AppStart instance as a WelvoRixEvent and passes it to the background service's
        /// connection-event channel.
        /// </summary>
        private void SendAppStartEvent()
        {

            WelvoRixEvent appEvent = new AppStart();
            _backgroundService.SendConnectionEvent(appEvent);


        }

        /// <summary>
        /// Unlike NavigateToDialPad, this goes straight to the LoginScreen page in "MainView", with
        /// no permission check and no AppStart event.
        /// </summary>
        private void NavigateToSipLogin()
        {
            _regionManager.RequestNavigate("MainView", "LoginScreen");
        }
        #region Properties
        /// <summary>
        /// Each flag mirrors one permission's grant state. OnNavigatedTo fills them, and the Allow
        /// methods read them as guards.
        /// </summary>
        public bool MicAllowed
        {
            get { return _micAllowed; }
            set { SetProperty(ref _micAllowed, value); }
        }
        public bool CameraAllowed
        {
            get { return _cameraAllowed; }
            set { SetProperty(ref _cameraAllowed, value); }
        }
        public bool ContactsAllowed
        {
            get { return _contactsAllowed; }
            set { SetProperty(ref _contactsAllowed, value); }
        }
        public bool NotificationsAllowed
        {
            get { return _notificationsAllowed; }
            set { SetProperty(ref _notificationsAllowed, value); }
        }
        public bool NearbyDevicesAllowed
        {
            get { return _nearbyDevicesAllowed; }
            set { SetProperty(ref _nearbyDevicesAllowed, value); }
        }
        public bool BluetoothAllowed
        {
            get { return _bluetoothAllowed; }
            set { SetProperty(ref _bluetoothAllowed, value); }
        }
        public bool CallPhoneAllowed
        {
            get { return _callPhoneAllowed; }
            set { SetProperty(ref _callPhoneAllowed, value); }
        }
        public bool IgnoreBatteryAllowed
        {
            get { return _ignoreBatteryAllowed; }
            set { SetProperty(ref _ignoreBatteryAllowed, value); }
        }

        public bool FromSettings
        {
            get { return _fromSettings; }
            set { SetProperty(ref _fromSettings, value); }
        }
        /// <summary>
        /// Computed from the running OS on every read, so the value is fixed for the process, and
        /// the getter raises no change notification.
        /// </summary>
        public bool IsAndroid
        {
            get { return OperatingSystem.IsAndroid(); }
        }
        public bool IsIOS
        {
            get { return OperatingSystem.IsIOS(); }
        }
        #endregion
        /// <summary>
        /// Each Allow method requests its permission only while its flag is false. The flag is not
        /// re-read afterwards, so it stays false until the next OnNavigatedTo, and a second tap
        /// requests again.
        /// </summary>
        private void AllowMic()
        {
            if (!MicAllowed)
            {
                _androidPermissions.GrantMicPermission();
            }
        }
        private void AllowCamera()
        {
            if (!CameraAllowed)
            {
                _androidPermissions.GrantCameraPermission();
            }
        }
        private void AllowContacts()
        {
            if (!ContactsAllowed)
            {
                _androidPermissions.GrantContactsPermission();
            }
        }

        private void AllowNearbyDevices()
        {
            if (!NearbyDevicesAllowed)
            {
                _androidPermissions.GrantNearbyDevicesPermission();
            }
        }
        private void AllowNotifications()
        {
            if (!NotificationsAllowed)
            {
                _androidPermissions.GrantNotificationsPermission();
                // Unlike the other Allow methods, this re-reads the status right away, so the
                // bound flag can turn true without leaving the page. Whether it does depends on
                // what the service reports at that moment.
                NotificationsAllowed = _androidPermissions.GetNotificationsPermissonStatus();
            }

        }
        private void AllowBluetooth()
        {
            if (!BluetoothAllowed)
            {
                _androidPermissions.GrantBluetoothPermission();
            }
        }
        private void AllowIgnoreBattery()
        {
            if(!IgnoreBatteryAllowed)
            {
               _androidPermissions.GrantIgnoreBatteryPermission();
            }
        }
        private void AllowCallPhone()
        {
            if (!CallPhoneAllowed)
            {
                _androidPermissions.GrantCallPhonePermissionStatus();
            }
        }
        /// <summary>
        /// Runs on every navigation to this page, so coming back from a prompt or another page
        /// refreshes all eight flags from the service.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {


            MicAllowed = _androidPermissions.GetMicPermissonStatus();
            CameraAllowed = _androidPermissions.GetCameraPermissonStatus();
            ContactsAllowed = _androidPermissions.GetContactsPermissonStatus();
            NotificationsAllowed = _androidPermissions.GetNotificationsPermissonStatus();
            NearbyDevicesAllowed = _androidPermissions.GetNearbyDevicesPermissonStatus();
            BluetoothAllowed = _androidPermissions.GetBluetoothPermissonStatus();
            CallPhoneAllowed = _androidPermissions.GetCallPhonePermissonStatus();
            IgnoreBatteryAllowed = _androidPermissions.GetIgnoreBatteryPermission();

            // The "permissionCount" parameter is optional. When it is absent, the static count
            // keeps whatever an earlier navigation stored.
            if (navigationContext.Parameters.ContainsKey("permissionCount"))
            {
                _permissionCount = navigationContext.Parameters.GetValue<int>("permissionCount");
            }
        }
        /// <summary>
        /// Hands the whole not-granted flow to the service; this class does not track which
        /// permission comes next.
        /// </summary>
        public void StartUnGrantedPermissions()
        {
           _androidPermissions.HandleNotGrantedPermissions();
        }
        
        /// <summary>
        /// Requests the named permission without checking its flag, unlike the Allow methods. Names
        /// match by exact, case-sensitive comparison: "Mic" requests the microphone, but "mic",
        /// null or any unlisted value falls to the else branch and ends the flow at
        /// NavigateToDialPad.
        /// </summary>
        public void AllowUnGrantedPermissions(string nextpermission)
        { 
            NavigationParameters navigationParams = new NavigationParameters();
            if (nextpermission == "Mic")
            {
                _androidPermissions.GrantMicPermission();

            }
            else if (nextpermission == "Notification")
            {
                _androidPermissions.GrantNotificationsPermission();

            }
            else if (nextpermission == "Contacts")
            {
                _androidPermissions.GrantContactsPermission();

            }
            else if (nextpermission == "Camera")
            {
                _androidPermissions.GrantCameraPermission();

            }
            else if (nextpermission == "Nearby")
            {
                _androidPermissions.GrantNearbyDevicesPermission();
            }
            else if (nextpermission == "Bluetooth")
            {
                _androidPermissions.GrantBluetoothPermission();
            }
            else if (nextpermission == "IgnoreBattery")
            {
                _androidPermissions.GrantIgnoreBatteryPermission();
            }
            else if (nextpermission == "CallPhone")
            {
                _androidPermissions.GrantCallPhonePermissionStatus();
            }
            else
            {
                NavigateToDialPad();
            }
        }

        /// <summary>
        /// Passes the name unchanged to the service, which decides what skipping does; no flag or
        /// page changes here.
        /// </summary>
        public void SkipPermission(string nextpermission)
        {
            
            _androidPermissions.SkipPermission(nextpermission);
        }

    }
}
