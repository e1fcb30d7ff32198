/*
 * Backs the login screen. It turns credentials from any of five sources into calls to the SIP
 * provisioning service's SetupConfig: a typed provider ID and password, a scanned QR code, a
 * desktop pairing session, a pasted setup code, or a desktop URL activation. The constructor wires
 * the commands and event subscriptions, picks brushes and placeholders from the app configuration,
 * and on desktop starts a pairing session. QR payloads pass through OnInitialised, and setup codes
 * and URL activations pass through FetchAndProvisionAsync, to four configuration helpers that may
 * first delete existing SIP accounts and may replace XMPP profiles. ProgressValue and
 * PairingStatus report progress, and SignInResult, subscribed again before each attempt and
 * unsubscribed after each result, clears the spinner.
 */
using Newtonsoft.Json;
using Prism.Commands;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using welvorix.avalonia.utils;
using AvaloniaApplication = Avalonia.Application;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using welvorix.services;
using Serilog;
using Microsoft.Extensions.Logging;
using System.Threading;

namespace welvorix.avalonia;
/// <summary>
/// Several entry points share state: the operator code and provisioning password are staged in
/// _config before each SetupConfig call, and the static _pairingNavigated flag gates what a
/// successful result does.
/// </summary>
public class LoginScreenViewModel : ViewModelBase
{

    private IParseService _parse;
    private IEventAggregator _ea;
    private ISettingsService _settingsService;
    private IBackgroundService _backgroundservice;
    private ISIPProvisioning _sipprovisioning;
    private IAppConfiguration _appConfig;
    private IRegionManager _regionManager;
    private IStringResource _stringResource;
    private IPlatformNavigation _platformNavigation;
    private IBarCodeScanner _barcodeScanner;
    private IRegistrationControl _registrationControl;
    private IPermissions _permissions;
    private readonly ILogger<LoginScreenViewModel> _log;
    private Preferences _prefs;
    /// <summary>
    /// First Config entry from the settings service, or null if that collection is empty. The
    /// provisioning helpers write operatorcode and provisioningpassword into it and then pass those
    /// same members to SetupConfig, so a write must come before the call.
    /// </summary>
    private Config _config;

