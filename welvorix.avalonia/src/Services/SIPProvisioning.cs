/*
 * Turns a server-side configuration object into local SIP and XMPP account settings. SetupConfig
 * chooses one of three request paths from the cloud type and the external-provisioning flag, then
 * sends the request through the parse service. The result is handled either in the request's own
 * continuation or, for the non-Whitelabel path, by HandleServerResult through the
 * HandleServerResponse event. SetConfiguration then rebuilds the single brand profile and much of
 * the shared _config and _prefs state. UpdateSIP, UpdateSIPSettings, HandleAutoProvisionedSettings
 * and HandleLocalProvisionedSettings copy that brand profile, plus server-supplied or local
 * account rows, onto the stored accounts. Outcomes are reported through SignInResultEvent and
 * ShowErrorMessageEvent, and provisioning is repeated by a five-minute timer on desktop or by a
 * throttled app-foreground event on mobile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Parse;
using Newtonsoft.Json;
using Avalonia.Threading;
using Prism.Events;
using Prism.Ioc;
using Microsoft.Extensions.Logging;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia.Services;

/// <summary>
/// Mutable state here (_config, _prefs, the timer fields) is touched from the constructor's event
/// subscriptions, from task continuations, from background tasks and from UI-thread posts. Only the
/// timer callback and StopReprovisionTimer coordinate, through Monitor on this instance; the other
/// paths do not lock and rely on re-reading _config and _prefs from _settingsService at their entry
/// points.
/// </summary>
public class SIPProvisioning : ISIPProvisioning
{
    ISettingsService _settingsService;
    IRegistrationControl _regControl;
    IParseService _parse;
    IEventAggregator _ea;
    private IAppConfiguration _appConfig;
    IPhoneBookService _phoneBookService;
    IInitialCredentialsProvider _credentialsProvider;

    ILogger<SIPProvisioning> _log;

    /// <summary>
    /// Cached first Config row. It is re-read from _settingsService at the start of SetupConfig and
    /// HandleServerResult, and again in the Whitelabel continuations just before SetConfiguration.
    /// Most methods dereference it directly, so they need a Config row to exist. SetConfiguration
    /// and the Handle* methods write into whichever instance this field holds at the time.
    /// </summary>
    Config? _config;
    /// <summary>
    /// Cached first user-preferences row. SetConfiguration writes the licensed, video, SMS,
    /// incoming-call, DNS and language values into it and persists it with UpdatePreferences.
    /// HandleServerResult also persists it straight after setting the licensed flag.
    /// </summary>
    Preferences? _prefs;
    IErrorMessageResource _errorResource;
    IDeviceId _deviceId;
    private INativeLogger _nativeLogger;

    /// <summary>
    /// Builds the trace text used in the CODEC_TRACE log lines as
    /// "SequenceNo:CodecName:CodecEnabled" entries joined by ", ". For example, Opus at sequence 0
    /// and G711U at sequence 1, both enabled, give "0:Opus:True, 1:G711U:True". An empty sequence
    /// gives an empty string.
    /// </summary>
    private static string DescribeCodecs<T>(IEnumerable<T> codecs) where T : CodecView
    {
        return string.Join(", ", codecs.Select(c => $"{c.SequenceNo}:{c.CodecName}:{c.CodecEnabled}"));
    }
    /// <summary>
    /// One-shot timer. It is created with a period of -1, so it fires once. Callback re-arms it
    /// with Change after each run. It is null before StartReprovisionTimer and after
    /// StopReprovisionTimer.
    /// </summary>
    private Timer? _timer;

    /// <summary>
    /// Stops StartReprovisionTimer from creating a second timer while one exists. It is set by
    /// StartReprovisionTimer and Callback, and cleared by StopReprovisionTimer.
    /// </summary>
    private bool _started;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first foreground event after start-up always passes the
    /// throttle check in OnAppInForegroundReprovision.
    /// </summary>
    private DateTime _lastForegroundReprovisionUtc = DateTime.MinValue;
    /// <summary>
    /// A foreground event arriving less than 30 seconds after the last accepted one is dropped, so
    /// quick app switching does not fire repeated provisioning requests.
    /// </summary>
    private static readonly TimeSpan _foregroundReprovisionThrottle = TimeSpan.FromSeconds(30);
    // five minutes
    int REPROVISION_TIME_INTERVAL_IN_MILLISECONDS = 5 * 60 * 1000;

    /// <summary>
    /// Wires this service into the event aggregator. Every subscription uses
    /// ThreadOption.PublisherThread, so each handler runs synchronously inside the Publish call on
    /// the publisher's thread. For example, HandleServerResult runs on the thread of the
    /// ParseAutoProvisioning continuation that publishes HandleServerResponse. _config and _prefs
    /// are taken from the first rows the settings service holds at construction and may be null if
    /// it has none.
    /// </summary>
    public SIPProvisioning(
        ISettingsService settingsService,
        IInitialCredentialsProvider credentialsProvider,
        IRegistrationControl regControl,
        IParseService parse,
        IEventAggregator ea,
        IErrorMessageResource errorResource,
        IDeviceId deviceId,
        IPhoneBookService phoneBookService,
        ILogger<SIPProvisioning> log,
        INativeLogger nativeLogger)
    {
        _settingsService = settingsService;
        _appConfig = settingsService.AppConfig();
        _parse = parse;
        _regControl = regControl;
        _phoneBookService = phoneBookService;

        _credentialsProvider = settingsService.CredentialsProvider();
        _ea = ea;
        _log = log;
        _config = settingsService.Config?.FirstOrDefault();
        _prefs = settingsService.UserPreferences?.FirstOrDefault();

        _errorResource = errorResource;
        _deviceId = deviceId;
        _nativeLogger = nativeLogger;

        // DeleteSipAccounts is published from the background task in SetupConfig's Whitelabel
        // external path. Because of PublisherThread, DeleteSipAccount runs on that task's thread
        // before Publish returns.
        _ea.GetEvent<DeleteSipAccounts>().Subscribe(DeleteSipAccount, ThreadOption.PublisherThread);
        _ea.GetEvent<HandleProvisionedAccounts>().Subscribe(HandleProvisionedAccounts, ThreadOption.PublisherThread);
        _ea.GetEvent<HandleServerResponse>().Subscribe(HandleServerResult, ThreadOption.PublisherThread);
        _ea.GetEvent<UpdateHelpLinks>().Subscribe(UpdateHelpLinks, ThreadOption.PublisherThread);
        _ea.GetEvent<ClearHelpLinks>().Subscribe(ClearHelpLinks, ThreadOption.PublisherThread);

        // The foreground hook is registered only on Android and iOS. StartReprovisionTimer refuses
        // to start there, so this event is how mobile rechecks provisioning.
        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
        {
            _ea.GetEvent<AppInForeground>().Subscribe(OnAppInForegroundReprovision, ThreadOption.PublisherThread);
        }

        // The desktop phone-book timer is started here only when the stored config already has it
        // enabled. SetConfiguration later starts or stops the same timer on each provisioning
        // result that carries the remotephonebookenabled key.
        if (_config?.remotePhoneBookEnabled == true)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _phoneBookService.StartPhoneBookTimer();
            }
        }
    }

    /// <summary>
    /// Sends a disabled notification and then deletes each stored SIP account. The loop runs over a
    /// ToList snapshot, so removals from SIPAccounts made during the loop cannot disturb the
    /// enumeration.
    /// </summary>
    private void DeleteSipAccount()
    {
        foreach (Profile profile in _settingsService.SIPAccounts.ToList())
        {
            _regControl.SendAccountDisabledNotification(profile);
            _regControl.DeleteSIPAccount(profile);
        }
    }
    /// <summary>
    /// Removes every stored SIP account in the same way as DeleteSipAccount, then rebuilds accounts
    /// from _config.externalsip and _config.externalxmpp. Because it reads those in-memory lists,
    /// they must already hold the latest server rows when this runs. SetupConfig fills them before
    /// it calls this method.
    /// </summary>
    private void HandleProvisionedAccounts()
    {
        foreach (Profile profile in _settingsService.SIPAccounts.ToList())
        {
            _regControl.SendAccountDisabledNotification(profile);
            _regControl.DeleteSIPAccount(profile);
        }

        HandleAutoProvisionedSettings();
    }

    /// <summary>
    /// Adds the link only to the in-memory list. Unlike the help-link rebuild in SetConfiguration,
    /// it does not call AddHelpLink, so nothing is written to storage here.
    /// </summary>
    public void UpdateHelpLinks(HelpLink h)
    {
        _config.helplinks.Add(h);
    }

    /// <summary>
    /// Re-runs provisioning when a mobile app returns to the foreground. It returns silently when
    /// there is no operator code, when login has not yet set initialised, or when the throttle
    /// applies. Any exception from SetupConfig is logged instead of surfacing to the event
    /// publisher.
    /// </summary>
    private void OnAppInForegroundReprovision()
    {
        var code = _config?.operatorcode;
        if (string.IsNullOrEmpty(code)) return;
        var password = _config?.provisioningpassword ?? string.Empty;

        // if initialised is still false, login hasn't completed and any
        // reprovision we'd kick off here would race the in-flight login flow.
        if (_config?.initialised != true)
        {
            return;
        }

        var now = DateTime.UtcNow;
        // Throttle example: accepted events at t=0 s and t=20 s give a difference of 20 s, which
        // is below 30 s, so the second is dropped. An event at t=35 s passes. The timestamp is
        // updated before SetupConfig runs, so an attempt that then fails still counts toward the
        // throttle.
        if (now - _lastForegroundReprovisionUtc < _foregroundReprovisionThrottle) return;
        _lastForegroundReprovisionUtc = now;

        try
        {
            _log.LogInformation("Foreground reprovision: checking portal for config.version bump");
            // Passing reprovision: true sends the reprovision flag to the server. In the
            // Whitelabel external path it also keeps null or unreachable-server results from
            // showing sign-in errors.
            SetupConfig(code, password, manualLogin: false, reprovision: true, sipaccounts: null, scheme: null);
        }
        catch (Exception e)
        {
            _log.LogError("Foreground reprovision error: " + e.Message);
        }
    }

    public void ClearHelpLinks()
    {
        _config.helplinks.Clear();
    }
    /// <summary>
    /// Timer callback. Monitor.TryEnter does not wait: if StopReprovisionTimer or an earlier
    /// callback holds the lock, this run is skipped and the timer is not re-armed by it.
    /// SetupConfig only starts the request and returns, so the lock is held for the request start
    /// and the re-arm, not for the server round trip.
    /// </summary>
    void Callback(object? state)
    {
        if (Monitor.TryEnter(this))
        {
            try
            {
                // reprovision:true for population — messages will only be displayed if an
                // error occurrs such as no account provisioned 
                SetupConfig(_config.operatorcode ?? string.Empty, _config.provisioningpassword ?? string.Empty, false, true, null, null);


                _log.LogInformation("SIPProvisioning 5 min Reprovision check");

                // Re-arms the single shot for another five minutes with period -1. The next tick
                // is measured from when this request was started, not from when the server
                // answered.
                _timer?.Change(REPROVISION_TIME_INTERVAL_IN_MILLISECONDS, -1);
                _started = true;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// Starts the desktop five-minute recheck once, after a login that produced a usable operator
    /// code and password. It does nothing on Android and iOS, while a timer is already started, or
    /// when either value is null or empty. The first Callback fires one full interval after this
    /// call; later ones are re-armed by Callback.
    /// </summary>
    public void StartReprovisionTimer()
    {
        if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS() && !_started)
        {
            if (_config.operatorcode != null && _config.provisioningpassword != null)
            {
                if (_config.operatorcode != "" && _config.provisioningpassword != "")
                {
                    _log.LogInformation("SIPProvisioning StartReprovisionTimer()");

                    // first check is started straight after login so date is not out of date
                    _timer = new Timer(Callback, null, REPROVISION_TIME_INTERVAL_IN_MILLISECONDS, -1);
                    _started = true;
                }
            }
        }
    }

    /// <summary>
    /// Disposes and clears the timer under the same non-blocking lock that Callback uses, so
    /// disposal and the callback's re-arm do not run at the same time. When the lock is busy at
    /// that moment, the call returns with the timer left as it is.
    /// </summary>
    public void StopReprovisionTimer()
    {
        _log.LogInformation("StopReprovisionTimer");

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
    /// Re-reads the first Config row and empties its externalsip and externalxmpp lists in memory
    /// only; no UpdateConfig follows here. Until provisioning fills them again,
    /// HandleAutoProvisionedSettings has no external rows to work on.
    /// </summary>
    public void ResetState()
    {
        _log.LogInformation("SIPProvisioning.ResetState: reloading config and clearing transient state");
        _config = _settingsService.Config?.FirstOrDefault();
        _config.externalsip.Clear();
        _config.externalxmpp.Clear();
    }

    /// <summary>
    /// Starts a provisioning round and returns before the server answers. With cloud type
    /// "Whitelabel" and external provisioning (from app config, or forced by scheme "scsc"), it
    /// sends credentials and handles the reply inline. With "Whitelabel" alone, it fetches the
    /// whitelabel object by account name without credentials. With any other type, it sends
    /// credentials and publishes the reply to HandleServerResult. Synchronous exceptions end in the
    /// outer catch as a failed sign-in; the continuations handle their own outcomes.
    /// </summary>
    public void SetupConfig(string code, string password, bool manualLogin, bool reprovision, ProvisioningInfo[]? sipaccounts, string? scheme)
    {
        try
        {
            // The parse client is initialised on every call, including timer and foreground
            // re-runs.
            _parse.Initialise();

            String type = _appConfig.SessionCloudType();

            // Picks up any config or preference changes stored since the last run. The cached
            // objects are kept when the settings service returns none.
            _config = _settingsService.Config?.FirstOrDefault() ?? _config;
            _prefs = _settingsService.UserPreferences?.FirstOrDefault() ?? _prefs;

            // Captures whether login had completed before this round. SetConfiguration marks the
            // config initialised, so this snapshot is what lets the later gates treat a first
            // login differently from a reprovision.
            bool initialConfigState = _config.initialised;

            bool useExternalProvisioning = _appConfig.ExternalProvisioning();
            // Scheme "scsc" forces the credential-based Whitelabel request for this call, even
            // when the app-level flag is off. SetConfiguration still reads the app-level flag on
            // its own.
            if (scheme == "scsc")
            {
                useExternalProvisioning = true;
            }

            if (OperatingSystem.IsAndroid())
            {
                // Fetches the Android push token on a fire-and-forget task after a 100 ms delay.
                // The provisioning request below does not wait for it. The token is written to
                // whatever object _config refers to when the await completes.
                Task.Run(async () =>
                {
                    await Task.Delay(100);
                    var activityProvider = ContainerLocator.Container.Resolve<IMainActivityProvider>();
                    _config.DeviceToken = await activityProvider.GetDeviceTokenAsync();
                    _log.LogInformation("DeviceTOken" + _config.DeviceToken);
                    _nativeLogger.LogInfo("DeviceTOken" + _config.DeviceToken);
                });
            }

            // useExternalProvisioning != false is simply true here, so this branch covers
            // Whitelabel apps with external provisioning enabled or forced by the scheme.
            if (type == "Whitelabel" && useExternalProvisioning != false)
            {
                String accountname = _appConfig.AccountName();

                string? registrationcode;
                string registrationpassword;

                try
                {
                    // Only automatic rounds with an empty code fall back to the credentials
                    // provider; a manual login keeps what the user entered. The catch keeps a
                    // provider failure from ending the round, so the code below then sees the
                    // values unchanged.
                    if (!manualLogin && (code is null || code == string.Empty))
                    {
                        code = _credentialsProvider.UserName ?? string.Empty;
                        password = _credentialsProvider.Password ?? string.Empty;
                    }
                }
                catch (Exception e)
                {
                    // nop - just in case another user calls Credentials.GetResult and that 
                    // throws an exception, don;t want to kill other user's resigtration!

                    _log.LogError("Credential provider error: " + e.Message);
                }
                
                // Missing code or password fails sign-in with the localized CredentialsError text.
                // When local sipaccounts were supplied, the request still proceeds with the empty
                // values.
                if (code is null || code == string.Empty || password is null || password == string.Empty)
                {
                    if (sipaccounts == null || sipaccounts.Length == 0)
                    {
                        _ea.GetEvent<SignInResultEvent>().Publish(false);
                        var noCredsMsg = _errorResource.GetString("CredentialsError") ?? "Credentials Error";
                        _ea.GetEvent<ShowErrorMessageEvent>().Publish(noCredsMsg);
                        return;
                    }
                }

                registrationcode = code;
                registrationpassword = password;

                // Request parameters for the auto-provisioning call. The reprovision flag and the
                // device id let the server tell a recheck from a first login on this device. On
                // Linux none of the four OS checks match, so this branch sends no device entry.
                IDictionary<string, object?> obparam = new Dictionary<string, object?>();
                obparam.Add("username", registrationcode ?? string.Empty);
                obparam.Add("password", registrationpassword ?? string.Empty);
                obparam.Add("accountName", accountname);
                if (OperatingSystem.IsAndroid())
                {
                    obparam.Add("device", "android");
                }
                else if (OperatingSystem.IsIOS())
                {
                    obparam.Add("device", "ios");
                }
                else if (OperatingSystem.IsWindows())
                {
                    obparam.Add("device", "windows");
                }
                else if (OperatingSystem.IsMacOS())
                {
                    obparam.Add("device", "macos");
                }
                obparam.Add("classtype", type);
                obparam.Add("reprovision", reprovision); // include current version in request
                obparam.Add("deviceId", _deviceId.GetUniqueDeviceId);

                // No scheduler is passed to ContinueWith, so this runs after the request finishes
                // and is not posted to the UI thread. Every event published from inside it runs
                // its subscribers on this continuation's thread.
                _parse.ParseAutoProvisioning(obparam).ContinueWith(task =>
                {
                    if (!task.IsFaulted && !task.IsCanceled)
                    {
                        // Reading Result does not block here, because the task has completed
                        // without fault or cancellation.
                        ParseObject? pobj = task.Result;

                        if (pobj != null)
                        {
                            _log.LogInformation("Whitelabel with ext prov.. received config fro9m server");
                            // The stored version is captured before it is overwritten so the later
                            // gate can detect an increase. For example, stored 3 and server 4
                            // means UpdateSIPSettings runs; stored 3 and server 3 means it is
                            // skipped.
                            int oldversion = _config.version;
                            _log.LogInformation("Whitelabel version =" + oldversion);

                            _config.version = Convert.ToInt32(pobj["version"]);

                            // Reads the settings.provisioning dictionary, which holds most of the
                            // fields used here and in SetConfiguration.
                            IDictionary<string, object?> provisioningdict = (IDictionary<string, object?>)(((IDictionary<string, object?>)pobj["settings"])["provisioning"])!;

                            // Desktop licensing needs both the server licensed flag and usedesktop
                            // equal to "Enabled". For example, licensed true with usedesktop
                            // "Disabled" or absent gives false. Mobile takes the server flag as it
                            // is.
                            bool useWindows = false;
                            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                            {
                                if (provisioningdict.ContainsKey("usedesktop"))
                                {
                                    string? usePC = (string)provisioningdict["usedesktop"];
                                    if (usePC != null)
                                    {
                                        if (usePC == "Enabled")
                                        {
                                            useWindows = true;
                                        }
                                        else
                                        {
                                            useWindows = false;
                                        }
                                    }
                                    else
                                    {
                                        useWindows = false;
                                    }
                                }
                                else
                                {
                                    useWindows = false;
                                }

                                _prefs.licensed = ((bool)pobj["licensed"]) & useWindows;
                            }
                            else
                            {
                                _prefs.licensed = ((bool)pobj["licensed"]);
                            }


                            #region updateprov
                            // updateprovisioning may arrive as a bool or a string. Only bool true
                            // or the exact string "true" gives true, so "True" gives false. A
                            // value of another type leaves the previous setting, and a missing key
                            // resets it to false.
                            if (provisioningdict.ContainsKey("updateprovisioning"))
                            {
                                object updateProvRaw = provisioningdict["updateprovisioning"];
                                if (updateProvRaw is bool)
                                {
                                    bool useAutoProvisioningAlways = (bool)updateProvRaw;
                                    if (useAutoProvisioningAlways)
                                    {
                                        _config.updateprovisioning = true;
                                    }
                                    else
                                    {
                                        _config.updateprovisioning = false;
                                    }
                                }
                                else if (updateProvRaw is string updateProvStr)
                                {
                                    if (updateProvStr != null && updateProvStr == "true")
                                    {
                                        _config.updateprovisioning = true;
                                    }
                                    else
                                    {
                                        _config.updateprovisioning = false;
                                    }
                                }
                            }
                            else
                            {
                                _config.updateprovisioning = false;
                            }
                            #endregion

                            #region provisioning_errmsg
                            // Captured for the background task below, where a non-empty server
                            // message replaces the localized text shown when no accounts are
                            // provisioned.
                            string errmsg = "";
                            if (provisioningdict.ContainsKey("provisioning_errmsg"))
                            {
                                errmsg = (string)provisioningdict["provisioning_errmsg"];
                            }
                            #endregion

                            #region externalsip
                            // externalsip is a list of dictionaries
                            // only set on very first request - not reprovision since the external accounts may already be in use

                            if (_settingsService.SIPAccounts.Count == 0)
                            {
                                // Runs only while no SIP accounts are stored. When the app-level
                                // external-provisioning flag is set, SetConfiguration clears and
                                // refills externalsip again from the same dictionary, which also
                                // covers reprovision rounds.
                                _config.externalsip.Clear();
                                foreach (Dictionary<string, object?> sipdict in (ICollection)provisioningdict["externalsip"])
                                {
                                    _config.externalsip.Add(sipdict);
                                }
                            }
                            #endregion

                            #region externalxmpp
                            // externalxmpp is a list of dictionaries
                            if (provisioningdict.ContainsKey("externalxmpp"))
                            {
                                // Replaced only when the server sends the key. A reply without
                                // externalxmpp keeps the XMPP rows from the previous round.
                                _config.externalxmpp.Clear();
                                foreach (Dictionary<string, object?> xmppdict in (ICollection)provisioningdict["externalxmpp"])
                                {
                                    _config.externalxmpp.Add(xmppdict);
                                }
                            }
                            #endregion

                            _log.LogInformation("Whitelabel new version =" + _config.version);

                            // SetConfiguration and the checks that follow work on the object
                            // returned here. The writes above reach it only if it is the same
                            // instance as before the reload.
                            _config = _settingsService.Config?.FirstOrDefault();

                            // Passes the credentials after the provider fallback. For Whitelabel,
                            // SetConfiguration stores the code as operatorcode and the password as
                            // provisioningpassword, and those are the values the timer and
                            // foreground rechecks send next time.
                            bool ret = SetConfiguration(pobj, type, code ?? string.Empty, password ?? string.Empty);

                            if (!ret)
                            {
                                _log.LogError("SetConfiguration returned false for whitelabel+extprov");
                                _ea.GetEvent<SignInResultEvent>().Publish(false);
                                _ea.GetEvent<ShowErrorMessageEvent>().Publish("Failed to apply provider settings");
                                return;
                            }

                            // SetConfiguration has just stored the server version in _config, so
                            // this compares the version from before the round with the server's.
                            // Only an increase marks the config initialised, persists it and
                            // pushes the brand settings onto every stored account.
                            if (_config.version > oldversion)
                            {
                                _log.LogInformation("Whitelabel with ext prov.. updating config");
                                _config.SetInit(true);
                                _settingsService.UpdateConfig(_config);
                                UpdateSIPSettings();
                            }

                            // rebuild all registration profiles if updated or first time through
                            if (_config.updateprovisioning ||
                                !initialConfigState ||
                                _settingsService.SIPAccounts.Count == 0)
                            {
                                // Accounts are rebuilt when the server asks for it every round,
                                // when login had not completed before this round, or when no
                                // accounts are stored. The rebuild runs after one second on a
                                // background task. This path returns without publishing a result;
                                // the task publishes success or failure itself.
                                _ = Task.Run(async () =>
                                {
                                    await Task.Delay(1000);
                                    try
                                    {
                                        _log.LogInformation("Whitelabel with ext prov.. updating ext provisioning");
                                        // The server listed no SIP accounts. All stored accounts
                                        // are deleted, rechecks stop, and sign-in fails with the
                                        // server's provisioning_errmsg if it sent one, or the
                                        // localized NoProvisionedAccountsError text otherwise.
                                        if (_config.externalsip.Count == 0)
                                        {
                                            _ea.GetEvent<DeleteSipAccounts>().Publish();
                                            _ea.GetEvent<SignInResultEvent>().Publish(false);
                                            var candidateMsg = _errorResource.GetString("NoProvisionedAccountsError");
                                            if (errmsg != null && errmsg != "")
                                            {
                                                candidateMsg = errmsg;
                                            }
                                            StopReprovisionTimer();
                                            _ea.GetEvent<SignInResultEvent>().Publish(false);
                                            _ea.GetEvent<ShowErrorMessageEvent>().Publish(candidateMsg ?? "No Provisioned Accounts");
                                            return;
                                        }

                                        // Has no effect on mobile or when the timer is already
                                        // running; on desktop the first recheck follows five
                                        // minutes after this call.
                                        StartReprovisionTimer(); // Default is 5 minutes
                                        // Deletes every stored account and recreates them from the
                                        // externalsip and externalxmpp rows collected above.
                                        HandleProvisionedAccounts();
                                        _ea.GetEvent<SignInResultEvent>().Publish(true);
                                    }
                                    catch (Exception e)
                                    {
                                        _log.LogError("Provisioning update error: " + e.Message + "\n" + e.StackTrace);
                                        // A failing background rebuild is shown to the user only
                                        // on an interactive login; timer and foreground rechecks
                                        // just log it.
                                        if (!reprovision)
                                        {
                                            _ea.GetEvent<SignInResultEvent>().Publish(false);
                                            _ea.GetEvent<ShowErrorMessageEvent>().Publish("Provisioning update failed: " + e.Message);
                                        }
                                    }
                                });
                                return;
                            }

                            // Nothing needs rebuilding, so the existing accounts stay and sign-in
                            // succeeds.
                            _ea.GetEvent<SignInResultEvent>().Publish(true);
                        }
                        else
                        {
                            _log.LogError("Whitelabel with ext prov: server returned null object");
                            // A null object during a recheck is only logged, so a temporary server
                            // problem does not disturb an app that is already signed in.
                            if (!reprovision)
                            {
                                _ea.GetEvent<SignInResultEvent>().Publish(false);
                                _ea.GetEvent<ShowErrorMessageEvent>().Publish("Provider not found on server");
                            }
                        }
                    }
                    else
                    {
                        // A faulted or canceled request is reported only on an interactive login;
                        // on recheck the app keeps its current configuration.
                        _log.LogError("Whitelabel with ext prov: server returned faulted/canceled task");
                        if (!reprovision)
                        {
                            _ea.GetEvent<SignInResultEvent>().Publish(false);
                            _ea.GetEvent<ShowErrorMessageEvent>().Publish("Could not reach provisioning server");
                        }
                        else
                        {
                            _log.LogInformation("Reprovision failed silently — app already configured");
                        }
                    }
                });
            }
            else if (type == "Whitelabel")
            {
                // Whitelabel without external provisioning: the brand object is looked up by the
                // app's account name, and no user credentials are sent.
                String accountname = _appConfig.AccountName();

                _parse.GetWhitelabelObject(accountname).ContinueWith(task =>
                {
                    if (!task.IsFaulted && !task.IsCanceled)
                    {
                        ParseObject? pobj = task.Result;

                        if (pobj != null)
                        {
                            int oldversion = _config.version;
                            _log.LogInformation("Whitelabel version =" + oldversion);

                            // The server version is stored before parsing. The oldversion captured
                            // above drives the gate below.
                            _config.version = Convert.ToInt32(pobj["version"]);

                            IDictionary<string, object?> provisioningdict = (IDictionary<string, object?>)(((IDictionary<string, object?>)pobj["settings"])["provisioning"])!;

                            // Desktop licensing uses the same rule as the external path: server
                            // licensed and usedesktop "Enabled". A missing key leaves useWindows
                            // at its initial false.
                            bool useWindows = false;
                            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                            {
                                if (provisioningdict.ContainsKey("usedesktop"))
                                {
                                    string? usePC = (string)provisioningdict["usedesktop"];
                                    if (usePC != null)
                                    {
                                        if (usePC == "Enabled")
                                        {
                                            useWindows = true;
                                        }
                                        else
                                        {
                                            useWindows = false;
                                        }
                                    }
                                    else
                                    {
                                        useWindows = false;
                                    }
                                }
                                _prefs.licensed = ((bool)pobj["licensed"]) & useWindows;
                            }
                            else
                            {
                                _prefs.licensed = ((bool)pobj["licensed"]);
                            }


                            _log.LogInformation("Whitelabel new version =" + _config.version);

                            // Reloaded from storage before SetConfiguration, which then writes
                            // into the reloaded instance.
                            _config = _settingsService.Config?.FirstOrDefault();

                            // Called with empty credentials, so SetConfiguration stores an empty
                            // operator code and provisioning password. StartReprovisionTimer's
                            // non-empty checks then fail for this configuration.
                            bool ret = SetConfiguration(pobj, type, "", "");
                            if (!ret)
                            {
                                _ea.GetEvent<SignInResultEvent>().Publish(false);
                                _ea.GetEvent<ShowErrorMessageEvent>().Publish("Failed to apply provider settings");
                                return;
                            }

                            // When local scloc accounts are set up, their own delayed
                            // SignInResultEvent reports success. needsSetup stops the final
                            // publish below in those cases.
                            bool needsSetup = false;
                            // A version increase, or an empty account list, pushes the brand
                            // settings onto the stored accounts. Locally supplied scloc accounts
                            // are then created one second later on a background task.
                            if (_config.version > oldversion || _settingsService.SIPAccounts.Count == 0)
                            {
                                _log.LogInformation("Whitelabel version changed, updating with new config");
                                _config.SetInit(true);
                                UpdateSIPSettings();

                                needsSetup = scheme == "scloc" && sipaccounts != null && sipaccounts.Length > 0;
                                _ = Task.Run(async () =>
                                {
                                    await Task.Delay(1000);
                                    if (scheme == "scloc" && sipaccounts != null && sipaccounts.Length > 0)
                                    {
                                        HandleLocalProvisionedSettings(sipaccounts);
                                    }
                                });
                            }
                            else
                            {
                                // No version change: accounts that the credentials provider
                                // supplied under scheme "scloc" are applied from its stored list
                                // instead of the arguments.
                                IInitialCredentialsProvider provider = _settingsService.CredentialsProvider();

                                if (provider.Scheme == "scloc")
                                {
                                    if (provider.SipAccounts?.Length != 0)
                                    {
                                        HandleLocalProvisionedSettings(provider.SipAccounts);
                                        needsSetup = true;
                                    }
                                    else
                                    {
                                        _ea.GetEvent<SignInResultEvent>().Publish(true);
                                    }
                                }
                                else
                                {
                                    _ea.GetEvent<SignInResultEvent>().Publish(true);
                                }
                            }
                            if (ret)
                            {
                                _config.initialised = true;
                            }
                            // Persists the config with the initialised flag set just above.
                            _settingsService.UpdateConfig(_config);

                            if (!needsSetup)
                            {
                                _ea.GetEvent<SignInResultEvent>().Publish(true);
                            }
                        }
                        else
                        {
                            // server returned null object — account not found
                            _log.LogError("Whitelabel: GetWhitelabelObject returned null");
                            // The brand object was not found, so sign-in fails with a fixed
                            // message.
                            _ea.GetEvent<SignInResultEvent>().Publish(false);
                            _ea.GetEvent<ShowErrorMessageEvent>().Publish("Provider not found on server");
                        }
                    }
                    else
                    {
                        // task faulted — network error, server error, etc.
                        var ex = task.Exception?.Flatten().InnerException;
                        _log.LogError("Whitelabel: GetWhitelabelObject failed: " + ex?.Message);
                        _ea.GetEvent<ShowErrorMessageEvent>().Publish("Provisioning request failed: " + (ex?.Message ?? "unknown error"));
                    }
                });
            }
            else
            {
                // Any cloud type other than Whitelabel needs a code; an empty code fails sign-in
                // before any request is sent.
                if (code is null || code == string.Empty)
                {
                    _ea.GetEvent<SignInResultEvent>().Publish(false);
                    var noCredsMsg = _errorResource.GetString("CredentialsError") ?? "Credentials Error";
                    _ea.GetEvent<ShowErrorMessageEvent>().Publish(noCredsMsg);
                    return;
                }

                IDictionary<string, object?> obparam = new Dictionary<string, object?>();


                String accountname = "";
                String? registrationcode = _config.provisioningusername;
                string? registrationpassword = null;

                // A code containing ':' is split at its last colon into username and account name.
                // For example, "alice:corp" sends username "alice" and accountName "corp", and
                // "a:b:c" sends username "a:b" and accountName "c". SetConfiguration stores the
                // part before the colon as provisioningusername, so later rechecks that pass no
                // colon still reach the middle branch.
                if (code.Contains(":"))
                {
                    int length = code.Length;
                    int lastIndexOfColon = code.LastIndexOf(":");
                    if (lastIndexOfColon != -1)
                    {
                        accountname = code.Substring(lastIndexOfColon + 1, length - lastIndexOfColon - 1);
                        registrationpassword = code.Substring(0, lastIndexOfColon);

                        obparam.Add("accountName", accountname);
                        obparam.Add("username", registrationpassword);
                    }
                }
                else if (registrationcode != "" && registrationcode != null)
                {
                    obparam.Add("accountName", code);
                    obparam.Add("username", registrationcode);
                }
                else
                {
                    obparam.Add("accountName", code);
                    obparam.Add("username", code);
                }

                obparam.Add("password", password);
                // Every non-mobile OS reports "windows" in this branch, unlike the Whitelabel
                // external branch, which also separates macOS.
                if (OperatingSystem.IsAndroid())
                {
                    obparam.Add("device", "android");
                }
                else if (OperatingSystem.IsIOS())
                {
                    obparam.Add("device", "ios");
                }
                else
                {
                    obparam.Add("device", "windows");
                }
                obparam.Add("classtype", type);
                obparam.Add("reprovision", reprovision); // include current version in request
                obparam.Add("deviceId", _deviceId.GetUniqueDeviceId);

                // The continuation only wraps the completed task and the request inputs in
                // ParseServerData and publishes it. HandleServerResult then runs synchronously on
                // this continuation's thread.
                _parse.ParseAutoProvisioning(obparam).ContinueWith(task =>
                {
                    _nativeLogger.LogInfo($"PROVISION_DEBUG: ContinueWith IsFaulted={task.IsFaulted} IsCanceled={task.IsCanceled}");
                    if (task.IsFaulted)
                        _nativeLogger.LogInfo("PROVISION_DEBUG: Exception=" + task.Exception?.Flatten().InnerException?.Message);

                    if (!task.IsFaulted && !task.IsCanceled)
                    {
                        // The password, code, type, sipaccounts and scheme travel with the task,
                        // so HandleServerResult sees the same inputs this request was built from.
                        ParseServerData pd = new ParseServerData(task, password, code, type, sipaccounts, scheme);
                        _ea.GetEvent<HandleServerResponse>().Publish(pd);
                    }
                    else
                    {
                        // Flatten unwraps nested AggregateExceptions so the message shown is that
                        // of the first underlying exception.
                        var ex = task.Exception?.Flatten().InnerException;
                        _log.LogError("Provisioning request failed: " + ex?.Message);
                        _ea.GetEvent<SignInResultEvent>().Publish(false);
                        _ea.GetEvent<ShowErrorMessageEvent>().Publish("Provisioning request failed: " + (ex?.Message ?? "unknown error"));
                    }
                });
            }
        }
        catch (Exception ex)
        {
            // Catches only exceptions thrown before a request is sent or while continuations are
            // being attached. Failures inside the continuations are handled there.
            _log.LogError($"SetupConfig exception: {ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}");
            _ea.GetEvent<SignInResultEvent>().Publish(false);
            _ea.GetEvent<ShowErrorMessageEvent>().Publish("Provisioning error: " + ex.Message);
        }
    }

    /// <summary>
    /// Applies a SessionCloud-style server reply. It reloads config and preferences, stores
    /// licensing, refreshes the external account lists, then calls SetConfiguration. After that it
    /// either pushes brand settings to accounts on a version increase or reconciles only the push
    /// mode. Finally it decides whether accounts must be rebuilt. Every path ends by publishing a
    /// SignInResultEvent, except the desktop rebuild, which publishes from a UI-thread post.
    /// </summary>
    private void HandleServerResult(ParseServerData data)
    {
        _nativeLogger.LogInfo("PROVISION_DEBUG: HandleServerResult ENTERED");
        _config = _settingsService.Config?.FirstOrDefault() ?? _config;
        _prefs = _settingsService.UserPreferences?.FirstOrDefault() ?? _prefs;

        Task<ParseObject?> task = data.task;
        String code = data.code;
        string? password = data.password;
        String type = data.type;
        String? scheme = data._scheme;
        ProvisioningInfo[]? sipaccounts = data._sipaccounts;

        // Captured before SetConfiguration marks the config initialised, so the rebuild gate below
        // can recognise a first login.
        bool initialConfigState = _config.initialised;

        // SetupConfig publishes this event only after the request completed without fault or
        // cancellation, so Result returns at once.
        ParseObject? pobj = task.Result;
        if (pobj == null)
        {
            _log.LogError("HandleServerResult: server returned null object");
            _ea.GetEvent<SignInResultEvent>().Publish(false);
            _ea.GetEvent<ShowErrorMessageEvent>().Publish("Provider not found on server");
            return;
        }

        int oldversion = _config.version;
        _log.LogInformation("SessionCloud version =" + oldversion);

        _config.version = Convert.ToInt32(pobj["version"]);

        IDictionary<string, object?> provisioningdict = (IDictionary<string, object?>)(((IDictionary<string, object?>)pobj["settings"])["provisioning"])!;

        // Compute whether the desktop client is licensed.
        bool useWindows = false;
        if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
        {
            // "usedesktop" is checked first and "usewindows" is the fallback key. Either must
            // equal "Enabled" for the desktop client to be licensed.
            string? desktopKey = provisioningdict.ContainsKey("usedesktop") ? "usedesktop" : (provisioningdict.ContainsKey("usewindows") ? "usewindows" : null);
            if (desktopKey != null)
            {
                string? usePC = (string)provisioningdict[desktopKey];
                if (usePC != null)
                {
                    if (usePC == "Enabled") useWindows = true;
                }
            }
            bool serverLicensed = false;
            // The licensed cast is guarded on desktop. If the value is missing or not a bool, the
            // exception is logged and serverLicensed stays false, so the desktop client ends up
            // unlicensed.
            try { serverLicensed = (bool)pobj["licensed"]; }
            catch (Exception ex) { System.Console.WriteLine("SIPProvisioning: cast (bool)result[\"licensed\"] threw: " + ex.Message); }
            _prefs.licensed = serverLicensed & useWindows;
            System.Console.WriteLine($"SIPProvisioning: licensed set: serverLicensed={serverLicensed} useWindows={useWindows} desktopKey={desktopKey} -> _prefs.licensed={_prefs.licensed}");
        }
        else
        {
            _prefs.licensed = (bool)pobj["licensed"];
        }

        // Persist the licensed flag.
        try
        {
            // Persisted straight away, so the licensed flag is kept even if SetConfiguration
            // returns false before its own UpdatePreferences call.
            _settingsService.UpdatePreferences(_prefs);
            System.Console.WriteLine($"SIPProvisioning: persisted UserPreferences (licensed={_prefs.licensed})");
        }
        catch (Exception ex)
        {
            System.Console.WriteLine("SIPProvisioning: UpdatePreferences threw: " + ex.Message);
        }

        #region updateprov
        // Same parsing as in SetupConfig: bool true or the exact string "true" turns it on, a
        // value of another type keeps the previous setting, and a missing key turns it off.
        if (provisioningdict.ContainsKey("updateprovisioning"))
        {
            object updateProvRaw = provisioningdict["updateprovisioning"];
            if (updateProvRaw is bool)
            {
                bool useAutoProvisioningAlways = (bool)updateProvRaw;
                if (useAutoProvisioningAlways)
                {
                    _config.updateprovisioning = true;
                }
                else
                {
                    _config.updateprovisioning = false;
                }
            }
            else if (updateProvRaw is string updateProvStr)
            {
                if (updateProvStr != null && updateProvStr == "true")
                {
                    _config.updateprovisioning = true;
                }
                else
                {
                    _config.updateprovisioning = false;
                }
            }
        }
        else
        {
            _config.updateprovisioning = false;
        }
        #endregion


        #region provisioning_errmsg
        String errmsg = "";
        if (provisioningdict.ContainsKey("provisioning_errmsg"))
        {
            errmsg = (string)provisioningdict["provisioning_errmsg"];
        }
        #endregion

        #region externalsip
        // externalsip is a list of dictionaries
        _config.externalsip.Clear();
        // The list is cleared first on every reply, so a reply without externalsip, or with an
        // empty list, leaves no external SIP rows. The gate below reads this as having no
        // provisioned accounts.
        if (provisioningdict.ContainsKey("externalsip"))
        {
            ICollection sipaccountslist = (ICollection)provisioningdict["externalsip"];
            if (sipaccountslist.Count > 0)
            {
                foreach (Dictionary<string, object?> profile in sipaccountslist)
                {
                    _config.externalsip.Add(profile);
                }
            }
        }
        #endregion

        #region externalxmpp
        // externalxmpp is a list of dictionaries
        _config.externalxmpp.Clear();
        // Also cleared on every reply, unlike the Whitelabel external path, which keeps old XMPP
        // rows when the key is missing.
        if (provisioningdict.ContainsKey("externalxmpp"))
        {
            ICollection xmppaccountslist = (ICollection)provisioningdict["externalxmpp"];
            if (xmppaccountslist.Count > 0)
            {
                foreach (Dictionary<string, object?> profile in xmppaccountslist)
                {
                    _config.externalxmpp.Add(profile);
                }
            }
        }
        #endregion


        _nativeLogger.LogInfo($"PROVISION_DEBUG: externalsip count={_config.externalsip.Count} externalxmpp count={_config.externalxmpp.Count}");
        _nativeLogger.LogInfo("PROVISION_DEBUG: calling SetConfiguration type=" + type + " code=" + code);
        // SetConfiguration gets the raw code, which may still hold the "user:account" form. When
        // external provisioning is enabled, it also refills externalsip for SessionCloud from the
        // same dictionary.
        bool ret = SetConfiguration(pobj, type, code, password);
        _nativeLogger.LogInfo("PROVISION_DEBUG: SetConfiguration returned " + ret);

        if (!ret)
        {
            _log.LogError("SetConfiguration returned false in HandleServerResult");
            _ea.GetEvent<SignInResultEvent>().Publish(false);
            _ea.GetEvent<ShowErrorMessageEvent>().Publish("Failed to apply provider settings");
            return;
        }

        _log.LogInformation("SessionCloud reprovision result old version={OldVersion} new version={NewVersion} updateProvisioning={UpdateProvisioning} accountCount={AccountCount}", oldversion, _config.version, _config.updateprovisioning, _settingsService.SIPAccounts.Count);
        Console.WriteLine($"[HelpLinks] reprovision version gate: old={oldversion} new={_config.version} willPersist={(_config.version > oldversion)}");

        // A higher server version pushes the whole brand profile onto every account. For example,
        // old 7 and new 8 runs UpdateSIPSettings; old 8 and new 8 runs only the push-mode
        // reconciliation in the else branch.
        if (_config.version > oldversion)
        {
            _log.LogInformation("SessionCloud version changed, updating with new config old={OldVersion} new={NewVersion}", oldversion, _config.version);
            _config.SetInit(true);
            _settingsService.UpdateConfig(_config);
            _nativeLogger.LogInfo($"CODEC_TRACE VersionChange old={oldversion} new={_config.version} calling UpdateSIPSettings");
            UpdateSIPSettings();
        }
        else
        {
            // Propagate the latest brand-level Push Registration Mode to all existing
            // account profiles.
            var brandPushProfile = _config.brandProfile?.FirstOrDefault();
            // Only accounts whose mode differs are rewritten. For example, brand "PushSynchronous"
            // and an account on "MultipleRegistrations" updates that account; an account already
            // on "PushSynchronous" is left alone.
            if (brandPushProfile != null && !string.IsNullOrEmpty(brandPushProfile.PushRegistrationMode))
            {
                foreach (var existing in _settingsService.SIPAccounts)
                {
                    if (existing.PushRegistrationMode != brandPushProfile.PushRegistrationMode)
                    {
                        _nativeLogger.LogInfo($"[Push] Reconcile PushRegistrationMode profile={existing.Username} {existing.PushRegistrationMode} -> {brandPushProfile.PushRegistrationMode}");
                        existing.PushRegistrationMode = brandPushProfile.PushRegistrationMode;
                        _settingsService.UpdateSIPAccount(existing);
                    }
                }
            }
        }

        // True only for scheme "scloc" with at least one supplied account. A null array makes the
        // lifted comparison false.
        bool hasLocalSIPAccount = scheme == "scloc" && sipaccounts?.Length > 0;

        // rebuild all registration profiles if updated or first time through,
        // and always when accounts are supplied locally (scloc)
        _nativeLogger.LogInfo($"PROVISION_DEBUG: gate check updateprov={_config.updateprovisioning} initState={initialConfigState} accounts={_settingsService.SIPAccounts.Count} hasScloc={hasLocalSIPAccount} scheme={scheme}");

        // Accounts are rebuilt when the server asks for it every round, when login had not
        // completed before this reply, when no accounts are stored, or when accounts were supplied
        // locally. Otherwise the existing accounts are kept and success is published at the end.
        if (_config.updateprovisioning ||
            !initialConfigState ||
            _settingsService.SIPAccounts.Count == 0 ||

            hasLocalSIPAccount)
        {
            try
            {
                // External provisioning is on, but the server listed no SIP accounts. Each stored
                // account is notified as disabled, its deletion is queued, sign-in fails with the
                // server's message or the localized fallback, and rechecks stop.
                if (_config.externalProvisioning && _config.externalsip.Count == 0)
                {
                    foreach (Profile profile in _settingsService.SIPAccounts)
                    {
                        _regControl.SendAccountDisabledNotification(profile);
                        // Each deletion runs on its own task 10 ms after the notification. The
                        // foreach variable is a fresh variable per iteration in C#, so each task
                        // deletes the profile of its own iteration.
                        _ = Task.Run(async () =>
                        {
                            await Task.Delay(10);
                            _regControl.DeleteSIPAccount(profile);
                        });
                    }

                    _ea.GetEvent<SignInResultEvent>().Publish(false);
                    var candidateMsg = _errorResource.GetString("NoProvisionedAccountsError");
                    if (errmsg != null && errmsg != "")
                    {
                        candidateMsg = errmsg;
                    }
                    StopReprovisionTimer();
                    _ea.GetEvent<ShowErrorMessageEvent>().Publish(candidateMsg ?? "No Provisioned Accounts");
                    return;
                }
                else
                {

                    // On desktop this arms the five-minute recheck if it is not already running;
                    // on mobile it has no effect.
                    StartReprovisionTimer(); // Default is 5 minutes

                    if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                    {
                        // Desktop account changes are posted to the UI thread, so this method
                        // returns before they run, and SignInResultEvent is published from inside
                        // the posted action. Local scloc accounts win, taken from the arguments or
                        // else from the credentials provider. After that, external accounts are
                        // recreated, and otherwise success is simply reported.
                        Dispatcher.UIThread.Post(() =>
                        {
                            var creds = _settingsService.CredentialsProvider();
                            var sipAccounts = sipaccounts != null && sipaccounts.Length > 0 ? sipaccounts : creds.SipAccounts;

                            if ((scheme == "scloc" || creds.Scheme == "scloc") && sipAccounts != null && sipAccounts.Length > 0)
                            {
                                HandleLocalProvisionedSettings(sipAccounts);
                                return;
                            }

                            if (_config.externalProvisioning && _config.externalsip.Count != 0)
                            {
                                // Snapshots the list before deleting, so the enumeration is not
                                // affected by the removals.
                                foreach (Profile profile in _settingsService.SIPAccounts.ToList())
                                {
                                    _regControl.SendAccountDisabledNotification(profile);
                                    _regControl.DeleteSIPAccount(profile);
                                }
                                HandleAutoProvisionedSettings();
                                _ea.GetEvent<SignInResultEvent>().Publish(true);
                                return;
                            }

                            _ea.GetEvent<SignInResultEvent>().Publish(true);

                        });
                    }
                    else
                    {
                        // mobile side

                        if (scheme == "scloc")
                        {
                            // Mobile runs inline on the current thread. Local scloc accounts are
                            // created first, then external accounts are applied over the stored
                            // set.
                            if (sipaccounts?.Length != 0)
                            {
                                HandleLocalProvisionedSettings(sipaccounts);
                            }
                        }

                        if (_config.externalProvisioning && _config.externalsip.Count != 0)
                        {
                            // Rebuilds the external SIP account and then recreates the SIP
                            // connection. The XMPP-only branch below does not restart SIP.
                            HandleAutoProvisionedSettings();
                            // Restart SIP registration now that provisioning is complete.
                            // The initial registration may have failed because external SIP
                            // addresses weren't available yet during the connect/login flow.
                            _nativeLogger.LogInfo("PROVISION_DEBUG: Restarting SIP connection after external provisioning");
                            _regControl.CreateSIPConnection();
                        }
                        else if (_config.externalProvisioning && _config.externalxmpp.Count > 0)
                        {
                            // XMPP-only external provisioning — same flow as SIP, configured from externalxmpp.
                            HandleAutoProvisionedSettings();
                        }
                        // Success is published once the mobile branch has finished its inline
                        // work.
                        _ea.GetEvent<SignInResultEvent>().Publish(true);
                    }

                }
            }
            catch (Exception e)
            {
                // Catches failures of the inline mobile work and of starting the desktop post. An
                // exception inside the posted desktop action is raised later on the UI thread and
                // does not reach this catch.
                _log.LogError("HandleServerResult provisioning error: " + e.Message + "\n" + e.StackTrace);
                _ea.GetEvent<SignInResultEvent>().Publish(false);
                _ea.GetEvent<ShowErrorMessageEvent>().Publish("Provisioning failed: " + e.Message);
                return;
            }
        }
        else
        {
            // No rebuild was needed, so the stored accounts are kept and sign-in succeeds.
            _ea.GetEvent<SignInResultEvent>().Publish(true);
        }
    }

    /// <summary>
    /// Builds a new brand profile from the settings.provisioning and settings.miscellaneous
    /// dictionaries, writes many config and preference fields, and replaces the stored brand
    /// profile with it. It then persists the profile, config, preferences and help links. It
    /// returns false when the platform and type have no matching graphics or operatorcode key, or
    /// when any other exception occurs. A database concurrency conflict still counts as success.
    /// </summary>
    public bool SetConfiguration(ParseObject obj, string type, string username, string password)
    {
        // operatorcode can change.  If SessionCloud, it's set on login, if Whitelabel it's set within this callback.


        try
        {
            _log.LogInformation("SIPProvisioning +SetConfiguration() ");

            Profile profile = new Profile();
            profile.Config = true;
            IDictionary<string, object?> provisioningdict = (IDictionary<string, object?>)(((IDictionary<string, object?>)obj["settings"])["provisioning"])!;
            IDictionary<string, object?> preferencesdict = (IDictionary<string, object?>)(((IDictionary<string, object?>)obj["settings"])["miscellaneous"])!;
            bool useExternalProvisioning = _appConfig.ExternalProvisioning();

            string? operatorcode = null;
            ParseObject? wingraphics = null;
            ParseObject? androidgraphics = null;

            // Cleared first, so a branch below that returns false leaves an empty operator code in
            // memory.
            _config.operatorcode = operatorcode ?? string.Empty;

            // Graphics and operator code by platform and type. Desktop Whitelabel needs
            // whitelabelwingraphics and uses the login name as the operator code. Desktop
            // operators use operatorwingraphics, then operatorandroidgraphics, then a bare
            // operatorcode. Mobile checks the android key, then the ios key, and stores either in
            // androidgraphics. A missing key for a case makes the method return false.
            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                if (type == "Whitelabel")
                {
                    if (obj.ContainsKey("whitelabelwingraphics"))
                    {
                        wingraphics = (ParseObject)((IDictionary<string, object?>)obj)["whitelabelwingraphics"];
                        operatorcode = username;
                        _config.operatorcode = operatorcode;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (obj.ContainsKey("operatorwingraphics"))
                    {
                        wingraphics = (ParseObject)((IDictionary<string, object?>)obj)["operatorwingraphics"];
                        operatorcode = (string)((IDictionary<string, object?>)obj)["operatorcode"];
                        _config.operatorcode = operatorcode;
                    }
                    else if (obj.ContainsKey("operatorandroidgraphics"))
                    {
                        androidgraphics = (ParseObject)((IDictionary<string, object?>)obj)["operatorandroidgraphics"];
                        operatorcode = (string)((IDictionary<string, object?>)obj)["operatorcode"];
                        _config.operatorcode = operatorcode;
                    }
                    else if (obj.ContainsKey("operatorcode"))
                    {
                        operatorcode = (string)((IDictionary<string, object?>)obj)["operatorcode"];
                        _config.operatorcode = operatorcode;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (type == "Whitelabel")
                {
                    if (obj.ContainsKey("whitelabelandroidgraphics"))
                    {
                        androidgraphics = (ParseObject)((IDictionary<string, object?>)obj)["whitelabelandroidgraphics"];
                        operatorcode = username;
                        _config.operatorcode = operatorcode;
                    }
                    else if (obj.ContainsKey("whitelabeliosgraphics"))
                    {
                        androidgraphics = (ParseObject)((IDictionary<string, object?>)obj)["whitelabeliosgraphics"];
                        operatorcode = username;
                        _config.operatorcode = operatorcode;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (obj.ContainsKey("operatorandroidgraphics"))
                    {
                        androidgraphics = (ParseObject)((IDictionary<string, object?>)obj)["operatorandroidgraphics"];
                        operatorcode = (string)((IDictionary<string, object?>)obj)["operatorcode"];
                        _config.operatorcode = operatorcode;
                    }
                    else if (obj.ContainsKey("operatoriosgraphics"))
                    {
                        androidgraphics = (ParseObject)((IDictionary<string, object?>)obj)["operatoriosgraphics"];
                        operatorcode = (string)((IDictionary<string, object?>)obj)["operatorcode"];
                        _config.operatorcode = operatorcode;
                    }
                    else if (obj.ContainsKey("operatorcode"))
                    {
                        operatorcode = (string)((IDictionary<string, object?>)obj)["operatorcode"];
                        _config.operatorcode = operatorcode;
                    }
                    else
                    {
                        return false;
                    }
                }
            }


            String accountname = (string)((IDictionary<string, object?>)obj)["accountName"];
            // Stores the password passed in. The plain Whitelabel path passes an empty string,
            // which later keeps the desktop recheck timer from starting.
            _config.provisioningpassword = password;

            profile.AccountName = (string)provisioningdict["providerName"];

            _log.LogInformation("SessionCloud Profile  AccountName =" + profile.AccountName);

            profile.AccountEnabled = true;
            profile.Domain = (string)provisioningdict["domain"];
            profile.Proxy = (string)provisioningdict["proxy"];

            _log.LogInformation("SessionCloud Profile  Domain={Domain} Proxy={Proxy}", profile.Domain, profile.Proxy);

            // Most toggles below use the same pattern: "Enabled" gives true, any other string
            // gives false, and null gives a default. Defaults differ by field; here null means
            // NAT64 off.
            string? usenat64 = (string)provisioningdict["usenat64"];
            if (usenat64 != null)
            {
                if (usenat64 == "Enabled")
                {
                    profile.NAT64 = true;
                }
                else
                {
                    profile.NAT64 = false;
                }
            }
            else
            {
                profile.NAT64 = false;
            }

            profile.Transport = (string)provisioningdict["transport"];
            // Convert.ToInt32 accepts whatever boxed numeric or numeric-string value the server
            // sends for expiry.
            profile.RegExpiry = Convert.ToInt32(provisioningdict["expiry"]);
            profile.DTMFMode = (string)provisioningdict["dtmfmode"];
            profile.VoicemailNo = (string)provisioningdict["voicemail"];
            profile.balanceUrl = (string)provisioningdict["balanceurl"];
            profile.balanceCheck = (string)provisioningdict["balancetag"];

            // These push settings change only when their keys are present; a reply without them
            // keeps the stored values.
            if (provisioningdict.ContainsKey("pushserverIP"))
            {
                _config.pushserverIP = (string)provisioningdict["pushserverIP"];
            }

            if (provisioningdict.ContainsKey("externalpush"))
            {
                string extPush = (string)provisioningdict["externalpush"];
                _config.externalPush = extPush != null && extPush == "Enabled";
            }

            if (provisioningdict.ContainsKey("pushKeyId"))
            {
                _config.pushKeyId = (string)provisioningdict["pushKeyId"] ?? "";
            }

            if (provisioningdict.ContainsKey("pushTeamId"))
            {
                _config.pushTeamId = (string)provisioningdict["pushTeamId"] ?? "";
            }

            string? privpush = (string)provisioningdict["privatepush"];
            if (privpush != null)
            {
                if (privpush == "Enabled")
                {
                    _config.privatePush = true;
                }
                else
                {
                    _config.privatePush = false;
                }
            }
            else
            {
                _config.privatePush = false;
            }

            // Unlike most toggles, a null push_simulate_nat turns privateip on; only an explicit
            // non-"Enabled" value turns it off.
            if ((string)provisioningdict["push_simulate_nat"] != null)
            {
                if ((string)provisioningdict["push_simulate_nat"] == "Enabled")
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

            string? blockrcall = (string)provisioningdict["blockregpushcall"];
            if (blockrcall != null)
            {
                if (blockrcall == "Enabled")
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

            // old servers won't send as there's no field in the backend !

            if (provisioningdict.ContainsKey("stripDomain"))
            {
                string? stripDomain = (string)provisioningdict["stripDomain"];
                if (stripDomain != null)
                {
                    if (stripDomain == "Enabled")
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

            string? autoprov = null;
            string? autoprovurl = null;
            if (preferencesdict.ContainsKey("autoprov"))
            {
                autoprov = (string)preferencesdict["autoprov"];
            }
            if (preferencesdict.ContainsKey("autoprovUrl"))
            {
                autoprovurl = (string)preferencesdict["autoprovUrl"];
            }
            // External provisioning changes only when both autoprov and autoprovUrl are present
            // and non-null. When enabled, the raw login string becomes the operator code. For
            // SessionCloud, the part before the last colon is stored as provisioningusername. For
            // example, "alice:corp" stores operatorcode "alice:corp" and provisioningusername
            // "alice".
            if (autoprov != null && autoprovurl != null)
            {
                if (autoprov == "Enabled")
                {
                    _config.externalProvisioning = true;
                    _config.operatorcode = username;

                    if (type == "SessionCloud" && username.Contains(":"))
                    {
                        int length = username.Length;
                        int lastIndexOfColon = username.LastIndexOf(":");
                        if (lastIndexOfColon != -1)
                        {
                            String accountName;
                            accountName = username.Substring(lastIndexOfColon + 1, length - lastIndexOfColon - 1);
                            username = username.Substring(0, lastIndexOfColon);
                            _config.provisioningusername = username;
                        }
                    }
                }
                else
                {
                    _config.externalProvisioning = false;
                }
            }

            // Video defaults to allowed when the server sends no enablevideo value.
            string? video = (string)provisioningdict["enablevideo"];
            if (video != null)
            {
                if (video == "Enabled")
                {
                    _config.allowVideo = true;
                }
                else
                {
                    _config.allowVideo = false;
                }
            }
            else
            {
                _config.allowVideo = true;
            }

            string? autovideo = (string)provisioningdict["autovideo"];
            // An explicit enablevideo other than "Enabled" forces autovideo off. For example,
            // enablevideo "Disabled" with autovideo "Enabled" turns every video flag off, while a
            // null enablevideo lets autovideo "Enabled" turn them on.
            if (video != null && video != "Enabled")
            {
                autovideo = "Disabled";
            }
            if (autovideo != null)
            {
                if (autovideo == "Enabled")
                {
                    profile.EnableSipVideo = true;
                    profile.AutoSendVideo = true;
                    profile.AutoSpeakerOn = true;
                    profile.OfferSipVideo = true;
                    _prefs.enableGlobalVideo = true;
                }
                else
                {
                    profile.EnableSipVideo = false;
                    profile.AutoSendVideo = false;
                    profile.AutoSpeakerOn = false;
                    profile.OfferSipVideo = false;
                    _prefs.enableGlobalVideo = false;
                }
            }
            else
            {
                profile.EnableSipVideo = false;
                profile.AutoSendVideo = false;
                profile.AutoSpeakerOn = false;
                profile.OfferSipVideo = false;
                _prefs.enableGlobalVideo = false;
            }

            string? incoming = (string)provisioningdict["incomingcalls"];
            if (incoming != null)
            {
                // Any of the four incoming-call modes allows incoming calls. Any other string
                // blocks them, and null allows them.
                if (incoming.Equals("Enabled") || incoming.Equals("Standard") || incoming.Equals("Push") || incoming.Equals("Push & Standard"))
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

            string? incomingmode = (string)provisioningdict["incomingcallsmode"];
            if (incomingmode != null)
            {
                // The mode controls how incoming calls arrive. Only the Standard values also
                // change the user preference. Null falls back to StandardOnly without touching
                // preferences. A usetunnel value of "Enabled" later overrides this with PushOnly.
                if (incomingmode == "Enabled" || incomingmode == "Standard")
                {
                    _config.incomingCallMode = "StandardOnly";
                    _prefs.incomingCallsMode = "RunInBackground";
                }
                else if (incomingmode == "Push")
                {
                    _config.incomingCallMode = "PushOnly";
                }
                else if (incomingmode == "Push & Standard")
                {
                    _config.incomingCallMode = "Push & Standard";
                }
                else
                {
                    _config.incomingCallMode = "Disabled";
                }
            }
            else
            {
                _config.incomingCallMode = "StandardOnly";
            }

            string? siptraversal = (string)provisioningdict["siptraversal"];
            if (siptraversal != null)
            {
                if (siptraversal == "Global")
                {
                    profile.SipTraversal = "Global";
                }
                else if (siptraversal == "Static")
                {
                    profile.SipTraversal = "Static";
                }
                else
                {
                    // Unknown traversal values, and a missing value, both fall back to "Private".
                    profile.SipTraversal = "Private"; // set to private if it doesn't match to protect
                }
            }
            else
            {
                profile.SipTraversal = "Private";
            }

            string? pushMode = (string)provisioningdict["pushRegistrationMode"];
            if (pushMode != null)
            {
                // Server push modes map as follows: "Standard" becomes MultipleRegistrations,
                // "Synchronous" becomes PushSynchronous, any other string becomes
                // PushSingleRegister, and null becomes PushSynchronous. Elsewhere,
                // MultipleRegistrations triggers PushProfileRegister and every other mode triggers
                // PushProfileUnregister.
                if (pushMode == "Standard")
                {
                    profile.PushRegistrationMode = "MultipleRegistrations";
                }
                else if (pushMode == "Synchronous")
                {
                    profile.PushRegistrationMode = "PushSynchronous";
                }
                else
                {
                    // any other value maps to PushSingleRegister
                    profile.PushRegistrationMode = "PushSingleRegister";
                }
            }
            else
            {
                profile.PushRegistrationMode = "PushSynchronous";
            }

            string? ipversion = (string)provisioningdict["ipversion"];

            if (ipversion != null)
            {
                // Both the spaced and unspaced spellings are accepted; any other string, and null,
                // give IPV4Only.
                if (ipversion is "PreferIPV4" or "Prefer IPV4")
                {
                    profile.IPVersion = "PreferIPV4";
                }
                else if (ipversion is "PreferIPV6" or "Prefer IPV6")
                {
                    profile.IPVersion = "PreferIPV6";
                }
                else if (ipversion is "IPV6Only" or "IPV6 Only")
                {
                    profile.IPVersion = "IPV6Only";
                }
                else // IPV4Only and default
                {
                    profile.IPVersion = "IPV4Only";
                }
            }
            else
            {
                profile.IPVersion = profile.IPVersion = "IPV4Only";
            }

            string? incomingCallerId = (string)provisioningdict["incomingCallerId"];

            // Unknown caller-id sources, and a missing value, fall back to FromUsername.
            if (incomingCallerId != null)
            {
                if (incomingCallerId == "PAssertedIdentity")
                {
                    profile.IncomingCallerId = "PAssertedIdentity";
                }
                else if (incomingCallerId == "RemotePartyId")
                {
                    profile.IncomingCallerId = "RemotePartyId";
                }
                else if (incomingCallerId == "PPreferredIdentity")
                {
                    profile.IncomingCallerId = "PPreferredIdentity";
                }
                else // FromUsername and default
                {
                    profile.IncomingCallerId = "FromUsername";
                }
            }
            else
            {
                profile.IncomingCallerId = "FromUsername";
            }

            string? ignoreDisplayNameCallerId = (string)provisioningdict["ignoreDisplayName"];

            // A missing value turns ignoreDisplayName on, but an explicit value other than
            // "Enabled" turns it off.
            if (ignoreDisplayNameCallerId != null)
            {
                if (ignoreDisplayNameCallerId == "Enabled")
                {
                    profile.ignoreDisplayName = true;
                }
                else // Disabled and default
                {
                    profile.ignoreDisplayName = false;
                }
            }
            else
            {
                profile.ignoreDisplayName = true;
            }

            // do not overwrite local values if config set externally 
            try
            {
                // The Whitelabel case reads the app-level flag only, not the "scsc" override from
                // SetupConfig. The SessionCloud case reads the config flag set from autoprov
                // above. An exception here resets updateprovisioning and the error text, but
                // configuration continues.
                if (type == "Whitelabel" && useExternalProvisioning != false)
                {
                    // allow for reprovisioning
                    _config.externalsip.Clear();
                    foreach (Dictionary<string, object?> sipdict in (ICollection)provisioningdict["externalsip"])
                    {
                        _config.externalsip.Add(sipdict);
                    }

                    if (provisioningdict.ContainsKey("updateprovisioning"))
                    {
                        object updateProvRaw = provisioningdict["updateprovisioning"];
                        if (updateProvRaw is bool)
                        {
                            bool useAutoProvisioningAlways = (bool)updateProvRaw;
                            if (useAutoProvisioningAlways)
                            {
                                _config.updateprovisioning = true;
                            }
                            else
                            {
                                _config.updateprovisioning = false;
                            }
                        }
                        else if (updateProvRaw is string updateProvStr)
                        {
                            if (updateProvStr != null && updateProvStr == "true")
                            {
                                _config.updateprovisioning = true;
                            }
                            else
                            {
                                _config.updateprovisioning = false;
                            }
                        }
                    }
                    else
                    {
                        _config.updateprovisioning = false;
                    }


                    // The server error text replaces the stored one only when it is present.
                    string? errmsg = (string)provisioningdict["provisioning_errmsg"];
                    if (errmsg != null)
                    {
                        _config.provisioning_errmsg = errmsg;
                    }

                }
                else if (type == "SessionCloud" && _config.externalProvisioning == true)
                {
                    _config.externalsip.Clear();
                    foreach (Dictionary<string, object?> sipdict in (ICollection)provisioningdict["externalsip"])
                    {
                        _config.externalsip.Add(sipdict);
                    }

                    if (provisioningdict.ContainsKey("updateprovisioning"))
                    {
                        object updateProvRaw = provisioningdict["updateprovisioning"];
                        if (updateProvRaw is bool)
                        {
                            bool useAutoProvisioningAlways = (bool)updateProvRaw;
                            if (useAutoProvisioningAlways)
                            {
                                _config.updateprovisioning = true;
                            }
                            else
                            {
                                _config.updateprovisioning = false;
                            }
                        }
                        else if (updateProvRaw is string updateProvStr)
                        {
                            if (updateProvStr != null && updateProvStr == "true")
                            {
                                _config.updateprovisioning = true;
                            }
                            else
                            {
                                _config.updateprovisioning = false;
                            }
                        }
                    }
                    else
                    {
                        _config.updateprovisioning = false;
                    }

                    string? errMsg1 = (string)provisioningdict["provisioning_errmsg"];
                    if (errMsg1 != null)
                    {
                        _config.provisioning_errmsg = errMsg1;
                    }
                }
            }
            catch (Exception e)
            {
                _log.LogError("Error parsing externalsip/provisioning fields: " + e.Message);
                _config.updateprovisioning = false;
                _config.provisioning_errmsg = "";
            }


            // this one is stored per UsernamePassword
            if ((string)provisioningdict["subscribevm"] == "Enabled")
            {
                profile.SubscribeMWI = true;
            }
            else
            {
                profile.SubscribeMWI = false;
            }
            profile.StunServer = (string)provisioningdict["stun"];


            if ((string)provisioningdict["stunWifi"] == "Enabled")
            {
                profile.StunEnabled = true;
            }
            else
            {
                profile.StunEnabled = false;
            }
            if ((string)provisioningdict["stun3g"] == "Enabled")
            {
                profile.Stun3GEnabled = true;
            }
            else
            {
                profile.Stun3GEnabled = false;
            }
            if ((string)provisioningdict["udpkeepalive"] == "Enabled")
            {
                profile.EnableUdpKeepalives = true;
            }
            else
            {
                profile.EnableUdpKeepalives = false;
            }
            // SRTP turns audio encryption to "Always"; any other value, including null, disables
            // it.
            if ((string)provisioningdict["srtp"] == "Enabled")
            {
                profile.EncryptAudio = "Always";
            }
            else
            {
                profile.EncryptAudio = "Disabled";
            }
            profile.TunnelIP = (string)provisioningdict["remotetunnelip"];
            // An enabled tunnel also forces push-only incoming calls, overriding the
            // incomingcallsmode result above. useTunnel is set again from the same key further
            // down.
            if ((string)provisioningdict["usetunnel"] == "Enabled")
            {
                profile.EnableTunnel = true;
                _config.useTunnel = true; // set this just for QR code ( and normal logins with WelvoRix), as tunnel setting is in the provisioning dictionary
                _config.incomingCallMode = "PushOnly";
                _prefs.incomingCallsMode = "Push";
            }
            else
            {
                profile.EnableTunnel = false;
                _config.useTunnel = false;

            }

            // synthesize codecs as directed by product
            ObservableCollection<AudioCodecView> codecviewcollection = new ObservableCollection<AudioCodecView>();

            // Codec rows of the previous brand profile are removed from storage before the new
            // profile gets its codecs.
            if (_config.brandProfile.Count != 0)
            {
                RemoveCodecsForProfile(_config.brandProfile.First());
            }

            // add back the synthesised codecs
            // Wifi codecs are sent from parse server, mobile is copied from this set to max to 4 on mobile side  
            ICollection wificodecs = provisioningdict.ContainsKey("wificodecs")
                ? (ICollection)provisioningdict["wificodecs"]!
                : Array.Empty<object>();
            _nativeLogger.LogInfo($"PROVISION_DEBUG: wificodecs count={(wificodecs?.Count ?? -1)}");
            int codecno = 0;
            // Each entry is a one-pair dictionary whose value is the codec name. codecno counts
            // every entry, so unknown names leave gaps in the sequence. For example, [G722, Foo,
            // Opus] yields G722 with sequence 0 and Opus with sequence 2.
            foreach (IDictionary<string, object?> codec in wificodecs)
            {
                KeyValuePair<string, object?> firstpair = codec.FirstOrDefault(); // why not just do codec.first - only one expected
                String codecname = (String)firstpair.Value!;

                // codecno starts at 0
                // CODEC num is the index of codecBits in the _codecBits array
                if (codecname == "G729A")
                {
                    AudioCodecView av = new AudioCodecView("G729A", true, codecno);
                    profile.CodecsWifiArray.Add(av);
                }
                if (codecname == "iLBC")
                {
                    AudioCodecView av = new AudioCodecView("iLBC", true, codecno);
                    profile.CodecsWifiArray.Add(av);
                }
                if (codecname == "G711U")
                {
                    AudioCodecView av = new AudioCodecView("G711U", true, codecno);
                    profile.CodecsWifiArray.Add(av);
                }
                if (codecname == "G711A")
                {
                    AudioCodecView av = new AudioCodecView("G711A", true, codecno);
                    profile.CodecsWifiArray.Add(av);
                }
                if (codecname == "GSM")
                {
                    AudioCodecView av = new AudioCodecView("GSM", true, codecno);
                    profile.CodecsWifiArray.Add(av);
                }
                if (codecname == "G722")
                {
                    AudioCodecView av = new AudioCodecView("G722", true, codecno);
                    profile.CodecsWifiArray.Add(av);
                }
                if (codecname == "Opus")
                {
                    AudioCodecView av = new AudioCodecView("Opus", true, codecno);
                    profile.CodecsWifiArray.Add(av);
                }
                codecno++;
            }
            string wifiParsedSummary = "CODEC_TRACE Provision wifi parsed=[" + DescribeCodecs(profile.CodecsWifiArray.Cast<AudioCodecView>()) + "]";
            _nativeLogger.LogInfo(wifiParsedSummary);
            System.Console.WriteLine(wifiParsedSummary);

            profile.CodecsMobileArray.Clear();

            // When the server sends no mobile list, the Wi-Fi list is reused, so mobile gets the
            // same codecs in the same order.
            ICollection threegcodecs = provisioningdict.ContainsKey("threeGcodecs")
                ? (ICollection)provisioningdict["threeGcodecs"]!
                : wificodecs;
            _nativeLogger.LogInfo($"PROVISION_DEBUG: threeGcodecs count={(threegcodecs?.Count ?? -1)}");
            codecno = 0;
            foreach (IDictionary<string, object?> codec in threegcodecs)
            {
                KeyValuePair<string, object?> firstpair = codec.FirstOrDefault(); // why not just do codec.first - only one expected
                String codecname = (String)firstpair.Value!;

                // codecno starts at 0
                // CODEC num is the index of codecBits in the _codecBits array
                if (codecname == "G729A")
                {
                    AudioMobileCodecView av = new AudioMobileCodecView("G729A", true, codecno);
                    profile.CodecsMobileArray.Add(av);
                }
                if (codecname == "iLBC")
                {
                    AudioMobileCodecView av = new AudioMobileCodecView("iLBC", true, codecno);
                    profile.CodecsMobileArray.Add(av);
                }
                if (codecname == "G711U")
                {
                    AudioMobileCodecView av = new AudioMobileCodecView("G711U", true, codecno);
                    profile.CodecsMobileArray.Add(av);
                }
                if (codecname == "G711A")
                {
                    AudioMobileCodecView av = new AudioMobileCodecView("G711A", true, codecno);
                    profile.CodecsMobileArray.Add(av);
                }
                if (codecname == "GSM")
                {
                    AudioMobileCodecView av = new AudioMobileCodecView("GSM", true, codecno);
                    profile.CodecsMobileArray.Add(av);
                }
                if (codecname == "G722")
                {
                    AudioMobileCodecView av = new AudioMobileCodecView("G722", true, codecno);
                    profile.CodecsMobileArray.Add(av);
                }
                if (codecname == "Opus")
                {
                    AudioMobileCodecView av = new AudioMobileCodecView("Opus", true, codecno);
                    profile.CodecsMobileArray.Add(av);
                }
                codecno++;
            }
            string mobileParsedSummary = "CODEC_TRACE Provision mobile parsed=[" + DescribeCodecs(profile.CodecsMobileArray.Cast<AudioMobileCodecView>()) + "]";
            _nativeLogger.LogInfo(mobileParsedSummary);
            System.Console.WriteLine(mobileParsedSummary);

            profile.VideoCodecsWifiArray.Clear();
            profile.VideoCodecsMobileArray.Clear();

            // Video codecs follow the same one-pair layout, and only H264 and VP8 are recognised.
            // A missing videothreegcodecs reuses the Wi-Fi video list.
            ICollection vidwificodecs = provisioningdict.ContainsKey("videowificodecs")
                ? (ICollection)provisioningdict["videowificodecs"]!
                : Array.Empty<object>();
            ICollection? vidthreegcodecs = null;

            codecno = 0;
            if (vidwificodecs != null)
            {
                foreach (IDictionary<string, object?> codec in vidwificodecs)
                {
                    KeyValuePair<string, object?> firstpair = codec.FirstOrDefault(); // why not just do codec.first - only one expected
                    String codecname = (String)firstpair.Value!;

                    // codecno starts at 0
                    // CODEC num is the index of codecBits in the _codecBits array

                    if (codecname == "H264")
                    {
                        VideoCodecView av = new VideoCodecView("H264", true, codecno);
                        profile.VideoCodecsWifiArray.Add(av);
                    }
                    if (codecname == "VP8")
                    {
                        VideoCodecView av = new VideoCodecView("VP8", true, codecno);
                        profile.VideoCodecsWifiArray.Add(av);
                    }

                    codecno++;
                }


                vidthreegcodecs = provisioningdict.ContainsKey("videothreegcodecs")
                    ? (ICollection)provisioningdict["videothreegcodecs"]!
                    : vidwificodecs;
                codecno = 0;
                foreach (IDictionary<string, object?> codec in vidthreegcodecs)
                {
                    KeyValuePair<string, object?> firstpair = codec.FirstOrDefault(); // why not just do codec.first - only one expected
                    String codecname = (String)firstpair.Value!;

                    // codecno starts at 0
                    // CODEC num is the index of codecBits in the _codecBits array
                    if (codecname == "H264")
                    {
                        VideoMobileCodecView videomobilecodecview = new VideoMobileCodecView("H264", true, codecno);
                        profile.VideoCodecsMobileArray.Add(videomobilecodecview);
                    }
                    if (codecname == "VP8")
                    {
                        VideoMobileCodecView videomobilecodecview = new VideoMobileCodecView("VP8", true, codecno);
                        profile.VideoCodecsMobileArray.Add(videomobilecodecview);
                    }
                    _settingsService.UpdateSIPAccount(profile);
                    codecno++;

                }
            }

            // Create rules
            ICollection? ruleslist = (ICollection)provisioningdict["ruleslist"];
            // Each row becomes a dial rule. MatchNumber is stored as MatchPattern, and keys other
            // than the four handled are ignored.
            if (ruleslist != null)
            {
                foreach (IDictionary<string, object?> row in ruleslist)
                {
                    DialRule rule = new DialRule();

                    foreach (string key in row.Keys)
                    {
                        if (key == "Name")
                        {
                            rule.Name = (string)row[key]!;
                        }
                        else if (key == "MatchNumber")
                        {
                            rule.MatchPattern = (string)row[key]!;
                        }
                        else if (key == "PrefixAdd")
                        {
                            rule.PrefixAdd = (string)row[key]!;
                        }
                        else if (key == "PrefixRemove")
                        {
                            rule.PrefixRemove = (string)row[key]!;
                        }
                    }
                    profile.DialRules.Add(rule);
                }
            }


            // The provider name becomes the app-wide account name and is published, so subscribers
            // can update the displayed product name.
            _config.accountName = profile.AccountName;

            // temporarily notify change the app display name to handle versions without AccountName synthesized codecs
            if (_ea != null)
            {
                _ea.GetEvent<ProductNameUpdateNotification>().Publish(_config.accountName);
            }

            // update product colours

            _config.ThemeColor = ((string)preferencesdict["themeColor"])!;
            // The theme and call-button colours come from the miscellaneous dictionary.
            _config.CallBtnColor = ((string)preferencesdict["callBtnColor"])!;

            // A missing customTabEnabled turns the tab off. A missing title, icon or url keeps the
            // previously stored value.
            if (preferencesdict.ContainsKey("customTabEnabled"))
            {
                _config.CustomTabEnabled = (string)preferencesdict["customTabEnabled"] == "Enabled";
            }
            else
            {
                _config.CustomTabEnabled = false;
            }
            if (preferencesdict.ContainsKey("customTabTitle"))
            {
                _config.CustomTabTitle = (string)preferencesdict["customTabTitle"];
            }
            if (preferencesdict.ContainsKey("customTabIcon"))
            {
                _config.CustomTabIcon = (string)preferencesdict["customTabIcon"];
            }
            if (preferencesdict.ContainsKey("customTabUrl"))
            {
                _config.CustomTabUrl = (string)preferencesdict["customTabUrl"];
            }
            _log.LogInformation("SetConfiguration customTab enabled={Enabled} title={Title} icon={Icon} url={Url}", _config.CustomTabEnabled, _config.CustomTabTitle, _config.CustomTabIcon, _config.CustomTabUrl);

            if (preferencesdict.ContainsKey("language"))
            {
                string lang = (string)preferencesdict["language"];
                // The server language is applied only when the user has none set, so a user's own
                // choice is kept.
                if (string.IsNullOrEmpty(_prefs.language))
                {
                    _prefs.language = lang;
                }
            }

            // Persists the video, SMS, DNS, language and incoming-call preference changes made
            // above.
            _settingsService.UpdatePreferences(_prefs);


            ParseFile? logo = null;
            ParseFile? about = null;

            // Desktop reads its logo and about keys from the Windows graphics, or the Android keys
            // when it fell back to Android graphics. Mobile tries the Android key names first and
            // then the iOS ones. With no graphics object, no logo or about image is published.
            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                if (wingraphics != null)
                {
                    _log.LogInformation("wingraphics keys: " + string.Join(", ", wingraphics.Keys));
                    if (wingraphics.ContainsKey("logo92_36"))
                    {
                        logo = (ParseFile)wingraphics["logo92_36"]!;
                        _log.LogInformation("Found logo92_36: " + logo.Url?.ToString());
                    }
                    else
                    {
                        _log.LogInformation("logo92_36 NOT found in wingraphics");
                    }
                    if (wingraphics.ContainsKey("about640x960"))
                    {
                        about = (ParseFile)wingraphics["about640x960"]!;
                    }
                }
                else if (androidgraphics != null)
                {
                    if (androidgraphics.ContainsKey("logo600_384"))
                    {
                        logo = (ParseFile)androidgraphics["logo600_384"]!;
                    }
                    if (androidgraphics.ContainsKey("about480x800"))
                    {
                        about = (ParseFile)androidgraphics["about480x800"]!;
                    }
                }
                else
                {
                    _log.LogInformation("SetConfiguration: no graphics available for macOS, skipping logo/about");
                }
            }
            else
            {
                // mobile - logo and about (key names differ between android and ios)
                if (androidgraphics != null)
                {
                    _log.LogInformation("SetConfiguration mobile graphics keys: {Keys}", string.Join(", ", androidgraphics.Keys));
                    if (androidgraphics.ContainsKey("logo600_384"))
                    {
                        logo = (ParseFile)androidgraphics["logo600_384"]!;
                    }
                    else if (androidgraphics.ContainsKey("logo600_180"))   // ios key name
                    {
                        logo = (ParseFile)androidgraphics["logo600_180"]!;
                    }
                    else if (androidgraphics.ContainsKey("logo400_120"))
                    {
                        logo = (ParseFile)androidgraphics["logo400_120"]!;
                    }
                    if (androidgraphics.ContainsKey("about480x800"))
                    {
                        about = (ParseFile)androidgraphics["about480x800"]!;
                    }
                    else if (androidgraphics.ContainsKey("about640x960"))   // ios key name
                    {
                        about = (ParseFile)androidgraphics["about640x960"]!;
                    }
                    _log.LogInformation("SetConfiguration mobile selected logo={LogoUrl} about={AboutUrl}",
                        logo?.Url?.ToString() ?? "<none>", about?.Url?.ToString() ?? "<none>");
                }
                else
                {
                    _log.LogWarning("SetConfiguration mobile: androidgraphics is null — no logo/about will be published");
                }
            }

            // Fire-and-forget task. The logo is published as a URL only. The about image is
            // downloaded into _config.AboutImage before its URL is published, and that can finish
            // after the UpdateConfig call below. Download or publish errors are only logged.
            Task.Run(async () =>
            {
                using (HttpClient webClient = new System.Net.Http.HttpClient())
                {
                    try
                    {
                        if (type == "SessionCloud" || type == "Whitelabel")
                        {
                            if (logo != null)
                            {
                                _log.LogInformation("SetConfiguration: publishing UpdateLogoNotification url={Url} type={Type}", logo.Url, type);
                                _ea.GetEvent<UpdateLogoNotification>().Publish(logo.Url!.ToString());
                            }
                            else
                            {
                                _log.LogWarning("SetConfiguration: logo is null for type={Type} — UpdateLogoNotification NOT published", type);
                            }
                        }
                        else
                        {
                            _log.LogInformation("SetConfiguration: type={Type} is not SessionCloud/Whitelabel — clearing LogoImage", type);
                            _config.LogoImage = null;
                        }

                        if (about != null)
                        {
                            _config.AboutImage = await webClient.GetByteArrayAsync(about.Url);
                            _ea.GetEvent<UpdateAboutImageNotification>().Publish(about.Url!.ToString());
                        }

                    }
                    catch (Exception e)
                    {
                        _log.LogError(e, "Error downloading/publishing branding images (logo/about): {Message}", e.Message);
                    }
                }
            });

            _config.contactemail = (string)preferencesdict["contactEmail"];
            // The version and object id are stored again from the server object, so they match
            // what was just applied.
            _config.version = Convert.ToInt32(obj["version"]);

            _config.cloudid = obj.ObjectId;

            // Present and "Enabled" turns the remote phone book on and starts the timer on
            // desktop. Any other value turns it off and stops the timer. A missing key leaves both
            // the flag and the timer as they were.
            if (provisioningdict.TryGetValue("remotephonebookenabled", out var rpbVal))
            {
                _nativeLogger.LogInfo($"PROVISION_DEBUG: remotephonebookenabled='{rpbVal}' sipAccounts={_settingsService.SIPAccounts.Count}");
                if ((string)rpbVal == "Enabled")
                {
                    _config.remotePhoneBookEnabled = true;
                    if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    {
                        _phoneBookService.StartPhoneBookTimer();
                    }
                }
                else
                {
                    _config.remotePhoneBookEnabled = false;
                    _phoneBookService.StopPhoneBookTimer();
                }
            }
            else
            {
                _nativeLogger.LogInfo("PROVISION_DEBUG: remotephonebookenabled key NOT present in provisioning dict");
            }
            if (provisioningdict.TryGetValue("remotephonebookdisplayname", out var rpbName) && (string)rpbName != null)
            {
                _config.remotePhoneBookDisplayName = (string)rpbName;
            }

            // SMS is set in config, preferences and the brand profile together. Per-account
            // messaging values in HandleAutoProvisionedSettings and HandleLocalProvisionedSettings
            // can later override the config flag.
            if ((string)provisioningdict["sms"] == "Enabled")
            {
                _config.useSMS = true;
                _prefs.enableGlobalSMS = true;
                profile.EnableSipSMS = true;
            }
            else
            {
                _config.useSMS = false;
                _prefs.enableGlobalSMS = false;
                profile.EnableSipSMS = false;
            }

            if ((string)provisioningdict["useencryption"] == "Enabled")
            {
                _config.useEncryption = true;
            }
            else
            {
                _config.useEncryption = false;
            }

            // Unlike the neighbouring toggles, recording defaults to allowed when the server sends
            // no value.
            string? allowRecording = (string)provisioningdict["allowRecording"];
            if (allowRecording != null)
            {
                if (allowRecording == "Enabled")
                {
                    _config.allowRecording = true;
                }
                else
                {
                    _config.allowRecording = false;
                }
            }
            else
            {
                _config.allowRecording = true;
            }

            // XMPP and the messaging options below default to off when their keys are missing.
            // HandleAutoProvisionedSettings later forces xmppEnabled on when external XMPP rows
            // exist.
            if (provisioningdict.ContainsKey("xmppEnabled"))
            {
                string? xmppEnabled = (string)provisioningdict["xmppEnabled"];
                _config.xmppEnabled = xmppEnabled == "Enabled";
            }
            else
            {
                _config.xmppEnabled = false;
            }

            if (provisioningdict.ContainsKey("xmppDomain"))
            {
                _config.xmppDomain = provisioningdict["xmppDomain"]?.ToString() ?? "";
            }
            if (provisioningdict.ContainsKey("busylamp"))
            {
                string? busylamp = (string)provisioningdict["busylamp"];
                _config.busylampEnabled = busylamp == "Enabled";
            }
            else
            {
                _config.busylampEnabled = false;
            }
            if (provisioningdict.ContainsKey("imPresenceEnabled"))
            {
                string? im = (string)provisioningdict["imPresenceEnabled"];
                _config.imPresenceEnabled = im == "Enabled";
            }
            else
            {
                _config.imPresenceEnabled = false;
            }
            _nativeLogger.LogInfo($"MESSAGING_DEBUG: brand-level sms='{(provisioningdict.ContainsKey("sms") ? provisioningdict["sms"] : "<missing>")}' xmppEnabled='{(provisioningdict.ContainsKey("xmppEnabled") ? provisioningdict["xmppEnabled"] : "<missing>")}' imPresenceEnabled='{(provisioningdict.ContainsKey("imPresenceEnabled") ? provisioningdict["imPresenceEnabled"] : "<missing>")}' -> useSMS={_config.useSMS} xmppEnabled={_config.xmppEnabled} imPresenceEnabled={_config.imPresenceEnabled}");

            if ((string)provisioningdict["usetunnel"] == "Enabled")
            {
                _config.useTunnel = true;
            }
            else
            {
                _config.useTunnel = false;
            }

            if ((string)provisioningdict["useg729"] == "Enabled")
            {
                _config.useG729 = true;
            }
            else
            {
                _config.useG729 = false;
            }

            string? tlsverify = (string)provisioningdict["tlsverify"];
            // A null tlsverify leaves the stored setting unchanged.
            if (tlsverify != null)
            {
                if (tlsverify == "Enabled")
                {
                    _config.tlsverify = true;
                }
                else
                {
                    _config.tlsverify = false;
                }
            }

            // DNS

            string? customdns = (string)provisioningdict["customDns"];
            if (customdns != null)
            {
                if (customdns == "Enabled")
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



            // A missing or empty nameserver is replaced by the fixed fallback address, so both DNS
            // preference fields always end up non-empty here.
            string? dns1 = (string)provisioningdict["dns1"];
            if (dns1 != null && dns1 != "")
            {
                _prefs.nameserver1 = dns1;
            }
            else
            {
                _prefs.nameserver1 = "8.8.8.8";
            }
            string? dns2 = (string)provisioningdict["dns2"];
            if (dns2 != null && dns2 != "")
            {
                _prefs.nameserver2 = dns2;
            }
            else
            {
                _prefs.nameserver2 = "8.8.4.4";
            }

            if ((string)provisioningdict["usesubdomains"] == "Enabled")
            {
                _config.usesubdomains = true;
            }
            else
            {
                _config.usesubdomains = false;
            }

            if ((string)provisioningdict["uselog"] == "Enabled")
            {
                _config.useLog = true;
            }
            else
            {
                _config.useLog = false;
            }


            // used to synthesis the Application screen KeyPadKeys 
            string? preconfiguredtype = (string)provisioningdict["preconfiguredtype"];
            // Only the strings "0" to "3" change the keypad type; any other value keeps the stored
            // one.
            if (preconfiguredtype == "0")
            {
                _config.preconfiguredType = 0;
            }
            if (preconfiguredtype == "1")
            {
                _config.preconfiguredType = 1;
            }
            if (preconfiguredtype == "2")
            {
                _config.preconfiguredType = 2;
            }
            if (preconfiguredtype == "3")
            {
                _config.preconfiguredType = 3;
            }


            profile.Config = true;



            // The old brand profiles are copied to a separate list before removal, so the loop
            // does not enumerate brandProfile while accounts are removed. Removal failures are
            // logged and ignored, and the in-memory list is then cleared.
            ObservableCollection<Profile> tempprofileList = new ObservableCollection<Profile>();

            foreach (Profile item in _config.brandProfile)
            {
                tempprofileList.Add(item);
            }

            foreach (Profile item in tempprofileList)
            {
                try { _settingsService.RemoveSIPAccount(item); }
                catch (Exception ex) { _nativeLogger.LogInfo("SetConfiguration: RemoveSIPAccount failed (ignored): " + ex.Message); }
            }
            _config.brandProfile.Clear();

            // Links the new brand profile to this config row.
            profile.ConfigId = _config.Id;

            List<AudioCodecView> tempCodecsWifiArray = profile.CodecsWifiArray.ToList();
            List<AudioMobileCodecView> tempCodecMobileArray = profile.CodecsMobileArray.ToList();
            List<VideoCodecView> tempVideoCodecsWifiArray = profile.VideoCodecsWifiArray.ToList();
            List<VideoMobileCodecView> tempVideoCodecsMobileArray = profile.VideoCodecsMobileArray.ToList();

            _config.brandProfile.Add(profile);
            // profile2 is the profile just added, so the block below refills its codec lists from
            // the snapshots only when they are empty.
            Profile profile2 = _config.brandProfile.First();

            if (profile2.CodecsWifiArray.Count == 0)
            {
                foreach (AudioCodecView codec in tempCodecsWifiArray)
                {
                    profile2.CodecsWifiArray.Add(codec);
                }

                foreach (AudioMobileCodecView codec in tempCodecMobileArray)
                {
                    profile2.CodecsMobileArray.Add(codec);
                }

                foreach (VideoCodecView codec in tempVideoCodecsWifiArray)
                {
                    profile2.VideoCodecsWifiArray.Add(codec);
                }

                foreach (VideoMobileCodecView codec in tempVideoCodecsMobileArray)
                {
                    profile2.VideoCodecsMobileArray.Add(codec);
                }
            }
            _nativeLogger.LogInfo($"PROVISION_DEBUG: brandProfile codecs wifi={profile2.CodecsWifiArray.Count} mobile={profile2.CodecsMobileArray.Count}");

            // The brand profile is saved before the config, whose save reloads the cached config
            // with its brand profiles.
            _settingsService.UpdateSIPAccount(profile2);
            // The config is saved after the brand profile, as the comment above explains.
            _settingsService.UpdateConfig(_config);

            // Compare-and-update help links so a reprovision with identical content
            // doesn't rewrite the stored rows.
            var serverLinks = new List<(string Title, string Link)>();
            // Help links come from title1/link1 up to title5/link5, and a pair is kept only when
            // both parts are non-empty. For example, title2 present with an empty link2 is
            // skipped.
            for (int i = 1; i <= 5; i++)
            {
                preferencesdict.TryGetValue("title" + i, out var linkTitleObj);
                preferencesdict.TryGetValue("link" + i, out var linkObj);
                string linkTitle = linkTitleObj as string ?? "";
                string linkUrl   = linkObj       as string ?? "";
                if (linkTitle != "" && linkUrl != "")
                {
                    serverLinks.Add((linkTitle, linkUrl));
                }
            }

            var existingLinks = _config.helplinks
                .Select(h => (h.Title, h.Link))
                .ToList();

            // SequenceEqual compares the pairs in order. A reply with the same links in the same
            // order therefore causes no storage writes, while a reordering rewrites all rows.
            if (!existingLinks.SequenceEqual(serverLinks))
            {
                // Wipe old rows then re-add.
                foreach (var old in _config.helplinks.ToList())
                {
                    _settingsService.RemoveHelpLink(old);
                }
                _config.helplinks.Clear();

                foreach (var (linkTitle, linkUrl) in serverLinks)
                {
                    HelpLink hl = new HelpLink
                    {
                        Title = linkTitle,
                        Link = linkUrl,
                        ConfigId = _config.Id
                    };
                    _config.helplinks.Add(hl);
                    _settingsService.AddHelpLink(hl);
                }
                Console.WriteLine($"[HelpLinks] updated — now {_config.helplinks.Count} link(s) (version={_config.version})");
            }
            else
            {
                Console.WriteLine($"[HelpLinks] unchanged — {serverLinks.Count} link(s), no DB write");
            }


            _log.LogInformation("SIPProvisioning -SetConfiguration() Success");

            // Marked initialised in memory. OnAppInForegroundReprovision requires this flag, and
            // the callers capture it as the state before the next round.
            _config.initialised = true;

            return true;

        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException cex)
        {
            // The data has been stored; a concurrency conflict is not treated as a
            // configuration failure so that login can complete.
            _log.LogWarning(cex, "SIPProvisioning SetConfiguration concurrency conflict (ignored)");
            _nativeLogger.LogInfo("SetConfiguration: concurrency conflict (ignored)");
            // The conflict path still marks the config initialised and returns true, so callers
            // continue exactly as on success.
            _config.initialised = true;
            return true;
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "SIPProvisioning SetConfiguration FAILED");
            _nativeLogger.LogInfo("SetConfiguration FAILED: " + ex.GetType().Name + ": " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Removes a profile's codec rows from storage, for all four lists, and then empties the lists
    /// in memory. Each list is copied first so the removal loops do not enumerate a collection the
    /// settings service may change. Called on the old brand profile before a rebuild and on an
    /// account before UpdateSIP copies fresh codecs into it.
    /// </summary>
    public void RemoveCodecsForProfile(Profile p)
    {
        ObservableCollection<AudioCodecView> tempCodecsWifiArray = new ObservableCollection<AudioCodecView>();
        ObservableCollection<AudioMobileCodecView> tempCodecMobileArray;
        ObservableCollection<VideoCodecView> tempVideoCodecsWifiArray;
        ObservableCollection<VideoMobileCodecView> tempVideoCodecsMobileArray;

        foreach (AudioCodecView view in p.CodecsWifiArray)
        {
            tempCodecsWifiArray.Add(view);
        }
        foreach (AudioCodecView view in tempCodecsWifiArray)
        {
            _settingsService.RemoveAudioCodecView(view);
        }

        tempCodecMobileArray = new ObservableCollection<AudioMobileCodecView>();
        foreach (AudioMobileCodecView view in p.CodecsMobileArray)
        {
            tempCodecMobileArray.Add(view);
        }
        foreach (AudioMobileCodecView mview in tempCodecMobileArray)
        {
            _settingsService.RemoveAudioMobileCodecView(mview);
        }

        tempVideoCodecsWifiArray = new ObservableCollection<VideoCodecView>();
        foreach (VideoCodecView view in p.VideoCodecsWifiArray)
        {
            tempVideoCodecsWifiArray.Add(view);
        }
        foreach (VideoCodecView view in tempVideoCodecsWifiArray)
        {
            _settingsService.RemoveVideoCodecView(view);
        }

        tempVideoCodecsMobileArray = new ObservableCollection<VideoMobileCodecView>();
        foreach (VideoMobileCodecView view in p.VideoCodecsMobileArray)
        {
            tempVideoCodecsMobileArray.Add(view);
        }
        foreach (VideoMobileCodecView mview in tempVideoCodecsMobileArray)
        {
            _settingsService.RemoveVideoMobileCodecView(mview);
        }

        p.CodecsWifiArray.Clear();
        p.CodecsMobileArray.Clear();
        p.VideoCodecsWifiArray.Clear();
        p.VideoCodecsMobileArray.Clear();

    }

    /// <summary>
    /// Copies the first brand profile's settings onto one account and saves it. Domain is copied
    /// only when neither external provisioning nor QR-code mode is on and the brand domain is
    /// non-empty. Proxy and Transport are copied only when non-empty. Codecs and dial rules are
    /// copied as new objects, so the account does not share rows with the brand profile.
    /// HandleAutoProvisionedSettings passes skipPushRegister because it registers push itself after
    /// saving.
    /// </summary>
    public void UpdateSIP(Profile profile, bool skipPushRegister = false)
    {
        Profile profile2 = _config.brandProfile.First();
        _nativeLogger.LogInfo($"UpdateSIP: brandProfile codecs wifi={profile2.CodecsWifiArray.Count} mobile={profile2.CodecsMobileArray.Count}");
        foreach (var c in profile2.CodecsWifiArray)
        {
            _nativeLogger.LogInfo($"UpdateSIP: brandProfile wifi codec={c.CodecName} enabled={c.CodecEnabled} seq={c.SequenceNo}");
        }

        if (profile2.CodecsWifiArray.Count == 0)
        {
            _log.LogInformation("UpdateSIP() No codecs found ");
        }

        profile.AccountName = profile2.AccountName;
        profile.SubscribeMWI = profile2.SubscribeMWI;

        bool isQR = _settingsService.AppConfig().QRCode();

        if (!_settingsService.AppConfig().ExternalProvisioning() && !isQR && profile2.Domain != "")
        {
            profile.Domain = profile2.Domain;
        }

        profile.EncryptAudio = profile2.EncryptAudio;
        if (!string.IsNullOrEmpty(profile2.Proxy))
        {
            profile.Proxy = profile2.Proxy;
        }
        if (!string.IsNullOrEmpty(profile2.Transport))
        {
            profile.Transport = profile2.Transport;
        }

        profile.balanceUrl = profile2.balanceUrl;

        profile.StunServer = profile2.StunServer;
        profile.StunEnabled = profile2.StunEnabled;
        profile.Stun3GEnabled = profile2.Stun3GEnabled;
        profile.EnableUdpKeepalives = profile2.EnableUdpKeepalives;
        profile.VoicemailNo = profile2.VoicemailNo;
        profile.balanceCheck = profile2.balanceCheck;

        // A fresh collection replaces the account's old dial rules, so only the brand rules remain
        // after the copy below.
        profile.DialRules = new ObservableCollection<DialRule>();

        RemoveCodecsForProfile(profile);

        foreach (AudioCodecView codec in profile2.CodecsWifiArray)
        {
            profile.CodecsWifiArray.Add(new AudioCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
        }

        foreach (AudioMobileCodecView codec in profile2.CodecsMobileArray)
        {
            profile.CodecsMobileArray.Add(new AudioMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
        }

        foreach (VideoCodecView codec in profile2.VideoCodecsWifiArray)
        {
            profile.VideoCodecsWifiArray.Add(new VideoCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
        }

        foreach (VideoMobileCodecView codec in profile2.VideoCodecsMobileArray)
        {
            profile.VideoCodecsMobileArray.Add(new VideoMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
        }

        foreach (DialRule rule in profile2.DialRules)
        {
            profile.DialRules.Add(new DialRule(rule));
        }

        profile.EnableTunnel = _config.useTunnel;
        profile.TunnelIP = profile2.TunnelIP;

        profile.GlobalIP = profile2.GlobalIP;
        profile.GlobalIP3g = profile2.GlobalIP3g;

        profile.RegExpiry = profile2.RegExpiry;

        profile.IncomingCalls = profile2.IncomingCalls;
        profile.PushSingleRegister = profile2.PushSingleRegister;

        profile.IPVersion = profile2.IPVersion;
        profile.DTMFMode = profile2.DTMFMode;
        profile.StaticIP = profile2.StaticIP;
        profile.NAT64 = profile2.NAT64;

        profile.OfferSipVideo = profile2.OfferSipVideo;
        profile.AutoSpeakerOn = profile2.AutoSpeakerOn;
        profile.AutoSendVideo = profile2.AutoSendVideo;
        profile.EnableSipVideo = profile2.EnableSipVideo;

        profile.SipTraversal = profile2.SipTraversal;
        profile.EnableTunnel = profile2.EnableTunnel;
        profile.privateip = profile2.privateip;
        profile.blockregpushcall = profile2.blockregpushcall;
        profile.ignoreDisplayName = profile2.ignoreDisplayName;
        profile.IncomingCallerId = profile2.IncomingCallerId;
        profile.PushRegistrationMode = profile2.PushRegistrationMode;
        if (!skipPushRegister)
        {
            // MultipleRegistrations registers the account for push; every other mode unregisters
            // it.
            if (profile.PushRegistrationMode == "MultipleRegistrations")
            {
                _regControl.PushProfileRegister(profile, false);
            }
            else
            {
                _regControl.PushProfileUnregister(profile);
            }
        }

        _settingsService.UpdateSIPAccount(profile);

        var updateMsg = $"CODEC_TRACE UpdateSIP target profile={profile.ProfileId} wifi=[{DescribeCodecs(profile.CodecsWifiArray.Cast<AudioCodecView>())}] mobile=[{DescribeCodecs(profile.CodecsMobileArray.Cast<AudioMobileCodecView>())}]";
        _nativeLogger.LogInfo(updateMsg);
        System.Console.WriteLine(updateMsg);
    }

    /// <summary>
    /// Applies the first brand profile to every stored account, re-initialises each and updates its
    /// push registration. With external provisioning on, domain, encryption, proxy and transport
    /// are left as they are. Codec rows are removed by profile Id and rebuilt from the brand
    /// profile. Mobile codec lists are rebuilt only on Android and iOS.
    /// </summary>
    public void UpdateSIPSettings()
    {
        _log.LogInformation("UpdateSIPSettings()");

        bool useExternalProvisioning = _settingsService.AppConfig().ExternalProvisioning();

        foreach (Profile profile in _settingsService.SIPAccounts)
        {
            Profile profile2 = _config.brandProfile.First();
            // update the user profile with new config

            profile.AccountName = profile2.AccountName;
            profile.SubscribeMWI = profile2.SubscribeMWI;
            if (useExternalProvisioning == false)
            {
                if (profile2.Domain != "")
                {
                    profile.Domain = profile2.Domain;
                }
                profile.EncryptAudio = profile2.EncryptAudio;
                if (!string.IsNullOrEmpty(profile2.Proxy))
                {
                    profile.Proxy = profile2.Proxy;
                }
                if (!string.IsNullOrEmpty(profile2.Transport))
                {
                    profile.Transport = profile2.Transport;
                }
            }
            profile.balanceUrl = profile2.balanceUrl;

            profile.StunServer = profile2.StunServer;
            profile.StunEnabled = profile2.StunEnabled;
            profile.Stun3GEnabled = profile2.Stun3GEnabled;
            profile.EnableUdpKeepalives = profile2.EnableUdpKeepalives;
            profile.VoicemailNo = profile2.VoicemailNo;
            profile.balanceCheck = profile2.balanceCheck;
            profile.PushRegistrationMode = profile2.PushRegistrationMode;

            profile.DialRules = new ObservableCollection<DialRule>();

            _settingsService.RemoveAudioCodecs(profile.Id);
            _settingsService.RemoveVideoCodecs(profile.Id);

            // set up existing empty ones
            profile.VideoCodecsWifiArray = new SortableObservableCollection<VideoCodecView>(new ObservableCollection<VideoCodecView>());
            profile.CodecsWifiArray = new SortableObservableCollection<AudioCodecView>(new ObservableCollection<AudioCodecView>());

            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                profile.CodecsMobileArray = new SortableObservableCollection<AudioMobileCodecView>(new ObservableCollection<AudioMobileCodecView>());
                profile.VideoCodecsMobileArray = new SortableObservableCollection<VideoMobileCodecView>(new ObservableCollection<VideoMobileCodecView>());
            }

            foreach (AudioCodecView codec in profile2.CodecsWifiArray)
            {
                profile.CodecsWifiArray.Add(new AudioCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
            }

            foreach (VideoCodecView codec in profile2.VideoCodecsWifiArray)
            {
                profile.VideoCodecsWifiArray.Add(new VideoCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
            }

            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                foreach (AudioMobileCodecView codec in profile2.CodecsMobileArray)
                {
                    profile.CodecsMobileArray.Add(new AudioMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
                }

                foreach (VideoMobileCodecView codec in profile2.VideoCodecsMobileArray)
                {
                    profile.VideoCodecsMobileArray.Add(new VideoMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
                }
            }


            foreach (DialRule rule in profile2.DialRules)
            {
                profile.DialRules.Add(new DialRule(rule));
            }

            profile.EnableTunnel = _config.useTunnel;
            profile.TunnelIP = profile2.TunnelIP;

            profile.GlobalIP = profile2.GlobalIP;
            profile.GlobalIP3g = profile2.GlobalIP3g;

            profile.RegExpiry = profile2.RegExpiry;

            profile.IncomingCalls = profile2.IncomingCalls;
            profile.PushSingleRegister = profile2.PushSingleRegister;

            profile.IPVersion = profile2.IPVersion;
            profile.DTMFMode = profile2.DTMFMode;
            profile.StaticIP = profile2.StaticIP;
            profile.NAT64 = profile2.NAT64;

            profile.OfferSipVideo = profile2.OfferSipVideo;
            profile.AutoSpeakerOn = profile2.AutoSpeakerOn;
            profile.AutoSendVideo = profile2.AutoSendVideo;
            profile.EnableSipVideo = profile2.EnableSipVideo;

            profile.SipTraversal = profile2.SipTraversal;
            profile.EnableTunnel = profile2.EnableTunnel;
            profile.privateip = profile2.privateip;
            profile.blockregpushcall = profile2.blockregpushcall;
            profile.ignoreDisplayName = profile2.ignoreDisplayName;
            profile.IncomingCallerId = profile2.IncomingCallerId;
            profile.stripDomain = profile2.stripDomain;

            profile.PushRegistrationMode = profile2.PushRegistrationMode;
            _settingsService.UpdateSIPAccount(profile);

            // The account is saved before it is re-initialised, so the re-initialisation works
            // from the updated settings.
            _regControl.ReinitSIPAccount(profile);

            if (profile.PushRegistrationMode == "MultipleRegistrations")
            {
                _regControl.PushProfileRegister(profile, false);
            }
            else
            {
                _regControl.PushProfileUnregister(profile);
            }
        }
    }

    // Strip protocol, userinfo, parameters and port so we always store a raw host/IP.
    private static string StripProvisionedHost(string host)
    {
        // Reduces a provisioned host to a bare host name or IP. Null or empty input is returned
        // unchanged. Example: "sips:bob@host:5061;transport=tls" loses the scheme, then the part
        // up to '@', then everything from ';', then everything from ':', leaving "host". The
        // "sip:" test does not match "sips:", because the fourth character differs.
        if (string.IsNullOrEmpty(host))
        {
            return host;
        }

        host = host.Trim();

        if (host.StartsWith("sip:", StringComparison.OrdinalIgnoreCase))
        {
            host = host.Substring(4);
        }
        else if (host.StartsWith("sips:", StringComparison.OrdinalIgnoreCase))
        {
            host = host.Substring(5);
        }

        int atIndex = host.IndexOf('@');
        if (atIndex >= 0)
        {
            host = host.Substring(atIndex + 1);
        }

        int paramIndex = host.IndexOf(';');
        if (paramIndex >= 0)
        {
            host = host.Substring(0, paramIndex);
        }

        int portIndex = host.IndexOf(':');
        if (portIndex >= 0)
        {
            host = host.Substring(0, portIndex);
        }

        return host;
    }

    /// <summary>
    /// Creates or updates SIP accounts from _config.externalsip, then recreates XMPP accounts from
    /// _config.externalxmpp. When accounts are stored, every row updates that same first account;
    /// otherwise the first row starts from a copy of the brand profile. A row with a null username
    /// or password returns from the whole method, so later rows and the XMPP step are skipped.
    /// </summary>
    public void HandleAutoProvisionedSettings()
    {
        _log.LogInformation("HandleAutoProvisionedSettings()");

        foreach (IDictionary<string, object?> row in _config.externalsip)
        {
            Profile profile;

            if (_settingsService.SIPAccounts.Count > 0)  // for now just take first one
            {
                profile = _settingsService.SIPAccounts.First();
                _nativeLogger.LogInfo($"HandleAutoProvisionedSettings: updating existing profile {profile.ProfileId}");
            }
            else
            {
                profile = new Profile(_config.brandProfile.First());
                _nativeLogger.LogInfo("HandleAutoProvisionedSettings: creating new profile from brand template");
            }

            if (profile.CodecsWifiArray.Count == 0)
            {
                _log.LogInformation("HandleAutoProvisionedSettings");
            }

            profile.Username = (string)row["sipusername"];
            profile.Password = (string)row["sippassword"];

            // fix so can log in (previously reg without checking messaging, call recording and video settings)
            if (profile.Username == null || profile.Password == null)
            {
                return;
            }

            // Copies the brand settings first, so the row values below override them. Push
            // registration is skipped here and done after SaveProfiles.
            UpdateSIP(profile, true);

            // Diagnostic: log post-UpdateSIP values
            _nativeLogger.LogInfo($"PROVISION_DEBUG: after UpdateSIP domain='{profile.Domain}' subdomain='{profile.Subdomain}' proxy='{profile.Proxy}'");

            // Diagnostic: check key presence in row before accessing values
            bool hasSubdomain = row.ContainsKey("subdomain");
            bool hasDomain = row.ContainsKey("domain");
            bool hasProxy = row.ContainsKey("proxy");
            _nativeLogger.LogInfo($"PROVISION_DEBUG: externalsip keys subdomain={hasSubdomain} domain={hasDomain} proxy={hasProxy}");

            // External hosts may arrive as bare IP, sip: URI, userinfo, or host:port —
            // always reduce to a raw host/IP before storing.
            if (hasSubdomain)
            {
                string subdomain = (string)row["subdomain"]!;
                _nativeLogger.LogInfo($"PROVISION_DEBUG: subdomain value='{subdomain}'");
                if (!string.IsNullOrEmpty(subdomain))
                {
                    profile.Domain = StripProvisionedHost(subdomain);
                }
            }

            // Fall back to `domain` when subdomain was blank.
            if (string.IsNullOrEmpty(profile.Domain) && hasDomain)
            {
                string? domainVal = (string)row["domain"];
                if (!string.IsNullOrEmpty(domainVal))
                {
                    profile.Domain = StripProvisionedHost(domainVal);
                }
            }

            // Then fall back to the brand-profile Domain.
            if (string.IsNullOrEmpty(profile.Domain))
            {
                Profile? brandProfile = _config.brandProfile.FirstOrDefault();
                if (brandProfile != null && !string.IsNullOrEmpty(brandProfile.Domain))
                {
                    profile.Domain = brandProfile.Domain;
                }
            }

            // SIP endpoints are a single fully-qualified server now — clear the subdomain construct.
            profile.Subdomain = string.Empty;

            // Final fallback: some IP-based configs only populate proxy — use it as the domain
            if (row.ContainsKey("proxy"))
            {
                // A non-null proxy in the row replaces the proxy copied from the brand. The domain
                // is derived from it only when every earlier source left the domain empty.
                string? proxy1 = (string)row["proxy"];
                if (proxy1 != null)
                {
                    profile.Proxy = proxy1;
                }
            }
            if (string.IsNullOrEmpty(profile.Domain) && !string.IsNullOrEmpty(profile.Proxy))
            {
                profile.Domain = StripProvisionedHost(profile.Proxy);
            }

            if (row.ContainsKey("authusername"))
            {
                string? authusername1 = (string)row["authusername"];
                if (authusername1 != null)
                {
                    profile.Authuser = authusername1;
                }
            }

            // The per-row SRTP value overrides the brand encryption setting. Without the key, the
            // brand value stays.
            if (row.ContainsKey("srtp"))
            {
                string? srtp = (string)row["srtp"];
                if (srtp != null)
                {
                    if (srtp == "Enabled")
                    {
                        profile.EncryptAudio = "Always";
                    }
                    else
                    {
                        profile.EncryptAudio = "Disabled";
                    }
                }
            }

            // These per-row values change config-wide flags. With several rows, the last row that
            // carries a value wins.
            if (row.ContainsKey("messaging"))
            {
                string? messaging = (string)row["messaging"];
                if (messaging != null)
                {
                    _nativeLogger.LogInfo($"MESSAGING_DEBUG: per-account override account={profile.Username} detail.messaging='{messaging}' useSMS {_config.useSMS} -> {messaging == "Enabled"}");
                    _config.useSMS = messaging == "Enabled";
                }
            }

            if (row.ContainsKey("video"))
            {
                string? video = (string)row["video"];
                if (video != null)
                {
                    _config.allowVideo = video == "Enabled";
                }
            }

            if (row.ContainsKey("callrecording"))
            {
                string? callrecording = (string)row["callrecording"];
                if (callrecording != null)
                {
                    _config.allowRecording = callrecording == "Enabled";
                }
            }

            if (row.ContainsKey("sipport"))
            {
                var sipportVal = row["sipport"];
                // The port may come as an int or as a numeric string. Zero, negatives and
                // unparseable values keep the existing port.
                if (sipportVal is int portInt && portInt > 0)
                    profile.SipPort = portInt;
                else if (int.TryParse(row["sipport"]?.ToString(), out int parsedPort) && parsedPort > 0)
                    profile.SipPort = parsedPort;
            }

            if (row.ContainsKey("transport"))
            {
                string transport = (string)row["transport"]!;
                if (!string.IsNullOrEmpty(transport))
                    profile.Transport = transport;
            }

            // Built after all overrides, so the address uses the final username and domain.
            // Profiles that still lack a username or domain are not saved.
            profile.completeAor();
            // should have just one account and just one XMPP account
            if (string.IsNullOrEmpty(profile.Username) || string.IsNullOrEmpty(profile.Domain))
            {
                _log.LogWarning("HandleAutoProvisionedSettings: skipping profile with empty Username={Username} or Domain={Domain}", profile.Username, profile.Domain);
                continue;
            }

            // Counts the stored accounts at this point, before SaveProfiles stores this profile.
            if (_settingsService.SIPAccounts.Count == 1)
            {
                profile.active = true;
            }

            _log.LogInformation("HandleAutoProvisionedSettings.. saving profile " + profile.ProfileId);
            _nativeLogger.LogInfo($"PROVISION_DEBUG: pre-SaveProfiles Id={profile.Id} domain='{profile.Domain}' proxy='{profile.Proxy}' transport='{profile.Transport}' encryptAudio='{profile.EncryptAudio}' username='{profile.Username}'");
            // The profile is saved first, then push is registered for MultipleRegistrations or
            // unregistered otherwise, and then each codec row is written.
            _regControl.SaveProfiles(profile, true);
            _nativeLogger.LogInfo($"PROVISION_DEBUG: post-SaveProfiles Id={profile.Id} domain='{profile.Domain}' proxy='{profile.Proxy}' transport='{profile.Transport}'");

            if (profile.PushRegistrationMode == "MultipleRegistrations")
            {
                _regControl.PushProfileRegister(profile, false);
            }
            else
            {
                _regControl.PushProfileUnregister(profile);
            }

            _nativeLogger.LogInfo($"HandleAutoProvisionedSettings: persisting codecs wifi={profile.CodecsWifiArray.Count} mobile={profile.CodecsMobileArray.Count}");
            foreach (AudioCodecView codec in profile.CodecsWifiArray)
            {
                _settingsService.UpdateAudioCodecView(codec);
            }

            foreach (AudioMobileCodecView codec in profile.CodecsMobileArray)
            {
                _settingsService.UpdateAudioMobileCodecView(codec);
            }

            foreach (VideoCodecView codec in profile.VideoCodecsWifiArray)
            {
                _settingsService.UpdateVideoCodecView(codec);
            }

            foreach (VideoMobileCodecView codec in profile.VideoCodecsMobileArray)
            {
                _settingsService.UpdateVideoMobileCodecView(codec);
            }
        }

        // XMPP is a separate, additive payload — when externalxmpp arrives, the XMPP
        // accounts are recreated from it and XMPP is force-enabled.
        _nativeLogger.LogInfo($"MESSAGING_DEBUG: post-account-loop useSMS={_config.useSMS} xmppEnabled={_config.xmppEnabled} imPresenceEnabled={_config.imPresenceEnabled} externalxmpp.Count={_config.externalxmpp.Count}");
        // Recreates XMPP accounts only when external rows exist. Every stored XMPP profile is
        // removed first, then rows are de-duplicated by bare JID. XMPP is then switched on, the
        // config is persisted and a connection is created.
        if (_config.externalxmpp.Count > 0)
        {
            _log.LogInformation($"HandleAutoProvisionedSettings: provisioning {_config.externalxmpp.Count} XMPP account(s)");
            _nativeLogger.LogInfo($"MESSAGING_DEBUG: forcing xmppEnabled=true because externalxmpp.Count={_config.externalxmpp.Count} (was {_config.xmppEnabled})");
            // Clear existing XMPP profiles before adding externally provisioned ones
            var existingXmppProfiles = _settingsService.XmppProfiles.ToList();
            for (int i = 0; i < existingXmppProfiles.Count; i++)
            {
                _settingsService.RemoveXmppProfile(existingXmppProfiles[i]);
            }

            // Server may list the same XMPP account more than once in externalxmpp. Dedupe by
            // bare JID (local@domain) — keep the first occurrence and skip subsequent ones.
            var seenBareJids = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            var uniqueXmppEntries = new System.Collections.Generic.List<System.Collections.Generic.IDictionary<string, object?>>();
            foreach (IDictionary<string, object?> entry in _config.externalxmpp)
            {
                // A missing or empty JID skips the row. The bare JID is the text before the first
                // '/', compared case-insensitively. For example, "a@x/phone" and "A@X/desk" both
                // give "a@x", so only the first is kept.
                string rawJid = entry.ContainsKey("jid") ? entry["jid"]?.ToString() ?? string.Empty : string.Empty;
                string bareJid = rawJid.Contains('/') ? rawJid.Substring(0, rawJid.IndexOf('/')) : rawJid;
                if (string.IsNullOrEmpty(bareJid))
                {
                    continue;
                }
                if (seenBareJids.Add(bareJid))
                {
                    uniqueXmppEntries.Add(entry);
                }
                else
                {
                    _log.LogInformation("HandleAutoProvisionedSettings: skipping duplicate XMPP entry jid=" + rawJid);
                }
            }

            foreach (IDictionary<string, object?> xmppDict in uniqueXmppEntries)
            {
                XmppProfile xmppProfile = new XmppProfile { Active = true, AccountEnabled = true };

                if (xmppDict.ContainsKey("jid"))
                {
                    xmppProfile.Jid = xmppDict["jid"]?.ToString() ?? string.Empty;
                }
                if (xmppDict.ContainsKey("password"))
                {
                    xmppProfile.Password = xmppDict["password"]?.ToString() ?? string.Empty;
                }
                if (xmppDict.ContainsKey("domain"))
                {
                    xmppProfile.Domain = xmppDict["domain"]?.ToString() ?? string.Empty;
                }
                if (xmppDict.ContainsKey("server"))
                {
                    xmppProfile.Server = xmppDict["server"]?.ToString() ?? string.Empty;
                }
                if (xmppDict.ContainsKey("port"))
                {
                    var portVal = xmppDict["port"];
                    // The port may arrive as an int or as a string. An unparseable value leaves
                    // the profile's default port.
                    if (portVal is int intPort)
                        xmppProfile.Port = intPort;
                    else if (int.TryParse(xmppDict["port"]?.ToString(), out int parsedPort))
                        xmppProfile.Port = parsedPort;
                }
                if (xmppDict.ContainsKey("resource"))
                {
                    xmppProfile.Resource = xmppDict["resource"]?.ToString() ?? string.Empty;
                }
                if (xmppDict.ContainsKey("usetls"))
                {
                    var val = xmppDict["usetls"];
                    // A bool is used as it is. Otherwise, any value other than "false" in any
                    // letter case, including a null value, turns the option on. For example,
                    // "FALSE" gives false and "no" gives true.
                    if (val is bool boolVal)
                        xmppProfile.UseTLS = boolVal;
                    else
                        xmppProfile.UseTLS = xmppDict["usetls"]?.ToString()?.ToLower() != "false";
                }
                if (xmppDict.ContainsKey("verifycert"))
                {
                    var val = xmppDict["verifycert"];
                    if (val is bool boolVal)
                        xmppProfile.VerifyCert = boolVal;
                    else
                        xmppProfile.VerifyCert = xmppDict["verifycert"]?.ToString()?.ToLower() != "false";
                }
                if (xmppDict.ContainsKey("priority"))
                {
                    var priorityVal = xmppDict["priority"];
                    if (priorityVal is int pInt)
                        xmppProfile.Priority = pInt;
                    else if (int.TryParse(xmppDict["priority"]?.ToString(), out int pInt2))
                        xmppProfile.Priority = pInt2;
                }
                if (xmppDict.ContainsKey("displayname"))
                {
                    xmppProfile.DisplayName = xmppDict["displayname"]?.ToString() ?? string.Empty;
                }
                if (xmppDict.ContainsKey("accountname"))
                {
                    xmppProfile.AccountName = xmppDict["accountname"]?.ToString() ?? string.Empty;
                }

                // Provisioning provides no domain — fall back to the brand config's XMPP domain.
                if (string.IsNullOrEmpty(xmppProfile.Domain) && !string.IsNullOrEmpty(_config.xmppDomain))
                {
                    xmppProfile.Domain = _config.xmppDomain;
                }
                if (string.IsNullOrEmpty(xmppProfile.Server) && !string.IsNullOrEmpty(_config.xmppDomain))
                {
                    xmppProfile.Server = _config.xmppDomain;
                }

                _log.LogInformation("HandleAutoProvisionedSettings: saving XMPP profile jid=" + xmppProfile.Jid);
                _settingsService.UpdateXmppProfile(xmppProfile);
            }

            // XMPP is forced on whenever external XMPP rows were applied, regardless of the brand
            // xmppEnabled flag.
            _config.xmppEnabled = true;
            _settingsService.UpdateConfig(_config);
            _regControl.CreateXmppConnection();
        }
    }

    /// <summary>
    /// Replaces the account set with locally supplied scloc accounts. The registration state
    /// machines are cleared first, and a new profile is built from the brand template for each row.
    /// A row with a null username or password returns, so later rows are skipped. Each saved row
    /// schedules its own success publish after 800 ms, so N rows publish N success events.
    /// </summary>
    public void HandleLocalProvisionedSettings(ProvisioningInfo[] accounts)
    {
        _log.LogInformation("HandleLocalProvisionedSettings");

        // scloc provisioning replaces the account set; existing state machines point at the now-
        // deleted profiles.
        _regControl.ClearStateMachines();

        foreach (ProvisioningInfo row in accounts)
        {
            Profile profile = new Profile(_config.brandProfile.First());

            profile.Username = row.SipUsername;
            profile.Password = row.SipPassword;

            // fix so can log in (previously reg without checking messaging, call recording and video settings)
            if (profile.Username == null || profile.Password == null)
            {
                return;
            }

            // Unlike HandleAutoProvisionedSettings, a missing value here turns the feature off.
            // These are config-wide flags, so the last row decides.
            if (row.Messaging == "Enabled")
            {
                _config.useSMS = true;
            }
            else
            {
                _config.useSMS = false;
            }

            if (row.Video == "Enabled")
            {
                _config.allowVideo = true;
            }
            else
            {
                _config.allowVideo = false;
            }

            if (row.CallRecording == "Enabled")
            {
                _config.allowRecording = true;
            }
            else
            {
                _config.allowRecording = false;
            }

            // Populate profile from ProvisioningInfo, guarding against null/empty values.
            if (!string.IsNullOrEmpty(row.Domain))
                profile.Domain = row.Domain.Trim();
            else if (!string.IsNullOrEmpty(row.Subdomain))
                profile.Domain = row.Subdomain.Trim();

            // Optional fields override the brand values only when present. Domain prefers domain
            // over subdomain, and each value is trimmed. SRTP can only raise encryption to
            // "Always"; other values keep the brand setting.
            if (!string.IsNullOrEmpty(row.AuthUsername))
                profile.Authuser = row.AuthUsername.Trim();

            if (!string.IsNullOrEmpty(row.Proxy))
                profile.Proxy = row.Proxy.Trim();

            if (row.Srtp == "Enabled")
                profile.EncryptAudio = "Always";

            if (!string.IsNullOrEmpty(row.Transport))
                profile.Transport = row.Transport.Trim();

            // Only a positive port overrides the brand profile's port.
            if (row.SipPort > 0)
                profile.SipPort = row.SipPort;

            profile.completeAor();

            _log.LogInformation("HandleLocalProvisionedSettings.. saving profile " + profile.ProfileId);
            _regControl.SaveProfiles(profile, true);

            // should have just one account and just one XMPP account
            if (_settingsService.SIPAccounts.Count == 1)
            {
                // Checked after SaveProfiles, so a single stored account is marked active and
                // saved again.
                profile.active = true;
                _settingsService.UpdateSIPAccount(profile);
            }

            // The delay lets the saved account settle before success is published. SetupConfig
            // relies on this publish when it holds back its own success event for local accounts.
            _ = Task.Run(async () =>
            {
                await Task.Delay(800);
                _log.LogInformation("HandleLocalProvisionedSettings.. ShowMainScreenNotification");
                _ea.GetEvent<SignInResultEvent>().Publish(true);
            });
        }

        return;
    }
}
