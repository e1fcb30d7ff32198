using Avalonia;
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Prism.Events;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;



namespace welvorix.business
{

    public partial class RegistrationControl : IRegistrationControl, IConcurrentMessageHandler
    {
        /// <summary>
        /// Profile IDs that have successfully connected to their XMPP server.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<int> _connectedXmppProfileIds = new();
        public IReadOnlyCollection<int> ConnectedXmppProfileIds => _connectedXmppProfileIds;

        /** Tracks profileIds that have been successfully passed to AddProfile/pjsua2. */
        private readonly System.Collections.Generic.HashSet<int> _addedPjsipProfiles = new();

        private void PresenceLog(string msg)
        {
            _nativeLogger?.LogInfo(msg);
            Console.Error.WriteLine(msg);
        }

        public Dictionary<string, string> PushIPList { get; set; }


        public SipStackState CurrentSipStackState()
        {
            return mSipStackState;
        }

        public void SetAudioService(IAudioService audioService)
        {
            _audioservice = audioService;
        }

        public int QuerySipStack(int param)
        {
            return 0;
        }

        private IBackgroundService _backgroundservice;
        private IPushService _pushservice;
        private ILookupContact _lookupContact;
        private ISettingsService _settings;
        private INetworkConnectivity _networkService;
        private ISipControl _sipcontrol;
        private IEventAggregator _ea;
        private IPhoneNumberUtils _phoneNumberUtils;
        private IAppConfiguration _appConfig;
        private INativeLogger _nativeLogger;
        private ILogger<RegistrationControl> _log;

        private Preferences _preferences;
        private Config _config = null;

        private IErrorMessageResource _errorResource;
        private bool blfInitialised = false;

        private bool mProcessingEvent = false;
        private bool mProcessingConnectionEvent = false;
        private bool mProcessingTunnelEvent = false;

        private LinkedList<RegMachineEvent> mEventQueue;
        private LinkedList<ConnectionStateEvent> mConnectionEventQueue;
        private LinkedList<TunnelStateEvent> mTunnelEventQueue;

        /// <summary>
        /// Per-profile registration/heartbeat state tracker.
        /// </summary>
        private Dictionary<int, ProfileRegState> _profileRegStates = new();

        /// <summary>
        /// Guards against concurrent registration storms. Tracks profiles currently being registered.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<int> _pendingRegistrations = new();
        // Tracks profiles waiting for RegisterRetryEvent; value is when the wait started.
        private readonly Dictionary<int, System.DateTime> _profileRegisteringSinceUtc = new();
        private readonly object _pendingRegLock = new object();

        private Dictionary<int, TunnelStateMachine.IBase> _tunnelStateMachineList = null;
        private List<welvorix.core.AccountInfo> _displaystate;



        /// <summary>
        /// Tracks the current connection phase.
        /// </summary>
        private ConnectionPhase _connectionPhase = ConnectionPhase.Idle;

        /// <summary>
        /// Set to true after the engine has been shut down because no network is available.
        /// </summary>
        private bool _engineSuspendedNoNetwork = false;

        //push Call info
        private int _pushWakeProfId;
        private string _pushWakeCallId;
        private string _pushWakePushIp;
        private string _pushWakeToken;
        private bool _pushWakeActive = false;
        private bool _pushWakeMode = false;
        /// <summary>True while a push-triggered connect flow is running.</summary>
        private bool _pushConnectPending;
        private CancellationTokenSource _foregroundWatchdogCts;






        /** Track overlay network and DSN addresses so we only notify when it changes
         */
        private Dictionary<int,String> mPreviousIPList;

        private SipStackState mSipStackState = SipStackState.SIP_STACK_SHUTDOWN;

        /** We need to track the app shutting down so we don't send a res_unpublish on 
         *  any profiles. If we are transitioning from foreground to background we do 
         *  want to send a res_unpublish.
         */
        private bool mShutDown = false;

        /** Track the mobile IP address. If the DSN goes away we need to refresh 
         *  our registration. On some devices when switching networks/APs the address
         *  remains the same but the DSN changes (also applies for foreground and background
         *  apps). When the DSN changes we send a refresh reg. On the desktop platforms 
         *  DSN's also apply to wifi changes, etc.
         */
        private string mCurrentIP;
        private string mPreviousIP;
        private String mDns1;
        private String mDns2;

        private IAudioService _audioservice;

        /// <summary>
        /// Shared boolean flag which indicates an overlay timer is already running.
        /// </summary>
        private bool mTimerRunning;

        /// <summary>
        /// Used for delayed registration attempts.
        /// </summary>
        private Dictionary<int, System.Threading.Timer> mNetworkTimerList;

        private Dictionary<int, bool> _pushcallslist;

