/*
 * Decides when SIP accounts register, builds and starts the SIP engine, and handles push-server
 * registration and the app's controlled shutdown. The native engine moves through mSipStackState:
 * CreateSIPUserAgent sets it to CREATED, CreateSIPConnection adds every profile through
 * PrepProfile and sets it to RUNNING, and Register only works once it is RUNNING.
 * _addedPjsipProfiles is shared between PrepProfile and Register so each profile is added to the
 * engine once. Push work builds URLs with GetPushUrl, which prefers a private push server, then
 * the resolved host stored in UserPreferences.resolvedpush, then a built-in default host.
 * StartControlledShutdown queues unregister, push re-register, Shutdown and AppExit events in
 * order, with a 3 second watchdog.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static welvorix.core.Config;

namespace welvorix.business
{
	public partial class RegistrationControl : IRegistrationControl, IConcurrentMessageHandler
	{
		/// <summary>
		/// Returns false only when registration is refused: no licence under sessioncloud (this
		/// also publishes ShowLicenseError), incoming calls off, account disabled, or a push block.
		/// A push block needs both blockregpushcall and the profile being in the push calls list.
		/// For example, IncomingCalls=true, AccountEnabled=true, blockregpushcall=true and listed
		/// gives pushBlock=true and false. A failed Register still returns true and sends a
		/// REGISTER_ERROR event instead. An unknown profile leaves every flag false, so it is
		/// refused.
		/// </summary>
		public bool DetermineRegistration(int profile)
		{
			bool incomingCalls = false;
			bool accountEnabled = false;
			bool pushBlock = false;
			bool inPushCalls = false;
			bool profileFound = false;
			var accounts = Settings.SIPAccounts;
			System.Console.WriteLine($"DetermineRegistration: profile={profile} SIPAccounts.Count={accounts.Count}");
			_nativeLogger.LogInfo($"DetermineRegistration: profile={profile} SIPAccounts.Count={accounts.Count}");
			// The loop does not stop at the first match, so if two accounts share a ProfileId, the
			// last one's flags win.
			foreach (var account in accounts)
			{
				if (account.ProfileId == profile)
				{
					profileFound = true;
					inPushCalls = PushCallsListContains(profile);
					if (account.blockregpushcall == true)
					{
						if (inPushCalls == true)
						{
							pushBlock = true;
						}
					}
					incomingCalls = account.IncomingCalls;
					accountEnabled = account.AccountEnabled;
					System.Console.WriteLine($"DetermineRegistration: found profile={profile} incoming={incomingCalls} enabled={accountEnabled} blocked={pushBlock}");
					_nativeLogger.LogInfo($"DetermineRegistration: found profile={profile} incoming={incomingCalls} enabled={accountEnabled} blocked={pushBlock}");
				}
			}
			if (!profileFound)
			{
				System.Console.WriteLine($"DetermineRegistration: profile={profile} NOT FOUND in SIPAccounts");
				_nativeLogger.LogInfo($"DetermineRegistration: profile={profile} NOT FOUND in SIPAccounts");
			}
			// The licence check runs before the account flags, so an unlicensed cloud session
			// shows the licence error even for a disabled account.
			if (Config.sessioncloud)
			{
				System.Console.WriteLine($"DetermineRegistration: sessioncloud=true licensed={UserPreferences.licensed}");
				_nativeLogger.LogInfo($"DetermineRegistration: sessioncloud=true licensed={UserPreferences.licensed}");
				if (!UserPreferences.licensed)
				{
					System.Console.WriteLine("DetermineRegistration: BLOCKED by licensed=false");
					_nativeLogger.LogInfo("DetermineRegistration: BLOCKED by licensed=false");
					_ea.GetEvent<ShowLicenseError>().Publish("");
					return false;
				}
			}
			if (!incomingCalls || !accountEnabled || pushBlock)
			{
				System.Console.WriteLine($"DetermineRegistration: BLOCKED incoming={incomingCalls} enabled={accountEnabled} blocked={pushBlock}");
				_nativeLogger.LogInfo($"DetermineRegistration: BLOCKED incoming={incomingCalls} enabled={accountEnabled} blocked={pushBlock}");
				return false;
			}
			if (Register(profile) == false)
			{
				var ev = new core.Events.Registration(profile, RegistrationDisplayState.REGISTER_ERROR);
				Service.SendRegistrationEvent(ev);
			}
			return true;
		}

		/// <summary>
		/// Records pp as a push profile of the account whose ProfileId is real, then saves that
		/// account.
		/// </summary>
		public void SetPushProfile(int real, int pp)
		{
			var accounts = Settings.SIPAccounts;
			foreach (var account in accounts)
			{
				if (account.ProfileId == real)
				{
					Settings.PushProfileList[real].Add(pp);
					Settings.UpdateSIPAccount(account);
				}
			}
		}

		public void RemoveSIPProfile(int profile)
		{
		}

		public void ReloadDNS()
		{
		}
		/// <summary>
		/// Builds the engine settings from preferences and config. The user agent is the first
		/// brand profile's AccountName, or _appConfig.AccountName() when that is empty.
		/// </summary>
		public InteropSettings InitialiseSettings()
		{
			var preferences = UserPreferences;
			var config = Config;
			InteropSettings settings = new InteropSettings();

			settings.dns1 = preferences.nameserver1;
			settings.dns2 = preferences.nameserver2;
			settings.enableSipLog = preferences.siplog;
			settings.forwardNumber = "";
			settings.remoteip = "";
			var sipAccount = config?.brandProfile?.FirstOrDefault();
			settings.useragent = !string.IsNullOrEmpty(sipAccount?.AccountName) ? sipAccount.AccountName : _appConfig.AccountName();
			settings.sipport = 0;
			// Maps the preference text to an index: Low=0, Medium=1, HD720=2, HD1080=3. Any other
			// text leaves videoQuality unassigned here.
			if (preferences.videoQuality == "Low")
			{
				settings.videoQuality = 0;
			}
			else if (preferences.videoQuality == "Medium")
			{
				settings.videoQuality = 1;
			}
			else if (preferences.videoQuality == "HD720")
			{
				settings.videoQuality = 2;
			}
			else if (preferences.videoQuality == "HD1080")
			{
				settings.videoQuality = 3;
			}
			settings.defaultProfile = 1;
			settings.videoEnable = config.allowVideo;
			return settings;
		}

		public bool CreateMediaDeviceModule()
		{
			var result = _sipcontrol.CreateMediaDeviceModule(_deviceChangedCallback);
			if (result == false)
			{
				_log.LogInformation("Failed create media device module");
			}
			return result;
		}

		/// <summary>
		/// Returns true without work if the stack is already CREATED or RUNNING, so calling it
		/// again is harmless. The settings must be built before the engine and are kept in
		/// _interopSettings. The media device module result is only logged, so its failure does not
		/// stop engine creation. An exception returns false and leaves the state unchanged.
		/// </summary>
		public bool CreateSIPUserAgent()
		{
			try
			{
				_nativeLogger.LogInfo("CreateSIPUserAgent: ENTERED");
				if (mSipStackState == SipStackState.SIP_STACK_CREATED || mSipStackState == SipStackState.SIP_STACK_RUNNING)
				{
					_nativeLogger.LogInfo($"CreateSIPUserAgent: SKIPPED (state already {mSipStackState})");
					return true;
				}

				var config = Config;
				if (config.sessioncloud)
				{
					var sipAccount = config.accountName;
				}
				_nativeLogger.LogInfo("CreateSIPUserAgent: calling InitialiseSettings");
				_interopSettings = InitialiseSettings();
				_nativeLogger.LogInfo("CreateSIPUserAgent: InitialiseSettings done");
				_nativeLogger.LogInfo("CreateSIPUserAgent: calling CreateMediaDeviceModule");
				CreateMediaDeviceModule();
				_nativeLogger.LogInfo("CreateSIPUserAgent: CreateMediaDeviceModule done");
				_nativeLogger.LogInfo("CreateSIPUserAgent: calling CreateSIPEngine");
				var result = _sipcontrol.CreateSIPEngine(_interopSettings, _logSipMessageCallback);
				_nativeLogger.LogInfo($"CreateSIPUserAgent: CreateSIPEngine returned {result}");
				// A failed engine moves the state to SHUTDOWN. Success moves it to CREATED, which
				// CreateSIPConnection requires, and announces SipStackStarted.
				if (result == false)
				{
					mSipStackState = SipStackState.SIP_STACK_SHUTDOWN;
				}
				else
				{
					mSipStackState = SipStackState.SIP_STACK_CREATED;
					_ea.GetEvent<SipStackStarted>().Publish();
				}
				return result;
			}
			catch (Exception ex)
			{
				_nativeLogger.LogInfo("CreateSIPUserAgent EXCEPTION: " + ex.GetType().Name + ": " + ex.Message);
				_nativeLogger.LogInfo("CreateSIPUserAgent StackTrace: " + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Stops the timer and clears mTimerRunning first, so StartResipTimerFromNative(true) can
		/// start it again on a new engine. The state becomes SHUTDOWN even if DestroySIPEngine
		/// throws, which lets CreateSIPUserAgent build a fresh engine.
		/// </summary>
		public void DestroyUserAgent()
		{
			System.Console.WriteLine("DestroyUserAgent: destroying SIP engine");
			Service.StopResipTimer();
			mTimerRunning = false;
			try
			{
				_sipcontrol.DestroySIPEngine();
			}
			catch (System.Exception ex)
			{
				System.Console.WriteLine($"DestroyUserAgent: DestroySIPEngine error: {ex.Message}");
			}
			mSipStackState = SipStackState.SIP_STACK_SHUTDOWN;
		}

		public void SetDefaultProfile(int profile)
		{
		}



		public void CheckTunnelRegistered(int p)
		{
			var preferences = UserPreferences;
			var config = Config;
			if (config.privatePush == true)
			{
				if (config.pushserverIP != "")
				{
					if (preferences.resolvedpush != null && preferences.resolvedpush != "" && preferences.resolvedpush != PUSHAUTO)
					{
						var server = "https://" + preferences.resolvedpush;
					}
					else
					{
						var server = "https://" + config.pushserverIP;
					}
				}
			}
		}

		/// <summary>
		/// Adds one stored profile to the engine and returns the engine's answer, or false on any
		/// exception. For tunnel profiles with a private push server, the outbound proxy becomes
		/// the push host on port 6000 with TUNNEL transport. The resolved host is used unless it is
		/// empty or PUSHAUTO, otherwise pushserverIP, so a resolved "h" gives "h:6000".
		/// </summary>
		public bool PrepProfile( int profileId)
		{

			try
			{
				var preferences = UserPreferences;
				var config = Config;
				var registerProfile = Settings.GetProfile(profileId);
				if (registerProfile != null && registerProfile.EnableTunnel == true)
				{
					if (config.privatePush == true)
					{
						if (config.pushserverIP != "")
						{
							if (preferences.resolvedpush != null && preferences.resolvedpush != "" && preferences.resolvedpush != PUSHAUTO)
							{
								registerProfile.OutboundDomain = preferences.resolvedpush + ":6000";
								registerProfile.OutboundEnabled = true;
								registerProfile.OutboundTransport = "TUNNEL";
							}
							else
							{
								registerProfile.OutboundDomain = config.pushserverIP + ":6000";
								registerProfile.OutboundEnabled = true;
								registerProfile.OutboundTransport = "TUNNEL";
							}
						}
					}
				}
				registerProfile.completeAor();
				// A registration Call-ID is created once and saved, so later REGISTERs reuse it.
				if (string.IsNullOrEmpty(registerProfile.RegCallId))
				{
					registerProfile.RegCallId = Guid.NewGuid().ToString("N");
					SaveProfiles(registerProfile, false);
				}
				var result = _sipcontrol.AddProfile(InteropUtility.ConverttoInteropProfile(registerProfile));
				// Recording the id stops Register from adding the same profile to the engine
				// again.
				if (result)
				{
					_addedPjsipProfiles.Add(registerProfile.ProfileId);
				}
				return result;
			}
			catch (System.Exception ex)
			{
				_log.LogInformation(ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Only runs from the CREATED state; any other state returns false. Each account is given a
		/// SipInstance GUID and an RInstance in "urn:uuid:&lt;SipInstance&gt;" form, and is then
		/// added through PrepProfile.
		/// </summary>
		public bool CreateSIPConnection()
		{
			try
			{
				if ( mSipStackState == SipStackState.SIP_STACK_CREATED)
				{
					var profiles = Settings.SIPAccounts;
					_log.LogInformation(" profiles count " + profiles?.Count);
					foreach (var account in profiles)
					{
						_log.LogInformation($"Profile: Name={account.AccountName} Domain={account.Domain} Proxy={account.Proxy} User={account.Username} Config={account.Config}");

						if (string.IsNullOrEmpty(account.SipInstance))
						{
							account.SipInstance = Guid.NewGuid().ToString();
						}

						if (string.IsNullOrEmpty(account.RInstance) || !account.RInstance.StartsWith("urn:uuid:"))
						{
							account.RInstance = $"urn:uuid:{account.SipInstance}";
						}

						var user = account.AccountName;

						// One failed profile aborts the whole connection with an error message.
						// Profiles added before it stay in the engine and the state stays CREATED.
						if (!PrepProfile(account.ProfileId))
						{
							var sipaccounterr = _errorResource.GetString("SIPAccountError");
							_ea.GetEvent<ShowBasicErrorMessageEvent>().Publish(sipaccounterr);
							return false;
						}
					}
					var result = false;
					if ( mSipStackState == SipStackState.SIP_STACK_CREATED)
					{
						_log.LogInformation( " starting the the connection ");
						// Pre-resolve SRV/NAPTR now that profiles are registered.
						CheckDns();
						// Without the timer delegate the connection is not started and false is
						// returned. Only a successful StartConnection moves the state to RUNNING.
						if (_resiptimerdelegate != null)
						{
							result = _sipcontrol.StartConnection(_resiptimerdelegate, _registerCallbacks,
								_incomingTextCallback, _messageCallbacks, _incomingNotifyCallback
							);
							if( result == true)
							{
								mSipStackState = SipStackState.SIP_STACK_RUNNING;
							}
						}
					}
					else
					{
						_log.LogInformation( " Not starting as SIP stack already started ");
					}
					return result;
				}
			}
			catch (Exception ex)
			{
				_log.LogError(ex.StackTrace);
				return false;
			}
			return false;
		}

		public FileInfo getLogStorageDir(string name)
		{
			return null;
		}

		/// <summary>
		/// mTimerRunning makes both directions idempotent, so repeated start or stop requests from
		/// native code reach the background service only once.
		/// </summary>
		public void StartResipTimerFromNative(bool start)
		{
			if (start == true)
			{
				if (mTimerRunning == false)
				{
					_log.LogInformation( "start resip timer ");
					_backgroundservice.StartResipTimer();
					mTimerRunning = true;
				}
			}
			else
			{
				// Stopping a running timer also means the connection has ended, so the SIP stack
				// shutdown is completed and mShutDown is set.
				if (mTimerRunning == true)
				{
					_log.LogInformation( "connection stopped so stop resip timer ");
					_backgroundservice.StopResipTimer();
					mTimerRunning = false;
					// The SIP stack is idle, so complete the requested shutdown.
					SipStackShutdown();
					mShutDown = true;
				}
			}
		}


		/// <summary>
		/// Returns false for an unknown profile or when the stack is not RUNNING. In that case the
		/// profile is not marked pending.
		/// </summary>
		public bool Register(int profile)
		{
			foreach (var account in Settings.SIPAccounts)
			{
				if (account.ProfileId == profile)
				{
					_log.LogInformation(" Register called " + account.ProfileId);
					if (mSipStackState != SipStackState.SIP_STACK_RUNNING)
					{
						System.Console.WriteLine($"Register: profile={profile} FAILED - SIP stack not running (state={mSipStackState})");
						_nativeLogger.LogInfo($"Register: profile={profile} FAILED - SIP stack not running (state={mSipStackState})");
						return false;
					}
					// _pendingRegistrations is shared across threads, so the check and the add
					// happen under one lock. A profile already pending returns true without
					// sending another REGISTER.
					lock (_pendingRegLock)
					{
						if (_pendingRegistrations.Contains(profile))
						{
							System.Console.WriteLine($"Register: profile={profile} already has pending registration, skipping");
							return true;
						}
						_pendingRegistrations.Add(profile);
					}
					// A zero CSeq is seeded with a random value below 999999999, and every call
					// then adds 1000. For example, a seed of 5000 sends 6000, and the next call
					// sends 7000. The new CSeq and Call-ID are saved before the profile is
					// converted, so they reach the engine.
					if (account.registerCseq == 0)
					{
						var ran = new System.Random();
						var cseq = ran.Next(999999999);
						account.registerCseq = cseq;
					}
					account.registerCseq = account.registerCseq + 1000;
					if (account.RegCallId == null || account.RegCallId == "")
					{
						account.RegCallId = Guid.NewGuid().ToString("N");
					}
					SaveProfiles(account, false);

					account.completeAor();
					var registerProfile = InteropUtility.ConverttoInteropProfile(account);
					// Profiles that PrepProfile has not added yet are added here first, because
					// RegisterProfile needs a known profile.
					if (!_addedPjsipProfiles.Contains(account.ProfileId))
					{
						System.Console.WriteLine($"Register: adding profile {account.ProfileId} to PJSIP engine");
						_sipcontrol.AddProfile(registerProfile);
						_addedPjsipProfiles.Add(account.ProfileId);
					}
					System.Console.WriteLine($"Register: calling native RegisterProfile for profile={account.ProfileId}");
					var registerResult = _sipcontrol.RegisterProfile(registerProfile);
					System.Console.WriteLine($"Register: native RegisterProfile returned {registerResult} for profile={account.ProfileId}");
					return registerResult;
				}
			}
			return false;
		}

		public void Unregister(int profile)
		{
			_log.LogInformation( " Unregister called " + profile);
			_sipcontrol.UnregisterProfile(profile);
		}

		/// <summary>
		/// Asks the engine to register in the background only for PushSingleRegister accounts while
		/// incoming calls are in Push mode, which matches the shutdown's willSwitchToPush rule.
		/// </summary>
		public void AppTerminateRegister(int profile)
		{
			_log.LogInformation( " AppTerminateRegister called " + profile);
			bool registeronbackground = false;
			var account = Settings.GetProfile(profile);
			if (account!= null)
			{
				if (account.PushRegistrationMode == "PushSingleRegister")
				{
					if (UserPreferences.incomingCallsMode == "Push")
					{
						registeronbackground = true;
					}
				}
			}
			_sipcontrol.UnregisterTerminateProfile(profile, registeronbackground);
		}

		public void StartTargetRefreshTimer(int callId)
		{
			var ev = new core.Events.TargetRefreshEvent(callId);
			Service.SendCallEvent(ev);
		}

		/// <summary>
		/// After 500 ms the event is marked complete and a DummyEvent is sent through the
		/// connection event path.
		/// </summary>
		public void StartShutdownTimer(TimerEvent ev)
		{
			Task.Run(async () =>
			{
				await Task.Delay(500);
				_log.LogInformation("Shutdown timer timed out");
				ev.MarkComplete(true);
				var evt = new DummyEvent();
				Service.SendConnectionEvent(evt);
			});
		}

		// Set once a controlled shutdown has started.
		public bool IsShuttingDown { get; private set; } = false;

		/// <summary>
		/// Runs as async void, so callers cannot await it and exceptions that are not caught here
		/// are not seen by them. An active call makes it return before IsShuttingDown is set. If
		/// the call check itself fails, the shutdown goes ahead. The steps are sent in a fixed
		/// order, with delays between them.
		/// </summary>
		public async void StartControlledShutdown()
		{
			// Do not shut down while a call is in progress.
			try
			{
				var callControl = ContainerLocator.Container?.Resolve<ICallControl>();
				if (callControl != null && callControl.CallDisplayList.Count > 0)
				{
					System.Console.WriteLine($"StartControlledShutdown: ignoring Exit — call in progress, count={callControl.CallDisplayList.Count}");
					return;
				}
			}
			catch (System.Exception ex)
			{
				System.Console.WriteLine($"StartControlledShutdown: call-in-progress check failed, proceeding: {ex.Message}");
			}

			IsShuttingDown = true;
			// Reset the per-shutdown completion flag so the watchdog only trips on this shutdown.
			_shutdownComplete = false;

			// 1. Publish offline presence first.
			System.Console.WriteLine("StartControlledShutdown: publishing offline presence");
			try
			{
				PublishPresence("closed", "offline", "Offline");
			}
			catch (System.Exception ex) { System.Console.WriteLine($"StartControlledShutdown: publish offline failed: {ex.Message}"); }

			await Task.Delay(200);

			// 2. Unregister every account that will not switch to push mode.
			System.Console.WriteLine("StartControlledShutdown: unregistering all accounts");
			var accounts = Settings.SIPAccounts;
			var currentMode = UserPreferences?.incomingCallsMode;
			foreach (var account in accounts)
			{
				// Accounts that will carry on through push are left registered. Every other
				// account gets a BackgroundUnregisterEvent.
				bool willSwitchToPush = account.PushRegistrationMode == "PushSingleRegister" && currentMode == "Push";
				if (!willSwitchToPush)
				{
					var evnt = new BackgroundUnregisterEvent(account.ProfileId);
					Service.SendRegistrationEvent(evnt);
				}
			}

			// 3. Brief delay for REGISTER sends to complete
			await Task.Delay(500);

			// 4. Re-register for push before the SIP stack is torn down.
			if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
			{
				var prefs = UserPreferences;
				var url = GetPushUrl("AddPushProfile");
				foreach (var p in _settings.SIPAccounts)
				{
					// Here every mode other than MultipleRegistrations is re-registered, which is
					// wider than the PushSingleRegister test above. Each account is awaited in
					// turn, and a failure only skips that account.
					if (p.PushRegistrationMode != "MultipleRegistrations" && prefs.incomingCallsMode == "Push"
						&& p.IncomingCalls && p.AccountEnabled)
					{
						try
						{
							System.Console.WriteLine($"StartControlledShutdown: awaiting push register for profile {p.ProfileId}");
							await _pushservice.RegisterPushAccount(url, p, false);
							System.Console.WriteLine($"StartControlledShutdown: push register complete for profile {p.ProfileId}");
						}
						catch (System.Exception ex)
						{
							System.Console.WriteLine($"StartControlledShutdown: push register failed: {ex.Message}");
						}
					}
				}
			}

			// 5. Drain the SIP stack.
			System.Console.WriteLine("StartControlledShutdown: sending Shutdown");
			var ev = new ShutdownEvent();
			Service.SendConnectionEvent(ev);

			// 6. Signal app exit after the SIP drain is kicked off
			System.Console.WriteLine("StartControlledShutdown: sending AppExit");
			var appExit = new AppExit();
			Service.SendConnectionEvent(appExit);

			// 7. Watchdog: if the shutdown has not completed within 3s, exit the process anyway.
			_ = Task.Run(async () =>
			{
				await Task.Delay(3000);
				if (!_shutdownComplete)
				{
					System.Console.WriteLine("StartControlledShutdown: watchdog — HandleShutdown did not complete in 3s, force-killing process for recovery");
					try { System.Environment.Exit(0); } catch { }
				}
				else
				{
					System.Console.WriteLine("StartControlledShutdown: watchdog — HandleShutdown completed cleanly, no force-kill needed");
				}
			});
		}

		// Publishes ReadyExitApplication so the host can close the app.
		public void SendExitEvent()
		{
			_ea.GetEvent<ReadyExitApplication>().Publish();
		}

		/// <summary>
		/// After 20 seconds, if PushExpiryEvent.Expired is still false and the mobile app is in the
		/// background, the push calls list is cleared and calls move back to push. The ev argument
		/// is not read.
		/// </summary>
		public void StartPushExpiryTimer(PushExpiryEvent ev)
		{
			Task.Run(async () =>
			{
				await Task.Delay(20000);
				if (PushExpiryEvent.Expired == false)
				{
					var callcontrol = ContainerLocator.Container.Resolve<ICallControl>();
					if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
					{
						if (callcontrol.GetInBackground())
						{
							ClearPushCallsList();
							callcontrol.MoveToPush();
						}
					}
				}
			});
		}

		/// <summary>
		/// Same as the push expiry timer with a 10 second delay, keyed on TextMessageEvent.Expired.
		/// It does not clear the push calls list.
		/// </summary>
		public void StartMessageExpiryTimer()
		{
			Task.Run(async () =>
			{
				await Task.Delay(10000);
				if (TextMessageEvent.Expired == false)
				{
					var callcontrol = ContainerLocator.Container.Resolve<ICallControl>();
					if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
					{
						if (callcontrol.GetInBackground())
						{
							callcontrol.MoveToPush();
						}
					}
				}
			});
		}


		/// <summary>
		/// Registers each enabled account that accepts incoming calls with the push server, one at
		/// a time, when the mode is Push. Because the try wraps the loop, one exception stops the
		/// remaining accounts and is only logged.
		/// </summary>
		public async void PushRegister()
		{
			try
			{
				var prefs = UserPreferences;

				var url = GetPushUrl("AddPushProfile");
				_log.LogInformation("PushRegister " + url);
				_ea.GetEvent<LogInfoEvent>().Publish("PushRegister " + url);
				var accounts = Settings.SIPAccounts;
				foreach (var account in accounts)
				{
					if (prefs.incomingCallsMode == "Push" && account.IncomingCalls && account.AccountEnabled)
					{
						await _pushservice.RegisterPushAccount(url, account, false);
					}
				}
			}
			catch (System.Exception ex)
			{
				_log.LogInformation(ex.StackTrace);
			}
		}

		/// <summary>
		/// Registers a single profile under the same Push, IncomingCalls and AccountEnabled gate as
		/// PushRegister, and logs why a profile was skipped. foreground is passed through to
		/// RegisterPushAccount. As async void, callers continue before the request finishes.
		/// </summary>
		public async void PushProfileRegister( Profile p, bool foreground = false)
		{
			try
			{
				var prefs = UserPreferences;
				var url = GetPushUrl("AddPushProfile");
				_log.LogInformation("PushProfileRegister " + url);
				_ea.GetEvent<LogInfoEvent>().Publish($"[Push] PushProfileRegister: ENTRY user={p?.Username} profileId={p?.ProfileId} mode={p?.PushRegistrationMode} incomingCallsMode={prefs?.incomingCallsMode} IncomingCalls={p?.IncomingCalls} AccountEnabled={p?.AccountEnabled} foreground={foreground} url={url}");
				if (prefs.incomingCallsMode == "Push" && p.IncomingCalls && p.AccountEnabled)
				{
					_ea.GetEvent<LogInfoEvent>().Publish($"[Push] PushProfileRegister: CALL RegisterPushAccount user={p.Username} profileId={p.ProfileId} foreground={foreground}");
					await _pushservice.RegisterPushAccount(url, p, foreground);
				}
				else
				{
					_ea.GetEvent<LogInfoEvent>().Publish($"[Push] PushProfileRegister: SKIP user={p?.Username} reason=gate (incomingCallsMode={prefs?.incomingCallsMode} IncomingCalls={p?.IncomingCalls} AccountEnabled={p?.AccountEnabled})");
				}
			}
			catch (System.Exception ex)
			{
				_log.LogInformation(ex.StackTrace);
			}
		}

		public void EnsurePushRegistration()
		{
			_pushservice.EnsurePushRegistration();
		}

		private string GetPushUrl(string function)
		{
			var config = Config;
			
		if (config.privatePush && !string.IsNullOrEmpty(config.pushserverIP))
		{
			var url = $"https://{config.pushserverIP}/parse/functions/{function}";
			_ea.GetEvent<LogInfoEvent>().Publish("GetPushUrl (private): " + url);
			return url;
		}

		// For cloud shells, use resolved push server, but fall back to default if not yet resolved
		var effective = ResolveEffectivePushIp(null);
		Console.WriteLine($"GetPushUrl: resolved={effective}");
		return $"https://{effective}/parse/functions/{function}";
		}

		/// <summary>
		/// Picks the push host in priority order: a private server's IP, then the stored resolved
		/// host unless it is empty or PUSHAUTO, then the built-in default. The fallback argument is
		/// not read.
		/// </summary>
		private string ResolveEffectivePushIp(string fallback)
		{
			var config = Config;
			if (config.privatePush && !string.IsNullOrEmpty(config.pushserverIP))
			{
				return config.pushserverIP;
			}
			var resolved = UserPreferences.resolvedpush;
			if (!string.IsNullOrEmpty(resolved) && resolved != PUSHAUTO)
			{
				return resolved;
			}
			return "notify-relay.example";
		}

		public void DeletePushProfile(int p)
		{
			var url = GetPushUrl("DeleteProfile"); 
			_ea.GetEvent<LogInfoEvent>().Publish("DeletePushProfile " + url);
		}

		/// <summary>
		/// A missing resolved host is filled with the default and saved before probing, so URLs
		/// built during the probe agree. Preferences are read again after the probe because the
		/// resolver saves its choice through _settings.
		/// </summary>
		public async void ResolvePushServer()
		{
			try
			{
				var prefs = UserPreferences;
				Console.WriteLine($"ResolvePushServer: current={prefs.resolvedpush} needsRefresh={PushServerResolver.NeedsRefresh(prefs)}");

				// Persist a default push server when none has been chosen yet, so every
				// subsequent GetPushUrl() resolves to the same value.
				if (string.IsNullOrEmpty(prefs.resolvedpush))
				{
					prefs.resolvedpush = "notify-relay.example";
					_settings.UpdatePreferences(prefs);
					Console.WriteLine($"ResolvePushServer: set initial default={prefs.resolvedpush}");
					// Fall through to the probe below in case the default isn't reachable.
				}

				Console.WriteLine("ResolvePushServer: probing...");
				var previousHost = await PushServerResolver.ResolveBestPushServerAsync(prefs, _settings, _log);
				prefs = UserPreferences;
				Console.WriteLine($"ResolvePushServer: resolved={prefs.resolvedpush}");

				// A non-empty previous host means the resolver switched servers. Every profile is
				// unregistered from the old host, then MultipleRegistrations profiles are
				// registered again. Those re-registrations are async void calls and are not
				// awaited.
				if (!string.IsNullOrEmpty(previousHost))
				{
					Console.WriteLine($"ResolvePushServer: switched away from '{previousHost}', unregistering from it");
					_ea.GetEvent<LogInfoEvent>().Publish($"ResolvePushServer: switched '{previousHost}' -> '{prefs.resolvedpush}'");
					await UnregisterFromPushHostAsync(previousHost);
					// Re-register MultipleRegistrations profiles on the new host.
					var multiProfiles = Settings.SIPAccounts
						.Where(p => p.PushRegistrationMode == "MultipleRegistrations")
						.ToList();
					foreach (var profile in multiProfiles)
					{
						Console.WriteLine($"ResolvePushServer: re-registering profile {profile.ProfileId} on '{prefs.resolvedpush}'");
						PushProfileRegister(profile, false);
					}
				}
			}
			catch (Exception ex) { Console.WriteLine($"ResolvePushServer error: {ex.Message}"); }
		}

		/// <summary>
		/// Sends every stored profile id, whatever its push mode, to the given host's
		/// UnregisterAllProfiles function. With no profiles it sends nothing. Errors are only
		/// written to the console.
		/// </summary>
		private async System.Threading.Tasks.Task UnregisterFromPushHostAsync(string host)
		{
			try
			{
				var profileIds = new List<int>();
				foreach (var p in Settings.SIPAccounts)
					profileIds.Add(p.ProfileId);
				if (profileIds.Count == 0)
				{
					Console.WriteLine($"UnregisterFromPushHostAsync: no profiles in store, skipping unregister from {host}");
					return;
				}
				var url = $"https://{host}/parse/functions/UnregisterAllProfiles";
				_ea.GetEvent<LogInfoEvent>().Publish($"UnregisterFromPushHost {url} profileCount={profileIds.Count}");
				await _pushservice.UnregisterPushAccount(url, profileIds, false);
			}
			catch (Exception ex) { Console.WriteLine($"UnregisterFromPushHostAsync error: {ex.Message}"); }
		}

		/// <summary>
		/// Collects Push-mode accounts with incoming calls, leaving out any whose blockregpushcall
		/// is set and whose PushCallsList entry is true. For example, blockregpushcall=true with an
		/// entry of false is still included. The ids go to the SyncProfiles URL only when at least
		/// one remains, and any exception is swallowed.
		/// </summary>
		public async void SyncPushProfiles()
		{
			try
			{
				var profileIds = new List<int>();
				var prefs = UserPreferences;
				var url = GetPushUrl("SyncProfiles");
				_ea.GetEvent<LogInfoEvent>().Publish("SyncPushProfiles " + url);
				foreach (var account in Settings.SIPAccounts)
				{
					if (prefs.incomingCallsMode == "Push" && account.IncomingCalls)
					{
						bool inList = false;
						if (PushCallsListContains(account.ProfileId) == true)
						{
							inList = PushCallsList[account.ProfileId];
						}
						if (account.blockregpushcall == false || inList == false)
						{
							profileIds.Add(account.ProfileId);
						}
					}
				}

				if (profileIds.Count > 0)
				{
					await _pushservice.UnregisterPushAccount(url, profileIds, false);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
