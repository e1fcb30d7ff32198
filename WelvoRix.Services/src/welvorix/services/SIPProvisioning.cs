/*
 * Fetches provisioning data from a Parse back end and turns it into the app's global
 * configuration, user preferences and SIP account profiles. SetupConfig picks one of three request
 * paths from the session cloud type and the external-provisioning flag, and each task continuation
 * passes the returned object to SetConfiguration, which fills _config, _prefs and a single brand
 * profile. Depending on version and flags, UpdateSIPSettings copies brand settings onto the
 * existing accounts, or old accounts are deleted and HandleAutoProvisionedSettings or
 * HandleLocalProvisionedSettings rebuild them through UpdateSIP. Outcomes are published as event
 * aggregator events. After a successful pass, a one-shot timer re-runs SetupConfig with the stored
 * credentials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Parse;
using Prism.Events;
using PhoneNumbers;
using WelvoRix.Core;
using WelvoRix.Services;
using WelvoRix.Services.Interfaces;
using System.Web;
using Newtonsoft.Json;
using System.Windows;

namespace WelvoRix.Services
{
    /// <summary>
    /// Handles requests for provisioning data from Parse.com, which is stored in the Parse IPA and retrieved on request.
    /// </summary>
    public class SIPProvisioning : ISIPProvisioning
    {
        /// <summary>
        /// Supplies the SIPAccounts collection, the credentials provider and the save and update
        /// calls. Many branches below read SIPAccounts.Count to choose between first-time setup and
        /// an update of existing accounts.
        /// </summary>
        private ISettingsService _settingsService;
        private IRegistrationControl _regControl;
        private IParseService _parse;

        /// <summary>
        /// Carries the outcomes to the rest of the app: sign-in result, error text, main-screen and
        /// SIP-config notifications, product name and settings-save requests.
        /// </summary>
        private IEventAggregator _ea;
        private IAppConfiguration _appConfig;
        /// <summary>
        /// Captured once in the constructor and read only by the external Whitelabel path. The
        /// other paths call _settingsService.CredentialsProvider() again each time they need the
        /// scheme or the supplied accounts.
        /// </summary>
        private IInitialCredentialsProvider _credentialsProvider;
        private ILogger<SIPProvisioning> _log;
        /// <summary>
        /// Shared mutable state for every method here. SetupConfig, SetConfiguration, the timer
        /// callback and the Handle methods all read and write it, so the order in which they run
        /// decides which values survive.
        /// </summary>
        private Config _config;
        /// <summary>
        /// SetConfiguration writes licensing, video, SMS, incoming-call mode, push and DNS values
        /// into this preference set.
        /// </summary>
        private Preferences _prefs;
        private IErrorMessageResource _errorResource;
        /// <summary>
        /// One-shot timer. It is created with Timeout.Infinite as its period, so it fires once and
        /// Callback must call Change to schedule the next run.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Stops StartReprovisionTimer from creating a second timer while one exists. Only
        /// StopReprovisionTimer sets it back to false.
        /// </summary>
        private bool _started = false;
        private IDeviceId _deviceId;
        /// <summary>
        /// Used as the first due time of the one-shot timer and as the delay for every later
        /// re-arm.
        /// </summary>
        private int REPROVISION_TIME_INTERVAL_IN_MILLISECONDS = 300000; // 5 minutes

        /// <summary>
        /// Instantiates a new instance of the SIPProvisioning class.
        /// </summary>
        public SIPProvisioning(ISettingsService settingsService, IInitialCredentialsProvider credentialsProvider, IRegistrationControl regControl, IParseService parse, IEventAggregator ea, IErrorMessageResource errorResource, IDeviceId deviceId, ILogger<SIPProvisioning> log)
        {
            _settingsService = settingsService;
            _appConfig = settingsService.AppConfig();

            _parse = parse;
            _regControl = regControl;
            _credentialsProvider = settingsService.CredentialsProvider();
            _ea = ea;
            _log = log;

            // Only the first Config and preference entries are used. Later methods keep working on
            // these held values instead of reading the settings collections again.
            _config = settingsService.Config.FirstOrDefault();
            _prefs = settingsService.UserPreferences.FirstOrDefault();
            _errorResource = errorResource;
            _deviceId = deviceId;
        }

        /// <summary>
        /// Timer tick. It re-runs provisioning as a reprovision with the operator code and password
        /// that SetConfiguration stored, then re-arms the timer. Because of Monitor.TryEnter(this),
        /// a tick that finds the lock held does nothing. Since the timer is one-shot, such a tick
        /// also leaves no further tick scheduled.
        /// </summary>
        private void Callback(object state)
        {
            if (Monitor.TryEnter(this))
            {
                try
                {
                    // With manualLogin false, the external Whitelabel path takes credentials from
                    // the provider instead of these arguments. On the paths that build request
                    // parameters, reprovision true is sent to the server. SetupConfig only starts
                    // the request and returns before the server answers.
                    SetupConfig(_config.operatorcode, _config.provisioningpassword, false, true); // reprovsion

                    _log.LogInformation($"SIPProvisioning 5 min Reprovision check");

                    // The next run is counted from the moment the request was started, not from
                    // when its result arrives, because SetupConfig returns once the request task
                    // exists.
                    _timer?.Change(REPROVISION_TIME_INTERVAL_IN_MILLISECONDS, Timeout.Infinite);
                    _started = true;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Starts the first five-minute countdown, but only once, and only when operatorcode and
        /// provisioningpassword are both non-empty.
        /// </summary>
        public void StartReprovisionTimer()
        {
            if (!_started)
            {
                // Null and the empty string are both rejected for either value. SetConfiguration
                // called with an empty username and password, as the old Whitelabel path does it,
                // stores values that keep the timer from starting.
                if ((_config.operatorcode != null) && (_config.provisioningpassword != null) && (_config.operatorcode != "") && (_config.provisioningpassword != ""))
                {
                    _log.LogInformation("SIPProvisioning StartReprovisionTimer()");

                    // The timer is created with no state object, and its period is Infinite, so
                    // Callback's Change call is the only thing that schedules later ticks.
                    _timer = new Timer(Callback, null, REPROVISION_TIME_INTERVAL_IN_MILLISECONDS, Timeout.Infinite);
                    _started = true;
                }
            }
        }

        /// <summary>
        /// Disposes the timer and clears _started so that a later StartReprovisionTimer can create
        /// a new timer.
        /// </summary>
        public void StopReprovisionTimer()
        {
            _log.LogInformation($"StopReprovisionTimer");
            // This takes the same instance lock as Callback, with TryEnter. If a tick holds the
            // lock at that moment, the call returns without disposing the timer or clearing
            // _started.
            if (Monitor.TryEnter(this))
            {
                    try
                    {
                        _timer?.Dispose();
                        _timer = null;
                        _started = false;
                    }
                    finally
                    {
                        Monitor.Exit(this);
                    }
            }
            
        }

        /// <summary>
        /// Setups the config based on the user entering their username and password. If valid, will then retrieve the associated UUI object (if there is one) from the server, otherwise a msg will be shown.
        /// </summary>
        /// <param name="code">The customer ID entered by the user.</param>
        /// <param name="password">The PIN entered by the user.</param>
        public void SetupConfig(string code, string password, bool manualLogin, bool reprovision, ProvisioningInfo[] sipaccounts = null, string scheme = null)
        {
            // This try covers only the synchronous part. The request continuations are not
            // awaited, so exceptions inside them are not caught here. An exception before the
            // request starts ends the call with nothing published: for example, a null code in the
            // SessionCloud path throws at code.Contains.
            try
            {

            // Called on every SetupConfig call, including each timer-driven reprovision, before
            // any request is built.
            _parse.Initialise();

            string type = _appConfig.SessionCloudType();
            // Captured before the request because SetConfiguration rewrites config.initialised
            // from the current account count. The rebuild decision later needs the state as it was
            // before this call.
            bool initialConfigState = _config.initialised;

            //check if top level classtype is SessionCloud or Whitelabel

            bool externalProv = _appConfig.ExternalProvisioning();

            //New provisioning method
            if ((type == "Whitelabel") && (externalProv != false))
            {
                string accountName = _appConfig.AccountName();
                
                // With manualLogin false, the provider's stored credentials replace the code and
                // password arguments. If reading them throws, the passed values are kept.
                if (!manualLogin)
                {
                    try
                    {
                        code = _credentialsProvider.UserName;
                        password = _credentialsProvider.Password;
                    }
                    catch
                    {
                        // Could not retrieve user credentials; continue with the ones entered manually.
                    }
                }

                // Missing credentials end the call silently. No sign-in result or error event is
                // published, and no request is sent.
                if ((code == null) || (code == "") || (password == null) || (password == ""))
                {
                    return;
                }
    
            
                // Request parameters for the auto-provisioning call. The SessionCloud path builds
                // the same set, but it splits the code into account and username and sends the
                // device's unique id.
                IDictionary<string, object> paramDict = new Dictionary<string, object>();

                paramDict.Add("username", code);
                paramDict.Add("password", password);
                paramDict.Add("accountName", accountName);
                paramDict.Add("device", "windows");
                paramDict.Add("classtype", type);
                paramDict.Add("reprovision", reprovision);
                // deviceId is sent empty on this path.
                paramDict.Add("deviceId", "");

                // The continuation body is not wrapped in a dispatcher call, unlike the
                // SessionCloud path. Work that touches profiles is sent to the dispatcher
                // explicitly with Application.Current.Dispatcher.Invoke.
                _parse.ParseAutoProvisioning(paramDict).ContinueWith(t =>
            {
                // A faulted or cancelled request falls to the final else, which reports a server
                // error. A completed request with a null result is reported the same way just
                // below.
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    //SetConfiguration returns the global config for displaying any version updates and applies/deletes all SIP profiles and external supplied config
                    ParseObject obj = t.Result;
                    if (obj == null)
                    {
                        _ea.GetEvent<SignInResultEvent>().Publish(false);
                        _ea.GetEvent<ShowErrorMessageEvent>().Publish(_errorResource.GetString("ServerErrorMessage"));
                        return;
                    }
                    _log.LogInformation($"Whitelabel with ext prov.. received config from server");

                    // The previous version is kept for the comparison further down.
                    var oldversion = _config.version;

                    _log.LogInformation($"Whitelabel version =" + oldversion);

                    // _config.version is overwritten at once with the server value, so it holds
                    // the new number even if SetConfiguration later rejects the object.
                    // Convert.ToInt32 throws for a long outside the int range, which faults the
                    // continuation.
                    _config.version = Convert.ToInt32((long)obj["version"]);

                    // The casts assume the server object nests the provisioning dictionary under
                    // settings and then provisioning.
                    IDictionary<string, object> provDict = (IDictionary<string, object>)((IDictionary<string, object>)obj["settings"])["provisioning"];

                    //Check if we're allowed to use windows or professional version
                    bool usewindows = false;
                    // usewindows becomes true only for the exact string "Enabled". A missing key,
                    // null or any other text leaves it false.
                    if (provDict.ContainsKey("usewindows"))
                    {
                        string usewindow = (string)provDict[("usewindows")];
                        if (usewindow != null)
                        {
                            if (usewindow == "Enabled")
                            {
                                usewindows = true;
                            }
                            else
                            {
                                usewindows = false;
                            }
                        }
                        else
                        {
                            usewindows = false;
                        }
                    }
                    else
                    {
                        usewindows = false;
                    }

                    // Licensing needs both the server's licensed flag and usewindows. Example:
                    // licensed true with usewindows "Disabled" stores false.
                    _prefs.licensed = (bool)obj["licensed"] && usewindows;

                    //new - update param for whether to overwrite old provisioning
                    if (provDict.ContainsKey("updateprovisioning"))
                    {
                        // A present updateprovisioning value is cast straight to bool, so a
                        // non-bool value throws inside the continuation. The SessionCloud path
                        // wraps the same cast in try/catch.
                        if ((bool)provDict[("updateprovisioning")] == true)
                            _config.updateprovisioning = true;
                        else
                            _config.updateprovisioning = false;
                    }
                    else
                        _config.updateprovisioning = false;

                    string errmsg = "";
                    // Text from the server that replaces the localized no-accounts message if
                    // provisioning ends with no external accounts.
                    if (provDict.ContainsKey("provisioning_errmsg"))
                    {
                        errmsg = (string)provDict[("provisioning_errmsg")];
                    }
                    //check if first launch and hence need to clear config
                    if (_settingsService.SIPAccounts.Count == 0)
                    {
                        // The external account list is replaced here only when no SIP accounts
                        // exist yet. On later runs it is left to SetConfiguration, which refills
                        // it when the external_provisioning app setting is on.
                        _config.externalsip.Clear();
                        // The externalsip key must exist and each entry must be a
                        // Dictionary<string, object>, otherwise the cast or the foreach throws.
                        foreach (Dictionary<string, object> externalsipaccount in (ICollection)provDict[("externalsip")])
                        {
                            _config.externalsip.Add(externalsipaccount);
                        }
                    }

                    _log.LogInformation($"Whitelabel new version =" + _config.version);


                    // If SetConfiguration rejects the object, for example because
                    // whitelabelwingraphics is missing or some value throws, the sign-in fails with
                    // the server error message.
                    if (!SetConfiguration(obj, type, code, password))
                    {
                        // Registration not valid
                        _ea.GetEvent<SignInResultEvent>().Publish(false);
                        _ea.GetEvent<ShowErrorMessageEvent>().Publish(_errorResource.GetString("ServerErrorMessage"));
                        return;
                    }

                    // Example: stored version 3 and server version 4 mark the config as
                    // initialised, hand it to the settings service and copy the brand profile onto
                    // every existing account. An equal or lower server version only saves changes.
                    if (_config.version > oldversion)
                    {
                        _log.LogInformation($"Whitelabel with ext prov.. updating config");

                        _config.SetInit(true);
                        _settingsService.UpdateConfig(_config);
                        UpdateSIPSettings();
                    }
                    else
                    {
                        _settingsService.SaveChanges();
                    }

                    // Accounts are rebuilt when the server asks for it, when the config was not
                    // initialised before this call, or when no accounts exist. Otherwise the
                    // sign-in succeeds with the existing accounts. The rebuild runs on a worker
                    // task so its delays do not hold up the continuation.
                    if ((_config.updateprovisioning == true) || (initialConfigState == false) ||(_settingsService.SIPAccounts.Count== 0))
                    {
                        //new update config
                        Task.Run(async () =>
                        {
                            _log.LogInformation("Whitelabel with ext prov.. updating ext provisioning");
                            // Any exception during the rebuild publishes a failed sign-in with no
                            // error message.
                            try
                            {
                                //If we're overwriting whilst we were initialising, there are no provisioned accounts - display a settings error message.
                                if (_config.externalsip.Count == 0)
                                {
                                    // With no external accounts there is nothing to register.
                                    // Every existing profile is notified as disabled and deleted
                                    // before the failure is reported.
                                    Application.Current.Dispatcher.Invoke(
                                      () =>
                                      {
                                          // These deletes run synchronously over a copy of
                                          // SIPAccounts. The success branch below defers them
                                          // instead.
                                          foreach (Profile p in _settingsService.SIPAccounts.Cast<Profile>().ToList())
                                          {
                                              _regControl.SendAccountDisabledNotification(p);
                                              _regControl.DeleteSIPAccount(p);
                                          }
                                      });


                                    //SIP configuration error
                                    _ea.GetEvent<SignInResultEvent>().Publish(false);

                                    // The localized NoProvisionedAccountsError text is the
                                    // fallback. A non-empty provisioning_errmsg from the server is
                                    // shown in its place.
                                    string msg = _errorResource.GetString("NoProvisionedAccountsError");
                                    
                                    // send back error message
                                    if ((errmsg != null) && (errmsg != ""))
                                    {
                                        msg = errmsg;
                                    }
                                    
                                    // Stopping the timer ends periodic reprovisioning until a
                                    // later successful pass starts it again.
                                    StopReprovisionTimer();

                                    _ea.GetEvent<ShowErrorMessageEvent>().Publish(msg);
                                }
                                else
                                {
                                    //successful SIP configuration

                                    StartReprovisionTimer();

                                    // Sign-in success is published before the old accounts are
                                    // removed and the new ones created, so listeners learn the
                                    // result while that work continues.
                                    _ea.GetEvent<SignInResultEvent>().Publish(true);

                                    //To allow ui to start without blocking, delay deleting existing profiles, and then allow full delay for creating our profiles
                                    System.Windows.Application.Current.Dispatcher.Invoke(
                                       () =>
                                       {
                                           // Deletes are not done inside this loop. Each one is
                                           // queued from a Task.Run that waits 10 ms and then
                                           // calls Dispatcher.Invoke, and the dispatcher stays
                                           // busy with this loop and
                                           // HandleAutoProvisionedSettings. So SIPAccounts is not
                                           // changed while it is enumerated, and the deletes are
                                           // queued well ahead of the new profiles' 500 ms saves.
                                           foreach (Profile p in _settingsService.SIPAccounts)
                                           {
                                               _regControl.SendAccountDisabledNotification(p);
                                               //Fire and forget a delayed action to remove the profile - should be ok since timings are deterministic and stored
                                               Task.Run(async () =>
                                               {
                                                   await System.Threading.Tasks.Task.Delay(10);
                                                   //Context - accessing both _config.account and deleting profiles
                                                   System.Windows.Application.Current.Dispatcher.Invoke(
                                                     () =>
                                                     {
                                                         _regControl.DeleteSIPAccount(p);
                                                     });
                                               });
                                           }
                                           // Runs inside the same dispatcher call, after every old
                                           // profile has its delete queued, so the new profiles
                                           // are built from the brand profile that
                                           // SetConfiguration just stored.
                                           HandleAutoProvisionedSettings();
                                       });

                                    // The one-second pause gives the queued deletes and the 500 ms
                                    // profile saves time to run before the main screen and SIP
                                    // setup notifications go out.
                                    await System.Threading.Tasks.Task.Delay(1000);

                                    _ea.GetEvent<ShowMainScreenNotification>().Publish(new Object());
                                    // the SIP configuration is done: with no account it brings, the SIP login follows
                                    _ea.GetEvent<SIPConfigInit>().Publish();
                                }
                            }
                            catch (Exception e)
                            {
                                //SIP configuration error
                                _ea.GetEvent<SignInResultEvent>().Publish(false);
                            }
                        });
                    }
                    else
                    {
                        // hide login screen
                        _ea.GetEvent<SignInResultEvent>().Publish(true);
                    }

                    
                }
                else
                {
                    // A faulted or cancelled request fails the sign-in with the generic server
                    // error text.
                    _log.LogInformation($"Whitelabel with ext prov.. server error getting config");
                    // hide login screen
                    _ea.GetEvent<SignInResultEvent>().Publish(false);

                    string msg = _errorResource.GetString("ServerErrorMessage");
                    //SIP configuration error
                    _ea.GetEvent<ShowErrorMessageEvent>().Publish(msg);
                }
            });
            }
            //Old method of SessionCloud provisioning
            else if (type == "Whitelabel")
            {

                // This path reads the account name from AppSettings rather than _appConfig and
                // fetches the Whitelabel object by that name alone. No credentials or device
                // details are sent.
                string accountName = AppSettings.Get<string>("account_name");

                // This continuation never publishes SignInResultEvent, unlike the other two paths.
                // It reports problems only through ShowErrorMessageEvent.
                _parse.GetWhitelabelObject(accountName).ContinueWith(t =>
                {
                    if (!t.IsFaulted && !t.IsCanceled)
                    {
                        ParseObject obj = t.Result;

                        if (obj != null)
                        {
                            //Successful return back of whitelabel object
                            //test that our version of Config isn't newer (use version varible as indicator), then SetConfiguration and save

                            var oldversion = _config.version;

                            _log.LogInformation($"Whitelabel version =" + oldversion);

                            // As on the other paths, the stored version is replaced before
                            // SetConfiguration runs. Convert.ToInt32 throws for a value outside
                            // the int range.
                            _config.version = Convert.ToInt32((long)obj["version"]);

                            IDictionary<string, object> provDict = (IDictionary<string, object>)((IDictionary<string, object>)obj["settings"])["provisioning"];

                            //Check if we're allowed to use windows or professional version
                            bool usewindows = false;
                            if (provDict.ContainsKey("usewindows"))
                            {
                                string usewindow = (string)provDict[("usewindows")];
                                if (usewindow != null)
                                {
                                    if (usewindow == "Enabled")
                                    {
                                        usewindows = true;
                                    }
                                    else
                                    {
                                        usewindows = false;
                                    }
                                }
                                else
                                {
                                    usewindows = false;
                                }
                            }

                            // Example: licensed true with no usewindows key stores false, because
                            // usewindows keeps its false default.
                            _prefs.licensed = (bool)obj["licensed"] && usewindows;

                            _log.LogInformation($"Whitelabel new version =" + _config.version);

                            // An empty username and password are passed, so SetConfiguration
                            // stores an empty operatorcode and provisioningpassword.
                            // StartReprovisionTimer will not start a timer from those values.
                            if (!SetConfiguration(obj, type, "", ""))
                            {
                                // Registration not valid
                                _ea.GetEvent<ShowErrorMessageEvent>().Publish(_errorResource.GetString("ServerErrorMessage"));
                                return;
                            }

                            // This path rebuilds when the version rises or when no accounts exist,
                            // and it has no updateprovisioning check. It saves right after
                            // UpdateSIPSettings.
                            if ((_config.version > oldversion) || (_settingsService.SIPAccounts.Count == 0))
                            {
                                _log.LogInformation($"Whitelabel version changed, updating with new config");

                                _config.SetInit(true);
                                _settingsService.UpdateConfig(_config);

                                UpdateSIPSettings();
                                _settingsService.SaveChanges();

                                // The rebuild and its one-second wait run on a worker task rather
                                // than on the continuation's thread.
                                Task.Run(async () =>
                                {
                                    // Scheme "scloc" with at least one supplied account switches
                                    // to those local accounts instead of the server's externalsip
                                    // entries. On that branch the old profiles are not deleted
                                    // here.
                                    if (_settingsService.CredentialsProvider().Scheme == "scloc" && _settingsService.CredentialsProvider().SipAccounts.Length > 0)
                                    {
                                        HandleLocalProvisionedSettings(_settingsService.CredentialsProvider().SipAccounts);

                                    }
                                    else
                                    {
                                        // Old profiles are notified and their deletes deferred in
                                        // the same 10 ms pattern as the external path. Here
                                        // HandleAutoProvisionedSettings runs after the dispatcher
                                        // call returns, on the worker task, not inside that call.
                                        System.Windows.Application.Current.Dispatcher.Invoke(
                                            () =>
                                            {
                                                foreach (Profile p in _settingsService.SIPAccounts)
                                                {
                                                _regControl.SendAccountDisabledNotification(p);
                                                //Fire and forget
                                                Task.Run(async () =>
                                                {
                                                    await System.Threading.Tasks.Task.Delay(10);
                                                //Context - accessing both _config.account and deleting profiles
                                                System.Windows.Application.Current.Dispatcher.Invoke(
                                        () =>
                                        {
                                            _regControl.DeleteSIPAccount(p);
                                        });
                                                });
                                            }
                                        });
                                    
                                        HandleAutoProvisionedSettings();
                                    }

                                    // Same one-second pause as on the other paths before the main
                                    // screen and SIP setup notifications.
                                    await System.Threading.Tasks.Task.Delay(1000);

                                    _ea.GetEvent<ShowMainScreenNotification>().Publish(new Object());
                                    // the SIP configuration is done: with no account it brings, the SIP login follows
                                    _ea.GetEvent<SIPConfigInit>().Publish();
                                });
                            }
                            else
                            {
                                //We will get no sip settings if there is no internet and we have saved settings* - NOTE - NOW Whilelabel is not used with UUI/ external services

                                if (_settingsService.CredentialsProvider().Scheme == "scloc" && _settingsService.CredentialsProvider().SipAccounts.Length > 0)
                                {
                                    // No rebuild is needed, but locally supplied scloc accounts
                                    // are still applied before saving.
                                    HandleLocalProvisionedSettings(_settingsService.CredentialsProvider().SipAccounts);
                                }
                                
                                _settingsService.SaveChanges();
                            }

                        }
                        else
                        {
                            // A completed request that returns no object is reported with the
                            // generic server error.
                            string msg = _errorResource.GetString("ServerErrorMessage");
                            //SIP configuration error
                            _ea.GetEvent<ShowErrorMessageEvent>().Publish(msg);
                        }
                    }
                    else
                    {
                        // SIP configuration error
                        string msg = _errorResource.GetString("SIPDetailError") + accountName;
                        // The message is the localized SIPDetailError text with the account name
                        // appended.
                        _ea.GetEvent<ShowErrorMessageEvent>().Publish(msg);
                    }
                });

            }
            else
            {

                // Only the empty string is rejected here. A null code throws at Contains below and
                // ends in the outer catch.
                if (code == "")
                {
                    //Must enter code
                    string msg = _errorResource.GetString("CredentialsError");
                    _ea.GetEvent<ShowErrorMessageEvent>().Publish(msg);

                    return;
                }

                //If domain exists, prepend, else just use username
                IDictionary<string, object> paramDict = new Dictionary<string, object>();

                // cloud_id stays empty unless the code contains a colon. outlet_code is the
                // username that SetConfiguration stored from an earlier auto-provisioned
                // SessionCloud login.
                string cloud_id = "";
                string outlet_code = _config.provisioningusername;
                string username = null;

                // Example: for "alice:acme" the last colon is at index 5 and the length is 10, so
                // cloud_id is Substring(6, 4) = "acme" and username is "alice". For "a:b:c" only
                // "c", the part after the last colon, becomes the account name.
                if (code.Contains(":"))
                {
                    int l = code.Length;
                    int i = code.LastIndexOf(":");
                    if (i != -1)
                    {
                        cloud_id = code.Substring(i + 1, l - i - 1);
                        username = code.Substring(0, i);
                        paramDict.Add("accountName", cloud_id);
                        paramDict.Add("username", username);
                    }
                }
                else
                {
                    // Without a colon, a stored provisioning username makes the typed code the
                    // account name and sends the stored username. With nothing stored, the code is
                    // the username and the account name is empty.
                    if ((outlet_code != "") && (outlet_code != null))
                    {
                        paramDict.Add("accountName", code); //Put code in as accountName
                        paramDict.Add("username", outlet_code);
                    }
                    else
                    {
                        paramDict.Add("accountName", cloud_id);
                        paramDict.Add("username", code);
                    }
                }

                paramDict.Add("password", password);
                paramDict.Add("device", "windows");
                paramDict.Add("classtype", type);
                paramDict.Add("reprovision", reprovision);

               paramDict.Add("deviceId", _deviceId.GetUniqueDeviceId);
               

                // Same request call as the external Whitelabel path. A faulted or cancelled task
                // publishes a failed sign-in and the server error without going through the
                // dispatcher.
                _parse.ParseAutoProvisioning(paramDict).ContinueWith(t =>
                {
                    if (!t.IsFaulted && !t.IsCanceled)
                    {
                      // The whole result handling is marshalled onto the dispatcher thread: the
                      // config updates, SetConfiguration with its image downloads, and the profile
                      // deletes all run there. Only the final one-second wait moves to a worker
                      // task.
                      Application.Current.Dispatcher.Invoke(() =>
                      {
                        ParseObject obj = t.Result;
                        if (obj == null)
                        {
                            _ea.GetEvent<SignInResultEvent>().Publish(false);
                            _ea.GetEvent<ShowErrorMessageEvent>().Publish(_errorResource.GetString("ServerErrorMessage"));
                            return;
                        }

                        var oldversion = _config.version;

                        _log.LogInformation($"SessionCloud version =" + oldversion);

                        // Same version handling as the other paths. The old value is kept for the
                        // comparison, and the new one is written before SetConfiguration runs.
                        _config.version = Convert.ToInt32((long)obj["version"]);

                        IDictionary<string, object> provDict = (IDictionary<string, object>)((IDictionary<string, object>)obj["settings"])["provisioning"];

                        //Check if we're allowed to use windows or professional version
                        bool usewindows = false;
                        if (provDict.ContainsKey("usewindows"))
                        {
                            string usewindow = (string)provDict[("usewindows")];
                            if (usewindow != null)
                            {
                                if (usewindow == "Enabled")
                                {
                                    usewindows = true;
                                }
                                else
                                {
                                    usewindows = false;
                                }
                            }
                            else
                            {
                                usewindows = false;
                            }
                        }

                        _prefs.licensed = (bool)obj["licensed"] && usewindows;

                        if (provDict.ContainsKey("updateprovisioning"))
                        {
                            // A non-bool updateprovisioning value is caught and treated as false
                            // here, instead of failing the continuation as on the external
                            // Whitelabel path.
                            try
                            {
                                if ((bool)provDict[("updateprovisioning")] == true)
                                    _config.updateprovisioning = true;
                                else
                                    _config.updateprovisioning = false;
                            }
                            catch
                            {
                                _config.updateprovisioning = false;
                            }
                        }
                        else
                            _config.updateprovisioning = false;

                        string errmsg = "";
                        if (provDict.ContainsKey("provisioning_errmsg"))
                        {
                            errmsg = (string)provDict[("provisioning_errmsg")];
                        }
                        // On this path the external account list is always cleared and refilled. A
                        // missing externalsip key leaves it empty instead of throwing.
                        _config.externalsip.Clear();
                        if (provDict.ContainsKey("externalsip"))
                        {
                            foreach (Dictionary<string, object> externalsipaccount in (ICollection)provDict[("externalsip")])
                            {
                                _config.externalsip.Add(externalsipaccount);
                            }
                        }
                        // Rejection ends the sign-in with the server error message.
                        if (!SetConfiguration(obj, type, code, password))
                        {
                            _ea.GetEvent<SignInResultEvent>().Publish(false);
                            _ea.GetEvent<ShowErrorMessageEvent>().Publish(_errorResource.GetString("ServerErrorMessage"));
                            return;
                        }

                        _log.LogInformation($"SessionCloud new version =" + _config.version);

                        // Compared against the version captured before the request. The config
                        // update and the copy onto existing accounts run only for a higher server
                        // version, and both branches save.
                        if (_config.version > oldversion)
                        {
                            _log.LogInformation($"SessionCloud version changed, updating with new config");

                            _config.SetInit(true);
                            _settingsService.UpdateConfig(_config); //recreates profiles if changed since new version
                            UpdateSIPSettings();
                            _settingsService.SaveChanges();

                        }
                        else
                        {
                            //save updated profiles (also for scloc)
                            _settingsService.SaveChanges();
                        }

                        
                        //to make this compatible with scloc...
                        if ((_config.updateprovisioning == true) || (initialConfigState == false) || (_settingsService.SIPAccounts.Count == 0))
                        {
                            // Failure is declared only when the config uses external provisioning
                            // and no external accounts came back. With external provisioning off,
                            // an empty list still takes the success branch. Exceptions here
                            // publish a failed sign-in with no message.
                            try
                            {
                                //updateprovisioning
                                if ((_config.externalProvisioning == true) && (_config.externalsip.Count == 0))
                                {
                                    // Because this code already runs on the dispatcher thread,
                                    // this Invoke runs inline. The deletes are still deferred
                                    // through the 10 ms tasks so that SIPAccounts is not changed
                                    // while the loop enumerates it.
                                    System.Windows.Application.Current.Dispatcher.Invoke(
                                       () =>
                                       {
                                           foreach (Profile p in _settingsService.SIPAccounts)
                                           {
                                               _regControl.SendAccountDisabledNotification(p);
                                            //Context - removing profiles
                                            //Fire and forget
                                            Task.Run(async () =>
                                               {
                                                   await System.Threading.Tasks.Task.Delay(10);
                                                    //Context - accessing both _config and deleting profiles
                                                    System.Windows.Application.Current.Dispatcher.Invoke(
                                          () =>
                                          {
                                              _regControl.DeleteSIPAccount(p);
                                          });
                                               });
                                           }
                                       });
                                   
                                    // SIP configuration error
                                    _ea.GetEvent<SignInResultEvent>().Publish(false);

                                    string msg = _errorResource.GetString("NoProvisionedAccountsError");
                                    // send back error message
                                    if ((errmsg != null) && (errmsg != ""))
                                    {
                                        msg = errmsg;
                                    }
                                    
                                    StopReprovisionTimer();

                                    _ea.GetEvent<ShowErrorMessageEvent>().Publish(msg);
                                }
                                else
                                {
                                    // On success, the timer starts if the stored operator code and
                                    // password are non-empty.
                                    StartReprovisionTimer();

                                    _ea.GetEvent<SignInResultEvent>().Publish(true);

                                    // For scheme "scloc" with supplied accounts, the old profiles
                                    // are not deleted on this branch.
                                    // HandleLocalProvisionedSettings clears the registration state
                                    // machines instead.
                                    if (_settingsService.CredentialsProvider().Scheme == "scloc" && _settingsService.CredentialsProvider().SipAccounts.Length > 0)
                                    {
                                        HandleLocalProvisionedSettings(_settingsService.CredentialsProvider().SipAccounts);

                                    }
                                    else
                                    {
                                        System.Windows.Application.Current.Dispatcher.Invoke(
                                      () =>
                                      {
                                          foreach (Profile p in _settingsService.SIPAccounts)
                                          {
                                                   _regControl.SendAccountDisabledNotification(p);
                                               //Context - removing profiles
                                                //Fire and forget
                                                Task.Run(async () =>
                                                {
                                                    await System.Threading.Tasks.Task.Delay(10);
                                                //Context - accessing both _config and deleting profiles
                                                System.Windows.Application.Current.Dispatcher.Invoke(
                                          () =>
                                          {
                                              _regControl.DeleteSIPAccount(p);
                                          });
                                                });
                                            }
                                        });


                                        HandleAutoProvisionedSettings();                                   
                                        
                                    }
                                    // The one-second wait runs on a worker task so the dispatcher
                                    // thread, which runs this code, is free to process the queued
                                    // deletes.
                                    Task.Run(async () =>
                                    {
                                        await System.Threading.Tasks.Task.Delay(1000);

                                        _ea.GetEvent<ShowMainScreenNotification>().Publish(new Object());
                                        // the SIP configuration is done: with no account it brings, the SIP login follows
                                        _ea.GetEvent<SIPConfigInit>().Publish();
                                    });
                                }
                            }
                            catch (Exception e)
                            {
                                // SIP configuration error
                                _ea.GetEvent<SignInResultEvent>().Publish(false);
                            }
                        }
                        else
                        {
                            //Just pass the login event if no changes
                            _ea.GetEvent<SignInResultEvent>().Publish(true);
                        }
                      });
                    }
                    else
                    {
                        //Error contacting server 
                        _ea.GetEvent<SignInResultEvent>().Publish(false);

                        string msg = _errorResource.GetString("ServerErrorMessage");
                        //SIP configuration error
                        _ea.GetEvent<ShowErrorMessageEvent>().Publish(msg);
                    }
                });
            }
            }
            catch (Exception e)
            {
                // Any synchronous failure is dropped without logging or events.
                return;
            }
        }


        /// <summary>
        /// Parses the user credential config from the server and stores it if valid.
        /// </summary>
        /// <param name="obj">The ParseObject object containing the config.</param>
        /// <returns>Returns a bool value of whether the parse obj was valid or not.</returns>
        public bool SetConfiguration(ParseObject obj, string type, string username, string password)
        {
            // Parses the server object into the global config, the preferences and a new brand
            // profile, and downloads the skin images along the way. Values read with a plain
            // indexer and a cast are needed: any exception from them, from Convert.ToInt32 or from
            // a download lands in the final catch, which logs and returns false. Assignments made
            // before such a failure are not rolled back.
            try
            {
                _log.LogInformation($"SIPProvisioning +SetConfiguration() ");

                // Config = true marks this profile as the brand template. At the end it becomes
                // the only entry of config.brandProfile.
                Profile profile = new Profile();
                profile.Config = true;

                IDictionary<string, object> settingsDict = (IDictionary<string, object>)obj["settings"];
                IDictionary<string, object> provDict = (IDictionary<string, object>)settingsDict["provisioning"];
                IDictionary<string, object> miscDict = (IDictionary<string, object>)settingsDict["miscellaneous"];

                // Read from AppSettings, not from _appConfig. For Whitelabel it decides below
                // whether the external account list is refilled.
                bool external_provision = AppSettings.Get<bool>("external_provisioning");

                string opcode = null;
                ParseObject wingraphics=null;
                //Pull out whitelabelwingraphics or operatorwingraphics depending on SessionCloud or Whitelabel or welvorixcloud

                if (type == "Whitelabel")
                {
                    // Whitelabel objects must carry whitelabelwingraphics and use the caller's
                    // username as the operator code. Every other type needs operatorwingraphics
                    // and takes the operator code from the object. A missing graphics object
                    // rejects the whole configuration before anything is written.
                    if (obj.ContainsKey("whitelabelwingraphics"))
                    {
                        wingraphics = (ParseObject)obj["whitelabelwingraphics"];
                        opcode = username;
                    }
                    else
                    {
                        return false;
                    }
                }
                else //"SessionCloud" || "WelvoRixCloud"
                {
                    if (obj.ContainsKey("operatorwingraphics"))
                    {
                        wingraphics = (ParseObject)obj["operatorwingraphics"];
                        opcode = (string)obj["operatorcode"];
                    }
                    else
                    {
                        return false;
                    }
                }

                // Starts as the object's accountName. A SessionCloud auto-provisioning login with
                // a "user:cloud" username replaces it below.
                string accountName = (string)obj["accountName"];

                //Store operator code if returned in the object, needed for reminder to recheck for code changes, also store provisioninguusername
                Config config = _config;
                // operatorcode and provisioningpassword are what the timer callback sends again
                // and what StartReprovisionTimer requires to be non-empty.
                config.operatorcode = opcode;

                config.provisioningpassword = password;

                profile.AccountName = (string)provDict["providerName"];

                _log.LogInformation("SessionCloud Profile  AccountName =" + profile.AccountName);

                profile.AccountEnabled = true;
                profile.Domain = (string)provDict["domain"];
                profile.Proxy = (string)provDict["proxy"];

                // Toggle strings are compared with the exact text "Enabled". Null or any other
                // value gives false for NAT64 and for push single register.
                string natStatus = (string)provDict["usenat64"];
                if ((natStatus != null) && (natStatus == "Enabled"))
                {
                    profile.NAT64 = true;
                }
                else
                {
                    profile.NAT64 = false;
                }

                string pushallStatus = (string)provDict["pushsingleregister"];
                if ((pushallStatus != null) && (pushallStatus == "Enabled"))
                {
                    profile.PushSingleRegister = true;
                }
                else
                {
                    profile.PushSingleRegister = false;
                }

                profile.Transport = (string)provDict["transport"];
                // The registration expiry arrives as a long and is narrowed with Convert.ToInt32,
                // which throws above the int range and fails the configuration.
                profile.RegExpiry = Convert.ToInt32((long)provDict["expiry"]);
                profile.DTMFMode = (string)provDict["dtmfmode"];

                profile.VoicemailNo = (string)provDict["voicemail"];
                profile.balanceUrl = (string)provDict["balanceurl"];
                profile.balanceCheck = (string)provDict["balancetag"];
                config.pushserverIP = (string)provDict["pushserverIP"];

                string privatepushstatus = (string)provDict["privatepush"];
                if (privatepushstatus != null)
                {
                    if (privatepushstatus == "Enabled")
                    {
                        config.privatePush = true;
                    }
                    else
                    {
                        config.privatePush = false;
                    }
                }
                else
                {
                    config.privatePush = false;
                }
                
                //privateip is opposite of normal to simulate wifi behaviour- so default is to replace privateip address
                if ((string)provDict["push_simulate_nat"] != null)
                {
                    if ((string)provDict["push_simulate_nat"] == "Enabled")
                    {
                        profile.privateip = true;
                    }
                    else
                    {
                        profile.privateip = false;
                    }
                }
                else
                {
                    profile.privateip = true;
                }


                string blockregpushcallstatus = (string)provDict["blockregpushcall"];
                if (blockregpushcallstatus != null)
                {
                    if (blockregpushcallstatus == "Enabled")
                    {
                        profile.blockregpushcall = true;
                    }
                    else
                    {
                        profile.blockregpushcall = false;
                    }
                }
                else
                {
                    profile.blockregpushcall = false;
                }

                // stripDomain is read behind ContainsKey, so its key may be absent. The profile
                // then keeps the value set by the Profile constructor.
                if (provDict.ContainsKey("stripDomain"))
                {
                    string stripDomainStatus = (string)provDict["stripDomain"];
                    if (stripDomainStatus != null)
                    {
                        if (stripDomainStatus == "Enabled")
                        {
                            profile.stripDomain = true;
                        }
                        else
                        {
                            profile.stripDomain = false;
                        }
                    }
                    else
                    {
                        profile.stripDomain = false;
                    }
                }


                // externalProvisioning changes only when autoprov and autoprovUrl are both
                // non-null. If either is null, the previous value is kept.
                string autoProvStatus = (string)miscDict["autoprov"];
                string autoProvURL = (string)miscDict["autoprovUrl"];

                if ((autoProvStatus != null) && (autoProvURL != null))
                {
                    if (autoProvStatus == "Enabled")
                    {
                        config.externalProvisioning = true;

                        // Example: username "alice:acme" splits at the last colon into
                        // provisioningusername "alice" and accountName "acme". SetupConfig later
                        // sends a colon-free code as the account name together with this stored
                        // username.
                        if ((type == "SessionCloud") && (username.Contains(":")))
                        {
                            int l = username.Length;
                            int i = username.LastIndexOf(":");
                            if (i != -1)
                            {
                                accountName = username.Substring(i + 1, l - i - 1);
                                username = username.Substring(0, i);
                                config.provisioningusername = username;
                            }
                        }
                    }
                    else
                    {
                        config.externalProvisioning = false;
                    }
                }

                //enable video ONLY applies to wechat, update config so available globally
                string enableVideo = (string)provDict["enablevideo"];
                // A missing or null enablevideo allows video. Only a present value other than
                // "Enabled" turns it off.
                if ((enableVideo != null))
                {
                    if (enableVideo == "Enabled")
                    {
                        config.allowVideo = true;
                    }
                    else
                    {
                        config.allowVideo = false;
                    }
                }
                else
                {
                    config.allowVideo = true;
                }


                string videoStatus = (string)provDict["autovideo"];
                // Example: enablevideo "Disabled" forces autovideo off even when autovideo is
                // "Enabled", while a null enablevideo leaves autovideo as sent. Only an effective
                // "Enabled" sets the profile's video flags and the global video preference.
                if ((enableVideo != null) && (enableVideo != "Enabled"))
                {
                    videoStatus = "Disabled"; //Ignore if video is completely disabled...
                } 
                
                
                if (videoStatus != null)
                {
                    if (videoStatus == "Enabled")
                    {
                        //set profile SIP video parameters AND global preference
                        profile.EnableSipVideo = true;
                        profile.AutoSendVideo = true;
                        profile.AutoSpeakerOn = true;
                        profile.OfferSipVideo = true;
                        _prefs.enableGlobalVideo = true;
                    }
                    else
                    {
                        //Dummy Values - will be set by preferences
                        profile.EnableSipVideo = false;
                        profile.AutoSendVideo = false;
                        profile.AutoSpeakerOn = false;
                        profile.OfferSipVideo = false;
                        _prefs.enableGlobalVideo = false;
                    }
                }
                else
                {
                    //Dummy Values - will be set by preferences
                    profile.EnableSipVideo = false;
                    profile.AutoSendVideo = false;
                    profile.AutoSpeakerOn = false;
                    profile.OfferSipVideo = false;
                    _prefs.enableGlobalVideo = false;
                }


                //check if incoming calls allowed (reg) - default enabled
                string incomingStatus = (string)provDict["incomingcalls"];

                // Example: "Push" and "Push & Standard" still count as enabled. Any other text,
                // such as "Disabled", turns incoming calls off, and null keeps the enabled
                // default.
                if (incomingStatus != null)
                {
                    if ((incomingStatus == "Enabled") || (incomingStatus == "Standard") || (incomingStatus == "Push")|| (incomingStatus == "Push & Standard"))
                    {
                        profile.IncomingCalls = true;
                    }
                    else
                    {
                        profile.IncomingCalls = false;
                    }
                }
                else
                {
                    profile.IncomingCalls = true;
                }


                //ADD PUSH SERVERS and resolved push etc

                //insert the push servers that remote server has resolved
                ICollection pushservers = (ICollection)provDict["pushservers"];
                if (pushservers != null)
                {
                    foreach (object pushserver in pushservers)
                    {
                        _prefs.pushservers.Add(pushserver);  //"pushserver1:port","pushserver1:port" etc
                    }
                }

                //check for resolved push
                string resolvedpush = (string)provDict["resolvedpush"];
                if (resolvedpush != null)
                {
                    _prefs.resolvedpush = resolvedpush; // update global preferences that we've done this already)
                }


                //check if incomingcalls push or both
                string incomingmodeStatus = (string)provDict["incomingcallsmode"];

                // "Standard" or "Enabled" give StandardOnly with preference Standard, "Push" gives
                // PushOnly with Push, "Push & Standard" keeps that config value but sets the
                // preference to Standard, and any other text gives Disabled with Off. Null
                // defaults to StandardOnly. The tunnel setting further down can override all of
                // this.
                if (incomingmodeStatus != null)
                {
                    if ((incomingmodeStatus == "Enabled") || (incomingmodeStatus == "Standard"))
                    {
                        config.incomingCallMode = "StandardOnly";
                        _prefs.incomingCallsMode = "Standard";
                    }
                    else if (incomingmodeStatus == "Push")
                    {
                        config.incomingCallMode = "PushOnly";
                        _prefs.incomingCallsMode = "Push";
                    }
                    else if (incomingmodeStatus == "Push & Standard")
                    {
                        config.incomingCallMode = "Push & Standard";
                        _prefs.incomingCallsMode = "Standard";
                    }
                    else
                    {
                        config.incomingCallMode = "Disabled";
                        _prefs.incomingCallsMode = "Off";
                    }
                }
                else
                {
                    config.incomingCallMode = "StandardOnly";
                    _prefs.incomingCallsMode = "Standard";
                }


                

                string traversalStatus = (string)provDict["siptraversal"];

                // Only "Global" and "Static" are kept as sent. Every other value, null included,
                // becomes "Private".
                if (traversalStatus != null)
                {
                    if (traversalStatus == "Global")
                    {
                        profile.SipTraversal = "Global";
                    }
                    else if (traversalStatus == "Static")
                    {
                        profile.SipTraversal = "Static";
                    }
                    else //Means "Enabled" or "Disabled" which were default values... so use global
                    {
                        profile.SipTraversal = "Private";
                    }
                }
                else
                {
                    profile.SipTraversal = "Private";  //Default value
                }

                string ipStatus = (string)provDict["ipversion"];

                if (ipStatus != null)
                {
                    if (ipStatus == "Prefer IPV4")
                    {
                        profile.IPVersion = "Prefer IPV4";
                    }
                    else if (ipStatus == "Prefer IPV6")
                    {
                        profile.IPVersion = "Prefer IPV6";
                    }
                    else if (ipStatus == "IPV6 Only")
                    {
                        profile.IPVersion = "IPV6 Only";
                    }
                    else
                    {
                        profile.IPVersion = "IPV4 Only"; //IPV4 only is default 
                    }
                }
                else
                {
                    profile.IPVersion = profile.IPVersion = "IPV4 Only"; //IPV4 only is default 
                }



                string callerIDstatus = (string)provDict["incomingCallerId"];

                if (callerIDstatus != null)
                {
                    if (callerIDstatus == "PAssertedIdentity")
                    {
                        profile.IncomingCallerId = "PAssertedIdentity";
                    }
                    else if (callerIDstatus == "RemotePartyId")
                    {
                        profile.IncomingCallerId = "RemotePartyId";
                    }
                    else if (callerIDstatus == "PPreferredIdentity")
                    {
                        profile.IncomingCallerId = "PPreferredIdentity";
                    }
                    else //from username  is default
                    {
                        profile.IncomingCallerId = "FromUsername"; 
                    }
                }
                else
                {
                    profile.IncomingCallerId = "FromUsername"; //FromUsername is default (was default for from-id too)
                }

                //Ignore Display Name
                string ignoreDisplayName = (string)provDict["ignoreDisplayName"];

                if (ignoreDisplayName != null)
                {
                    if (ignoreDisplayName == "Enabled")
                    {
                        profile.ignoreDisplayName = true;
                    }
                    else
                    {
                        profile.ignoreDisplayName = false;
                    }
                }
                else
                {
                    //Enabled is Default
                    profile.ignoreDisplayName = true;
                }

                // Failures in this block stay here. A missing externalsip or updateprovisioning
                // key, or a non-bool value, resets updateprovisioning and provisioning_errmsg, and
                // parsing continues. The external list may already be cleared by then.
                try
                {
                    // Whitelabel checks the AppSettings flag read above, and SessionCloud checks
                    // the externalProvisioning value just derived from autoprov. Other types do
                    // not touch the external account list here.
                    if ((type == "Whitelabel") && (external_provision != false))
                    {
                        //Clear config if new and replace with external provisioned
                        _config.externalsip.Clear();

                        foreach (Dictionary<string, object> externalsipaccount in (ICollection)provDict[("externalsip")])
                        {
                            config.externalsip.Add(externalsipaccount);
                        }
                        
                        if ((bool)provDict["updateprovisioning"])
                        {
                            _config.updateprovisioning = true;
                        }
                        else
                        {
                            _config.updateprovisioning = false;
                        }

                        string errmsgstatus = (string)provDict["provisioning_errmsg"];
                        if (errmsgstatus != null)
                        {
                            _config.provisioning_errmsg = errmsgstatus;
                        }
                    }
                    else if ((type == "SessionCloud") && (config.externalProvisioning == true))
                    {
                        //Clear config if new and replace with external provisioned
                        _config.externalsip.Clear();

                        foreach (Dictionary<string, object> externalsipaccount in (ICollection)provDict[("externalsip")])
                        {
                            config.externalsip.Add(externalsipaccount);
                        }
                        
                        if ((bool)provDict["updateprovisioning"])
                        {
                            _config.updateprovisioning = true;
                        }
                        else
                        {
                            _config.updateprovisioning = false;
                        }

                        string errmsgstatus = (string)provDict["provisioning_errmsg"];
                        if (errmsgstatus != null)
                        {
                            _config.provisioning_errmsg = errmsgstatus;
                        }
                    }
                }
                catch
                {
                    config.updateprovisioning = false;
                    config.provisioning_errmsg = "";
                }

                string subscribevm = (string)provDict["subscribevm"];
                if ((subscribevm != null) && (subscribevm == "Enabled"))
                {
                    profile.SubscribeMWI = true;
                }
                else
                {
                    profile.SubscribeMWI = false;
                }

                profile.StunServer = (string)provDict["stun"];


                string stunenableWifi = (string)provDict["stunWifi"];
                if ((stunenableWifi != null) && (stunenableWifi == "Enabled"))
                {
                    profile.StunEnabled = true;
                }
                else
                {
                    profile.StunEnabled = false;
                }
                string stunenable3G = (string)provDict["stun3g"];
                if ((stunenable3G != null) && (stunenable3G == "Enabled"))
                {
                    profile.Stun3GEnabled = true;
                }
                else
                {
                    profile.Stun3GEnabled = false;
                }

                
                string udpKeepalives = (string)provDict["udpkeepalive"];
                if ((udpKeepalives != null) && (udpKeepalives == "Enabled"))
                {
                    profile.EnableUdpKeepalives = true;
                }
                else
                {
                    profile.EnableUdpKeepalives = false;
                }

                //Set srtp FIRST then override if necessary

                string encryptStatus = (string)provDict["srtp"];
                if ((encryptStatus != null) && (encryptStatus == "Enabled"))
                {
                    profile.EncryptAudio = "Always";
                }
                else
                {
                    profile.EncryptAudio = "Disabled";
                }

                profile.TunnelIP = (string)provDict["remotetunnelip"];

                string tunnelStatus = (string)provDict["usetunnel"];
                // Turning the tunnel on forces push-only incoming calls, overriding the mode
                // derived above. With the tunnel off, that mode is left alone.
                if ((tunnelStatus != null) && (tunnelStatus == "Enabled"))
                {
                    profile.EnableTunnel = true;
                    config.useTunnel = true;
                    config.incomingCallMode = "PushOnly";
                    _prefs.incomingCallsMode = "Push";

                }
                else
                {
                    profile.EnableTunnel = false;
                    config.useTunnel = false;
                }


                // Audio codecs are required: a null wificodecs makes the foreach throw and fails
                // the configuration, while the video codec list below may be null.
                ICollection wificodecs = (ICollection)provDict["wificodecs"];
                int i1 = 0;
                foreach (object codec1 in wificodecs)
                {
                    // Each entry is a dictionary whose first pair holds the codec name. An empty
                    // dictionary gives a null name, and no codec is added for it.
                    KeyValuePair<string, object> keyval = ((IDictionary<string, object>)codec1).FirstOrDefault();
                    string codecName = (string)keyval.Value;

                    if (codecName == "G729A")
                    {
                        profile.CodecsWifiArray.Add(new AudioCodecView("G729A", true, i1));
                    }
                    else if (codecName == "iLBC")
                    {
                        profile.CodecsWifiArray.Add(new AudioCodecView("iLBC", true, i1));
                    }
                    else if (codecName == "G711U")
                    {
                        profile.CodecsWifiArray.Add(new AudioCodecView("G711U", true, i1));
                    }
                    else if (codecName == "G711A")
                    {
                        profile.CodecsWifiArray.Add(new AudioCodecView("G711A", true, i1));
                    }
                    else if (codecName == "GSM")
                    {
                        profile.CodecsWifiArray.Add(new AudioCodecView("GSM", true, i1));
                    }
                    else if (codecName == "G722")
                    {
                        profile.CodecsWifiArray.Add(new AudioCodecView("G722", true, i1));
                    }
                    else if (codecName == "Opus")
                    {
                        profile.CodecsWifiArray.Add(new AudioCodecView("Opus", true, i1));
                    }

                    // The sequence number counts every entry, unknown names included. Example:
                    // [Opus, Foo, G711U] adds Opus with 0 and G711U with 2.
                    i1 = i1 + 1;
                }

                ICollection videowificodecs = (ICollection)provDict["videowificodecs"];
                int i2 = 0;

                // Only H264 and VP8 are kept, numbered by list position in the same way as the
                // audio codecs.
                if (videowificodecs != null)
                {
                    foreach (object vcodec1 in videowificodecs)
                    {
                        KeyValuePair<string, object> vkeyval = ((IDictionary<string, object>)vcodec1).FirstOrDefault();
                        string vcodecName = (string)vkeyval.Value;

                        if (vcodecName == "H264")
                        {
                            profile.VideoCodecsWifiArray.Add(new VideoCodecView("H264", true, i2));
                        }
                        else if (vcodecName == "VP8")
                        {
                            profile.VideoCodecsWifiArray.Add(new VideoCodecView("VP8", true, i2));
                        }

                        i2 = i2 + 1;
                    }
                }

                ICollection ruleslist = (ICollection)provDict["ruleslist"];
                if (ruleslist != null)
                {
                    foreach (IDictionary<string, object> ruleDict in ruleslist)
                    {
                        DialRule dr = new DialRule();

                        // Keys Name, MatchNumber, PrefixAdd and PrefixRemove are copied onto the
                        // rule. Other keys are ignored, and missing keys leave the DialRule
                        // defaults.
                        foreach (string key in ruleDict.Keys)
                        {
                            if (key == "Name")
                            {
                                dr.Name = (string)ruleDict[key];
                            }
                            else if (key == "MatchNumber")
                            {
                                dr.MatchPattern = (string)ruleDict[key];
                            }
                            else if (key == "PrefixAdd")
                            {
                                dr.PrefixAdd = (string)ruleDict[key];
                            }
                            else if (key == "PrefixRemove")
                            {
                                dr.PrefixRemove = (string)ruleDict[key];
                            }
                        }

                        profile.DialRules.Add(dr);
                    }
                }



                // The product name event fires before the image downloads, so it is published even
                // if a later step rejects the configuration.
                config.accountName = accountName;
                _ea.GetEvent<ProductNameUpdateNotification>().Publish(config.accountName);

                config.ThemeColor = (string)miscDict["themeColor"];
                config.CallBtnColor = (string)miscDict["callBtnColor"];

                // All three graphics files are read for every type, although only SessionCloud
                // downloads the logo.
                ParseFile skinLogoFile = (ParseFile)wingraphics["logo92_36"];
                ParseFile skinIncallFile = (ParseFile)wingraphics["incall640x960"];
                ParseFile skinAboutFile = (ParseFile)wingraphics["about640x960"];

                // The downloads are synchronous and block the calling thread, which on the
                // SessionCloud path is the dispatcher thread. A failed download throws and fails
                // the configuration.
                using (WebClient webClient = new WebClient())
                {

                    if ((type == "SessionCloud"))
                    {
                        config.LogoImage = webClient.DownloadData(skinLogoFile.Url);
                    }
                    else
                    {
                        config.LogoImage = null;
                    }

                    config.IncallImage = webClient.DownloadData(skinIncallFile.Url);

                    config.AboutImage = webClient.DownloadData(skinAboutFile.Url);
                }

                config.contactemail = (string)miscDict["contactEmail"];

                // Written again from the object, and cloudid keeps the object id so the object can
                // be requested again later.
                config.version = Convert.ToInt32((long)obj["version"]);
                config.cloudid = obj.ObjectId; // Store the cloudid incase need to ask for it again

                string smsStatus = (string)provDict["sms"];
                // Turning SMS off clears the global flags but leaves profile.EnableSipSMS at its
                // constructor default.
                if ((smsStatus != null) && (smsStatus == "Enabled"))
                {
                    config.useSMS = true;
                    _prefs.enableGlobalSMS = true;
                    profile.EnableSipSMS = true;
                }
                else
                {
                    config.useSMS = false;
                    _prefs.enableGlobalSMS = false;
                }

                string encryptionStatus = (string)provDict["useencryption"];
                if ((encryptionStatus != null) && (encryptionStatus == "Enabled"))
                {
                    config.useEncryption = true;

                }
                else
                {
                    config.useEncryption = false;
                }

                //This would only apply to non-wechat where its configured to be global for all contacts
                string recStatus = (string)provDict["allowRecording"];
                // A missing allowRecording allows recording. Only a present value other than
                // "Enabled" forbids it.
                if ((recStatus != null))
                {
                    if (recStatus == "Enabled")
                        config.allowRecording = true;
                    else
                        config.allowRecording = false;
                }
                else
                {
                    config.allowRecording = true;
                }

                /* tunnel globally (DO global before SIP traversal which can overwrite)*/

                string tunnelStatus2 = (string)provDict["usetunnel"];
                if ((tunnelStatus2 != null) && (tunnelStatus2 == "Enabled"))
                {
                    config.useTunnel = true;

                }
                else
                {
                    config.useTunnel = false;
                }

                string g729status = (string)provDict["useg729"];
                if ((g729status != null) && (g729status == "Enabled"))
                {
                    config.useG729 = true;

                }
                else
                {
                    config.useG729 = false;
                }

                string tlsStatus = (string)provDict["tlsverify"];
                // A missing tlsverify leaves the previous setting unchanged.
                if (tlsStatus != null)
                {
                    if (tlsStatus == "Enabled")
                    {
                        config.tlsverify = true;
                    }
                    else
                    {
                        config.tlsverify = false;
                    }
                }


                string customdnsStatus = (string)provDict["customDns"];
                // Custom DNS is off unless the value is exactly "Enabled".
                if (customdnsStatus != null)
                {
                    if (customdnsStatus == "Enabled")
                    {
                        _prefs.customdns = true;
                    }
                    else
                    {
                        _prefs.customdns = false;
                    }
                }
                else
                {
                    _prefs.customdns = false;
                }

                string dns1status = (string)provDict["dns1"];
                // A blank or missing DNS entry falls back to a fixed default nameserver address,
                // and dns2 below does the same.
                if ((dns1status != null) && (dns1status != ""))
                {
                    _prefs.nameserver1 = dns1status;
                }
                else
                {
                    _prefs.nameserver1 = "8.8.8.8";
                }

                string dns2status = (string)provDict["dns2"];
                if ((dns2status != null) && (dns2status != ""))
                {
                    _prefs.nameserver2 = dns2status;
                }
                else
                {
                    _prefs.nameserver2 = "8.8.4.4";
                }

                //This one is used by welvorix to allow subdomains or not (DEFAULT welvorix config file)
                string unrestrict = (string)provDict["usesubdomains"];
                // usesubdomains and uselog below follow the same exact-"Enabled" rule with a false
                // default.
                if ((unrestrict != null) && (unrestrict == "Enabled"))
                {
                    config.usesubdomains = true;

                }
                else
                {
                    config.usesubdomains = false;
                }

                //Enable log
                string useLog = (string)provDict["uselog"];
                if ((useLog != null) && (useLog == "Enabled"))
                {
                    config.useLog = true;

                }
                else
                {
                    config.useLog = false;
                }

                //Branded config
                string preconfiguredtype = (string)provDict["preconfiguredtype"];

                // An unrecognised or null preconfiguredtype leaves the previous value in place.
                if (preconfiguredtype == "0")
                {
                    config.preconfiguredType = 0; //Allowed to modify
                }
                else if (preconfiguredtype == "1")
                {
                    config.preconfiguredType = 1; //Allowed to modify but store
                }
                else if (preconfiguredtype == "2")
                {
                    config.preconfiguredType = 2; //Only our config
                }
                else if (preconfiguredtype == "3")
                {
                    config.preconfiguredType = 3; //Only our config and hide all branding
                }

                config.brandProfile = new System.Collections.ObjectModel.ObservableCollection<Profile> { profile };
                // brandedconfig is required, and it is narrowed from long with Convert.ToInt32.
                config.brandedConfig = Convert.ToInt32((long)provDict["brandedconfig"]);

                // helplinks is changed only through the dispatcher. When the caller is already on
                // the dispatcher thread, as on the SessionCloud path, Invoke runs the change
                // directly.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    config.helplinks.Clear();
                });

                string title1 = (string)miscDict["title1"];
                string link1 = (string)miscDict["link1"];

                // There are up to five title and link pairs. Each pair is added when neither value
                // equals the empty string, and every slot's keys must exist in the object.
                if ((title1 != "") && (link1 != ""))
                {
                    HelpLink hl1 = new HelpLink();
                    hl1.Title = title1;
                    hl1.Link = link1;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        config.helplinks.Add(hl1);
                    });
                }

                string title2 = (string)miscDict["title2"];
                string link2 = (string)miscDict["link2"];

                if ((title2 != "") && (link2 != ""))
                {
                    HelpLink hl2 = new HelpLink();
                    hl2.Title = title2;
                    hl2.Link = link2;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        config.helplinks.Add(hl2);
                    });
                }

                string title3 = (string)miscDict["title3"];
                string link3 = (string)miscDict["link3"];

                if ((title3 != "") && (link3 != ""))
                {
                    HelpLink hl3 = new HelpLink();
                    hl3.Title = title3;
                    hl3.Link = link3;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        config.helplinks.Add(hl3);
                    });
                }

                string title4 = (string)miscDict["title4"];
                string link4 = (string)miscDict["link4"];

                if ((title4 != "") && (link4 != ""))
                {
                    HelpLink hl4 = new HelpLink();
                    hl4.Title = title4;
                    hl4.Link = link4;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        config.helplinks.Add(hl4);
                    });
                }

                string title5 = (string)miscDict["title5"];
                string link5 = (string)miscDict["link5"];

                if ((title5 != "") && (link5 != ""))
                {
                    HelpLink hl5 = new HelpLink();
                    hl5.Title = title5;
                    hl5.Link = link5;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        config.helplinks.Add(hl5);
                    });
                }
                    
                _log.LogInformation($"SIPProvisioning -SetConfiguration() Success");

                // initialised records whether accounts exist at this moment, not whether this call
                // succeeded. SetupConfig reads the earlier value before calling here.
                if (_settingsService.SIPAccounts.Count > 0)
                {
                    config.initialised = true;
                }
                else
                {
                    config.initialised = false;
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure, including a download error, is logged and reported to the caller as
                // a rejected configuration.
                _log.LogError(e, "SIPProvisioning SetConfiguration FAILED");
                return false;
            }
            
        }

        /// <summary>
        /// Updates the SIP profile object with the new global parameters from the server
        /// </summary>
        /// <param name="profile">The SIP profile that needs replacing</param>
        public void UpdateSIP(Profile profile)
        {

            // Copies the brand profile's shared settings onto one account profile and leaves its
            // username, password, subdomain and auth user alone. A missing codec list is only
            // logged.
            if (_config.GetProfile().CodecsWifiArray.Count == 0)
            {
                _log.LogInformation($"UpdateSIP() No codecs found ");
            }

            //Add global parameters to each new SIP account

            profile.AccountName = _config.GetProfile().AccountName;
            profile.SubscribeMWI = _config.GetProfile().SubscribeMWI;
            profile.Domain = _config.GetProfile().Domain;
            profile.EncryptAudio = _config.GetProfile().EncryptAudio;

            profile.Proxy = _config.GetProfile().Proxy;
            profile.Transport = _config.GetProfile().Transport;
            profile.balanceUrl = _config.GetProfile().balanceUrl;


            profile.StunServer = _config.GetProfile().StunServer;
            profile.StunEnabled = _config.GetProfile().StunEnabled;
            profile.Stun3GEnabled = _config.GetProfile().Stun3GEnabled;

            profile.EnableUdpKeepalives = _config.GetProfile().EnableUdpKeepalives;

            profile.VoicemailNo = _config.GetProfile().VoicemailNo;
            profile.balanceCheck = _config.GetProfile().balanceCheck;

            //Dial rules and codecs will also be the same
            profile.DialRules = new System.Collections.ObjectModel.ObservableCollection<DialRule>();
            // The codec and dial-rule collections are rebuilt from new objects, so later edits to
            // the account do not change the brand template.
            profile.VideoCodecsWifiArray = new SortableObservableCollection<VideoCodecView>(new System.Collections.ObjectModel.ObservableCollection<VideoCodecView>());
            profile.CodecsWifiArray = new SortableObservableCollection<AudioCodecView>(new System.Collections.ObjectModel.ObservableCollection<AudioCodecView>());

            foreach (AudioCodecView c in _config.GetProfile().CodecsWifiArray)
            {
                profile.CodecsWifiArray.Add(new AudioCodecView(c.CodecName, c.CodecEnabled, c.SequenceNo));
            }

            foreach (VideoCodecView c in _config.GetProfile().VideoCodecsWifiArray)
            {
                profile.VideoCodecsWifiArray.Add(new VideoCodecView(c.CodecName, c.CodecEnabled, c.SequenceNo));
            }

            foreach (DialRule d in _config.GetProfile().DialRules)
            {
                profile.DialRules.Add(new DialRule(d));
            }

            // EnableTunnel ends up with the brand profile's value, because the assignment further
            // down replaces this one taken from _config.useTunnel.
            profile.EnableTunnel = _config.useTunnel;
            profile.TunnelIP = _config.GetProfile().TunnelIP;

            profile.GlobalIP = _config.GetProfile().GlobalIP;
            profile.GlobalIP3g = _config.GetProfile().GlobalIP3g;

            profile.RegExpiry = _config.GetProfile().RegExpiry;

            profile.IncomingCalls = _config.GetProfile().IncomingCalls;
            profile.PushSingleRegister = _config.GetProfile().PushSingleRegister;

            profile.IPVersion = _config.GetProfile().IPVersion;
            profile.DTMFMode = _config.GetProfile().DTMFMode;
            profile.StaticIP = _config.GetProfile().StaticIP;

            profile.NAT64 = _config.GetProfile().NAT64;

            profile.OfferSipVideo = _config.GetProfile().OfferSipVideo;
            profile.AutoSpeakerOn = _config.GetProfile().AutoSpeakerOn;
            profile.AutoSendVideo = _config.GetProfile().AutoSendVideo;
            profile.EnableSipVideo = _config.GetProfile().EnableSipVideo;
            profile.SipTraversal = _config.GetProfile().SipTraversal;
            profile.EnableTunnel = _config.GetProfile().EnableTunnel;

            profile.privateip = _config.GetProfile().privateip;

            profile.blockregpushcall = _config.GetProfile().blockregpushcall;

            profile.ignoreDisplayName = _config.GetProfile().ignoreDisplayName;

            // stripDomain is not copied here, unlike in UpdateSIPSettings.
            profile.IncomingCallerId = _config.GetProfile().IncomingCallerId;
        }


        /// <summary>
        /// Updates exisiting SIP profiles with the new Global settings, and saves in settings
        /// </summary>
        public void UpdateSIPSettings()
        {
            _log.LogInformation($"UpdateSIPSettings()");

            // Applies the same field copy as UpdateSIP to every stored account, plus stripDomain.
            // Each account's own credentials stay as they are.
            foreach (Profile profile in _settingsService.SIPAccounts)
            {

                profile.AccountName = _config.GetProfile().AccountName;
                profile.SubscribeMWI = _config.GetProfile().SubscribeMWI;
                profile.Domain = _config.GetProfile().Domain;
                profile.EncryptAudio = _config.GetProfile().EncryptAudio;

                profile.Proxy = _config.GetProfile().Proxy;
                profile.Transport = _config.GetProfile().Transport;
                profile.balanceUrl = _config.GetProfile().balanceUrl;


                profile.StunServer = _config.GetProfile().StunServer;
                profile.StunEnabled = _config.GetProfile().StunEnabled;
                profile.Stun3GEnabled = _config.GetProfile().Stun3GEnabled;

                profile.EnableUdpKeepalives = _config.GetProfile().EnableUdpKeepalives;

                profile.VoicemailNo = _config.GetProfile().VoicemailNo;
                profile.balanceCheck = _config.GetProfile().balanceCheck;

                //Dial rules and codecs will also be the same
                profile.DialRules = new System.Collections.ObjectModel.ObservableCollection<DialRule>();
                profile.VideoCodecsWifiArray = new SortableObservableCollection<VideoCodecView>(new System.Collections.ObjectModel.ObservableCollection<VideoCodecView>());
                profile.CodecsWifiArray = new SortableObservableCollection<AudioCodecView>(new System.Collections.ObjectModel.ObservableCollection<AudioCodecView>());


                foreach (AudioCodecView c in _config.GetProfile().CodecsWifiArray)
                {
                    profile.CodecsWifiArray.Add(new AudioCodecView(c.CodecName, c.CodecEnabled, c.SequenceNo));
                }

                foreach (VideoCodecView c in _config.GetProfile().VideoCodecsWifiArray)
                {
                    profile.VideoCodecsWifiArray.Add(new VideoCodecView(c.CodecName, c.CodecEnabled, c.SequenceNo));
                }

                foreach (DialRule d in _config.GetProfile().DialRules)
                {
                    profile.DialRules.Add(new DialRule(d));
                }

                profile.EnableTunnel = _config.useTunnel;
                profile.TunnelIP = _config.GetProfile().TunnelIP;

                profile.GlobalIP = _config.GetProfile().GlobalIP;
                profile.GlobalIP3g = _config.GetProfile().GlobalIP3g;

                profile.RegExpiry = _config.GetProfile().RegExpiry;

                profile.IncomingCalls = _config.GetProfile().IncomingCalls;

                profile.PushSingleRegister = _config.GetProfile().PushSingleRegister;

                profile.IPVersion = _config.GetProfile().IPVersion;
                profile.DTMFMode = _config.GetProfile().DTMFMode;
                profile.StaticIP = _config.GetProfile().StaticIP;

                profile.NAT64 = _config.GetProfile().NAT64;

                profile.OfferSipVideo = _config.GetProfile().OfferSipVideo;
                profile.AutoSpeakerOn = _config.GetProfile().AutoSpeakerOn;
                profile.AutoSendVideo = _config.GetProfile().AutoSendVideo;
                profile.EnableSipVideo = _config.GetProfile().EnableSipVideo;
                profile.SipTraversal = _config.GetProfile().SipTraversal;

                profile.EnableTunnel = _config.GetProfile().EnableTunnel;

                //new
                profile.privateip = _config.GetProfile().privateip;
                profile.blockregpushcall = _config.GetProfile().blockregpushcall;
                profile.ignoreDisplayName = _config.GetProfile().ignoreDisplayName;
                profile.IncomingCallerId = _config.GetProfile().IncomingCallerId;

                profile.stripDomain = _config.GetProfile().stripDomain;


                // Each profile is written back on its own. The old Whitelabel and SessionCloud
                // paths follow this with SaveChanges.
                _settingsService.UpdateSIPAccount(profile);
            }
        }


        /// <summary>
        /// Builds a new account profile for each entry in _config.externalsip, starting from a copy
        /// of the brand profile, and asks the registration control to save it after a short delay.
        /// Per-account messaging, video and recording values set global config flags, so with
        /// several accounts the last account that carries a value wins.
        /// </summary>
        public void HandleAutoProvisionedSettings()
        {
            _log.LogInformation($"HandleAutoProvisionedSettings()");

            // Entries must be Dictionary<string, object>, otherwise the foreach cast throws.
            foreach (Dictionary<string, object> externalsipaccount in _config.externalsip)
            {
                Profile p = new Profile(_config.GetProfile());

                if (p.CodecsWifiArray.Count == 0)
                {
                    _log.LogInformation($"HandleAutoProvisionedSettings");
                }

                // The sipusername and sippassword keys must exist, because the Dictionary indexer
                // throws for a missing key. A null value ends the method instead, leaving this
                // account and every later one unprocessed.
                p.Username = (string)externalsipaccount[("sipusername")];
                p.Password = (string)externalsipaccount[("sippassword")];

                if (p.Username == null || p.Password == null)
                {
                    return;
                }

                //Depends on account - these settings can be modified by a profile as well

                if (externalsipaccount.ContainsKey("subdomain"))
                {
                    // Optional per-account fields are applied only when the key is present and the
                    // value is non-null, so an absent key keeps the brand value.
                    string subdomainStatus = (string)externalsipaccount[("subdomain")];

                    if (subdomainStatus != null)
                    {
                        p.Subdomain = subdomainStatus;
                    }
                }
                
                if (externalsipaccount.ContainsKey("authusername"))
                {
                    string auth = (string)externalsipaccount[("authusername")];
                    if (auth != null)
                    {
                        p.Authuser = auth;
                    }
                }

                if (externalsipaccount.ContainsKey("srtp"))
                {
                    string srtpStatus = (string)externalsipaccount[("srtp")];

                    if (srtpStatus != null)
                    {
                        if (srtpStatus == "Enabled")
                        {
                            p.EncryptAudio = "Always";
                        }
                        else
                        {
                            p.EncryptAudio = "Disabled";
                        }
                    }
                }


                // These flags are global config values, not profile fields, so they change the
                // setting for every account.
                if (externalsipaccount.ContainsKey("messaging"))
                {
                    string msgStatus = (string)externalsipaccount[("messaging")];

                    if (msgStatus != null)
                    {
                        if (msgStatus == "Enabled")
                        {
                            _config.useSMS = true;
                        }
                        else
                        {
                            _config.useSMS = false;
                        }
                    }
                }

                if (externalsipaccount.ContainsKey("video"))
                {
                    string videoStatus = (string)externalsipaccount[("video")];

                    if (videoStatus != null)
                    {
                        if (videoStatus == "Enabled")
                        {
                            _config.allowVideo = true;
                        }
                        else
                        {
                            _config.allowVideo = false;
                        }
                    }
                }

                if (externalsipaccount.ContainsKey("callrecording"))
                {
                    string recStatus = (string)externalsipaccount[("callrecording")];

                    if (recStatus != null)
                    {
                        if (recStatus == "Enabled")
                        {
                            _config.allowRecording = true;
                        }
                        else
                        {
                            _config.allowRecording = false;
                        }
                    }
                }

                //Setup complete authentication, form aor etc
                p.completeAor();


                //Update all profiles
                UpdateSIP(p);

                // Transport is applied after UpdateSIP, which copies the brand transport, so a
                // per-account transport is the value that remains.
                if (externalsipaccount.ContainsKey("transport"))
                {
                    string transportStatus = (string)externalsipaccount[("transport")];

                    if (transportStatus != null)
                    {
                        p.Transport = transportStatus;
                    }
                }


                //mode 
                if (_settingsService.SIPAccounts.Count == 1)
                {
                    //set active for first account
                    p.active = true;
                }
                // Count is read before this profile is saved, so p becomes active only when
                // exactly one account is stored at that moment.
                _ea.GetEvent<SaveSettingsEvent>().Publish();

                // The save runs 500 ms after the save-settings event, and the main screen
                // notification follows at 800 ms. Both are fire-and-forget and scheduled per
                // account, so several accounts publish the notification several times.
                Task.Run(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(500);

                    _log.LogInformation($"HandleAutoProvisionedSettings.. saving profile "+ p.ProfileId);

                    _regControl.SaveProfiles(p);
                    
                });

                Task.Run(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(800);

                    _log.LogInformation($"HandleAutoProvisionedSettings.. ShowMainScreenNotification");

                    _ea.GetEvent<ShowMainScreenNotification>().Publish(new Object());

                });
                
            }
        }

        /// <summary>
        /// Builds profiles the same way as HandleAutoProvisionedSettings, but from ProvisioningInfo
        /// objects and after clearing the registration state machines. Here a Srtp, Messaging,
        /// Video or CallRecording value other than "Enabled", null included, turns the feature off,
        /// where the auto version leaves it unchanged for a missing or null value.
        /// </summary>
        public void HandleLocalProvisionedSettings(ProvisioningInfo[] accounts)
        {
            _log.LogInformation($"HandleLocalProvisionedSettings");

            // The state machines are cleared before any profile is built, and this happens even if
            // the account array is empty.
            _regControl.ClearStateMachines();

            //SessionCloud + one of the accounts = scloc

            foreach (ProvisioningInfo newaccount in accounts)
            {
                
                //also global provisioning and other things like call recordign
                Profile p = new Profile(_config.GetProfile());

                p.Username = newaccount.SipUsername;
                p.Password = newaccount.SipPassword;

                // A null username or password returns at once and skips this account and any
                // remaining ones. Empty strings pass this check.
                if (p.Username == null || p.Password == null)
                {
                    return;
                }

                //Depends on account - these settings can be modified by a profile as well

                if (newaccount.Subdomain != null && (newaccount.Subdomain != ""))
                {
                    p.Subdomain = newaccount.Subdomain;
                }
                
                if (newaccount.AuthUsername != null && (newaccount.AuthUsername != ""))
                {
                    p.Authuser = newaccount.AuthUsername;
                }

                // Srtp is set on the profile before UpdateSIP runs, which copies the brand
                // EncryptAudio onto the profile.
                if (newaccount.Srtp == "Enabled") 
                {
                    p.EncryptAudio = "Always";
                }
                else
                {
                    p.EncryptAudio = "Disabled";
                }
               

                // As in the auto version, each account overwrites the global flags, so the last
                // account decides them.
                if (newaccount.Messaging == "Enabled")
                {
                    _config.useSMS = true;
                }
                else
                {
                    _config.useSMS = false;
                }

 

                if (newaccount.Video == "Enabled")
                {
                    _config.allowVideo = true;
                }
                else
                {
                    _config.allowVideo = false;
                }
          

                if (newaccount.CallRecording == "Enabled")
                {
                    _config.allowRecording = true;
                }
                else
                {
                    _config.allowRecording = false;
                }
            

                //Setup complete authentication, form aor etc
                p.completeAor();


                //Update all profiles
                UpdateSIP(p);

                // An empty or null transport keeps the brand transport that UpdateSIP copied.
                if (newaccount.Transport != null && (newaccount.Transport != ""))
                {
                    p.Transport = newaccount.Transport;
                }
                

                //mode 
                if (_settingsService.SIPAccounts.Count == 1)
                {
                    //set active for first account
                    p.active = true;
                }
                _ea.GetEvent<SaveSettingsEvent>().Publish();

                Task.Run(async () =>
                {
                    //Give time for settings to be saved and gui to update
                    await System.Threading.Tasks.Task.Delay(500);

                    _log.LogInformation($"HandleLocalProvisionedSettings.. saving profile " + p.ProfileId);

                    _regControl.SaveProfiles(p);

                });

                Task.Run(async () =>
                {
                    //Give time for profiles the save and gui to update
                    await System.Threading.Tasks.Task.Delay(800);

                    _log.LogInformation($"HandleLocalProvisionedSettings.. ShowMainScreenNotification");

                    _ea.GetEvent<ShowMainScreenNotification>().Publish(new Object());

                });

            }

            return;
         }
    }
}