        private List<welvorix.core.Events.ShutdownEvent> mShutdownObservers;


        private int mFailHandle;
        private int mSuccessHandle;


        /* Pinned delegate references prevent GC while native code holds function pointers. */
        private Callbacks _registerCallbacks;
        private MessageCallbacks _messageCallbacks;
        private readonly List<GCHandle> _pinnedDelegates = new();

        private XmppCallbacks _xmppCallbacks;
        private XmppConnectedCallback         _xmppConnectedDelegate;
        private XmppDisconnectedCallback      _xmppDisconnectedDelegate;
        private XmppIncomingMessageCallback   _xmppIncomingMessageDelegate;
        private XmppMessageReceiptCallback    _xmppMessageReceiptDelegate;
        private XmppChatStateCallback         _xmppChatStateDelegate;
        private XmppPresenceCallback          _xmppPresenceDelegate;
        private XmppRosterItemCallback        _xmppRosterItemDelegate;
        private XmppRosterCompleteCallback    _xmppRosterCompleteDelegate;
        private XmppGroupMessageCallback      _xmppGroupMessageDelegate;
        private XmppRoomJoinedCallback        _xmppRoomJoinedDelegate;
        private XmppRoomLeftCallback          _xmppRoomLeftDelegate;
        private XmppRoomOccupantCallback      _xmppRoomOccupantDelegate;
        private XmppRoomDiscoveredCallback    _xmppRoomDiscoveredDelegate;
        private XmppChatMarkerCallback        _xmppChatMarkerDelegate;
        private XmppMamMessageCallback        _xmppMamMessageDelegate;
        private XmppMamCompleteCallback       _xmppMamCompleteDelegate;
        private XmppUploadSlotCallback        _xmppUploadSlotDelegate;
        private XmppVcardCallback             _xmppVcardDelegate;
        private XmppSubscriptionRequestCallback      _xmppSubscriptionRequestDelegate;
        private XmppMessageReactionCallback          _xmppMessageReactionDelegate;
        private readonly ConcurrentDictionary<string, byte> _vcardRequested = new();

        private XmppFileOfferCallback         _xmppFileOfferDelegate;
        private XmppRoomCreatedCallback       _xmppRoomCreatedDelegate;
        private XmppRoomInvitationCallback    _xmppRoomInvitationDelegate;

        private bool _xmppCallbacksSet = false;

        /// <summary>Per-room occupant tracking: roomJid → occupantJid</summary>
        private readonly Dictionary<string, Dictionary<string, int>> _roomOccupants = new();
        /// <summary>Per-room invitee tracking: roomJid → inviteeJid</summary>
        private readonly Dictionary<string, Dictionary<string, int>> _roomAffiliations = new();

        private welvorix.services.interfaces.IContactsService _contactsService;

        private InteropSettings _interopSettings;

        // True once mShutDown and DestroySIPEngine have both completed.
        private volatile bool _shutdownComplete = false;

        private bool sentConnect;

        private const double MinRefreshIntervalSeconds = 30d;

        public RegistrationControl(IBackgroundService backgroundService, IPushService pushService, ILookupContact lookupContact,
            ISettingsService settings, INetworkConnectivity networkService, ISipControl sipcontrol, IEventAggregator ea,
            IPhoneNumberUtils phoneNumberUtils, IAppConfiguration appConfig, INativeLogger nativeLogger,
            IErrorMessageResource errorResource, welvorix.services.interfaces.IContactsService contactsService, ILogger<RegistrationControl> log)
        {
            _backgroundservice = backgroundService;
            _pushservice = pushService;
            _lookupContact = lookupContact;
            _settings = settings;
            _networkService = networkService;
            _sipcontrol = sipcontrol;
            _ea = ea;
            _phoneNumberUtils = phoneNumberUtils;
            _appConfig = appConfig;
            _nativeLogger = nativeLogger;
            _errorResource = errorResource;
            _contactsService = contactsService;
            _log = log;

            mEventQueue = new LinkedList<RegMachineEvent>();
            mConnectionEventQueue = new LinkedList<ConnectionStateEvent>();
            mTunnelEventQueue = new LinkedList<TunnelStateEvent>();
            _tunnelStateMachineList = new Dictionary<int, TunnelStateMachine.IBase>();
            mNetworkTimerList = new Dictionary<int, System.Threading.Timer>();
            mPreviousIPList = new Dictionary<int, String>();
            mShutdownObservers = new List<welvorix.core.Events.ShutdownEvent>();
            PushIPList = new Dictionary<string, string>();

            // Kept in fields: native code holds these function pointers for the engine's lifetime.
            _resiptimerdelegate = (ResipTimerDelegate)CreateResipTimerDelegate();
            _incomingTextCallback = (IncomingTextDelegate)CreateIncomingTextDelegate();
            _incomingNotifyCallback = (IncomingNotifyDelegate)CreateIncomingNotifyDelegate();
            _logSipMessageCallback = (LogSipMessageDelegate)CreateLogSipMessageDelegate();
            _deviceChangedCallback = (DeviceChangedDelegate)CreateDeviceChangedDelegate();
            _registerCallbacks = CreateRegisterCallbacks();
            _messageCallbacks = CreateMessageCallbacks();
            _xmppCallbacks = CreateXmppCallbacks();

            ConcurrentMessage.MessageId[] msgs = { ConcurrentMessage.MessageId.SipTimer, ConcurrentMessage.MessageId.Registration,
                ConcurrentMessage.MessageId.Tunnel, ConcurrentMessage.MessageId.Connection };
            _backgroundservice.RegisterMessageHandler(msgs, this);
            // InitNewSIPAccount publishes AddProfile for an account added at run time.
            _ea.GetEvent<AddProfile>().Subscribe(AddProfileToSMListOnUIThread);
        }