    public LoginScreenViewModel(
        ISettingsService settingsService,
        IBackgroundService backgroundService,
        IRegistrationControl registrationControl,
        IParseService parse,
        ISIPProvisioning sipprovisioning,
        IEventAggregator ea,
        IRegionManager regionManager,
        IPlatformNavigation platformNavigation,
        IStringResource stringResource,
        IBarCodeScanner barcodeScanner,
        IPermissions permissions,
        ILogger<LoginScreenViewModel> log)
    {


        // The whole constructor body sits in one try, so an exception at any step is logged and
        // every later step is skipped. For example, a throw while setting colours leaves the
        // pairing session unstarted.
        try
        {
            _parse = parse;
            _settingsService = settingsService;
            _ea = ea;
            _sipprovisioning = sipprovisioning;
            _regionManager = regionManager;
            _backgroundservice = backgroundService;
            _registrationControl = registrationControl;
            _stringResource = stringResource;
            _platformNavigation = platformNavigation;
            _barcodeScanner = barcodeScanner;
            _permissions = permissions;
            _log = log;
            // FirstOrDefault returns null when the collection is empty, so both fields may hold
            // null here.
            _prefs = _settingsService.UserPreferences.FirstOrDefault();
            _config = _settingsService.Config.FirstOrDefault();

            _appConfig = _settingsService.AppConfig();
            
            // New commands
            SignInCommand = new DelegateCommand(SignIn);
            ScanQRCodeCommand = new DelegateCommand(ScanQRCode);
            SubmitSetupCodeCommand = new DelegateCommand(SubmitSetupCode);
            ExitCommand = new DelegateCommand(ExitApp);
            // Localized strings
            UsernamePlaceholder = _stringResource.GetString("ProviderId") ?? "Provider ID";
            PasswordPlaceholder = _stringResource.GetString("Password") ?? "Password";

            // Initial values
            Password = "";
            // False hides the activity indicator. Each provisioning path sets it true and relies
            // on SignInResult or its own failure branch to clear it.
            ProgressValue = false;

            // Event subscriptions
            _ea.GetEvent<ShowMainScreenNotification>().Subscribe(ShowMainScreen, ThreadOption.UIThread);
            // Subscribed without a thread option, so the handler may run on the publisher's
            // thread. This is why SignInResult posts its property changes to the dispatcher.
            _ea.GetEvent<SignInResultEvent>().Subscribe(SignInResult);


            // URL activation is handled only on desktop systems. The handler reads the scheme and
            // token from IInitialCredentialsProvider, not from an event payload.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                _ea.GetEvent<MacOSHandleURlEventProvisioning>().Subscribe(OnUrlActivation, ThreadOption.UIThread);


            // Brushes and config placeholders are assigned only when the session cloud is enabled.
            // Otherwise the four brush properties keep their null defaults.
            if (_appConfig.SessionCloud())
            {
                var converter = new BrushConverter();

                // The "SessionCloud" type gets fixed brushes. Any other type reads each colour
                // from the app configuration and falls back to the defaults below.
                if ((_appConfig.SessionCloudType() == "SessionCloud"))
                {
                    BackgroundColor = SolidColorBrush.Parse("#1470A3");
                    SignInColor = SolidColorBrush.Parse("#009900");
                    ProvisioningTextColor = SolidColorBrush.Parse("#FFFFFF");
                    SignInTextColor = SolidColorBrush.Parse("#FFFFFF");

                }
                else
                {
                    // Fallback brushes, used only when the matching configured colour string fails
                    // to parse.
                    var bg = SolidColorBrush.Parse("#000000");
                    var signIn = SolidColorBrush.Parse("#00FF00");
                    var provisioning = SolidColorBrush.Parse("#FFFFFF");
                    var signInText = SolidColorBrush.Parse("#FFFFFF");


                    // Each colour is parsed in its own try, so one bad value replaces only that
                    // brush. A malformed background with a valid sign-in colour still keeps the
                    // configured sign-in colour.
                    try
                    {
                        BackgroundColor = SolidColorBrush.Parse(_appConfig.ProvisioningBackgroundColor());

                    }
                    catch (Exception ex)
                    {
                        BackgroundColor = bg;
                    }

                    try
                    {
                        SignInColor = SolidColorBrush.Parse(_appConfig.ProvisioningSignInColor());

                    }
                    catch (Exception ex)
                    {
                        SignInColor = signIn;
                    }

                    try
                    {
                        ProvisioningTextColor = SolidColorBrush.Parse(_appConfig.ProvisioningTextColor());
                    }
                    catch (Exception ex)
                    {
                        ProvisioningTextColor = provisioning;
                    }

                    try
                    {
                        SignInTextColor = SolidColorBrush.Parse(_appConfig.ProvisioningSignInTextColor());
                    }
                    catch (Exception ex)
                    {
                        SignInTextColor = signInText;
                    }

                    // Overwrites the localized placeholders set earlier with values from the app
                    // configuration, but only for the non-"SessionCloud" type.
                    UsernamePlaceholder = _appConfig.UsernamePlaceholder();
                    PasswordPlaceholder = _appConfig.PasswordPlaceholder();
                }

            }

            // Desktop pairing mode check
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                // The flag is static, so this resets it for every instance, not just this one.
                _pairingNavigated = false;
                try
                {
                    // Whether the pairing service resolves decides pairing mode. If Resolve
                    // throws, the refresh command, the two event handlers and the session are all
                    // skipped, and IsDesktopPairingMode stays false.
                    _pairingService = ContainerLocator.Container.Resolve<IDesktopPairingService>();
                    IsDesktopPairingMode = true;
                    RefreshQRCodeCommand = new DelegateCommand(async () => await StartPairingAsync());
                    _pairingService.OnCredentialsReceived += OnPairingCredentialsReceived;
                    _pairingService.OnPairingError += OnPairingErrorReceived;
                    // The task is kept so that OnNavigatedTo does not start a second session while
                    // this one is still running.
                    _pairingTask = StartPairingAsync();
                }
                catch (Exception)
                {
                    IsDesktopPairingMode = false;
                }
            }

        }
        catch (Exception ex)
        {
            // Constructor failures are only logged at information level, and the view model stays
            // partly initialised.
            _log.LogInformation(ex.Message);
        }

    }

    /// <summary>
    /// Exposes the background service, which ExitApp uses to send the AppExit connection event.
    /// </summary>
    public IBackgroundService Service => _backgroundservice;

    public DelegateCommand SignInCommand { get; private set; }
    public DelegateCommand ScanQRCodeCommand { get; private set; }
    /// <summary>
    /// Assigned only when the pairing service resolves on desktop. Otherwise it stays null.
    /// </summary>
    public DelegateCommand RefreshQRCodeCommand { get; private set; }

    private string _passwordPlaceholder = string.Empty;
    public string PasswordPlaceholder
    {
        get => _passwordPlaceholder;
        set => SetProperty(ref _passwordPlaceholder, value);
    }

    private string _usernamePlaceholder = String.Empty;

    public string UsernamePlaceholder
    {
        get => _usernamePlaceholder;
        set => SetProperty(ref _usernamePlaceholder, value);
    }

    // Avalonia brush properties — used for UI binding in .axaml
    private SolidColorBrush _signinTextColor;
    public SolidColorBrush SignInTextColor
    {
        get => _signinTextColor;
        set => SetProperty(ref _signinTextColor, value);
    }

    private SolidColorBrush _signinColor;
    public SolidColorBrush SignInColor
    {
        get => _signinColor;
        set => SetProperty(ref _signinColor, value);
    }

    private SolidColorBrush _provisioningTextColor;
    public SolidColorBrush ProvisioningTextColor
    {
        get => _provisioningTextColor;
        set => SetProperty(ref _provisioningTextColor, value);
    }

    private SolidColorBrush _backgroundColor;
    public SolidColorBrush BackgroundColor
    {
        get => _backgroundColor;
        set => SetProperty(ref _backgroundColor, value);
    }

    private string _providerId = string.Empty;
    public string ProviderId
    {
        get => _providerId;
        set => SetProperty(ref _providerId, value);
    }

    private string _password = string.Empty;
    public string Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }

    private bool progressValue;
    public bool ProgressValue
    {
        get => progressValue;
        set => SetProperty(ref progressValue, value);
    }
    /// <summary>
    /// Sends AppExit through the background service before any shutdown. On desktop the shutdown
    /// itself is posted to the UI thread. On other platforms only the event is sent.
    /// </summary>
    private void ExitApp()
    {
        Events.AppExit appExit = new();

        Service.SendConnectionEvent((WelvoRixEvent)appExit);

        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            var dispatcher = Avalonia.Threading.Dispatcher.UIThread;
            dispatcher.Post(() =>
            {
                // Prefers an orderly desktop lifetime shutdown and uses Environment.Exit only when
                // no classic desktop lifetime is present.
                if (AvaloniaApplication.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                {
                    desktop.Shutdown();
                }
                else
                {
                    Environment.Exit(0); // fallback when there is no desktop lifetime
                }
            });
        }
    }

    /// <summary>
    /// Handles the main-screen notification after unsubscribing itself, so this handler acts at
    /// most once per instance.
    /// </summary>
    private void ShowMainScreen(object obj)
    {
        _ea.GetEvent<ShowMainScreenNotification>().Unsubscribe(ShowMainScreen);

        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
        {
            // On Android and iOS a missing permission stops navigation. Because the handler has
            // already unsubscribed, a later notification will not retry from here.
            if(_permissions.CheckAnyPermissionNotGranted()) return;

        }

        _platformNavigation.NavigateToDialPad();

    }
