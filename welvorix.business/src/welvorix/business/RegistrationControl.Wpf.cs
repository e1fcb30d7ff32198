/*
 * Runs SIP account registration: it creates and starts the native SIP engine through ISipControl,
 * gives the engine delegates that call back into this object, and keeps one AccountInfo per
 * account in DisplayState. Background-service messages reach ProcessEventHandler and go into one
 * of three queues. Registration events feed per-profile registration state machines, tunnel events
 * feed per-profile tunnel state machines, and connection events feed one connection state machine;
 * each machine is passed this object. The stack state must move SHUTDOWN to CREATED
 * (CreateSIPUserAgent), then to RUNNING (CreateSIPConnection), and back to SHUTDOWN through
 * SipStackShutdown. Push-server requests build their URL from Config and Preferences and are sent
 * through IPushService.
 */
using System;
using Prism.Events;
using WelvoRix.Services.Interfaces;
using RegistrationStateMachine = WelvoRix.Business.RSM;

using Microsoft.Extensions.Logging;
using Prism.Ioc;
using WelvoRix.Core;
using static WelvoRix.Core.Events;

using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;

using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using System.IO;

namespace WelvoRix.Business;

/// <summary>
/// Serves both as the registration control and as the handler the background service calls for the
/// five message ids registered in the constructor.
/// </summary>
public class RegistrationControl : IRegistrationControl, IConcurrentMessageHandler
{
    private IBackgroundService 		_backgroundservice;     
    private IPushService 			_pushservice;
    private ILookupContact			_lookupContact;
    private ISettingsService		_settings;
	private INetworkConnectivity    _networkService;
	private ISipControl             _sipcontrol;
	private IEventAggregator _ea;
	private IPhoneNumberUtils		_phoneNumberUtils;
	private IAppConfiguration		_appConfig;
	private    INativeLogger		_nativeLogger;	
	private readonly ILogger<RegistrationControl> _log;
	private IContactsService		_contactsService;
	
	/// <summary>
	/// Read in StartRegInitDelayTimer, which sends BLF subscribe events only while it is false.
	/// </summary>
	private bool blfInitialised = false;
        
    /// <summary>
    /// Set after StartResipTimerFromNative(false) has shut the stack down; StackShutdown reports
    /// it.
    /// </summary>
    private bool mShutDown = false;
    /// <summary>
    /// The three flags are true while the matching queue is being drained. A call that arrives
    /// during a drain, such as one a state machine makes, then only queues its event, and the
    /// running loop picks it up.
    /// </summary>
    private bool mProcessingEvent = false;
    private bool mProcessingConnectionEvent = false;
    private	bool mProcessingTunnelEvent = false;   
    /// <summary>
    /// Each queue takes new events at the front and handles them from the back, so events are
    /// processed in arrival order.
    /// </summary>
    LinkedList<RegMachineEvent> mEventQueue = new LinkedList<RegMachineEvent>();
    LinkedList<ConnectionStateEvent> mConnectionEventQueue = new LinkedList<ConnectionStateEvent>();
    LinkedList<TunnelStateEvent> mTunnelEventQueue = new LinkedList<TunnelStateEvent>();    
    /// <summary>
    /// Keyed by profile id. A null value means the machine is created as StateInit on that
    /// profile's first event in ProcessEvent.
    /// </summary>
    private  Dictionary<int, RSM.IBase> _stateMachineList;
    /// <summary>
    /// Holds tunnel-enabled profiles only; an account is in this map or in _stateMachineList, not
    /// both.
    /// </summary>
    private  Dictionary<int, TunnelStateMachine.IBase> _tunnelStateMachineList;      
    private  ObservableCollection<AccountInfo> _displaystate;
    /// <summary>
    /// The single connection state machine, created idle on the first connection event if
    /// initConnectionStateMachine has not run.
    /// </summary>
    private  ConnectionState.IBase _currentConnectionState = null;
    private  Dictionary<int, string> mPreviousIPList;
    
    /// <summary>
    /// Compared against in CreateSIPConnection, Register and StopConnection, so calls made in the
    /// wrong stack state return early.
    /// </summary>
    private  SipStackState mSipStackState = SipStackState.SIP_STACK_SHUTDOWN;
    private  Preferences		_preferences;
    private  Config				_config;
    private string mCurrentIP;
    private string mPreviousIP;
    /// <summary>
    /// Replaced by the preference nameservers in CheckDns when custom DNS is on; an empty
    /// preference sets the field to "".
    /// </summary>
    private string mDns1 = "8.8.8.8";
    private string mDns2 = "8.8.4.4";
    /// <summary>
    /// A resolvedpush value equal to this means no resolved host, so PrepProfile uses the
    /// configured pushserverIP.
    /// </summary>
    public static string PUSHAUTO = "auto";
    private IAudioService _audioservice;
    /// <summary>
    /// Makes StartResipTimerFromNative idempotent: a repeated start or stop request does nothing.
    /// </summary>
    private bool mTimerRunning = false;
    private Dictionary<int, System.Threading.Timer> mNetworkTimerList;
    private IErrorMessageResource _errorResource;
           
    /// <summary>
    /// Per-profile push-call flag, read by DetermineRegistration and the push unregister methods.
    /// </summary>
    private Dictionary<int, bool> _pushcallslist;

    /// <summary>
    /// Keeps the services, creates the engine callbacks (kept in fields: native code holds them
    /// for the engine's lifetime), the stored accounts' registration state machines and display
    /// entries, and takes the queue messages ProcessEventHandler handles.
    /// </summary>
    public RegistrationControl(IBackgroundService backgroundService, IPushService pushService, ILookupContact lookupContact,
        ISettingsService settings, INetworkConnectivity networkService, ISipControl sipcontrol, IEventAggregator ea,
        IPhoneNumberUtils phoneNumberUtils, IAppConfiguration appConfig, INativeLogger nativeLogger,
        IErrorMessageResource errorResource, IContactsService contactsService, ILogger<RegistrationControl> log)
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

        _stateMachineList = new Dictionary<int, RSM.IBase>();
        _tunnelStateMachineList = new Dictionary<int, TunnelStateMachine.IBase>();
        mNetworkTimerList = new Dictionary<int, System.Threading.Timer>();
        mPreviousIPList = new Dictionary<int, string>();

        _resiptimerdelegate = (ResipTimerDelegate)CreateResipTimerDelegate();
        _incomingTextCallback = (IncomingTextDelegate)CreateIncomingTextDelegate();
        _incomingNotifyCallback = (IncomingNotifyDelegate)CreateIncomingNotifyDelegate();
        _logSipMessageCallback = (LogSipMessageDelegate)CreateLogSipMessageDelegate();
        _deviceChangedCallback = (DeviceChangedDelegate)CreateDeviceChangedDelegate();
        _registerCallbacks = CreateRegisterCallbacks();
        _messageCallbacks = CreateMessageCallbacks();
        // InitStateMachines runs before the handler is registered, so the maps exist before any
        // queued message can arrive.
        InitStateMachines();