        /// <summary>
        /// Register platform and threading sensitive callbacks
        /// </summary>
        public welvorix.core.Callbacks CreateRegisterCallbacks()
        {
            return new Callbacks()
            {
                name = "registerCallbacks",
                success = RegisterSuccessCallback,
                reregister = ReRegisterCallback,
                registerretry = RegisterRetryCallback,
                fail = RegisterFailureCallback,
                removereg = RegisterRemoveCallback,
                incomingBLF = IncomingBLFNotify,
                incomingBLFError = IncomingBLFError,
                incomingPresence = IncomingPresenceNotify,
                incomingPresenceError = IncomingPresenceError,
                pushConnectSuccess = PushConnectSuccess,
                pushConnectFailure = PushConnectFailure,
                setPushProfile = SetPushProfile,
            };
        }

        public ISettingsService SettingsService { get { return _settings; } set { } }
        public IEventAggregator EventAggregator { get { return _ea; } set { } }


        public MessageCallbacks CreateMessageCallbacks()
        {
            return new MessageCallbacks()
            {
                name = "messageCallbacks",
                msgSuccess = MessageSuccess,
                msgFail = MessageFailure
            };
        }

        #region Native Callback Creation
        public Delegate CreateResipTimerDelegate()
        {
            return new ResipTimerDelegate(StartResipTimerFromNative);
        }

        public Delegate CreateIncomingTextDelegate()
        {
            return new IncomingTextDelegate(IncomingTextMessage);
        }

        public Delegate CreateIncomingNotifyDelegate()
        {
            return new IncomingNotifyDelegate(IncomingNotify);
        }

        public Delegate CreateDeviceChangedDelegate()
        {
            return new DeviceChangedDelegate(DeviceChanged);
        }

        public Delegate CreateLogSipMessageDelegate()
        {
            return new LogSipMessageDelegate(LogSipMessage);
        }

        /// <summary>
        /// Pins a native callback delegate to prevent GC while native code holds a reference.
        /// </summary>
        private void PinDelegate(Delegate d)
        {
            // The handle is Normal, not Pinned: it keeps the delegate reachable for as long as the
            // handle is held in _pinnedDelegates. Each call adds a new handle.
            if (d != null)
                _pinnedDelegates.Add(GCHandle.Alloc(d));
        }

        public DeviceChangedDelegate GetDeviceChangedDelegate()
        {
            return _deviceChangedCallback;
        }
        #endregion