/// <summary>
/// Gates scanning on camera permission. iOS asks and carries on to scanning if the request is
/// granted. Other platforms trigger the permission prompt and return, so the user has to press scan
/// again after granting.
/// </summary>
private async void ScanQRCode()
    {

        try
        {

            if (!(_permissions.GetCameraPermissonStatus()))
            {
                if (OperatingSystem.IsIOS())
                {
                    var permissionStatus = await _permissions.RequestCameraPermissionAsync();
                    if (permissionStatus == false)
                    {
                        return;
                    }
                }
                else
                {
                    // This will pop up the permissions window if permissions not granted.
                    _permissions.CheckLoginCameraPermission();
                    return;
                }

            }

            // ProcessQRCode is async void and is not awaited, so its own try/catch is what handles
            // scan and parse errors. This catch does not see them.
            ProcessQRCode();


        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    /// <summary>
    /// Dispatches on the QR prefix and the colon- or pipe-separated key count. For example,
    /// "scsc:alice:secret" becomes keys ["alice","secret"] and calls
    /// OnInitialised("scsc","alice","secret",null) for both the SessionCloud and Whitelabel types.
    /// Combinations not matched below are dropped without a log entry.
    /// </summary>
    public async void ProcessQRCode()
    {
        try
        {
            
            // A null scan result becomes an empty string, which matches neither prefix and reaches
            // the unrecognized-prefix log.
            var qrdata = (await _barcodeScanner.ScanAsync())?.ToString() ??  string.Empty;
            var SessionCloudType = _appConfig.SessionCloudType();

            if (qrdata.StartsWith("scsc:"))
            {
                string scheme = "scsc";
                // Drops the five characters of "scsc:" and keeps the rest as the payload.
                string payload = qrdata.Substring(5, qrdata.Length - 5);
                string[] keys = payload.Split(':');

                // With one key, the whole payload goes in the username argument and the password
                // is empty. This is handled only for the SessionCloud type.
                if (keys.Length == 1)
                {
                    if (SessionCloudType == "SessionCloud")
                    {
                        string externalProvisioningURL = keys[0];
                        var username = "";
                        OnInitialised(scheme, externalProvisioningURL, username, null);
                    }
                }
                else if (keys.Length == 2)
                {

                    if (SessionCloudType == "SessionCloud")
                    {
                        string username = keys[0];
                        string password = keys[1];
                        OnInitialised(scheme, username, password, null);
                    }

                    if (SessionCloudType == "Whitelabel")
                    {
                        string username = keys[0];
                        string password = keys[1];
                        OnInitialised(scheme, username, password, null);
                    }

                }
                else if (keys.Length == 3)
                {

                    // With three keys, the first and third are rejoined with a colon into the
                    // username argument and the second becomes the password. For example,
                    // "scsc:a:b:c" gives OnInitialised("scsc","a:c","b",null).
                    if (SessionCloudType == "SessionCloud")
                    {
                        string externalProvisioningURL = keys[0];
                        var username = keys[1];
                        var sipdata = keys[2];

                        OnInitialised(scheme, externalProvisioningURL + ":" + sipdata, username, null);
                    }
                }


            }
            else if (qrdata.StartsWith("scloc:"))
            {
                string scheme = "scloc";
                // Drops the six characters of "scloc:". The rest is split on '|', not on ':'.
                string payload = qrdata.Substring(6, qrdata.Length - 6);
                string[] keys = payload.Split('|');

                // SessionCloud expects "user|json" and passes the JSON as sipdata with an empty
                // password. Whitelabel expects the JSON alone as a single key, with empty username
                // and password.
                if (SessionCloudType == "SessionCloud")
                {
                    if (keys.Length == 2)
                    {
                        var username = keys[0];
                        var sipaccounts = keys[1];

                        OnInitialised(scheme, username, "", sipaccounts);
                    }


                }
                else if (SessionCloudType == "Whitelabel")
                {
                    if (keys.Length == 1)
                    {
                        var sipaccounts = keys[0];

                        OnInitialised(scheme, "", "", sipaccounts);
                    }

                }


            }
            else
            {
                _log.LogInformation("ProcessQRCode: unrecognized QR prefix");
            }
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    /// <summary>
    /// Routes provisioning by scheme ("scsc", "scloc", or anything else) and by cloud type. It
    /// stages credentials in _config before calling one of the configuration helpers. It returns
    /// early with no effect when there is no app configuration.
    /// </summary>
    private void OnInitialised(
        string scheme,
        string username,
        string password,
        string sipdata)
    {

        if (_appConfig == null)
        {
            return;
        }


        var sessioncloud = _appConfig.SessionCloud();
        var sessioncloudtype = _appConfig.SessionCloudType();

        var external_provisioning = false;
        // The external-provisioning flag comes from the app configuration for Whitelabel and from
        // the first stored Config entry for every other type.
        var config = _settingsService.Config.FirstOrDefault();

        if (sessioncloudtype == "Whitelabel")
        {
            external_provisioning = _appConfig.ExternalProvisioning();
        }
        else
        {
            external_provisioning = config.externalProvisioning;
        }

        bool credentialsPresent = false;

        try
        {
            if (scheme == "scsc")
            {
                _log.LogInformation("OnInitialised() Scheme scsc external provisioning");

                // For scsc, credentials count as present only when both username and password are
                // non-empty. Only then are they copied into _config.
                if (username != null &&
                    username != "" &&
                    password != null &&
                    password != "")
                {
                    credentialsPresent = true;
                    _config.operatorcode = username;
                    _config.provisioningpassword = password;
                }

                // Whitelabel sets credentialsPresent to true and writes _config even when the
                // values are empty. The calls from ProcessQRCode always pass null sipdata, so
                // sipaccounts stays null on that path.
                if (sessioncloudtype == "Whitelabel")
                {
                    ProvisioningInfo[] sipaccounts = null;

                    credentialsPresent = true;

                    _config.operatorcode = username;
                    _config.provisioningpassword = password;

                    if (sipdata != null)
                    {
                        sipaccounts = JsonConvert.DeserializeObject<ProvisioningInfo[]>(sipdata);
                    }
                    _log.LogInformation("OnInitialised() Whitelabel external provisioning");
                    WhitelabelConfiguration(external_provisioning, credentialsPresent, sipaccounts);
                }
                else
                {
                    _log.LogInformation("OnInitialised() Generic external provisioning");
                    GenericConfiguration(
                        credentialsPresent,
                        scheme);
                }
            }
            else if (scheme == "scloc")
            {
                _log.LogInformation("OnInitialised() scheme scloc local provisioning");

                if (sessioncloudtype == "Whitelabel")
                {
                    _log.LogInformation("OnInitialised() Whitelabel scloc local provisioning");

                    // Whitelabel scloc data is read as a ProvisioningWrapper. Any SIP account
                    // means accountsPresent is true. XMPP accounts are provisioned after the SIP
                    // step, whatever its outcome.
                    var payload = JsonConvert.DeserializeObject<ProvisioningWrapper>(sipdata);
                    bool accountsPresent = payload.sipaccounts.Length != 0;

                    LocalWhitelabelConfiguration(accountsPresent,
                                                scheme,
                                                payload.sipaccounts);

                    ProvisionXmppAccounts(_settingsService, _log, payload.xmppaccounts);
                }
                else
                {
                    _log.LogInformation("OnInitialised() Generic scloc local provisioning");

                    // Generic scloc data is read as a ProvisioningInfoWrapper. Credentials need a
                    // non-empty username and at least one SIP account, and the provisioning
                    // password is staged as empty.
                    var payload = JsonConvert.DeserializeObject<ProvisioningInfoWrapper>(sipdata);
                    var sipaccounts= payload.SipAccounts.ToArray();

                    if (username != null &&
                        username != "" &&
                        sipaccounts.Length != 0)
                    {
                        credentialsPresent = true;
                        _config.operatorcode = username;
                        _config.provisioningpassword = "";
                    }

                    LocalGenericConfiguration(
                                    credentialsPresent,
                                    scheme,
                                    sipaccounts);

                    // XMPP profiles are replaced even when credentialsPresent is false and no SIP
                    // setup happens.
                    ProvisionXmppAccounts(_settingsService, _log, payload.XmppAccounts.ToArray());
                }

            }
            else // no scheme
            {
                // Without a scheme, only an enabled session cloud acts. The generic branch passes
                // false, so GenericConfiguration does nothing there.
                if (sessioncloud)
                {
                    if (sessioncloudtype == "Whitelabel")
                    {
                        ProvisioningInfo[] sipaccounts = JsonConvert.DeserializeObject<ProvisioningInfo[]>(sipdata);
                        WhitelabelConfiguration(external_provisioning, false, sipaccounts);
                    }
                    else
                    {
                        GenericConfiguration(false, scheme);
                    }

                }
            }

        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }


    }

    /// <summary>
    /// With accounts, deletes every stored SIP account and then provisions the given ones under
    /// scheme "scloc" using the credentials already staged in _config. With no accounts, navigates
    /// to the main view without calling SetupConfig.
    /// </summary>
    private void LocalWhitelabelConfiguration(bool accountsPresent,
                                                    string scheme,
                                                    ProvisioningInfo[] sipaccounts)
    {

        _log.LogInformation(" + LocalWhitelabelConfiguration() ");

        if (accountsPresent == true)
        {

            // Every caller in this class passes "scloc", so the deletion depends in practice on
            // there being at least one account.
            if ((scheme == "scloc") &&
                (sipaccounts.Length > 0))
            {
                // delete all existing accounts first
                foreach (var profile in _settingsService.SIPAccounts)
                {
                    // Each stored account gets its disabled notification before it is deleted.
                    _registrationControl.SendAccountDisabledNotification(profile);
                    _registrationControl.DeleteSIPAccount(profile);
                }

            }

            _sipprovisioning.SetupConfig(
                                _config.operatorcode,
                                _config.provisioningpassword,
                                false,
                                false,
                                sipaccounts,
                                "scloc");


        }
        else
        {


            // No accounts just have credentials, so just navigate
            _platformNavigation.NavigateToMainView();
        }
    }

    /// <summary>
    /// Wipes and provisions only when credentials are present. Deletion also requires the "scloc"
    /// scheme and a non-empty account list. With no credentials nothing happens, so callers must
    /// clear the spinner themselves, as FetchAndProvisionAsync does.
    /// </summary>
    private void LocalGenericConfiguration(
                                    bool credentialsPresent,
                                    string scheme,
                                    ProvisioningInfo[] sipaccounts)
    {

        // A null sipaccounts array is not checked here before Length is read.
        if ((scheme == "scloc") &&
            credentialsPresent &&
            (sipaccounts.Length != 0))
        {
            // delete all existing accounts first
            foreach (var profile in _settingsService.SIPAccounts)
            {
                _registrationControl.SendAccountDisabledNotification(profile);
                _registrationControl.DeleteSIPAccount(profile);
            }
        }



        if (credentialsPresent)
        {

            _sipprovisioning.SetupConfig(
                            _config.operatorcode,
                            _config.provisioningpassword,
                            false,
                            false,
                            sipaccounts,
                            scheme);

        }
    }

    /// <summary>
    /// Provisions XMPP accounts received via white-label provisioning or QR code scan.
    /// Clears all existing XMPP profiles before adding the new ones — the incoming
    /// set replaces what is currently configured.
    /// </summary>
    internal static void ProvisionXmppAccounts(ISettingsService settingsService, Microsoft.Extensions.Logging.ILogger log, XmppProvisioningInfo[] xmppAccounts)
    {
        // A null or empty list returns before anything is touched, so existing XMPP profiles are
        // replaced only by a non-empty set.
        if (xmppAccounts == null || xmppAccounts.Length == 0) return;

        log.LogInformation("ProvisionXmppAccounts() provisioning {Count} XMPP account(s)", xmppAccounts.Length);

        // Clear all existing XMPP profiles before provisioning the new set
        foreach (var existing in settingsService.XmppProfiles.ToList())
        {
            settingsService.RemoveXmppProfile(existing);
        }

        foreach (var xmpp in xmppAccounts)
        {
            // Null strings become empty strings. A port of zero or below falls back to 5222, so
            // port 0 gives 5222 while 5223 is kept. Every provisioned profile is marked active and
            // enabled.
            var profile = new XmppProfile
            {
                Jid         = xmpp.Jid         ?? string.Empty,
                Password    = xmpp.Password     ?? string.Empty,
                Domain      = xmpp.Domain       ?? string.Empty,
                Server      = xmpp.Server       ?? string.Empty,
                Port        = xmpp.Port > 0 ? xmpp.Port : 5222,
                Resource    = xmpp.Resource     ?? string.Empty,
                UseTLS      = xmpp.Usetls,
                VerifyCert  = xmpp.Verifycert,
                Priority    = xmpp.Priority,
                DisplayName = xmpp.Displayname  ?? string.Empty,
                AccountName = xmpp.Accountname  ?? string.Empty,
                Active         = true,
                AccountEnabled = true,
            };

            settingsService.UpdateXmppProfile(profile);
        }
    }

    /// <summary>
    /// When external provisioning is on and the config is not yet initialised, starts the
    /// reprovision timer first. Both branches then call SetupConfig with the credentials staged in
    /// _config and null accounts and scheme.
    /// </summary>
    private void WhitelabelConfiguration(
                                    bool external_provisioning,    
                                    bool credentialsPresent,
                                    ProvisioningInfo[] sipaccounts)
    {
        if (external_provisioning &&
            _config.initialised == false)
        {
            _sipprovisioning.StartReprovisionTimer();

            _sipprovisioning.SetupConfig(
                            _config.operatorcode,
                            _config.provisioningpassword,
                            false,
                            false,
                            null,
                            null);
        }
        else
        {

            _sipprovisioning.SetupConfig(
                            _config.operatorcode,
                            _config.provisioningpassword,
                            false,
                            false,
                            null,
                            null);

        }


    }
    /// <summary>
    /// Calls SetupConfig only when credentials are present, with the staged credentials, null
    /// accounts and the given scheme passed through.
    /// </summary>
    private void GenericConfiguration(               
                                bool credentialsPresent,
                                string scheme)
    {

        if (credentialsPresent)
        {
            _sipprovisioning.SetupConfig(
                               _config.operatorcode,
                               _config.provisioningpassword,
                               false,
                               false,
                               null,
                               scheme);

           
        }
    }

    // --- Desktop QR Pairing ---

    private IDesktopPairingService? _pairingService;
    /// <summary>
    /// True only after the pairing service resolves. It drives whether the view shows the QR
    /// pairing panel.
    /// </summary>
    private bool _isDesktopPairingMode;
    private Bitmap? _qrCodeImage;

    /// <summary>
    /// Static, so shared by every instance. The first successful SignInResult sets it, and it is
    /// cleared before each sign-in or pairing attempt and on desktop navigation.
    /// </summary>
    private static bool _pairingNavigated;

    /// <summary>
    /// The last pairing session start. OnNavigatedTo checks it so it does not start a session while
    /// one is still running.
    /// </summary>
    private Task? _pairingTask;

    /// <summary>
    /// Null clears the displayed code, either while a session is connecting or after it expires.
    /// </summary>
    public Bitmap? QRCodeImage
    {
        get => _qrCodeImage;
        set => SetProperty(ref _qrCodeImage, value);
    }

    public bool IsDesktopPairingMode
    {
        get => _isDesktopPairingMode;
        set => SetProperty(ref _isDesktopPairingMode, value);
    }

    private string _pairingStatus = string.Empty;
    public string PairingStatus
    {
        get => _pairingStatus;
        set => SetProperty(ref _pairingStatus, value);
    }

    /// <summary>
    /// Fallback setup code entry for when the OS doesn't launch the app from
    /// the scloc:// URL. User pastes the URL here, we parse out token+host and
    /// kick off the same provisioning flow the protocol handler would have.
    /// </summary>
    private string _setupCode = string.Empty;
    public string SetupCode
    {
        get => _setupCode;
        set => SetProperty(ref _setupCode, value);
    }

    public DelegateCommand SubmitSetupCodeCommand { get; private set; } = null!;
    
    public DelegateCommand ExitCommand { get; private set; } = null!;

    /// <summary>
    /// Shows a connecting status, waits for a session token, appends it to a fixed pairing URL and
    /// renders that as a QR bitmap at 8 pixels per module on the UI thread. A background delay then
    /// expires the code after two minutes. Any failure shows the retry message.
    /// </summary>
    private async Task StartPairingAsync()
    {
        try
        {
            PairingStatus = "Connecting...";
            QRCodeImage = null;

            // The null-forgiving operator relies on _pairingService having been resolved. If it is
            // null, the resulting exception lands in the catch below.
            var token = await _pairingService!.StartPairingSessionAsync();

            // Build the QR URL
            var qrContent = $"https://cloud.provisioning.example/pair/{token}";

            // Update UI on dispatcher thread
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                QRCodeImage = QRCodeHelper.GenerateQRCode(qrContent, pixelsPerModule: 8);
                PairingStatus = "";
            });

            // Mark the QR code as expired after 2 minutes
            _ = Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromMinutes(2));
                // Expires the image only if the service still reports an active session. A session
                // that is no longer active keeps whatever status it has.
                if (_pairingService.IsSessionActive)
                {
                    Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                    {
                        PairingStatus = "QR code expired. Click to refresh.";
                        QRCodeImage = null;
                    });
                }
            });
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Failed to start pairing");
            PairingStatus = "Failed to connect. Click to retry.";
        }
    }

    /// <summary>
    /// The pairing service may raise this off the UI thread, so all work is posted to the
    /// dispatcher. Received credentials go into _config and the bound fields. The spinner is shown
    /// and the cloud type's configuration path runs with credentialsPresent set to true, Whitelabel
    /// with null accounts and others with scheme "scsc".
    /// </summary>
    private void OnPairingCredentialsReceived(string operatorcode, string password)
    {
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            try
            {
                PairingStatus = "Pairing successful! Setting up...";
                _log.LogInformation("Desktop pairing received credentials for {OperatorCode}", operatorcode);

                // Set up credentials the same way the existing provisioning flow does
                _config.operatorcode = operatorcode;
                _config.provisioningpassword = password;
                ProviderId = operatorcode;
                Password = password;

                // Feed through the existing provisioning path
                var sessioncloudtype = _appConfig.SessionCloudType();
                bool external_provisioning = false;
                if (sessioncloudtype == "Whitelabel")
                {
                    external_provisioning = _appConfig.ExternalProvisioning();
                }
                else
                {
                    external_provisioning = _config.externalProvisioning;
                }

                // Listens for this sign-in's result as SignIn does: an earlier result unsubscribed it.
                _ea.GetEvent<SignInResultEvent>().Unsubscribe(SignInResult);
                _ea.GetEvent<SignInResultEvent>().Subscribe(SignInResult);
                // Cleared so that the coming SignInResult can set the flag and clear the fields
                // again.
                _pairingNavigated = false;

                ProgressValue = true;
                if (sessioncloudtype == "Whitelabel")
                {
                    WhitelabelConfiguration(external_provisioning, true, null);
                }
                else
                {
                    GenericConfiguration(true, "scsc");
                }
            }
            catch (Exception ex)
            {
                // A failure here clears the spinner, because no SignInResult will follow for this
                // attempt.
                _log.LogError(ex, "Error during pairing provisioning");
                PairingStatus = "Error setting up accounts.";
                ProgressValue = false;
            }
        });
    }

    /// <summary>
    /// Posted to the UI thread because the pairing service may raise this from another thread.
    /// </summary>
    private void OnPairingErrorReceived(string error)
    {
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            PairingStatus = $"Pairing error: {error}";
        });
    }

    private async void SubmitSetupCode()
    {
        var raw = (SetupCode ?? "").Trim();
        if (string.IsNullOrEmpty(raw)) return;

        string? token = null;
        string? host = null;
        try
        {
            var uri = new UriBuilder(raw);
            if (uri.Scheme != "scloc")
            {
                PairingStatus = "That doesn't look like a valid setup code.";
                return;
            }
            // ParseQueryString accepts the leading '?' that UriBuilder.Query includes.
            var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
            token = query["token"];
            host = query["host"];
        }
        catch (Exception ex)
        {
            _log.LogWarning(ex, "Invalid setup code");
            PairingStatus = "That doesn't look like a valid setup code.";
            return;
        }

        if (string.IsNullOrEmpty(token))
        {
            PairingStatus = "That setup code is missing its token.";
            return;
        }

        // Cleared only once a token has been found, so a rejected code stays in the field for
        // editing.
        SetupCode = "";
        await FetchAndProvisionAsync(token, host);
    }

    /// <summary>
    /// Desktop URL activation. It acts only when the provider's scheme is "scloc" and its token is
    /// non-empty. It is async void, so exceptions are caught and logged here.
    /// </summary>
    private async void OnUrlActivation()
    {
        try
        {
            var credentialsProvider = ContainerLocator.Container.Resolve<IInitialCredentialsProvider>();
            if (credentialsProvider.Scheme == "scloc" && !string.IsNullOrEmpty(credentialsProvider.ProvisioningToken))
                await FetchAndProvisionAsync(credentialsProvider.ProvisioningToken, credentialsProvider.ProvisioningHost);
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "OnUrlActivation error");
        }
    }

    /// <summary>
    /// Resolves the fetcher and requests the wrapper with no cancellation. A thrown exception
    /// becomes a ServerError failure, so both failure kinds take the same UI branch. The result is
    /// applied on the UI thread.
    /// </summary>
    private async Task FetchAndProvisionAsync(string token, string? host)
    {
        PairingStatus = "Fetching configuration...";
        ProgressValue = true;

        TokenProvisionResult res;

        try
        {
            var fetcher = ContainerLocator.Container.Resolve<ITokenProvisioningFetcher>();
            res = await fetcher.FetchAsync(token, host, CancellationToken.None);
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Token provisioning fetch threw: {Message}", ex.Message);
            // Mapping to ServerError means TokenProvisionErrorText shows the connection message
            // for any thrown exception.
            res = TokenProvisionResult.Failure(TokenProvisionStatus.ServerError);
        }

        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            if (!res.IsSuccess)
            {
                ProgressValue = false;
                PairingStatus = TokenProvisionErrorText(res.Status);
                return;
            }

            // Res.Wrapper is taken to be non-null whenever IsSuccess is true.
            var p = res.Wrapper!;
            if (_appConfig.SessionCloudType() == "Whitelabel")
            {
                // Whitelabel uses the fetched accounts directly. With an empty list
                // LocalWhitelabelConfiguration navigates to the main view instead of provisioning.
                LocalWhitelabelConfiguration(p.sipaccounts.Length != 0, "scloc", p.sipaccounts);
                ProvisionXmppAccounts(_settingsService, _log, p.xmppaccounts);
            }
            else
            {
                var operatorCode = p.providerId ?? "";
                bool credentialsPresent = false;

                // Generic credentials need a non-empty providerId and at least one SIP account.
                // The provisioning password is always staged as empty.
                if (!string.IsNullOrEmpty(operatorCode) && p.sipaccounts.Length != 0)
                {
                    credentialsPresent = true;
                    _config.operatorcode = operatorCode;
                    _config.provisioningpassword = "";
                }

                LocalGenericConfiguration(credentialsPresent, "scloc", p.sipaccounts);
                // The spinner is cleared here only when no SetupConfig call will happen. Otherwise
                // it stays on until SignInResult clears it.
                if (!credentialsPresent) ProgressValue = false;
                ProvisionXmppAccounts(_settingsService, _log, p.xmppaccounts);
            }
        });
    }

    /// <summary>
    /// Expired and NotFound share one message. Every other status, including the ServerError
    /// produced for a thrown fetch, gets the connection message.
    /// </summary>
    private string TokenProvisionErrorText(TokenProvisionStatus status) => status switch
    {
        TokenProvisionStatus.Expired or TokenProvisionStatus.NotFound =>
            "This setup link has expired or was already used. Please ask your administrator to resend it.",
        TokenProvisionStatus.RateLimited =>
            "Too many setup attempts. Please wait a moment and try again.",
        _ =>
            "Could not reach the provisioning server. Please check your connection and try again."
    };

    /// <summary>
    /// Acts only when the session cloud is enabled. It passes the typed provider ID and password to
    /// SetupConfig with the third argument true, where every other caller here passes false. The
    /// fields are cleared right after the call.
    /// </summary>
    private void SignIn()
    {

        if (_appConfig.SessionCloud())
        {
            // Unsubscribing first keeps a repeated sign-in from adding a second handler for the
            // same result.
            _ea.GetEvent<SignInResultEvent>().Unsubscribe(SignInResult);
            _ea.GetEvent<SignInResultEvent>().Subscribe(SignInResult);

            // Clear stale pairing flag so SignInResult can navigate
            _pairingNavigated = false;

            ProgressValue = true;

            _sipprovisioning.SetupConfig(
                               ProviderId,
                               Password,
                               true,
                               false,
                               null,
                               null);

            ProviderId = "";
            Password = "";

        }
    }

    /// <summary>
    /// Unsubscribes itself, so each subscription handles one result. The spinner is always cleared
    /// on the UI thread. Only the first success while the flag is clear sets the flag and clears
    /// the bound credential fields.
    /// </summary>
    private void SignInResult(bool result)
    {
        _log.LogInformation("SignInResult: {Result}", result);
        _ea.GetEvent<SignInResultEvent>().Unsubscribe(SignInResult);

        // Always reset the spinner on the Avalonia UI thread (SignInResult may be fired from a background thread)
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            ProgressValue = false;
            // A refused sign-in (a paired one too) leaves no "Setting up..." behind.
            if (!result) PairingStatus = "";
        });

        // A failure returns after the reset has been posted. The flag stops a second success from
        // repeating the field clearing before the next attempt resets it.
        if (!result || _pairingNavigated) return;
        _pairingNavigated = true;

        // The next screen (dial pad, or the SIP login when no account exists yet) is chosen by
        // MainPageViewModel's own SignInResult; navigating here as well would replace it.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            ProviderId = "";
            Password = "";
        });
    }

    /// <summary>
    /// Prism reuses this instance for any navigation URI except exactly "MainView", and builds a
    /// fresh instance for that one.
    /// </summary>
    public override bool IsNavigationTarget(NavigationContext navigationContext)
    {
        if (navigationContext.Uri?.OriginalString == "MainView")
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// On desktop, returning to this screen resets the spinner, status, QR image and pairing flag,
    /// subscribes SignInResult again, and starts a new pairing session if none is running.
    /// </summary>
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            // Reset pairing state so it works after logout/flavour switch
            _pairingNavigated = false;
            ProgressValue = false;
            PairingStatus = "";
            QRCodeImage = null;

            // Re-subscribe to SignInResult (was unsubscribed after first successful pairing)
            _ea.GetEvent<SignInResultEvent>().Unsubscribe(SignInResult);
            _ea.GetEvent<SignInResultEvent>().Subscribe(SignInResult);

            // Set to true here on every desktop navigation, without checking whether
            // _pairingService was resolved.
            IsDesktopPairingMode = true;
            // A session still in progress is left alone. A finished task starts a fresh session,
            // whether it succeeded or failed.
            if (_pairingTask == null || _pairingTask.IsCompleted)
                _pairingTask = StartPairingAsync();
        }
    }
}