        // Registration and Control messages both go to the registration queue in
        // ProcessEventHandler.
        ConcurrentMessage.MessageId[] msgs = { ConcurrentMessage.MessageId.SipTimer, ConcurrentMessage.MessageId.Registration,
            ConcurrentMessage.MessageId.Connection, ConcurrentMessage.MessageId.Tunnel, ConcurrentMessage.MessageId.Control };
        _backgroundservice.RegisterMessageHandler(msgs, this);
        // Subscribed with the default publisher-thread option, so the outgoing profile is set on
        // the publishing thread.
        _ea.GetEvent<DefaultProfileEvent>().Subscribe(info => SetDefaultProfile(info.profileId));
        // InitNewSIPAccount publishes AddProfile for an account added at run time; its display
        // entry is bound, so it is added on the UI thread.
        _ea.GetEvent<WelvoRix.Core.AddProfile>().Subscribe(AddProfileToSMList, ThreadOption.UIThread);
    }

    public SipStackState CurrentSipStackState()
    {
        return mSipStackState;
    }
    
    public void SetAudioService(IAudioService audioService)
    {
        _audioservice = audioService;
    }

    public  int  QuerySipStack(int param)
    {
    	return 0;
    }

    /// <summary>
    /// Created on first read; assigning null makes the next read create a new, empty dictionary.
    /// </summary>
    public Dictionary<int, bool> PushCallsList 
    {
        get {
            if(_pushcallslist == null)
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
    
    /// <summary>
    /// Created on first read; assigning null makes the next read create a new, empty collection,
    /// which drops all account entries.
    /// </summary>
    public ObservableCollection<AccountInfo> DisplayState 
    {
        get {
            if(_displaystate == null)
            {
                    _displaystate = new ObservableCollection<AccountInfo>();
            }
            return _displaystate;
        }           
        set
        {           
            _displaystate = value;
        }
    }

    /// <summary>
    /// Looks up each callback by name on IRegistrationControl and binds it to this instance.
    /// Because throwOnBindFailure is false, a signature that does not match the delegate type gives
    /// a null field, not an exception. Any exception is logged, and a Callbacks with none of its
    /// delegates set is returned.
    /// </summary>
    public Callbacks CreateRegisterCallbacks()
    {
        try
		{    
			var successMethodInfo = typeof(IRegistrationControl).GetMethod("RegisterSuccessCallback");
			Delegate successdele = Delegate.CreateDelegate(typeof(RegisterCallback), this, successMethodInfo, false);
				
			var regresuccessMethodInfo = typeof(IRegistrationControl).GetMethod("ReRegisterCallback");
			Delegate regresuccessdele = Delegate.CreateDelegate(typeof(RegisterCallback), this, regresuccessMethodInfo, false);

			var regretrysuccessMethodInfo = typeof(IRegistrationControl).GetMethod("RegisterRetryCallback");
			Delegate regretrysuccessdele = Delegate.CreateDelegate(typeof(RegisterCallback), this, regretrysuccessMethodInfo, false);
					
			var failureMethodInfo = typeof(IRegistrationControl).GetMethod("RegisterFailureCallback");
			Delegate failuredele = Delegate.CreateDelegate(typeof(RegisterCallback), this, failureMethodInfo, false);
			
			var removeMethodInfo = typeof(IRegistrationControl).GetMethod("RegisterRemoveCallback");
			Delegate removedele = Delegate.CreateDelegate(typeof(RegisterCallback), this, removeMethodInfo, false);
			
			var incomingBLFMethodInfo = typeof(IRegistrationControl).GetMethod("IncomingBLFNotify");
			Delegate incomingBLFdele = Delegate.CreateDelegate(typeof(IncomingBLFDelegate), this, incomingBLFMethodInfo, false);
			
			var incomingBLFMErrorMethodInfo = typeof(IRegistrationControl).GetMethod("IncomingBLFError");
			Delegate incomingBLFErrordele = Delegate.CreateDelegate(typeof(IncomingBLFError), this, incomingBLFMErrorMethodInfo, false);

			var setPushProfileMethodInfo = typeof(IRegistrationControl).GetMethod("SetPushProfile");
			Delegate setPushProfiledele = Delegate.CreateDelegate(typeof(SetPushProfile), this, setPushProfileMethodInfo, false);
				
			Callbacks cb = new Callbacks()
			{
				name = "registerCallbacks",
				success =(RegisterCallback)successdele,
				reregister = (RegisterCallback)regresuccessdele,
				registerretry = (RegisterCallback)regretrysuccessdele,
				fail = (RegisterCallback)failuredele,
				removereg = (RegisterCallback)removedele,
				incomingBLF = (IncomingBLFDelegate)incomingBLFdele,
				incomingBLFError = (IncomingBLFError)incomingBLFErrordele,
				setPushProfile = (SetPushProfile)setPushProfiledele
			};
			return cb;
		}
	    catch (Exception e)
		{
			_log.LogError(e.StackTrace);
		}
		return new Callbacks();
    }

	/// <summary>
	/// The setter discards its value; the settings service stays the one passed to the constructor.
	/// </summary>
	public ISettingsService SettingsService 
	{
		get
		{
			return _settings;
		}	
		set
		{
		}
	}

	public IEventAggregator EventAggregator 
	{
		get
		{
			return _ea;
		}	
		set
		{
		}
	} 
	            
    /// <summary>
    /// Each read re-reads the first stored Config, so callers see current settings; _config only
    /// keeps the last value read.
    /// </summary>
    private Config Config {
        get {
            _config = Settings.Config.FirstOrDefault();
            return _config;
        }
    }
    /// <summary>
    /// Filled by CreateSIPUserAgent from InitialiseSettings and passed to CreateSIPEngine.
    /// </summary>
    private InteropSettings _interopSettings;
    
    /// <summary>
    /// Binds MessageSuccess and MessageFailure the same way as CreateRegisterCallbacks; on an
    /// exception it returns a MessageCallbacks with no delegates.
    /// </summary>
    public MessageCallbacks CreateMessageCallbacks()
    {
        try
		{    
			var messageSuccessMethodInfo = typeof(IRegistrationControl).GetMethod("MessageSuccess");
			Delegate messageSuccessdele = Delegate.CreateDelegate(typeof(MessageCallback), this, messageSuccessMethodInfo, false);
							
			var messageFailureMethodInfo = typeof(IRegistrationControl).GetMethod("MessageFailure");
			Delegate messageFailuredele = Delegate.CreateDelegate(typeof(MessageCallback), this, messageFailureMethodInfo, false);

			MessageCallbacks mcb = new MessageCallbacks()
			{
				name = "messageCallbacks",
				msgSuccess = (MessageCallback)messageSuccessdele,
				msgFail = (MessageCallback)messageFailuredele,
			};
			return mcb;
		}
	    catch (Exception e)
		{
			_log.LogError(e.StackTrace);
		}
		return new MessageCallbacks();
    } 
    
    /// <summary>
    /// Each of these factories binds one IRegistrationControl method to this instance. The
    /// constructor keeps the result in a field that is later handed to the engine.
    /// </summary>
    public Delegate CreateResipTimerDelegate()
	{
		var notifyMethodInfo = typeof(IRegistrationControl).GetMethod("StartResipTimerFromNative");
		Delegate dele = Delegate.CreateDelegate(typeof(ResipTimerDelegate), this, notifyMethodInfo, false);
		return dele;
	}
	
	public Delegate CreateIncomingTextDelegate()
	{
		var notifyMethodInfo = typeof(IRegistrationControl).GetMethod("IncomingTextMessage");
		Delegate dele = Delegate.CreateDelegate(typeof(IncomingTextDelegate), this, notifyMethodInfo, false);
		return dele;
	}
	
	public Delegate CreateIncomingNotifyDelegate()
	{
		var notifyMethodInfo = typeof(IRegistrationControl).GetMethod("IncomingNotify");
		Delegate dele = Delegate.CreateDelegate(typeof(IncomingNotifyDelegate), this, notifyMethodInfo, false);
		return dele;
	}
	
	public Delegate CreateDeviceChangedDelegate()
	{
		var notifyMethodInfo = typeof(IRegistrationControl).GetMethod("DeviceChanged");
		Delegate dele = Delegate.CreateDelegate(typeof(DeviceChangedDelegate), this, notifyMethodInfo, false);
		return dele;
	}

	public Delegate CreateLogSipMessageDelegate()
	{
		var notifyMethodInfo = typeof(IRegistrationControl).GetMethod("LogSipMessage");
		Delegate dele = Delegate.CreateDelegate(typeof(LogSipMessageDelegate), this, notifyMethodInfo, false);
		return dele;
	}
	
    private Callbacks _registerCallbacks;
    private MessageCallbacks _messageCallbacks;
    private ResipTimerDelegate _resiptimerdelegate;
    private IncomingTextDelegate _incomingTextCallback;
    private IncomingNotifyDelegate _incomingNotifyCallback;

    LogSipMessageDelegate _logSipMessageCallback;

    private DeviceChangedDelegate _deviceChangedCallback;
    
    /// <summary>
    /// Returns the same instance that CreateMediaDeviceModule passes to the engine.
    /// </summary>
    public DeviceChangedDelegate GetDeviceChangedDelegate()
    {
    	return _deviceChangedCallback;
    }

    private  void InitSIPVideoCodecs()
    {
    	if(OperatingSystem.IsAndroid())
	    {
			Dispatcher.UIThread.Post(() =>
			{ 
				_sipcontrol.InitCodecsFactories();
			});
		}
        
    }
    private void MissedCallReceived(MissedCallInfo info)
    {
        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
	    {
			if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
			{
				var window = desktop.MainWindow;
				var handle = window.TryGetPlatformHandle();
				var window_id = handle.Handle;
					SetOverlayIcon(window_id,OverlayIconType.kOIT_Missedcalls,null);
			}
		}
    }
    
    /// <summary>
    /// Returns the stored flag, not whether the key exists: a profile stored with false and a
    /// profile that is absent both give false.
    /// </summary>
    public bool PushCallsListContains(int profileId)
    {
        bool value = false;
    	if(PushCallsList.ContainsKey(profileId))
        {
            value = PushCallsList[profileId]; 
        }
        return value;
    }
    
    /// <summary>
    /// Inserts the flag or overwrites it, so a repeated call for a profile keeps only the last
    /// value.
    /// </summary>
    public void AddToPushCallsList(int profileId, bool value)
    {
        if(PushCallsList.ContainsKey(profileId))
        {
            PushCallsList[profileId] = value;
        }
        else
        {
            PushCallsList.Add(profileId, value);
        }
    }
    public void RemoveFromPushCallsList(int profileId)
    {
        if(PushCallsList.ContainsKey(profileId))
        {
            PushCallsList.Remove(profileId);
        }
    }
    public void ClearPushCallsList()
    {
        PushCallsList.Clear();
    }
    /// <summary>
    /// In session-cloud mode an empty account list skips both map builds, so the maps and
    /// Settings.PushProfileList are left untouched. Otherwise both builds run even for an empty
    /// list, which clears the registration map and PushProfileList.
    /// </summary>
    public void InitStateMachines()
    {
        
        bool cloud = _appConfig.SessionCloud();
        
       	var accounts = Settings.SIPAccounts;
       	if(cloud)
		{
			if(accounts.Count > 0)
			{
		    	// initProfileMaps takes accounts without a tunnel and initTunnelProfileMaps takes
		    	// tunnel accounts, so each account gets exactly one kind of machine.
		    	initProfileMaps(accounts);   
    	    	initTunnelProfileMaps(accounts);
    	    }
	    }
	    else
		{
	    	initProfileMaps(accounts);   
    	    initTunnelProfileMaps(accounts);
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
	
    public ISettingsService Settings
    {
        get
        {
            return _settings;
        }
    }

    private Preferences UserPreferences
    {
        get
        {
            _preferences = Settings.UserPreferences.FirstOrDefault();
            return _preferences;
        }
    }

    /// <summary>
    /// Adds one stored profile to the engine and returns the engine's result. Any exception,
    /// including one from a profile id that is not found, is logged and gives false. Changes to the
    /// outbound fields are made on the profile object and are not saved here.
    /// </summary>
    public bool PrepProfile(int profileId)
	{
		try
		{
			Preferences prefs = UserPreferences;
			
			Config c = Config;
			
			Profile p = Settings.GetProfile(profileId);
			
			
			// Only tunnel accounts with private push and a push server set are redirected.
			// Example: resolvedpush "auto" and pushserverIP "h" give OutboundDomain "h:6000" with
			// TUNNEL transport; resolvedpush "r" gives "r:6000".
			if(p?.EnableTunnel == true)
			{
				if(c.privatePush && c.pushserverIP != "")
				{
					if(prefs.resolvedpush != null && prefs.resolvedpush != "" && prefs.resolvedpush != PUSHAUTO)
					{
						p.OutboundDomain = $"{prefs.resolvedpush}:6000";
						p.OutboundEnabled = true;
						p.OutboundTransport = "TUNNEL";
					}
					else
					{
						p.OutboundDomain = $"{c.pushserverIP}:6000";
						p.OutboundEnabled = true;
						p.OutboundTransport = "TUNNEL";
					}
				}				
			}			
			
			p.completeAor();
			var interopProfile = InteropUtility.ConverttoInteropProfile(p);
			return _sipcontrol.AddProfile(interopProfile);
		}
		catch(Exception e)
		{
			_log.LogInformation(e.StackTrace);
			return false;
		}
	}

	/// <summary>
	/// Needs SIP_STACK_CREATED, so it must follow a successful CreateSIPUserAgent. Every account is
	/// added to the engine first. The first profile that fails publishes an error and returns false
	/// without starting, and profiles already added stay in the engine. A successful
	/// StartConnection moves the stack to RUNNING.
	/// </summary>
	public bool CreateSIPConnection()
	{
		try
		{
			if (mSipStackState != SipStackState.SIP_STACK_CREATED)
				return false;
			
			var accounts = Settings.SIPAccounts;
			_log.LogInformation(" profiles count " + accounts?.Count.ToString());
	        
	    	foreach(var p in accounts)
	    	{
		
				// An account without an instance id gets a random number in 0 to 999999998, stored
				// as decimal text.
				if(p.RInstance == null || p.RInstance == "")
                {
                    Random random = new Random();
                    int randomNumber = random.Next( 999999999 );
                    p.RInstance = Convert.ToString(randomNumber);
                }
				string _ = p.AccountName;
				if ( !PrepProfile( p.ProfileId ) )
				{	    
					string msg = _errorResource.GetString("SIPAccountError");
					_ea.GetEvent<ShowBasicErrorMessageEvent>().Publish(msg);
					return false;
		    	}
		    }
		    bool success = false;
			if (mSipStackState == SipStackState.SIP_STACK_CREATED)
			{
				 _log.LogInformation(" starting the the connection ");
	            // Refreshes mDns1/mDns2 from preferences before the connection starts.
	            CheckDns();
			
				// A null timer delegate from a failed bind skips StartConnection, and the method
				// returns false.
				if(_resiptimerdelegate != null)
				{
					if(_sipcontrol.StartConnection(_resiptimerdelegate, _registerCallbacks, _incomingTextCallback, _messageCallbacks, _incomingNotifyCallback))
	    			{
						mSipStackState = SipStackState.SIP_STACK_RUNNING;
						success = true;
					}	
				}	
			}
			else
			{
				 _log.LogInformation("Not starting as SIP stack already started ");
			
			}	
			return success;
		}
			catch (Exception e)
		{
			_log.LogError(e.StackTrace);
			return false;
		}
	}

	/// <summary>
	/// Builds engine settings from the first Preferences and Config. Port 5060 and default profile
	/// 1 are fixed here.
	/// </summary>
	public InteropSettings InitialiseSettings()
    {
    	Preferences prefs = UserPreferences;
		
		Config config = Config;
		
        var	instSettings = new InteropSettings();

        instSettings.dns1 =  prefs.nameserver1;
        instSettings.dns2 = prefs.nameserver2;
        instSettings.enableSipLog = prefs.siplog;
        instSettings.forwardNumber = "";
        instSettings.remoteip = "";
        instSettings.useragent = config.accountName;
        instSettings.sipport = 5060;

        // Maps Low, Medium, HD720 and HD1080 to 0 to 3. Any other string leaves videoQuality
        // unassigned.
        if(prefs.videoQuality == "Low")
        {
            instSettings.videoQuality = 0;
        }
        else  if(prefs.videoQuality == "Medium")
        {
            instSettings.videoQuality = 1;
        }
        else  if(prefs.videoQuality == "HD720")
        {
            instSettings.videoQuality = 2;
        }
        else  if(prefs.videoQuality == "HD1080")
        {
            instSettings.videoQuality = 3;
        }

        instSettings.defaultProfile	= 1;
        instSettings.videoEnable = config.allowVideo;

        return instSettings;
    }

	/// <summary>
	/// A failure is only logged; CreateSIPUserAgent continues whatever this returns.
	/// </summary>
	public bool CreateMediaDeviceModule()
	{
		bool success = _sipcontrol.CreateMediaDeviceModule(_deviceChangedCallback);
		if(!success)
			_log.LogInformation("Failed create media device module");
		return success;
	}
	
	/// <summary>
	/// The first step of stack start-up. Success sets CREATED and publishes SipStackStarted; an
	/// engine failure sets SHUTDOWN. Any exception returns false and leaves mSipStackState
	/// unchanged.
	/// </summary>
	public bool CreateSIPUserAgent()
	{
		try
		{
			Config config = Config;
			// Reading accountName makes a missing Config throw here, before the settings or the
			// engine are touched.
			string _ = config.accountName;

			_interopSettings = InitialiseSettings();
			CreateMediaDeviceModule();

			if(!_sipcontrol.CreateSIPEngine(_interopSettings, _logSipMessageCallback))
			{
				mSipStackState = SipStackState.SIP_STACK_SHUTDOWN;
				return false;	
			}	
			mSipStackState = SipStackState.SIP_STACK_CREATED;
			_ea.GetEvent<SipStackStarted>().Publish();
			
			return true;
		}
		    catch (Exception)
		{
			return false;
		}
	}
    /// <summary>
    /// Destroys the engine without changing mSipStackState or notifying observers, unlike
    /// SipStackShutdown.
    /// </summary>
    public void DestroyUserAgent()
    {
    
    	_sipcontrol.DestroySIPEngine();
    }

    /// <summary>
    /// The default (active) account becomes the engine's outgoing profile, as SetActiveAccount
    /// does; DefaultProfileEvent brings it here.
    /// </summary>
    public void SetDefaultProfile(int profile)
    {
    	SetOutgoingProfile(profile);
    }
        
    public void CheckTunnelRegistered(int p)
    {
        Preferences prefs = UserPreferences;

		Config c = Config;	

        if(c.privatePush && c.pushserverIP != "" )
		{
			if(prefs.resolvedpush != null && prefs.resolvedpush != "" && prefs.resolvedpush != PUSHAUTO)
			{
				string addr = "https://" + prefs.resolvedpush;
			}
			else
			{
				
				string addr = "https://" + c.pushserverIP;
			}
		}
    }

    public  FileInfo getLogStorageDir(string name)
    {
    	return null;
    }

    /// <summary>
    /// Called by the engine through the timer delegate. Start begins the background SIP timer once.
    /// Stop ends the timer and then shuts down the whole stack: the engine is destroyed, the state
    /// becomes SHUTDOWN and observers are notified. A stop without an earlier start does nothing.
    /// </summary>
    public  void StartResipTimerFromNative(bool start)   
    {
        if(start)
        {
            if(!mTimerRunning)
            {
                _log.LogInformation("start resip timer ");
                _backgroundservice.StartResipTimer();
                mTimerRunning = true;
                
            }
        }
        else
        {
            if(mTimerRunning)
            {
                _log.LogInformation("connection stopped so stop resip timer ");
                _backgroundservice.StopResipTimer();
                mTimerRunning = false;

                SipStackShutdown();
                mShutDown = true;
            }
        }
    }

    /// <summary>
    /// Returns false when no account has this id or the stack is not RUNNING; otherwise it returns
    /// the engine's result.
    /// </summary>
    public bool Register(int profile)
	{
		foreach(var p in Settings.SIPAccounts)
		{
			if(p.ProfileId == profile)
			{
				_log.LogInformation(" Register called " + p.ProfileId);

				if (mSipStackState != SipStackState.SIP_STACK_RUNNING)
					return false;

				// The CSeq is seeded randomly only when it is 0, and then every call adds 1000.
				// Example: a seed of 5 gives 1005, and the next call gives 2005.
				if(p.registerCseq == 0)
					p.registerCseq = new Random().Next(999999999);

				p.registerCseq += 1000;

				// A missing Call-ID becomes a new GUID in "N" form: 32 hex digits with no hyphens.
				if(p.RegCallId == null || p.RegCallId == "")
					p.RegCallId = Guid.NewGuid().ToString("N");
				
				// sendNotifications is false, so saving the new CSeq and Call-ID does not send the
				// enable or disable events again.
				SaveProfiles(p, false);
				
				p.completeAor();
				var interopProfile = InteropUtility.ConverttoInteropProfile(p);
				return _sipcontrol.RegisterProfile(interopProfile);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Goes straight to the engine, with no check of the stack state or the account.
	/// </summary>
	public void Unregister(int profile)
	{
		_log.LogInformation(" Unregister called " + profile);
		
		_sipcontrol.UnregisterProfile(profile);
	}

	/// <summary>
	/// pPushSingle is true only when the account has PushSingleRegister and the incoming-calls mode
	/// is "Push". An unknown profile id passes false.
	/// </summary>
	public void AppTerminateRegister(int profile)
	{
		_log.LogInformation(" AppTerminateRegister called " + profile);
		
		var pPushSingle = false;
		
		var p = Settings.GetProfile(profile);
		if(p != null)
		{
			if(p.PushSingleRegister && UserPreferences.incomingCallsMode == "Push")
			{
				pPushSingle = true;
			}
		}
		
		_sipcontrol.UnregisterTerminateProfile(profile, pPushSingle);
	}
	
    /// <summary>
    /// After 500 ms on a thread-pool task, marks the timer event complete and queues a DummyEvent.
    /// The new event starts another pass over the connection queue, which removes the now-complete
    /// timer event from the back.
    /// </summary>
    public void StartShutdownTimer(TimerEvent ev)
    {
        _ = Task.Run(async () => {
                await Task.Delay(500);
        
                _log.LogInformation("Shutdown timer timed out");
        
                ev.MarkComplete(true);
                
                var dev = new DummyEvent();
                
                Service.SendConnectionEvent(dev);

        });
    
    }
    
	/// <summary>
	/// Queues unregister events for every account on the registration queue. It then queues
	/// TimerEvent, push-profile registrations for accounts not in MultipleRegistrations mode,
	/// ShutdownEvent and AppExit on the connection queue. The connection queue handles events
	/// oldest first, so ShutdownEvent and AppExit run only after the earlier events have left it.
	/// </summary>
	public void StartControlledShutdown()
	{
		_log.LogInformation("Unregistering all accounts");

		foreach(var p in Settings.SIPAccounts)
		{
			BackgroundUnregisterEvent unregEv = new BackgroundUnregisterEvent(p.ProfileId);
			Service.SendRegistrationEvent(unregEv);
		}


		_log.LogInformation("Sending Timer event before shutdown");
        
        TimerEvent ev = new TimerEvent();
        
        Service.SendConnectionEvent(ev);
        
        foreach(var p in _settings.SIPAccounts )
        {
        	if(p.PushRegistrationMode != "MultipleRegistrations")
			{
				
				PushProfileRegisterEvent pushEv = new PushProfileRegisterEvent(p);
				Service.SendConnectionEvent(pushEv);
			}
        
        }

		_log.LogInformation("Sending Shutdown event");
        
        ShutdownEvent ev2 = new ShutdownEvent();
        
        Service.SendConnectionEvent(ev2);


		_log.LogInformation("Sending App Exit event");
	
        AppExit e = new AppExit();
        
        Service.SendConnectionEvent(e);
	}
	
	public void SendExitEvent()
	{
		 _ea.GetEvent<ReadyExitApplication>().Publish();	
	}

	/// <summary>
	/// After 20 s, if PushExpiryEvent.Expired is still false and the app is in the background on
	/// Android or iOS, clears the push-call flags and moves call control to push. ICallControl is
	/// resolved from the container when the delay ends.
	/// </summary>
	public void StartPushExpiryTimer(PushExpiryEvent ev)
	{
		  _ = Task.Run(async () => {
                await Task.Delay(20000);
                
				if(PushExpiryEvent.Expired == false)
				{
					var callcontrol = Prism.Ioc.ContainerLocator.Container.Resolve<ICallControl>();
                
                	if(OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
					{
						if(callcontrol.GetInBackground())
						{
							ClearPushCallsList();
							callcontrol.MoveToPush();
						}
					}
				}
        });
    
    }
    
	/// <summary>
	/// Works like StartPushExpiryTimer with a 10 s delay, checks TextMessageEvent.Expired, and
	/// leaves the push-call flags alone.
	/// </summary>
	public void StartMessageExpiryTimer()
	{
		  _ = Task.Run(async () => {
                await Task.Delay(10000);
                
				if(TextMessageEvent.Expired == false)
				{
					var callcontrol = Prism.Ioc.ContainerLocator.Container.Resolve<ICallControl>();
                
                	if(OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
					{
						if(callcontrol.GetInBackground())
						{
							callcontrol.MoveToPush();
						}
					}
				}
        });
    
    }
	
	/// <summary>
	/// An async void method: callers cannot await it, and it returns at the first awaited request.
	/// Accounts are registered one at a time. An exception stops the accounts not yet sent and is
	/// logged.
	/// </summary>
	public async void PushRegister()
	{
		try
		{
			Preferences prefs = UserPreferences;
		    Config p = Config;
			string url;
			
			if(p.privatePush && p.pushserverIP != null && p.pushserverIP != "")
			{
				url = "https://" + p.pushserverIP + "/parse/functions/AddPushProfile";
			}
			else
			{
				url = "https://" + prefs.resolvedpush + "/parse/functions/AddPushProfile";
			}
			
			
			_log.LogInformation("PushRegister " + url);
			_ea.GetEvent<LogInfoEvent>().Publish("PushRegister " + url);

			var ourcollection = Settings.SIPAccounts;
			
			foreach(var x in ourcollection)
			{
				// Only accounts with incoming calls that are enabled are registered, and only in
				// "Push" incoming-calls mode.
				if(prefs.incomingCallsMode == "Push" && x.IncomingCalls && x.AccountEnabled)
				{
					await _pushservice.RegisterPushAccount(url, x);
				}
			}
		}
		catch (Exception e)
		{
			_log.LogInformation(e.StackTrace);
		}
	}
		
	/// <summary>
	/// The single-profile form of PushRegister, with the same URL choice and the same conditions.
	/// </summary>
	public async void PushProfileRegister(Profile p)
	{
		try
		{
			Preferences prefs = UserPreferences;
		    Config c = Config;

			
			string url;
			if(c.privatePush && c.pushserverIP != null && c.pushserverIP != "")
			{
				url = "https://" + c.pushserverIP + "/parse/functions/AddPushProfile";
			}
			else
			{
				url = "https://" + prefs.resolvedpush + "/parse/functions/AddPushProfile";	
			}
			_log.LogInformation("PushRegister " + url);						
			_ea.GetEvent<LogInfoEvent>().Publish("PushProfileRegister " + url);
			
			if(prefs.incomingCallsMode == "Push" && p.IncomingCalls && p.AccountEnabled)
			{
				await _pushservice.RegisterPushAccount(url, p);
			}
		}
		catch (Exception e)
		{
			_log.LogInformation(e.StackTrace);
		}
	}
	
	
	public void DeletePushProfile(int p)
	{
		ArrayList dnsServers = new ArrayList();
		
		string url;
		
		Preferences prefs = UserPreferences;
		
		Config c = Config;

		if(c.privatePush && c.pushserverIP != null && c.pushserverIP != "")
		{
			url = "https://" + c.pushserverIP + "/parse/functions/DeleteProfile";
		}
		else
		{
			url = "https://" + prefs.resolvedpush + "/parse/functions/DeleteProfile";
		}		
		_ea.GetEvent<LogInfoEvent>().Publish("DeletePushProfile " + url);
	}
	
	public void ResolvePushServer()
	{
		try
		{
			string url;
			
			Preferences prefs = UserPreferences;
			
			Config c = Config;
			
			try
			{	
				if(c.privatePush && c.pushserverIP != null && c.pushserverIP != "")
				{
					url = "https://" + c.pushserverIP + "/parse/functions/ResolvedPush";	
				}
				else
				{
					url = "https://" + prefs.resolvedpush + "/parse/functions/ResolvedPush";
				}
				_ea.GetEvent<LogInfoEvent>().Publish("ResolvePushServer " + url);
		    }	
				catch (Exception )
			{
			}
		}	
			catch (Exception )
		{
		}
		
	}
	
	
	/// <summary>
	/// Collects the ids of accounts in Push mode that take incoming calls and removes them from the
	/// push server in one request, whatever their enabled state. No request is sent when the list
	/// is empty; failures are swallowed.
	/// </summary>
	public async void SyncPushProfiles()
	{
		try
		{
			List<int> unregIds = new List<int>();

			Preferences prefs = UserPreferences;
		    Config c = Config;
		    string url;
			
			if(c.privatePush && c.pushserverIP != null && c.pushserverIP != "")
			{
				url = "https://" + c.pushserverIP + "/parse/functions/SyncProfiles";
			}
			else
			{
				url = "https://" + prefs.resolvedpush + "/parse/functions/SyncProfiles";
			}				
			_ea.GetEvent<LogInfoEvent>().Publish("SyncPushProfiles " + url);
			
			foreach(var p in Settings.SIPAccounts)
			{
				if(prefs.incomingCallsMode == "Push" && p.IncomingCalls)
				{
					bool push=false;
					if(PushCallsListContains(p.ProfileId))
                    {
                        push = PushCallsList[p.ProfileId];
                    }
				
					// An account stays registered only when it blocks registration during push
					// calls and its push-call flag is set. Example: block true and flag true keeps
					// it; either false adds it to the list.
					if(!p.blockregpushcall || !push)
					{
						unregIds.Add(p.ProfileId);
					}	
				}	
			}
			if(unregIds.Count > 0)
			{
				await _pushservice.UnregisterPushAccount(url, unregIds);
			}
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Like SyncPushProfiles, but only for enabled accounts in "PushSynchronous" mode, and through
	/// the UnregisterAllProfiles endpoint.
	/// </summary>
	public async void PushUnregister()
	{
		try
		{
			
			List<int> unregIds = new List<int>();

			Preferences prefs = UserPreferences;
		    Config c = Config;
		    string url;
			
			if(c.privatePush && c.pushserverIP != null && c.pushserverIP != "")
			{
				url = "https://" + c.pushserverIP + "/parse/functions/UnregisterAllProfiles";
			}
			else
			{
				url = "https://" + prefs.resolvedpush + "/parse/functions/UnregisterAllProfiles";
			}
			_log.LogInformation("PushUnregister " + url);						
			_ea.GetEvent<LogInfoEvent>().Publish("PushUnregister " + url);
			
			foreach(var p in Settings.SIPAccounts)
			{
				if(prefs.incomingCallsMode == "Push" && p.IncomingCalls && p.AccountEnabled && p.PushRegistrationMode == "PushSynchronous" )
				{
					bool push=false;
					if(PushCallsList.ContainsKey(p.ProfileId))
                    {
                        push = PushCallsList[p.ProfileId];
                    }
                    
					if(!p.blockregpushcall || !push)
					{
						unregIds.Add(p.ProfileId);
					}	
				}	
			}
			if(unregIds.Count > 0)
			{
				await _pushservice.UnregisterPushAccount(url, unregIds);
			}
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Applies the SyncPushProfiles keep rule to one profile, without checking AccountEnabled.
	/// </summary>
	public async void PushProfileUnregister(Profile p)
	{
		try
		{
			
			List<int> unregIds = new List<int>();

			Preferences prefs = UserPreferences;
			Config c = Config;
			
		    string url;
			
			if(c.privatePush && c.pushserverIP != null && c.pushserverIP != "")
			{
				url = "https://" + c.pushserverIP + "/parse/functions/UnregisterAllProfiles";
			}
			else
			{
				url = "https://" + prefs.resolvedpush + "/parse/functions/UnregisterAllProfiles";
			}
			_log.LogInformation("PushUnregister " + url);						
			_ea.GetEvent<LogInfoEvent>().Publish("PushProfileUnregister " + url);
			
			if(prefs.incomingCallsMode == "Push" && p.IncomingCalls)
			{
				bool push=false;
				if(PushCallsList.ContainsKey(p.ProfileId))
				{
                    push = PushCallsList[p.ProfileId];
                }
                
				if(!p.blockregpushcall || !push)
				{
					unregIds.Add(p.ProfileId);
				}	
			}
					
			if(unregIds.Count > 0)
			{
				await _pushservice.UnregisterPushAccount(url, unregIds);
			}
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// PushUnregisterBlockedReg returns at its first await, so the RegInitEvent is queued without
	/// waiting for the push-server request.
	/// </summary>
	public void SyncBlockedRegPushAccounts(int profileId)
	{
		try
		{
			PushUnregisterBlockedReg();
			RegInitEvent ev = new RegInitEvent(profileId);
			Service.SendRegistrationEvent(ev);
		}
		catch (Exception)
		{
		}
	}
	
	
	/// <summary>
	/// Removes from the push server every Push-mode incoming-call account that blocks registration
	/// during push calls, whatever its push-call flag.
	/// </summary>
	public async void PushUnregisterBlockedReg()
	{
		try
		{
		List<int> unregIds = new List<int>();

		Preferences prefs = UserPreferences;
		Config c = Config;
		
		string url;
		
		if(c.privatePush && c.pushserverIP != null && c.pushserverIP != "")
		{
			url = "https://" + c.pushserverIP + "/parse/functions/UnregisterAllProfiles";
		}
		else
		{
			url = "https://" + prefs.resolvedpush + "/parse/functions/UnregisterAllProfiles";
		}
		
		_ea.GetEvent<LogInfoEvent>().Publish("PushUnregisterBlockedReg " + url);
		
		foreach(var p in Settings.SIPAccounts)
		{
			if(prefs.incomingCallsMode == "Push" && p.IncomingCalls && p.blockregpushcall )
			{
			
				unregIds.Add(p.ProfileId);
			}	
		}
		if(unregIds.Count > 0)
		{
			await _pushservice.UnregisterPushAccount(url, unregIds);
		}
		}
		catch (Exception e)
		{
			_log.LogInformation(e.StackTrace);
		}
	}
	
	public string GetIPAddress()
    {
        return mCurrentIP;
    }
    
    /// <summary>
    /// The push address is passed to the engine unchanged, with the call id and profile.
    /// </summary>
    public void SendPushConnectMessage(int p, string callId, string puship)
    {
		var prefs = UserPreferences;
		var c = Config;
 					
		string s = puship;
		
        _log.LogInformation("SendPushConnectMessage " + s);
        _nativeLogger.LogInfo("SendPushConnectMessage" + s);
        _sipcontrol.SendPushConnect(p, callId, s);
        _nativeLogger.LogInfo("SendPushConnect..sent");
    }

    /// <summary>
    /// ShutdownEvent objects registered to learn of stack shutdown; NotifyShutdownObservers passes
    /// the background service to their ShutdownCompleted.
    /// </summary>
    private List<ShutdownEvent> mShutdownObservers = new List<ShutdownEvent>();

    public void AddShutdownObserver(ShutdownEvent ev)
    {
        mShutdownObservers.Add(ev);
    }

    public void NotifyShutdownObservers()
    {
        var enumerator = mShutdownObservers.GetEnumerator();

        while(enumerator.MoveNext())
        {
            enumerator.Current.ShutdownCompleted(_backgroundservice);
            enumerator.Dispose();
        }
    }

	/// <summary>
	/// Only a RUNNING stack is stopped. mSipStackState stays RUNNING here and returns to SHUTDOWN
	/// only through SipStackShutdown.
	/// </summary>
	public void StopConnection()
	{
		_log.LogInformation(" Stop connection called ");

        if(mSipStackState == SipStackState.SIP_STACK_RUNNING)
        {
    	    _log.LogInformation(" actually stopping the connection ");
            _sipcontrol.StopSIPConnection();
        }    
	}

	/// <summary>
	/// The engine is destroyed and the state set to SHUTDOWN before observers run, so they see the
	/// stack already down.
	/// </summary>
	public void SipStackShutdown()
	{
		_log.LogInformation("SipStackShutdown completed");
		
		_sipcontrol.DestroySIPEngine();
		
		mSipStackState = SipStackState.SIP_STACK_SHUTDOWN;
	
	    NotifyShutdownObservers();
	}
	   
	
	public void SetShutdownState()
	{
	}
  
    public void UpdateNotificationView(Dictionary<String, int> store, int profile)
    {
    }
    
    /// <summary>
    /// Driven by SipTimer messages; the null-conditional call makes a missing control a no-op.
    /// </summary>
    public void ProcessSIP()
    {
    	_sipcontrol?.ProcessSIPStack();
    }

    public string PreviousIP()
    {
        return mPreviousIP;	
    }
    
    /// <summary>
    /// Moves the current address to previous before storing the new one. Example: setting "A" and
    /// then "B" leaves current "B" and previous "A".
    /// </summary>
    private void SetIPAddress(string ip)
    {
        mPreviousIP = mCurrentIP;
        mCurrentIP = ip;
    }
       
    
    public int VerifyTlsCert()
	{
		return 0;
	}
	

    /// <summary>
    /// Only custom DNS changes the fields; without it, earlier values stay. All exceptions are
    /// swallowed.
    /// </summary>
    private void CheckDns()
    {   
        try
        {   
	        Preferences prefs = UserPreferences;
			
			Config config = Config;
			
            String currentValue;

            if(  prefs.customdns )
            {
                if(prefs.nameserver1 != "")
                {
                    currentValue = prefs.nameserver1;
                    mDns1 = prefs.nameserver1;
                }
                else
                {
                    mDns1 = "";
                }

                if(prefs.nameserver2 != "")
                {
                 currentValue = prefs.nameserver2;
                 mDns2 = prefs.nameserver2;
                }
                else
                {
                    mDns2 = "";
                }
            }
			if(config.sessioncloud )
			{
				String accountName = config.accountName;
			}
		}
		catch( Exception )
		{
		}
		finally
		{
		}
	}
	
	/// <summary>
	/// Engine callback whose arguments are native ANSI strings, copied to managed strings first.
	/// The From value is matched against contacts. Only one exact match is updated; no match or
	/// several matches are ignored. The first BLFInfo entry holds the state and is created when the
	/// list is empty. The contact is then stored and UpdateBLFStatus is published.
	/// </summary>
	public void IncomingBLFNotify( IntPtr state, IntPtr entity, IntPtr remote, IntPtr local, IntPtr domain, IntPtr from )
	{
		var blfState = Marshal.PtrToStringAnsi(state);
		var blfRemote = Marshal.PtrToStringAnsi(remote);
		var blfEntity = Marshal.PtrToStringAnsi(entity);
		var blfLocal = Marshal.PtrToStringAnsi(local);
		var blfDomain = Marshal.PtrToStringAnsi(domain);
		var blfFrom = Marshal.PtrToStringAnsi(from);
		
		List<PersonModel> pm = _lookupContact.MatchPhoneNumber(blfFrom, "").ToList();
		
		if(pm != null && pm.Count == 1)
		{
			var p = pm.First();
			if(p.BusyLampInfo.Count == 0)
			{
				p.BusyLampInfo.Add(new BLFInfo());
			}
			p.BusyLampInfo.First().State = BLFState.kBS_Off;
			
			// early maps to Ringing, confirmed to InCall and error to Error. offcall, terminated,
			// null and any other value map to Off.
			switch(blfState)
			{
			case "early":
				p.BusyLampInfo.First().State = BLFState.kBS_Ringing;
				break;
			case "offcall":
				p.BusyLampInfo.First().State = BLFState.kBS_Off;
				break;
			case "confirmed":
				p.BusyLampInfo.First().State = BLFState.kBS_InCall;
				break;
			case "terminated":
				p.BusyLampInfo.First().State = BLFState.kBS_Off;
				break;
			case "error":
				p.BusyLampInfo.First().State = BLFState.kBS_Error;
				break;
			default:
				p.BusyLampInfo.First().State = BLFState.kBS_Off;
				break;
			}

			p.BusyLampInfo.First().State = p.BusyLampInfo.First().State;
			p.BusyLampInfo.First().Entity = blfEntity;
			p.BusyLampInfo.First().Remote = blfRemote;
			p.BusyLampInfo.First().Local = blfLocal;
			p.BusyLampInfo.First().Domain = blfDomain;
			p.BusyLampInfo.First().From = blfFrom;
			
			_contactsService.UpdateContact(p);
			
			_ea.GetEvent<UpdateBLFStatus>().Publish(p);
		}
	}
	
	/// <summary>
	/// Marks the single matching contact's lamp as Error. The status code is stored as decimal
	/// text, so 487 becomes "487".
	/// </summary>
	public void IncomingBLFError(IntPtr user, int statusCode)
	{
		var blfUser = Marshal.PtrToStringAnsi(user);
		
		List<PersonModel> pm = _lookupContact.MatchPhoneNumber(blfUser, "").ToList();
		
		if(pm != null && pm.Count == 1)
		{
			var p = pm.First();
			if(p.BusyLampInfo.Count == 0)
			{
				p.BusyLampInfo.Add(new BLFInfo());
			}
			p.BusyLampInfo.First().State = BLFState.kBS_Error;
			p.BusyLampInfo.First().Entity = blfUser;
			p.BusyLampInfo.First().Error = String.Format("{0}", statusCode);
			
			_contactsService.UpdateContact(p);
			
			_ea.GetEvent<UpdateBLFStatus>().Publish(p);
		}
	}
	/// <summary>
	/// Replaces the account's voicemail info and republishes its current registration state with
	/// error -1 so views refresh. On desktop the overlay shows new or read voicemail;
	/// SetOverlayIcon acts only on Windows and macOS. On other platforms a VoicemailNotification is
	/// published only when showMail is true.
	/// </summary>
	public void IncomingNotify( bool showMail, IntPtr IntPtrNewMsg, IntPtr IntPtrOldMsg, IntPtr vmuri, int profile )
	{
		var newMsgs = Marshal.PtrToStringAnsi(IntPtrNewMsg);
		var oldMsgs = Marshal.PtrToStringAnsi(IntPtrOldMsg);
		var voicemailuri = Marshal.PtrToStringAnsi(vmuri);
		
		var p = Settings.GetProfile(profile);		
		
		AccountInfo info = DisplayState.SingleOrDefault(x => x.profileId == p.ProfileId);
		if(info != null)
		{
		
			info.voicemail_info = new NotifyInfo();
			info.voicemail_info.available = showMail;
			info.voicemail_info.new_messages = newMsgs;
			info.voicemail_info.old_messages = oldMsgs;
			info.voicemail_info.voicemail_uri = voicemailuri;
				
			UpdateReg state = new UpdateReg(info.state, info.profileId, -1);
			_ea.GetEvent<RegStateNotification>().Publish( state );
			
			if(showMail)
			{
				if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
				{
					if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
					{
						var window = desktop.MainWindow;
						var handle = window.TryGetPlatformHandle();
						var window_id = handle.Handle;
							SetOverlayIcon(window_id,OverlayIconType.kOIT_VoicemailNew,null);
					}
				}
				else
				{
					_ea.GetEvent<VoicemailNotification>().Publish( info );
				}	
			}
			else
			{
				if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
				{
					if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
					{
						var window = desktop.MainWindow;
						var handle = window.TryGetPlatformHandle();
						var window_id = handle.Handle;
						SetOverlayIcon(window_id,OverlayIconType.kOIT_VoicemailRead,null);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each native SIP log line goes both to LogInfoEvent subscribers and to the native logger.
	/// </summary>
	public void LogSipMessage( IntPtr msg )
	{
		var logmsg = Marshal.PtrToStringAnsi(msg);
		_ea.GetEvent<LogInfoEvent>().Publish(logmsg);
		_nativeLogger.LogInfo(logmsg);
	
	}

	public void DeviceChanged()
	{
		_ea.GetEvent<AudioDeviceChanged>().Publish();
	}

	public void SendTargetRefresh()
    {
    }

	/// <summary>
	/// Copies the native struct and each of its strings into managed objects during the callback,
	/// so nothing refers to native memory after the event is published.
	/// </summary>
	public void IncomingTextMessage( Int32 handle, IntPtr textinfoptr, int profile )
	{
		InteropTextMessageInfo interopTextMessage = (InteropTextMessageInfo)Marshal.PtrToStructure( textinfoptr, typeof( InteropTextMessageInfo ) );
		TextMessageInfo textInfo = new TextMessageInfo();
		textInfo.mLocalAor = Marshal.PtrToStringAnsi(interopTextMessage.mLocalAor);
		textInfo.mLocalDisplayName = Marshal.PtrToStringAnsi(interopTextMessage.mLocalDisplayName);
		textInfo.mLocalUser = Marshal.PtrToStringAnsi(interopTextMessage.mLocalUser);
		textInfo.mRemoteAor = Marshal.PtrToStringAnsi(interopTextMessage.mRemoteAor);
		textInfo.mRemoteDisplayName = Marshal.PtrToStringAnsi(interopTextMessage.mRemoteDisplayName);
		textInfo.mRemoteUser = Marshal.PtrToStringAnsi(interopTextMessage.mRemoteUser);
		textInfo.mText = Marshal.PtrToStringAnsi(interopTextMessage.mText);

		TextMessageNotification textNotification = new TextMessageNotification(textInfo, profile);
		_ea.GetEvent<IncomingMessageNotification>().Publish(textNotification);
	}
	
	/// <summary>
	/// The last handle seen by each message callback. An immediately repeated handle is ignored: 7
	/// then 7 skips the second call, but 7, 8, 7 processes all three.
	/// </summary>
	int mFailHandle;
	int mSuccessHandle;
	
	/// <summary>
	/// Clears the error flag on every stored message error with this handle, across all
	/// conversations.
	/// </summary>
	public void MessageSuccess(Int32 handle, Int32 code)
	{
		if(mSuccessHandle == handle)
			return;
		
		mSuccessHandle = handle;
		
		foreach(var ms in Settings.MessageSummaries)
		{
			foreach(var msg in ms.MessageList)
			{
				foreach(var merr in msg.MessageErrors)
                {
					if(merr.MessageId == handle)
					{
						merr.Error = false;
					}
				}		
			}
				
		}
	}
			
	/// <summary>
	/// Sets the error flag and status code on every stored message error with this handle.
	/// </summary>
	public void MessageFailure(Int32 handle, Int32 code)
	{
		if(mFailHandle == handle)
			return;
		mFailHandle = handle;

		foreach(var ms in Settings.MessageSummaries)
		{
			foreach(var msg in ms.MessageList)
			{
				foreach(var merr in msg.MessageErrors)
                {
					if(merr.MessageId == handle)
					{
						merr.Error = true;
						merr.Code = code;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The display entry is updated at once, and the Registration event is queued for the profile's
	/// state machine. An unknown profile makes First throw; this is swallowed and no event is sent.
	/// </summary>
	public void RegisterSuccessCallback(int profile, int code)
	{
		try
		{  
			AccountInfo info = DisplayState.First(x => x.profileId == profile);
			info.state = RegistrationDisplayState.REGISTERED;
			Registration ev = new Registration(profile, RegistrationDisplayState.REGISTERED);
			Service.SendRegistrationEvent(ev);
		}
		    catch (Exception)
		{
		}
	}

	/// <summary>
	/// Marks the display entry as an error and queues a REREGISTER event. An unknown profile is
	/// swallowed in the same way.
	/// </summary>
	public void ReRegisterCallback(int profile, int code)
	{
		try
		{  
			AccountInfo info = DisplayState.First(x => x.profileId == profile);
			info.state = RegistrationDisplayState.REGISTER_ERROR;
			Registration ev = new Registration(profile, RegistrationDisplayState.REREGISTER);
			Service.SendRegistrationEvent(ev);
		}
		    catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Marks the display entry as an error and queues REGISTER_ERROR for the profile's state
	/// machine.
	/// </summary>
	public void RegisterRetryCallback(int profile, int code)
	{
		try
		{  
			AccountInfo info = DisplayState.First(x => x.profileId == profile);
			info.state = RegistrationDisplayState.REGISTER_ERROR;
			Registration ev = new Registration(profile, RegistrationDisplayState.REGISTER_ERROR);
			Service.SendRegistrationEvent(ev);
		}
		    catch (Exception)
		{
		}
	}
	
    /// <summary>
    /// Uses FirstOrDefault, so an unknown profile is skipped without an exception. The raw status
    /// code is kept both as a SipError value on the display entry and in the event.
    /// </summary>
    public void RegisterFailureCallback(int profile, int statuscode)
	{
        try
		{
			AccountInfo info= DisplayState.FirstOrDefault(x => x.profileId == profile);
					
			if(info != null)
			{
				info.regerror = ((SipError)statuscode);
				info.state = RegistrationDisplayState.REGISTER_ERROR;
				Registration ev = new Registration(profile, RegistrationDisplayState.REGISTER_ERROR, statuscode);
				Service.SendRegistrationEvent(ev);
			}
		}
			catch (Exception)
		{
		}
	}
	
	
	/// <summary>
	/// The display shows PUSH when in Push mode with the app in the background, and NOT_REGISTERED
	/// otherwise. The queued event is NOT_REGISTERED either way. An empty DisplayState does
	/// nothing.
	/// </summary>
	public void RegisterRemoveCallback(int profile, int code)
	{
		try
		{  
			if(DisplayState.Count > 0)
			{
				AccountInfo info = DisplayState.First(x => x.profileId == profile);
				if(info != null)
				{
				
                    var callcontrol = Prism.Ioc.ContainerLocator.Container.Resolve<ICallControl>();
					
					if(SettingsService.UserPreferences.First().incomingCallsMode == "Push" && callcontrol.GetInBackground() == true)
					{
				        info.state = RegistrationDisplayState.PUSH;
					}
				    else
					{
						info.state = RegistrationDisplayState.NOT_REGISTERED;	
				   	}
				   	
					Registration ev = new Registration(profile, RegistrationDisplayState.NOT_REGISTERED);
					Service.SendRegistrationEvent(ev);
				}
			}
		}
		    catch (Exception )
		{
		}
	}	

    /// <summary>
    /// Publishes a RegStateNotification carrying an error code; the overload below leaves the code
    /// out.
    /// </summary>
    public void InformObserverOfStatus(RegistrationDisplayState state, int profile, Int32 err)
    {
   		_log.LogInformation("InformObserverOfStatus State = " + state.ToString() + " Profile = " + profile.ToString() + "Code = " + err.ToString());
   		UpdateReg update = new UpdateReg(state, profile, err);
   		_ea.GetEvent<RegStateNotification>().Publish(update);
    }
    

    public void InformObserverOfStatus(RegistrationDisplayState state, int profile)
    {
   		_log.LogInformation("InformObserverOfStatus State = " + state.ToString() + "  Profile = " + profile.ToString());
   		UpdateReg update = new UpdateReg(state, profile);
   		_ea.GetEvent<RegStateNotification>().Publish(update);
    }
    
	
	/// <summary>
	/// A destination containing "@" that starts with "sip:" in any letter case is used as is.
	/// Another destination with "@" gets "sip:" added in front. A destination without "@" becomes
	/// user@domain: "1001" on domain "d" gives "sip:1001@d". Returns the engine's result.
	/// </summary>
	public long SendSimpleMessage(string dest, int profId, string text)
	{
		string uri;
		Profile p = null;
		
		p = Settings.GetProfile(profId);
		
	    if(dest.Contains("@"))
	    {
		    if(dest.Substring(0, 4).Equals("sip:", StringComparison.OrdinalIgnoreCase))
		    {
			    uri = dest;
		    }
		    else
		    {
				if(p.Transport == "TLS")
				{
					uri = "sip:";
				}
				else
				{
					uri = "sip:";
				}
			    uri += dest;
			}	
	    }

	    else
	    {
			if(p.Transport == "TLS")
			{
				uri = "sip:";
			}
			else
			{
				uri = "sip:";
			}
			uri += dest;
			uri += "@";
			uri += p.Domain;
	    }
	    
	 	return _sipcontrol.SendSMSMessage(uri,profId, text);
	}
	
	
	/// <summary>
	/// True only for an existing profile with EnableTunnel set; a missing profile or an exception
	/// gives false.
	/// </summary>
	public bool UsingTunneling(int profile)
    {
        try
        {
            Profile p = Settings.GetProfile(profile);
            if (p != null)
            {
                if (p.EnableTunnel == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        catch (Exception )
        {
        }
        finally
        {
        }
        return false;
    }

	/// <summary>
	/// Returns the profile's AccountEnabled flag; IncomingCalls is not read. A missing profile
	/// gives false.
	/// </summary>
	public bool EnabledIncomingCalls(int profile)
    {
        try
        {
            Profile p = Settings.GetProfile(profile);
            if (p != null)
            {
                if (p.AccountEnabled)
                {
                    return true;
                }
                return false;
            }
        }
        catch (Exception )
        {
        }
        return false;
    }

    /// <summary>
    /// Registers the account when it takes incoming calls, is enabled and is not held back by a
    /// push call. Example: blockregpushcall true with push-call flag true sets pushcall, so it
    /// returns false without registering. An unlicensed session-cloud install publishes a license
    /// error and returns false first. A failed Register queues REGISTER_ERROR and still returns
    /// true.
    /// </summary>
    public bool DetermineRegistration(int profile)
    {
       bool incomingCalls = false;
       bool enabled = false;
       bool pushcall = false;
       bool inpushlist = false;
       foreach(var p in Settings.SIPAccounts)
       {
       		if(p.ProfileId == profile)
       		{
		        inpushlist = PushCallsListContains(profile);
		        
		        if(p.blockregpushcall)
		        {
			        if(inpushlist)
			        {
				        pushcall = true;
			        }
		        }

				incomingCalls = p.IncomingCalls;
				enabled  = p.AccountEnabled;
			}
		}
       
       if(Config.sessioncloud)
       {
        	if(UserPreferences.licensed == false)
        	{
	       		_ea.GetEvent<ShowLicenseError>().Publish("");
	       		return false;
	       	}
       }
       
        if(incomingCalls && enabled && pushcall == false)
        {
        
			if(Register(profile) == false)
			{
				var re = new Registration(profile, RegistrationDisplayState.REGISTER_ERROR);
				Service.SendRegistrationEvent(re);
			}
			return true;
		}
		return false;
    }

	/// <summary>
	/// Engine callback that appends a push profile id to the list for real. The list must exist:
	/// initProfileMaps and AddProfileToSMList create one for each account without a tunnel, and
	/// tunnel accounts get none.
	/// </summary>
	public void SetPushProfile(int real, int pp)
    {
        foreach(var p in Settings.SIPAccounts)
        {
            if(p.ProfileId == real)
            {
                Settings.PushProfileList[real].Add(pp);
                Settings.UpdateSIPAccount(p);
            }
        }
    }

	/// <summary>
	/// The engine profile is removed before the state machine and display entries; the stored
	/// account is left to the caller.
	/// </summary>
	public void RemoveSIPProfile(int profile)
	{
	    _sipcontrol.RemoveProfile(profile);
	    RemoveProfileFromSMList(profile);
	}
    
	/// <summary>
	/// Renumbers audio and video codecs 0, 1, 2 in list order. A new account is stored and started.
	/// An existing account sends enable or disable events only when sendNotifications is true. The
	/// account is then stored again and SaveProfilesEvent is published; exceptions are logged.
	/// </summary>
	public void SaveProfiles(Profile p, bool sendNotifications = true)
	{
	      try
		  {
			if(p != null)
			{
				bool wasNewAccount = p.NewAccount;
				
				int seq = 0;
					
				foreach (var c in p.CodecsWifiArray)
				{
					c.SequenceNo = seq++;
				}
				
				seq = 0;
				
				foreach (var c in p.VideoCodecsWifiArray)
				{
					c.SequenceNo = seq++;
				}
					
				if (p.NewAccount) 
				{
					p.NewAccount = false;
					
					// stored first, so the registration it starts finds the account
					Settings.UpdateSIPAccount (p);
					InitNewSIPAccount (p);
				}
				else if(sendNotifications)
				{
					if(p.AccountEnabled )
					{
						// The enabled notification is sent after 500 ms on a thread-pool task, so
						// it comes after the store and SaveProfilesEvent below. A disabled
						// notification goes out at once.
						_ = Task.Run(async () => {
						await Task.Delay(500);
				
						SendAccountEnabledNotification (p);					
						});	
					}
					else
					{
						SendAccountDisabledNotification (p);
					}
				}
						
				Settings.UpdateSIPAccount (p);
				_ea.GetEvent<SaveProfilesEvent>().Publish();
			}
		} 
		    catch (Exception e)
		{
			_log.LogInformation(e.StackTrace);
		}
	}
	
	/// <summary>
	/// An account without a tunnel gets a RegInitEvent, and in MultipleRegistrations mode also a
	/// push registration. A tunnel account gets a retry event followed by a start event on the
	/// tunnel queue.
	/// </summary>
	public void SendAccountEnabledNotification (Profile p)
	{
		if (!p.EnableTunnel) 
		{
			RegInitEvent ev6 = new RegInitEvent(p.ProfileId);
			Service.SendRegistrationEvent(ev6);
			if (p.PushRegistrationMode == "MultipleRegistrations") 
			{
				PushProfileRegister (p);
			}	
		} 
        else 
        {
			TunnelRegRetryEvent ev7 = new TunnelRegRetryEvent(p.ProfileId);
			Service.SendTunnelEvent(ev7);		
			StartTunnelRegEvent ev8 = new StartTunnelRegEvent(p.ProfileId);
			Service.SendTunnelEvent (ev8);
		}
	}
	
	/// <summary>
	/// An account without a tunnel is unregistered and, in MultipleRegistrations mode, removed from
	/// the push server. A tunnel account only gets a StartTunnelRegEvent.
	/// </summary>
	public void SendAccountDisabledNotification(Profile p)
	{
   		if(!p.EnableTunnel)
   		{
			BackgroundUnregisterEvent ev4 = new BackgroundUnregisterEvent(p.ProfileId);
			Service.SendRegistrationEvent(ev4);
			if(p.PushRegistrationMode == "MultipleRegistrations")
			{
				PushProfileUnregister(p);
			}	
		}
        else
        {
			StartTunnelRegEvent ev8 = new StartTunnelRegEvent(p.ProfileId);
			Service.SendTunnelEvent (ev8);
        }
	}
    
	/// <summary>
	/// A tunnel account is added to the tunnel map at once. Its retry event is queued immediately
	/// and the start event 2 s later on a thread-pool task. Other accounts go through the
	/// AddProfile event.
	/// </summary>
	public void InitNewSIPAccount(Profile p)
    {
        if (p.EnableTunnel)
        {
           	AddProfileToTMList(p);                
          
			TunnelRegRetryEvent ev7 = new TunnelRegRetryEvent(p.ProfileId);
			Service.SendTunnelEvent(ev7);		

			_ = Task.Run(async () => {
                await Task.Delay(2000);
				StartTunnelRegEvent ev8 = new StartTunnelRegEvent(p.ProfileId);
				Service.SendTunnelEvent (ev8);
			});	
        }
        else
        {
       		_ea.GetEvent<WelvoRix.Core.AddProfile>().Publish(p);
		}
    }
    
    /// <summary>
    /// The engine profile and its state machine and display entries go first, and then the
    /// stored account.
    /// </summary>
    public void DeleteSIPAccount (Profile p)
    {
    	if(p != null)
    	{
	        RemoveSIPProfile(p.ProfileId);
			Settings.RemoveSIPAccount(p);
		}
    }
    
    
   public void SetActiveAccount(AccountInfo info)
   {
    	SetOutgoingProfile(info.profileId);
   }
   
   /// <summary>
   /// Tells the engine which profile to use for outgoing calls.
   /// </summary>
   public void SetOutgoingProfile(int p)
   {
    	_sipcontrol.SetOutgoingProfile(p);
   }
    
   /// <summary>
   /// Windows sets the icon through the engine and macOS publishes an event. On other platforms
   /// nothing happens.
   /// </summary>
   public void SetOverlayIcon( IntPtr window, OverlayIconType icon, string description )
   {
   	if(OperatingSystem.IsWindows())
   	{
    	_sipcontrol.SetOverlayIcon( window, icon, description ); 
    }
    else if(OperatingSystem.IsMacOS())
	{
		_ea.GetEvent<WelvoRix.Core.SetOverlayIcon>().Publish(icon);
	}		
   }
    
   private void UpdateNetworkInfo(ArrayList dnslist)
   {
        try
        {
            Preferences prefs = UserPreferences;
			Config config = Config;
					
   
            if(  prefs.customdns == false )
            {
                if(dnslist.Count == 2)
                {
                  String interfaceName = (String)dnslist[0];
                  String currentValue = (String)dnslist[1];
                }
                else if(dnslist.Count == 1)
                {
                  String interfaceName = (String)dnslist[0];
                  if(prefs.nameserver2 != "")
                  {
                    mDns2 = prefs.nameserver2;
                  }
                  else
                  {
                    mDns2 = "";
                  }
                }
                else
                {
                    if(prefs.nameserver1 != "")
                    {
                      mDns1 = prefs.nameserver1;
                    }
                    else
                    {
                        mDns1 = "";
                    }
                    if(prefs.nameserver2 != "")
                    {
                      mDns2 = prefs.nameserver2;
                    }
                    else
                    {
                        mDns2 = "";
                    }
                }
            }
            else
            {
                if(prefs.nameserver1 != "")
                {
                  mDns1 = prefs.nameserver1;
                }
                else
                {
                    mDns1 = "";
                }
                if(prefs.nameserver2 != "")
                {
                  mDns2 = prefs.nameserver2;
                }
                else
                {
                    mDns2 = "";
                }
            }

			if(config.sessioncloud )
			{
				String accountName = config.accountName;
			}

		}
		catch( Exception )
		{
		}
	}
   
    public void ReloadDNS()
    {
    }

	/// <summary>
	/// After 500 ms on a thread-pool task, completes the delay event and queues a start event for
	/// every account: a tunnel start or a RegInitEvent. BLF subscriptions are then sent under the
	/// active profile for each contact whose first detail is not null. Any exception, such as a
	/// contact with no details, is swallowed, and the remaining subscriptions are skipped.
	/// </summary>
	public void StartRegInitDelayTimer(RegDelayTimerEvent ev)
    {
        int ims = 500;
        _ = Task.Run(async () => {
            await Task.Delay(ims);
            try
	        {  
                ev.TimerCompleted(Service);    
	            foreach(var p in Settings.SIPAccounts)
	            {  
	                if(p.EnableTunnel)
	                {
						StartTunnelRegEvent ev9 = new StartTunnelRegEvent(p.ProfileId);
						Service.SendTunnelEvent(ev9);		
	                }
	                else
	                {
	                	RegInitEvent ev8 = new RegInitEvent(p.ProfileId);
				        Service.SendRegistrationEvent(ev8);
				    }  
	            }
	            // Init BLF subscriptions
	            if(!blfInitialised)
	            {
		            var blfContacts = _lookupContact.BLFContacts()?.ToList();
		            if(blfContacts != null && blfContacts.Count > 0) 
		            {
		            	foreach(var c in blfContacts)
		            	{
							var p = Settings.ActiveProfile();
		            		string aor = c.ContactDetails.First().Detail;
		            		if(aor != null)
		            		{
		            			BusyLampSubscribeEvent ev5 = new BusyLampSubscribeEvent(p.ProfileId, aor, c.BusyLamp);
        						Service.SendConnectionEvent(ev5);		            		
	        				}
		            	}
		            
				    	return;
				    }
				}            
        	}
        	catch( Exception )
		{
		}
        });
    }
    
	/// <summary>
	/// Queues an Unregister for every account. Tunnel accounts have no registration machine, so
	/// ProcessEvent drops their events.
	/// </summary>
	public void UnregisterAll()
    {
	    foreach(var p in Settings.SIPAccounts)
	    {  
			WelvoRix.Core.Events.Unregister ev = new WelvoRix.Core.Events.Unregister(p.ProfileId);
			Service.SendRegistrationEvent(ev);
		}
	}
    
    /// <summary>
    /// Always subscribes under the active profile, converted to its interop form.
    /// </summary>
    public void SubscribeBusyLamp(string aor, bool subscribe)
    {
		WelvoRix.Core.InteropProfile p = WelvoRix.Core.InteropUtility.ConverttoInteropProfile(Settings.ActiveProfile());
		_sipcontrol.SubscribeBusyLamp(p, aor, subscribe);
	}    
	
	public void TermConnections()
	{
	}

	/// <summary>
	/// Queues the event and starts draining unless a drain is already running; exceptions are
	/// logged.
	/// </summary>
	public void ProcessEventQueueControl( RegMachineEvent ev)
    {
        try
		{  
            mEventQueue.AddFirst(ev);
            if(!mProcessingEvent)
            {
                ProcessEventQueue();
            }
		}
		    catch (Exception e)
		{
			_log.LogInformation(e.StackTrace);
			_log.LogDebug(e.StackTrace);
		}
	}

	public void ProcessTunnelEventQueueControl( TunnelStateEvent ev)
    {
        try
		{  
            mTunnelEventQueue.AddFirst(ev);
            if(!mProcessingTunnelEvent)
            {
                ProcessTunnelEventQueue();
            }
		}
		    catch (Exception e)
		{
			_log.LogInformation(e.StackTrace);
		}
	}

	public void ProcessConnectionEventQueueControl( ConnectionStateEvent ev)
    {
        try
		{  
			_nativeLogger.LogInfo("ProcessConnectionEventQueueControl");
            mConnectionEventQueue.AddFirst(ev);
            if(!mProcessingConnectionEvent)
            {
                ProcessConnectionEventQueue();
            }
		}
		    catch (Exception e)
		{
			_log.LogInformation(e.StackTrace);
		}
	}
    
    /// <summary>
    /// Handles the event at the back of the queue. If ProcessTask stays true after the machine
    /// runs, the event is removed. Otherwise it stays and blocks the queue until a later pass finds
    /// it complete. An event that neither runs nor is complete stops the pass.
    /// </summary>
    public void ProcessConnectionEventQueue()
    {
    	 _nativeLogger.LogInfo("Processing connection event queue");
    	
        ConnectionStateEvent el = null;
        
        mProcessingConnectionEvent = true;
        
        // With more than five connection events waiting, the whole backlog is dropped, including
        // the event just added, unless it holds a shutdown or app exit event. Only events queued
        // after this point are handled.
        if(mConnectionEventQueue.Count > 5 && !mConnectionEventQueue.Any(x => x is ShutdownEvent || x is AppExit))
        {
            mConnectionEventQueue.Clear();  
        }        
        while( mConnectionEventQueue.Count > 0 )
        {
	        try
            {
                el = mConnectionEventQueue.Last();
                
                if(el.ProcessTask())
                {
                   ProcessConnectionEvent(el);
                   if(el.ProcessTask())
                   {
                        mConnectionEventQueue.RemoveLast();    
                   }
                   else
                   {
                        // we will need to move onto next state machine when state machine has finished current flow         
                        break;
                   }
                }
                else if(el.Complete())
                {
                    mConnectionEventQueue.RemoveLast();    
                }
                else
                {
                    break;
                }
            }
			catch (Exception e)
		    {
 				_log.LogInformation(e.StackTrace);
           }
       }  
        mProcessingConnectionEvent = false;
    }

    /// <summary>
    /// Uses the same loop as the connection queue, but an event that throws is removed so the loop
    /// can move on.
    /// </summary>
    public void ProcessTunnelEventQueue()
    {
        TunnelStateEvent el = null;
        mProcessingTunnelEvent  = true;
        while( mTunnelEventQueue.Any() )
        {
            try
            {
                el = mTunnelEventQueue.Last();
                if(el.ProcessTask())
                {
                    ProcessTunnelEvent(el);
                    if(el.ProcessTask())
                    {
                        mTunnelEventQueue.RemoveLast();
                    }
                    else
                    {
                        // we will need to move onto next state machine when state machine has finished current flow         
                        break;
                    }
                }
                else if(el.Complete())
                {
                    mTunnelEventQueue.RemoveLast();
                    
                }
                else
                {
                    break;
                }
            }
			catch (Exception e)
		    {
 				_log.LogInformation(e.StackTrace);
 				mTunnelEventQueue.Remove(el);
            }
        }
        mProcessingTunnelEvent  = false;
    }
    /// <summary>
    /// One queue serves every profile, so an event still waiting for its machine also holds back
    /// later events for other profiles. An event that throws is removed.
    /// </summary>
    public void ProcessEventQueue()
    {
        RegMachineEvent el = null;
        mProcessingEvent = true;

        while( mEventQueue.Any() )
        {
            try
            {
                el = mEventQueue.Last();
                if(el.ProcessTask())
                {
                    ProcessEvent(el);
                    if(el.ProcessTask())
                    {
                        mEventQueue.RemoveLast();
                    }
                    else
                    {
                        // we will need to move onto next state machine when state machine has finished current flow         
                        break;
                    }
                }
                else if(el.Complete())
                {
                    mEventQueue.RemoveLast();
                    
                }
                else
                {
                    break;
                }
            }
			catch (Exception e)
		    {
				_log.LogInformation(e.StackTrace);
				mEventQueue.Remove(el);
            }
        }
        mProcessingEvent = false;
    }
   
    /// <summary>
    /// Replaces the connection machine with a new idle state and drops the current one.
    /// </summary>
    public void initConnectionStateMachine()
	{
		_currentConnectionState = new ConnectionState.StateConnectionIdle();

	}

	/// <summary>
	/// Clears only the registration machines; tunnel machines and display entries stay.
	/// </summary>
	public void ClearStateMachines()
	{
		_stateMachineList.Clear();
	}

    /// <summary>
    /// Rebuilds the registration map and Settings.PushProfileList for accounts without a tunnel.
    /// Machines start as null. A display entry is reused by profile id or created, set to
    /// NOT_REGISTERED, and published. A duplicate profile id makes Add throw; the exception is
    /// logged and later accounts are skipped.
    /// </summary>
    public void initProfileMaps(System.Collections.ObjectModel.ObservableCollection<Profile> accounts )
    {
        try
		{  
			_stateMachineList.Clear();
	
			Settings.PushProfileList.Clear();
			
			foreach(var p in accounts)
	        {
	            if(p.EnableTunnel == false)
		        {
		            _log.LogInformation("Init state machine profile " + p.ProfileId);

		            _stateMachineList.Add( p.ProfileId, null );
		            
		            Settings.PushProfileList.Add(p.ProfileId, new List<int>());
				    
					AccountInfo info = DisplayState.SingleOrDefault(x => x.profileId == p.ProfileId);
				    if(info == null)
				    {
				    	info = new AccountInfo();
				    	DisplayState.Add(info);
				    }
				    info.state = RegistrationDisplayState.NOT_REGISTERED; 
				    info.profileId = p.ProfileId;
				    info.accountName = p.AccountName;
				    			    
				    UpdateReg display = new UpdateReg(info.state, info.profileId, -1);
				    _ea.GetEvent<RegStateNotification>().Publish(display);
		        }
	        }    
		}
		    catch (Exception e)
		{
			_log.LogInformation(e.Message);
		}	
	}

	private void UpdateDisplayState()
	{
		try
		{  
		
			foreach(var p in Settings.SIPAccounts)
	        {
	            if(p.EnableTunnel == false)
		        {
				    AccountInfo info = DisplayState.SingleOrDefault(x => x.profileId == p.ProfileId);
				    if(info == null)
				    {
				    	info = new AccountInfo();
				    	DisplayState.Add(info);
				    }
				    
				    info.profileId = p.ProfileId;
				    info.accountName = p.AccountName;
				}	
			}	
		}
		catch (Exception e)
		{
			_log.LogInformation(e.Message);
		}
	}
	private void  UpdateOverlayIcon()
	{
		try
		{
		 	if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
			{
				var window = desktop.MainWindow;
				var handle = window.TryGetPlatformHandle();
				var window_id = handle.Handle;
				
				Profile p = Settings.ActiveProfile();
				AccountInfo info = DisplayState?.Single(x => x.profileId == p.ProfileId);
				
				if(info.state == RegistrationDisplayState.REGISTERED)
				{
				
				    SetOverlayIcon(window_id, OverlayIconType.kOIT_Reggreen, null );
				}    
				else if(info.state == RegistrationDisplayState.NOT_REGISTERED)
				{
				
				    SetOverlayIcon(window_id, OverlayIconType.kOIT_Regamber, null );
				}	
				else if(info.state == RegistrationDisplayState.REGISTER_ERROR)
				
			   {
				    SetOverlayIcon(window_id, OverlayIconType.kOIT_Regamber, null );
				}	
			   else if(info.state == RegistrationDisplayState.REGISTERING)
			   {
					SetOverlayIcon(window_id, OverlayIconType.kOIT_Regamber, null );
				}					
			}
		}
		catch (Exception )
		{
		}
	
	}  
	/// <summary>
	/// Rebuilds the tunnel map and display entries for tunnel accounts. It publishes no
	/// notification and has no catch, so a duplicate profile id throws to the caller.
	/// </summary>
	public void initTunnelProfileMaps(System.Collections.ObjectModel.ObservableCollection<Profile> accounts )
    {
        _tunnelStateMachineList.Clear();        
        
        foreach(var p in accounts)
        {
            if( p.EnableTunnel)
	        {
	            _log.LogInformation("Init tunnel machine profile " + p.ProfileId);

	            _tunnelStateMachineList.Add( p.ProfileId, null );

				AccountInfo info = DisplayState.SingleOrDefault(x => x.profileId == p.ProfileId);
			    if(info == null)
			    {
			    	info = new AccountInfo();
			    	DisplayState.Add(info);
			    }
			    info.state = RegistrationDisplayState.NOT_REGISTERED; 
	            info.profileId = p.ProfileId;
			    info.accountName = p.AccountName;

	        }
        }
    }

	public bool StackShutdown()
    {
        return mShutDown;
    }

	/// <summary>
	/// Add throws if the profile is already in the tunnel map. An existing display entry is kept
	/// with its current state; a new one is added only when none exists.
	/// </summary>
	public void AddProfileToTMList(Profile p)
    {    
        _log.LogInformation("Adding new profile to state machine list p=" + p.ProfileId);
    
        _tunnelStateMachineList.Add( p.ProfileId, null );

        AccountInfo info = new AccountInfo();
        info.state = RegistrationDisplayState.NOT_REGISTERED; 
        info.profileId = p.ProfileId;
	    info.accountName = p.AccountName;

		if(DisplayState.SingleOrDefault(x => x.profileId == p.ProfileId) == null)
	    {
			DisplayState.Add(info);
	    }
    }

    /// <summary>
    /// Runs on the UI thread through the AddProfile subscription. If the profile is already in the
    /// map, Add throws and the exception is swallowed, so no display entry and no RegInitEvent
    /// follow. Otherwise DisplayStateEvent is published before the entry is added, and a
    /// RegInitEvent then starts registration.
    /// </summary>
    public void AddProfileToSMList(Profile p)
    {    
       try
	   {  
	    	_log.LogInformation("Adding new profile to state machine list p=" + p.ProfileId);
		
			_stateMachineList.Add( p.ProfileId, null );
	        
	        Settings.PushProfileList.Add(p.ProfileId, new List<int>());


	        AccountInfo info = new AccountInfo();
	        info.profileId = p.ProfileId;
	        info.accountName = p.AccountName;
			info.state = RegistrationDisplayState.NOT_REGISTERED;
			
			_ea.GetEvent<DisplayStateEvent>().Publish(info);
	        
	        _log.LogInformation("Adding to display list=" + info.profileId);
	        
			if(DisplayState.SingleOrDefault(x => x.profileId == p.ProfileId) == null)
		    {
				DisplayState.Add(info);
		    }
		    
		    RegInitEvent evv = new RegInitEvent(p.ProfileId);
		    Service.SendRegistrationEvent(evv);
		}
	    catch (Exception )
		{
		}
    }        


    /// <summary>
    /// Adds the entry only when no entry has the same profile id.
    /// </summary>
    public void AddDisplayStateItem(AccountInfo info)
    {
		if(DisplayState.SingleOrDefault(x => x.profileId == info.profileId) == null)
	    {
			DisplayState.Add(info);
	    }
    }

    /// <summary>
    /// Single throws when no display entry matches; this is swallowed and nothing is removed. The
    /// tunnel map is not touched.
    /// </summary>
    public void RemoveProfileFromSMList(int profileId)
    {   
       try
	   {  
	    	if(DisplayState.Count > 0)
			{
				AccountInfo info = DisplayState.Single(x => x.profileId == profileId);
				DisplayState.Remove(info);
				_stateMachineList.Remove(profileId);
			    Settings.PushProfileList.Remove(profileId);
			}
		}
		    catch (Exception )
		{
		}
			
    }

    /// <summary>
    /// The key scan has the same result as ContainsKey: an event for an unknown profile is dropped.
    /// OnEvent returns the next state or null, and each new state's OnEnter may return a further
    /// state. Example: OnEvent returns A, A.OnEnter returns B and B.OnEnter returns null, so B is
    /// stored.
    /// </summary>
    public void ProcessEvent( RegMachineEvent ev )
    {
        int profile = ev.ProfileId();
        bool foundProfile = false;
        int machineId = -1;
        var enumerator = _stateMachineList.Keys.GetEnumerator();
        while(enumerator.MoveNext() && !foundProfile)
        {
            machineId = enumerator.Current;
            
            if(machineId == profile)
            {
                foundProfile = true;
            }
        }

        if(foundProfile)
        {
            if(_stateMachineList[ machineId ] == null)
            {
                _stateMachineList[ machineId ] = new RegistrationStateMachine.StateInit();
            }


            RSM.IBase current = null;
            current = _stateMachineList[  machineId ]?.OnEvent(this, machineId, ev);
            while( current != null )
            {   
                _stateMachineList[ machineId ] = current;
                current = null;
                current = _stateMachineList[ machineId ]?.OnEnter(this, machineId);                
            }
        }
    }

	/// <summary>
	/// Runs the same OnEvent then OnEnter chain as ProcessEvent, on the single connection machine.
	/// </summary>
	public void ProcessConnectionEvent( WelvoRixEvent ev )
    {
     	_log.LogInformation("ProcessConnectionEvent");

        if(_currentConnectionState == null)
        {
            _currentConnectionState  = new ConnectionState.StateConnectionIdle();
        }
        
        ConnectionState.IBase current = null;
        current = _currentConnectionState?.OnEvent(this, ev);
        while( current != null )
        {   
            _currentConnectionState  = current;
            current = null;
            current = _currentConnectionState?.OnEnter(this);                
        }
        
    }
    
	/// <summary>
	/// Runs the same lookup and transition chain as ProcessEvent, on the tunnel map, starting new
	/// machines as StateTunnelInit.
	/// </summary>
	public void ProcessTunnelEvent( TunnelStateEvent ev )
    {
     	_log.LogInformation("ProcessTunnelEvent");
		int profile = ev.ProfileId();
		
        bool foundProfile = false;
        int machineId = -1;
        var enumerator = _tunnelStateMachineList.Keys.GetEnumerator();
        while(enumerator.MoveNext() && !foundProfile)
        {
            machineId = enumerator.Current;
            
            if(machineId == profile)
            {
                foundProfile = true;
            }
        }
        
        if(foundProfile)
        {
            if(_tunnelStateMachineList[ machineId ] == null)
            {
                _tunnelStateMachineList[ machineId ] = new TunnelStateMachine.StateTunnelInit();
            }
        
        
            TunnelStateMachine.IBase current = null;
            current = _tunnelStateMachineList[  machineId ]?.OnEvent(this, machineId, ev);
            while( current != null )
            {   
                _tunnelStateMachineList[ machineId ] = current;
                current = null;
                current = _tunnelStateMachineList[ machineId ]?.OnEnter(this, machineId);                
            }       
        }     
    }

	/// <summary>
	/// Called by the background service for the registered ids. An event of the wrong type for its
	/// id throws InvalidCastException from the cast, and other ids are ignored.
	/// </summary>
	public void ProcessEventHandler( ConcurrentMessage msg )
	{
		if(msg.MessageIdentifier == ConcurrentMessage.MessageId.SipTimer)
		{
			ProcessSIP();
		}
		else if(msg.MessageIdentifier == ConcurrentMessage.MessageId.Registration)
		{
			ProcessEventQueueControl((RegMachineEvent)msg.Event);
		}	
		else if(msg.MessageIdentifier == ConcurrentMessage.MessageId.Connection)
		{
			ProcessConnectionEventQueueControl((ConnectionStateEvent)msg.Event);
		}
		else if(msg.MessageIdentifier == ConcurrentMessage.MessageId.Tunnel)
		{
			ProcessTunnelEventQueueControl((TunnelStateEvent)msg.Event);
		}
		else if(msg.MessageIdentifier == ConcurrentMessage.MessageId.Control)
		{
			ProcessEventQueueControl((RegMachineEvent)msg.Event);
		}
	}
}