        private void InitSIPVideoCodecs()
        {
            if (OperatingSystem.IsAndroid())
            {
                // On Android, codec factory setup is posted to the UI thread and runs later, not
                // before this method returns.
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    _sipcontrol.InitCodecsFactories();
                });
            }
        }

        /// <summary>
        /// Handle notification when a missed call has received and needs to be recorded
        /// </summary>
        /// <param name="info"></param>
        private void MissedCallReceived(MissedCallInfo info)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                /* reset mainwindow */
                if(Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
                {
                    /** For OSX platform the window manager has removed the native window handle. Use this instead. 
                    **/
                    nint pHwnd = desktop.MainWindow.TryGetPlatformHandle().Handle;

                    SetOverlayIcon(pHwnd, OverlayIconType.MissedCall, null);
                }
            }
        }

        /// <summary>
        /// Returns true if the event list contains the profileId
        /// </summary>
        /// <param name="profileId"></param>
        /// <returns></returns>
        public bool PushCallsListContains(int profileId)
        {
            bool ret = false;

            // Both a missing profile and a false entry return false.
            if (PushCallsList.ContainsKey(profileId))
            {
                ret = PushCallsList[profileId];
            }
            return ret;
        }

        /// <summary>
        /// Removes the event for the given profileId
        /// </summary>
        /// <param name="profileId"></param>
        public void RemoveFromPushCallsList(int profileId)
        {
            if (PushCallsList.ContainsKey(profileId))
            {
                PushCallsList.Remove(profileId);
            }
        }

        /// <summary>
        /// Removes all events for all profiles.
        /// </summary>
        public void ClearPushCallsList()
        {
            PushCallsList.Clear();
        }



        /// <summary>
        /// Must only be called once at startup. 
        /// Sets the status of all state machines to init.
        /// Sets the status of all sip profiles to init.
        /// </summary>
        public void InitStateMachines()
        {

            var cloud = _appConfig.SessionCloud();

            var profiles = Settings.SIPAccounts;

            if (cloud)
            {
                // In session cloud mode with no accounts yet, the maps are not built. Outside
                // cloud mode they are always built, even for an empty list.
                if (profiles.Count != 0)
                {
                    initProfileMaps(profiles);
                    initTunnelProfileMaps(profiles);
                }
            }
            else
            {
                initProfileMaps(profiles);
                initTunnelProfileMaps(profiles);
            }
        }



        public IBackgroundService Service
        {
            get
            {
                return _backgroundservice;
            }
        }




        public INetworkConnectivity NetworkConnectivity
        {
            get
            {
                return _networkService;
            }
        }

        public INativeLogger NativeLogger
        {
            get
            {
                return _nativeLogger;
            }
        }

        public ISettingsService Settings
        {
            get
            {
                return _settings;
            }
        }



        // Cache UI/UX preferences in a local property
        private Preferences UserPreferences
        {
            get
            {
                // The cached snapshot is used only when the settings return no preferences. Any
                // record that is found replaces it on every access.
                var profile = Settings.UserPreferences
                    ?.FirstOrDefault();

                if (profile != null)
                {
                    _preferences = profile;
                }
                return _preferences;
            }
        }

        /// <summary>
        /// Clear the cached preferences snapshot so the next UserPreferences access
        /// re-queries the database.
        /// </summary>
        public void InvalidatePreferencesCache()
        {
            _preferences = null;
        }


        /** A dictionary of profileid against a boolean which indicates incoming call status */
        public Dictionary<int, bool> PushCallsList
        {
            get
            {
                if (_pushcallslist == null)
                {
                    _pushcallslist = new Dictionary<int, bool>();
                }
                return _pushcallslist;
            }
            set
            {
                _pushcallslist = value;
            }
        }




        public List<welvorix.core.AccountInfo> DisplayState
        {
            get
            {
                if (_displaystate == null)
                {
                    _displaystate = new List<welvorix.core.AccountInfo>();
                }
                return _displaystate;
            }
            set
            {
                _displaystate = value;
            }
        }


        private Config Config
        {
            get
            {
                // The config is read once and cached. A null result is not cached, so it is
                // queried again on the next access.
                if (_config == null)
                {
                    var config = Settings.Config;
                    _config = config.FirstOrDefault();
                }
                return _config;
            }
        }




        public void AddToPushCallsList(int profileId, bool value)
        {
            if (PushCallsList.ContainsKey(profileId))
            {
                PushCallsList[profileId] = value;
                return;
            }
            PushCallsList.Add(profileId, value);
        }


        /// <summary>
        /// Save or update profile
        /// </summary>
        /// <param name="p"></param>
        public void SaveProfiles(Profile p, bool sendNotifications = true)
        {
            try
            {
                if (p != null)
                {
                    // Cloud defaults fill only fields the user left empty, and only for new
                    // accounts that are not config accounts.
                    if (!p.Config && p.NewAccount)
                    {
                        /**
                         * Applies to new accounts without any existing profile in the database
                         * Inherits domain, proxy and realm from the cloud profile.
                         */
                        var configprofile = Settings.Config?.FirstOrDefault()?.brandProfile?.FirstOrDefault();

                        if (configprofile != null)
                        {
                            if (string.IsNullOrEmpty(p.Domain) && !string.IsNullOrEmpty(configprofile.Domain))
                            {
                                p.Domain = configprofile.Domain;
                            }
                            if (string.IsNullOrEmpty(p.Proxy) && !string.IsNullOrEmpty(configprofile.Proxy))
                            {
                                p.Proxy = configprofile.Proxy;
                            }
                            if (string.IsNullOrEmpty(p.AccountName) && !string.IsNullOrEmpty(configprofile.AccountName))
                            {
                                p.AccountName = configprofile.AccountName;
                            }
                            if (!string.IsNullOrEmpty(configprofile.Transport))
                            {
                                // An empty transport or UDP counts as the default, so either one
                                // is replaced by the cloud profile's transport. Any other explicit
                                // choice is kept.
                                if (string.IsNullOrEmpty(p.Transport) || p.Transport == "UDP")
                                {
                                    p.Transport = configprofile.Transport;
                                }
                            }
                            if (!p.AccountEnabled && configprofile.AccountEnabled)
                            {
                                p.AccountEnabled = configprofile.AccountEnabled;
                            }
                        }
                    }

                    // Check if it's new account before clearing the flag
                    var isnewaccount = p.NewAccount;

                    /** ensure sipinstance is set, also update the port. Random.Shared is thread-safe for concurrent callers. */
                    if (string.IsNullOrEmpty(p.SipInstance))
                    {
                        p.SipInstance = Guid.NewGuid().ToString();
                    }

                    if (p.LocalSipPort <= 0)
                    {
                        // The result is in the range 30000 to 48999; Next's upper bound is
                        // exclusive. A value that is already positive is kept, so the port stays
                        // stable across saves.
                        p.LocalSipPort = Random.Shared.Next(30000, 49000);
                    }





                    int i = 0;
                    // The sequence numbers are rewritten from 0 in list order, so the stored codec
                    // priority always follows the order of the array.
                    foreach (var e in p.CodecsWifiArray)
                    {
                        e.SequenceNo = i++;
                    }

                    int j = 0;
                    foreach (var e in p.VideoCodecsWifiArray)
                    {
                        e.SequenceNo = j++;
                    }

                    if (p.NewAccount)
                    {
                        p.NewAccount = false; // set after setting initial setup
                    }

                    if (isnewaccount)
                    {
                        /** It's a new profile eg new account, insert in to the database and
                         * add a new sipaccount before applying a config update to the native layer.
                         */
                        _settings.UpdateSIPAccount(p);
                        InitNewSIPAccount(p);
                    }
                    else
                    {
                        /** It's an existing profile, update an existing sipaccount before applying a config update
                         * to the native layer.
                         */
                        if (sendNotifications)
                        {
                            if (p.AccountEnabled)
                            {
                                /** Give ReloadProfiles ~500ms to publish AddProfile (which creates state machines via
                                 *  InitStateMachineMaps) before sending RegInitEvent/StartTunnelRegEvent.
                                 *  Without this, re-enabling an existing account races ReloadProfiles and the
                                 *  state machine map is empty when the events arrive — so
                                 *  "AddProfileToProfileList - profileid not found" and no registration.
                                 */
                                var pCapture = p;
                                // The delay runs on the thread pool, so
                                // SendAccountEnabledNotification runs after UpdateSIPAccount and
                                // SaveProfilesEvent below have already happened. Keep the delay
                                // long enough for the state machines to exist.
                                Task.Run(async () =>
                                {
                                    await Task.Delay(500);
                                    SendAccountEnabledNotification(pCapture);
                                });
                            }
                            else
                            {
                                SendAccountDisabledNotification(p);
                            }
                        }
                        /** update an existing profile (required dependant for account enabled!) */
                        _settings.UpdateSIPAccount(p);
                    }

                    /** Callback Sipcontrol.AccountWatcher to ensure account changes trigger 
                     * component events
                     **/
                    _ea.GetEvent<SaveProfilesEvent>().Publish();
                }
            }
            catch (Exception e)
            {
                // Every exception in the save is swallowed, so a failed save gives the caller no
                // error and may leave the profile partly updated.
                _log.LogInformation(e.StackTrace);
            }

        }


        public void SendAccountEnabledNotification(Profile p)
        {
            _ea.GetEvent<LogInfoEvent>().Publish($"[Push] SendAccountEnabledNotification: ENTRY user={p?.Username} profileId={p?.ProfileId} mode={p?.PushRegistrationMode} EnableTunnel={p?.EnableTunnel}");
            // Tunnelled profiles never go through push registration. They are reset with
            // TunnelRegRetryEvent and then started.
            if (!p.EnableTunnel)
            {
                RegInitEvent ev = new RegInitEvent(p.ProfileId);
                Service.SendRegistrationEvent(ev);

                /** Mobile only code for push server. We need to notify our
                 * push server that we want it to notify us of any incoming calls
                 * to this profile. We only need to do this once, when this profile is enabled.
                 * We send an unregister event when this this profile is disabled.
                 * It's a once only event, generally. But the push server will
                 * return failure if the device has already been registered.
                 * We therefore send the push event on SendAccountEnabledNotification
                 */
                if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                {
                    // Push registration is sent only in these three modes. Any other mode,
                    // including null, skips it.
                    if (p.PushRegistrationMode == "MultipleRegistrations" || p.PushRegistrationMode == "PushSingleRegister" || p.PushRegistrationMode == "PushSynchronous")
                    {
                        // Re-registration request
                        // Android won't do a re-registration if in foreground.
                        _ea.GetEvent<LogInfoEvent>().Publish($"[Push] SendAccountEnabledNotification: CALL PushProfileRegister user={p.Username} mode={p.PushRegistrationMode} foreground=true");
                        PushProfileRegister(p, true);
                    }
                    else
                    {
                        _ea.GetEvent<LogInfoEvent>().Publish($"[Push] SendAccountEnabledNotification: SKIP push POST user={p.Username} reason=mode={p.PushRegistrationMode} (non-push mode)");
                    }
                }
            }
            else
            {
                TunnelRegRetryEvent ev = new TunnelRegRetryEvent(p.ProfileId);
                Service.SendTunnelEvent(ev);

                StartTunnelRegEvent tuev = new StartTunnelRegEvent(p.ProfileId);
                Service.SendTunnelEvent(tuev);
            }
        }


        public void SendAccountDisabledNotification(Profile p)
        {

            if (!p.EnableTunnel)
            {
                BackgroundUnregisterEvent ev = new BackgroundUnregisterEvent(p.ProfileId);
                Service.SendRegistrationEvent(ev);

                // Only MultipleRegistrations unregisters push here. The other push modes stay
                // registered with the push server when an account is disabled.
                if ((OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()) && p.PushRegistrationMode == "MultipleRegistrations")
                {
                    PushProfileUnregister(p);
                }
            }
            else
            {
                // Disabling a tunnelled profile sends the same StartTunnelRegEvent that enabling
                // does, so the tunnel state machine has to handle this event based on the
                // profile's current state.
                StartTunnelRegEvent ev = new StartTunnelRegEvent(p.ProfileId);
                Service.SendTunnelEvent(ev);
            }

        }


        /// <summary>
        /// Called when a new SIP account is inserted. Recreates the SIP engine if it was
        /// destroyed and applies the profile to the native layer.
        /// </summary>
        public void InitNewSIPAccount(Profile p)
        {
            bool wasDestroyed = false;

            // When the stack was destroyed, it has to be recreated before any profile is added.
            // Otherwise AddProfile would reach an engine that does not exist.
            if (mSipStackState == SipStackState.SIP_STACK_SHUTDOWN)
            {
                /** When in background we would have moved from RUNNING to DESTROYED and the plugin will be running.
                 * We need to reinitialise - call CreateSIPUserAgent.
                 **/
                _nativeLogger.LogInfo("InitNewSIPAccount: engine SHUTDOWN, calling CreateSIPUserAgent");
                CreateSIPUserAgent();
                wasDestroyed = true;
            }

            if (p.EnableTunnel)
            {
                AddProfileToTMList(p);
                //reset
                TunnelRegRetryEvent ev = new TunnelRegRetryEvent(p.ProfileId);
                Service.SendTunnelEvent(ev);

                // The 2s delay gives the tunnel state machine added by AddProfileToTMList time to
                // be created before the start event arrives. The lambda captures p, so later
                // changes to it are seen.
                Task.Run(async () =>
                {
                    await Task.Delay(2000);
                    // wait for state machine creation
                    StartTunnelRegEvent startEv = new StartTunnelRegEvent(p.ProfileId);

                    Service.SendTunnelEvent(startEv);
                });
            }
            else
            {
                _ea.GetEvent<AddProfile>().Publish(p);
            }

            if (wasDestroyed)
            {
                // CreateSIPUserAgent resets to SIPSTACK_CREATED.
                // Drive CreateSIPConnection on the UI thread to reach RUNNING.
                Dispatcher.UIThread.Post(() =>
                {
                    // The state is checked again on the UI thread because it may have changed
                    // between Post and the moment this runs. CreateSIPConnection is called only
                    // from CREATED.
                    if (mSipStackState == SipStackState.SIP_STACK_CREATED)
                    {
                        _nativeLogger.LogInfo("InitNewSIPAccount: driving CREATED -> RUNNING via CreateSIPConnection");
                        CreateSIPConnection();
                    }
                });
            }
        }

        //Leave jabber connection intact 
        public void DeleteSIPAccount(Profile p)
        {
           
            if (p != null)
            {
                // Push is unregistered before RemoveProfile and RemoveSIPAccount, while the
                // profile data is still available for the request.
                if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                {
                    if (p.PushRegistrationMode == "MultipleRegistrations")
                    {
                        PushProfileUnregister(p);
                    }
                }

                _sipcontrol.RemoveProfile(p.ProfileId);

                /** remove from state machine lists */
                RemoveProfileFromSMList(p.ProfileId);
                _settings.RemoveSIPAccount(p);
            }
        }

        /// <summary>
        /// Called when an existing profile has been updated. Applies the change to the native layer.
        /// </summary>
        public void ReinitSIPAccount(Profile p)
        {
            if (p == null) return;

            // Only profiles already added to the engine are re-added. A profile that is not there
            // would be added through InitNewSIPAccount when it is created.
            if (!_addedPjsipProfiles.Contains(p.ProfileId))
            {
                _nativeLogger.LogInfo($"ReinitSIPAccount: profile {p.ProfileId} not in engine, skipping");
                return;
            }

            _nativeLogger.LogInfo($"ReinitSIPAccount: re-adding profile {p.ProfileId} to apply updated settings");
            // The order is remove from the engine, then from the state machine lists, then from
            // the added set. This lets InitNewSIPAccount rebuild everything from scratch.
            _sipcontrol.RemoveProfile(p.ProfileId);
            RemoveProfileFromSMList(p.ProfileId);
            _addedPjsipProfiles.Remove(p.ProfileId);
            InitNewSIPAccount(p);
        }

        /// <summary>
        /// Sets the given account as the outgoing profile.
        /// </summary>
        public void SetActiveAccount(AccountInfo info)
        {
            SetOutgoingProfile(info.profileId);
        }

        public void SetOutgoingProfile(int p)
        {
            _sipcontrol.SetOutgoingProfile(p);
        }

        /// <summary>
        /// Send overlay icons to the mainwindow for desktop platforms.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="icon"></param>
        /// <param name="description"></param>
        public void SetOverlayIcon(IntPtr window, OverlayIconType icon, string description)
        {
            if (OperatingSystem.IsWindows())
            {
                _sipcontrol.SetOverlayIcon(window, icon, description);
            }
            else
            if (OperatingSystem.IsMacOS())
            {
                /* Forward the MissedCalls event to the MainWindow to handle */
                _ea.GetEvent<SetOverlayIcon>().Publish(icon);
            }
        }


        public void SipStackShutdown()
        {
            _log.LogInformation("SipStackShutdown completed");
            // The state is set to DESTROYED only after DestroySIPEngine returns, and observers are
            // notified after that, so they never see RUNNING on a destroyed engine.
            _sipcontrol.DestroySIPEngine();
            mSipStackState = SipStackState.SIP_STACK_SHUTDOWN;
            NotifyShutdownObservers();
        }

        public void SetShutdownState()
        {
        }

        public int VerifyTlsCert()
        {
            return 0;
        }



        private void CheckDns()
        {
            try
            {
                var preferences = UserPreferences;
                var config = Config;

                // Nameservers are taken from preferences only when custom DNS is on. An empty
                // nameserver clears the cached value.
                if (preferences.customdns)
                {
                    {
                        if (preferences.nameserver1 != "")
                        {
                            mDns1 = preferences.nameserver1;
                        }
                        else
                        {
                            mDns1 = "";
                        }
                        if (preferences.nameserver2 != "")
                        {
                            mDns2 = preferences.nameserver2;
                        }
                        else
                        {
                            mDns2 = "";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void UpdateNetworkInfo(ArrayList dnslist)
        {
            try
            {
                var preferences = UserPreferences;
                var config = Config;

                // With automatic DNS, one discovered server keeps the preference value for the
                // second slot, and none falls back to preferences for both slots.
                if (!preferences.customdns)
                {
                    if (dnslist.Count == 2)
                    {
                        mDns1 = dnslist[0]?.ToString();
                        mDns2 = dnslist[1]?.ToString();
                    }
                    else if (dnslist.Count == 1)
                    {
                        mDns1 = dnslist[0]?.ToString();

                        if (preferences.nameserver2 != "")
                        {
                            mDns2 = preferences.nameserver2;
                        }
                        else
                        {
                            mDns2 = "";
                        }
                    }
                    else
                    {
                        if (preferences.nameserver1 != "")
                        {
                            mDns1 = preferences.nameserver1;
                        }
                        else
                        {
                            mDns1 = "";
                        }
                        if (preferences.nameserver2 != "")
                        {
                            mDns2 = preferences.nameserver2;
                        }
                        else
                        {
                            mDns2 = "";
                        }
                    }

                }
                else
                {
                    if (preferences.nameserver1 != "")
                    {
                        mDns1 = preferences.nameserver1;
                    }
                    else
                    {
                        mDns1 = "";
                    }
                    if (preferences.nameserver2 != "")
                    {
                        mDns2 = preferences.nameserver2;
                    }
                    else
                    {
                        mDns2 = "";
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Sends registration events for all profiles after a short delay.
        /// </summary>
        public void StartRegInitDelayTimer(RegDelayTimerEvent ev)
        {
            Task.Run(async () =>
            { 
                // The 500ms delay runs off the calling thread. Any exception inside, including one
                // from ev.TimerCompleted, is swallowed and stops the remaining profiles from being
                // sent.
                await Task.Delay(500);
                try
                {
                    ev.TimerCompleted(Service);
                    var profiles = Settings.SIPAccounts;
                    Console.WriteLine("StartRegInitDelayTimer: sending RegInitEvent for " + profiles.Count + " profiles");
                    foreach (Profile p in profiles)
                    {
                        if (p.EnableTunnel)
                        {
                            StartTunnelRegEvent tuev = new StartTunnelRegEvent(p.ProfileId);
                            Service.SendTunnelEvent(tuev);
                        }
                        else
                        {
                            Console.WriteLine("StartRegInitDelayTimer: sending RegInitEvent for profile " + p.ProfileId);
                            RegInitEvent regev = new RegInitEvent(p.ProfileId);
                            Service.SendRegistrationEvent(regev);
                        }
                    }
                    if (!blfInitialised)
                    {
                        var busylamp = _lookupContact.BLFContacts();
                        var list = busylamp?.ToList();
                        if (list != null)
                        {
                            if (list.Count > 0)
                            {
                                foreach (var p in list)
                                {
                                    // Every BLF subscription uses the active profile, not the
                                    // profile the contact belongs to.
                                    var profile = Settings.ActiveProfile();
                                    // First() throws when a contact has no details, and the outer
                                    // catch then ends the whole BLF loop.
                                    string target = p.ContactDetails.First().Detail;
                                    if (target != null)
                                    {
                                        var blfEv = new BusyLampSubscribeEvent(profile.ProfileId, target, p.BusyLamp);
                                        Service.SendConnectionEvent(blfEv);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }




        /// <summary>
        /// Unregister all profiles
        /// </summary>
        public void UnregisterAll()
        {
            foreach (Profile p in Settings.SIPAccounts)
            {
                Unregister ev = new Unregister(p.ProfileId);
                Service.SendRegistrationEvent(ev);
            }
        }


        /// <summary>
        /// Register all profiles
        /// </summary>
        public void RegisterAll()
        {
            foreach (Profile p in Settings.SIPAccounts)
            {
                RegInitEvent ev = new RegInitEvent(p.ProfileId);
                Service.SendRegistrationEvent(ev);
            }
        }

        // Retries profiles that are not registered after 5s and again after a further 15s.
        private void StartForegroundRegistrationWatchdog()
        {
            // Cancelling the previous source stops an earlier watchdog from running alongside this
            // one; each run captures its own token, so replacing the field does not affect a loop
            // already running.
            _foregroundWatchdogCts?.Cancel();
            _foregroundWatchdogCts = new CancellationTokenSource();
            var ct = _foregroundWatchdogCts.Token;

            Task.Run(async () =>
            {
                var delays = new[] { 5000, 15000 }; // 5s, 15s
                foreach (var delay in delays)
                {
                    // Cancelling the token while this delay is pending makes Task.Delay throw
                    // OperationCanceledException, which ends the task without any retry being
                    // sent.
                    await Task.Delay(delay, ct);
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    // The watchdog gives up once the connection phase leaves Connected, so no
                    // registrations are retried while disconnected or suspended.
                    if (_connectionPhase != ConnectionPhase.Connected)
                    {
                        return;
                    }

                    bool allRegistered = true;
                    // ToList takes a snapshot so that writing to _profileRegStates inside the loop
                    // does not invalidate the enumerator.
                    foreach (var kvp in _profileRegStates.ToList())
                    {
                        if (kvp.Value != ProfileRegState.Registered)
                        {
                            allRegistered = false;
                            _nativeLogger.LogInfo($"ForegroundWatchdog: profile={kvp.Key} stuck in {kvp.Value}, retrying registration");
                            // Resetting the state to Init before sending RegInitEvent makes the
                            // profile look fresh again, so the second pass (after 5s plus 15s, 20s
                            // in all) only retries profiles that are still not Registered.
                            _profileRegStates[kvp.Key] = ProfileRegState.Init;
                            Service.SendRegistrationEvent(new RegInitEvent(kvp.Key));
                        }
                    }

                    // An empty _profileRegStates counts as all registered, so the watchdog stops
                    // after its first pass.
                    if (allRegistered)
                    {
                        _nativeLogger.LogInfo("ForegroundWatchdog: all profiles registered, watchdog done");
                        return;
                    }
                }
            }, ct);
        }

        /// <summary>
        /// Cancels the foreground registration watchdog.
        /// </summary>
        private void CancelForegroundWatchdog()
        {
            _foregroundWatchdogCts?.Cancel();
            _foregroundWatchdogCts = null;
        }


    }
}
