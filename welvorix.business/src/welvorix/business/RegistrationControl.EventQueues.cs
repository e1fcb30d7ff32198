/*
 * Routes registration, tunnel and connection events through three queues and runs the top-level
 * connection state machine that moves between Idle, WaitingForNetwork, Connected and Background.
 * Each ProcessXxxControl method appends an event and drains its queue only when no drain is
 * already running, so an event raised while another is being handled waits its turn instead of
 * nesting. ProcessConnectionEvent dispatches each connection event to handlers that share
 * _connectionPhase, _profileRegStates and the DisplayState list of AccountInfo entries. The rest
 * of the file keeps those per-profile maps and display entries in step as profiles are
 * initialised, added or removed, and forwards presence, busy-lamp and message requests to
 * _sipcontrol.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

using welvorix.services.interfaces;
using welvorix.core;
using static welvorix.core.Events;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using static welvorix.business.TunnelStateMachine;

namespace welvorix.business
{      
    public partial class RegistrationControl : IRegistrationControl, IConcurrentMessageHandler
    {
        /// <summary>
        /// Converts the current active profile on every call, so a subscription always goes out
        /// under whichever profile is active at that moment.
        /// </summary>
        public void SubscribeBusyLamp(string aor, bool subscribe) {
            var profile = InteropUtility.ConverttoInteropProfile(Settings.ActiveProfile());
            _sipcontrol.SubscribeBusyLamp(profile, aor, subscribe);
        }

        /// <summary>
        /// Any failure, including an exception from the conversion or from _sipcontrol, is logged
        /// to the presence log and never reaches the caller.
        /// </summary>
        public void SubscribePresence(string aor, bool subscribe) {
            try {
                var profile = Settings.ActiveProfile();
                // With no active profile the request is dropped, not queued for later.
                if (profile == null) {
                    PresenceLog("[Presence] SubscribePresence: no active profile, skipping");
                    return;
                }
                PresenceLog($"[Presence] SubscribePresence: aor={aor} subscribe={subscribe} profile={profile.Username}@{profile.Subdomain}.{profile.Domain}");
                var ip = InteropUtility.ConverttoInteropProfile(profile);
                _sipcontrol.SubscribePresence(ip, aor, subscribe);
            } catch (Exception ex) {
                PresenceLog($"[Presence] SubscribePresence EXCEPTION: {ex.GetType().Name}: {ex.Message}");
            }
        }

        /// <summary>
        /// Like SubscribeBusyLamp, this publishes under the active profile as it is at call time.
        /// </summary>
        public void PublishPresence(string status, string activity, string note) {
            var profile = InteropUtility.ConverttoInteropProfile(Settings.ActiveProfile());
            _sipcontrol.PublishPresence(profile, status, activity, note);
        }

        public void TermConnections()
        {
        }

        /// <summary>
        /// Events go in at the front and are taken from the back, so they are handled oldest first.
        /// </summary>
        public void ProcessEventQueueControl(RegMachineEvent ev)
        {
            try {
                mEventQueue.AddFirst(ev);
                // If a drain is already running, for example because a handler further up the
                // stack queued this event, the event only waits in the queue and the running loop
                // picks it up.
                if(mProcessingEvent==false)
                    ProcessEventQueue();
            } catch(Exception e) {
                _log.LogInformation(e.StackTrace);
                _log.LogDebug(e.StackTrace);
            }
        }  
        
        /// <summary>
        /// Same front-in, back-out ordering and re-entry guard as ProcessEventQueueControl, applied
        /// to tunnel events.
        /// </summary>
        public void ProcessTunnelEventQueueControl(TunnelStateEvent ev)
        {
            try {
                mTunnelEventQueue.AddFirst(ev);
                if(mProcessingTunnelEvent==false)
                    ProcessTunnelEventQueue();
            } catch(Exception e) {
                _log.LogInformation(e.StackTrace);
            }
        }  
        
        /// <summary>
        /// HandleAppStart calls this while the connection queue is being drained, and the flag
        /// makes that NetworkConnected event wait until the current event returns.
        /// </summary>
        public void ProcessConnectionEventQueueControl(ConnectionStateEvent ev)
        {
            try {
                mConnectionEventQueue.AddFirst(ev);
                if(mProcessingConnectionEvent==false)
                    ProcessConnectionEventQueue();
            } catch(Exception e) {
                _log.LogInformation(e.StackTrace);
            }
        }

        /// <summary>
        /// Each event is removed before it is handled, so an event that throws is logged to the
        /// console and dropped, and the loop moves on to the next one.
        /// </summary>
        public void ProcessConnectionEventQueue()
        {
            mProcessingConnectionEvent = true;
            while(mConnectionEventQueue.Count>0) {
                try {
                    ConnectionStateEvent ev = mConnectionEventQueue.Last();
                    mConnectionEventQueue.RemoveLast();
                    ProcessConnectionEvent(ev);
                } catch(Exception ex) {
                    Console.WriteLine("ProcessConnectionEventQueue Exception: "+ex.Message);
                }
            }
            // The flag is cleared only once the queue is empty, so events added by handlers during
            // the loop are processed in this same pass.
            mProcessingConnectionEvent = false;    
        }

        public void ProcessTunnelEventQueue()
        {
            TunnelStateEvent ev = null;
            // The event at the back stays queued until it reports it is finished. Processing stops
            // at the first event that is not ready, which keeps tunnel events in strict order; a
            // later call resumes from that event. An event that throws is logged and dropped.
            mProcessingTunnelEvent = true;
            while(mTunnelEventQueue.Any()) {
                try {
                    ev = mTunnelEventQueue.Last(); 
                    // An event whose task is ready is handled, and it is removed only if its task
                    // still reports ready afterwards; otherwise it stays at the back and the loop
                    // stops.
                    if (ev.ProcessTask()){
                        ProcessTunnelEvent(ev);
                        if(ev.ProcessTask()) {
                            mTunnelEventQueue.RemoveLast();
                        } else {
                            break;
                        }
                    } else if (ev.Complete()) {
                        mTunnelEventQueue.RemoveLast();
                    } else {
                        break;
                    }
                } catch(Exception ex) {
                    _log.LogInformation(ex.StackTrace);
                    // Only the event being examined when the exception was thrown is removed; the
                    // loop then goes on with the next one.
                    mTunnelEventQueue.Remove(ev);
                }
            }
            mProcessingTunnelEvent = false;    
        }

        public void ProcessEventQueue()
        {
            // Registration events are drained in the same oldest-first way; each one is removed
            // before ProcessRegistrationEvent runs.
            mProcessingEvent = true;
            while(mEventQueue.Count>0) {
                try {
                    RegMachineEvent ev = mEventQueue.Last();
                    mEventQueue.RemoveLast();
                    ProcessRegistrationEvent(ev);
                } catch(Exception ex) {
                    Console.WriteLine("ProcessEventQueue Exception: "+ex.Message);
                }
            }
            mProcessingEvent = false;    
        }

        /// <summary>
        /// Only the connection phase is reset here; per-profile maps and display entries are left
        /// as they are.
        /// </summary>
        public void initConnectionStateMachine()
        {
            _connectionPhase = ConnectionPhase.Idle;
        }

        //
        // Destroy all current state machines back to Idle so they can be re-initialised.
        //
        public void ClearStateMachines()
        {
            // Remove all profiles from pjsua so re-init is clean
            foreach (int id in _profileRegStates.Keys.ToList()) {
                // Each removal is attempted on its own and its errors are ignored, so a single
                // failing id cannot stop the rest; the keys are copied first because the map is
                // cleared right after.
                try { _sipcontrol.RemoveProfile(id); } catch { }
            }
            // Both maps are emptied even when a removal failed, so the next initialisation starts
            // from no profiles.
            _profileRegStates.Clear();
            _addedPjsipProfiles.Clear();
        }

        // initalize state machine list from account list
        public void initProfileMaps(ObservableCollection<Profile> accounts)
        {
            // Any exception is only logged and ends the loop, so profiles after the failing one
            // get no state entry.
            try {
                _profileRegStates.Clear();
                // The push profile map is rebuilt from scratch together with the registration
                // states, one empty list per non-tunnel profile.
                Settings.PushProfileList.Clear();
                foreach (Profile p in accounts) {
                    // Tunnel profiles are skipped here; initTunnelProfileMaps handles them.
                    if(p.EnableTunnel == false) {
                        _log.LogInformation("Init state machine profile "+p.ProfileId.ToString());
                        _profileRegStates.Add(p.ProfileId, ProfileRegState.Init);
                        Settings.PushProfileList.Add(p.ProfileId, new List<int>());
                        // An existing display entry is reused so that anything bound to it keeps
                        // its reference; SingleOrDefault throws if two entries share an id, and
                        // that ends up in the catch.
                        AccountInfo info = DisplayState.SingleOrDefault(x => x.profileId==p.ProfileId);
                        if(info == null) {
                            info = new AccountInfo();
                            DisplayState.Add(info);
                        }
                        info.state = RegistrationDisplayState.NOT_REGISTERED;
                        info.profileId = p.ProfileId;
                        info.accountName = p.AccountName;
                        UpdateReg regInfo = new UpdateReg(info.state, info.profileId, -1);
                        // Observers are told that each profile starts as NOT_REGISTERED.
                        _ea.GetEvent<RegStateNotification>().Publish(regInfo);
                    }
                }
            } catch(Exception e) {
                _log.LogInformation(e.Message);
            }
        }

        /// <summary>
        /// Refreshes ids and account names of non-tunnel display entries, adding missing ones,
        /// without changing any registration state.
        /// </summary>
        private void UpdateDisplayState()
        {
            try {
                foreach (Profile p in Settings.SIPAccounts) {
                    if(p.EnableTunnel == false) {
                        
                        AccountInfo info = DisplayState.SingleOrDefault(x => x.profileId==p.ProfileId);
                        if(info == null) {
                            info = new AccountInfo();
                            DisplayState.Add(info);
                        }
                        info.profileId = p.ProfileId;
                        info.accountName = p.AccountName;
                    }
                }
            } catch(Exception e) {
                _log.LogInformation(e.Message);
            }
        }

        //
        // Update Windows taskbar overlay icon based on overall registration state
        //
        private void UpdateOverlayIcon()
        {
            // Runs only in a classic desktop lifetime with a main window; missing windows or
            // handles, an active profile with no display entry, or more than one matching entry
            // all throw inside the try and leave the icon untouched.
            try {
                // Get the main window's platform handle
                if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
                    var window = desktop.MainWindow;
                    if (window != null) {
                        var platformHandle = window.TryGetPlatformHandle();
                        var handle = platformHandle.Handle;
                        
                        // Determine the active profile's state
                        Profile current = Settings.ActiveProfile();
                        AccountInfo info = DisplayState?.Single(x => x.profileId==current.ProfileId);
                        
                        // REGISTERED shows the Registered overlay, while NOT_REGISTERED and
                        // REGISTERING both show NotRegistered; any other state leaves the current
                        // icon in place.
                        if (info.state == RegistrationDisplayState.REGISTERED) {
                            // GREEN - registered
                            SetOverlayIcon(handle, OverlayIconType.Registered, null);
                        } else if (info.state == RegistrationDisplayState.NOT_REGISTERED) {
                            // YELLOW - registering
                            SetOverlayIcon(handle, OverlayIconType.NotRegistered, null);
                        } else if(info.state == RegistrationDisplayState.REGISTERING) {
                            // YELLOW - registering
                            SetOverlayIcon(handle, OverlayIconType.NotRegistered, null);
                        } else if (info.state == RegistrationDisplayState.REGISTERING) {
                            SetOverlayIcon(handle, OverlayIconType.NotRegistered, null);
                        }
                    }
                }
            } catch (Exception) {
                // Silently ignore if window or handle not available
            }
        }

        //
        // Initialize tunnel profiles and create state machine list    
        //
        public void initTunnelProfileMaps(ObservableCollection<Profile> accounts)
        {
            // Tunnel profiles get a null entry in the tunnel machine map; unlike initProfileMaps
            // nothing here catches exceptions, so a failure reaches the caller.
            _tunnelStateMachineList.Clear();
            foreach (Profile p in accounts) {
                if(p.EnableTunnel) {
                    _log.LogInformation("Init tunnel machine profile "+p.ProfileId.ToString());
                    _tunnelStateMachineList.Add(p.ProfileId, null);
                    AccountInfo info = DisplayState.SingleOrDefault(x => x.profileId==p.ProfileId);
                    if(info == null) {
                        info = new AccountInfo();
                        DisplayState.Add(info);
                    }
                    // Display entries for tunnel profiles are reset to NOT_REGISTERED, but no
                    // RegStateNotification is published for them.
                    info.state = RegistrationDisplayState.NOT_REGISTERED;
                    info.profileId = p.ProfileId;
                    info.accountName = p.AccountName;
                }
            }
        }

        //
        // have we torn down the stack
        //
        public bool StackShutdown()
        {
            // Reports the mShutDown flag as it stands; this method does not change it.
            return mShutDown;
        }

        //
        // state machines get created on startup.  users may add runtime profiles over time.  
        // these need a state machine added for tracking 
        //
        public void AddProfileToTMList(Profile p)
        {
            _log.LogInformation("Adding new profile to state machine list p="+p.ProfileId.ToString());
            // The profile gets a null tunnel machine entry, in the same way as in
            // initTunnelProfileMaps.
            _tunnelStateMachineList.Add(p.ProfileId, null);
            AccountInfo info = new AccountInfo();
            info.state = RegistrationDisplayState.NOT_REGISTERED;
            info.profileId = p.ProfileId;
            info.accountName = p.AccountName;
            // If a display entry for this profile already exists, it is kept as it is and the
            // freshly built one is discarded, so its state is not reset.
            if(DisplayState.SingleOrDefault(x => x.profileId==p.ProfileId) == null)
                DisplayState.Add(info);
        }

        public void AddProfileToSMList(Profile p)
        {
            // The empty catch means that a failure at any step, such as adding an id that is
            // already present, silently skips every later step, including the RegInitEvent.
            try {
                _log.LogInformation("Adding new profile to state machine list p="+p.ProfileId.ToString());
                _profileRegStates.Add(p.ProfileId, ProfileRegState.Init);
                Settings.PushProfileList.Add(p.ProfileId, new List<int>());
                AccountInfo info = new AccountInfo();
                info.profileId = p.ProfileId;
                info.accountName = p.AccountName;
                info.state = RegistrationDisplayState.NOT_REGISTERED;
                // Observers receive the new entry before it is added to DisplayState, and even
                // when an entry with this id is already there.
                _ea.GetEvent<DisplayStateEvent>().Publish(info);
                _log.LogInformation("Adding to display list="+info.profileId.ToString());
                if(DisplayState.SingleOrDefault(x => x.profileId==p.ProfileId) == null)
                    DisplayState.Add(info);

                RegInitEvent ev = new RegInitEvent(p.ProfileId);
                // Registration for the new profile starts through the service rather than by
                // calling the registration handler directly.
                Service.SendRegistrationEvent(ev);
            } catch(Exception) {}
        }

        public void AddDisplayStateItem(AccountInfo info)
        {
            // Adds an entry only when no entry with the same profile id exists; a later entry for
            // the same id is ignored.
            if(DisplayState.SingleOrDefault(x => x.profileId==info.profileId) == null)
                DisplayState.Add(info);  
        }
        
        public void RemoveProfileFromSMList(int profileId)
        {
            try {
                // Nothing is removed when DisplayState is empty, even if the id is present in the
                // registration or push maps.
                if(DisplayState.Count!=0) {
                    // Single throws when the id has no display entry, and the empty catch then
                    // leaves the registration state and push list in place as well.
                    var item = DisplayState.Single(x => x.profileId==profileId);
                    DisplayState.Remove(item);
                    _profileRegStates.Remove(profileId);
                    Settings.PushProfileList.Remove(profileId);
                }
            } catch(Exception) {}
        }


        // user has posted a new message - send it for signalling
        public long SendSimpleMessage(string dest, int profId, string text, string contentType = null)
        {
            string newDest;
            Profile profile = null;
            profile = Settings.GetProfile(profId);

            // An address containing '@' is used as given when it already starts with sip: in any
            // letter case; otherwise sip: is put in front of it.
            if(dest.Contains("@")) {
                if(dest.Substring(0, 4).Equals("sip:", StringComparison.OrdinalIgnoreCase)) { 
                    newDest = dest;
                } else {
                    if (profile.Transport=="TLS")
                        newDest = "sip:";
                    else
                        newDest = "sip:";

                    newDest += dest;
                }
            } else {
                if (profile.Transport=="TLS")
                    newDest = "sip:";
                else
                    newDest = "sip:";

                newDest += dest;
                newDest += "@";
                newDest += profile.Domain;
            }

            // Returns whatever value SendSMSMessage returns for the built address.
            return _sipcontrol.SendSMSMessage(newDest, profId, text, contentType);    
        }

        /// <summary>
        /// Returns false both when no profile has this id and when the lookup throws.
        /// </summary>
        public bool UsingTunneling(int profile) 
        {
             try {
                Profile p = Settings.GetProfile(profile);
                if(p!=null) {
                    if(p.EnableTunnel)
                        return true;
                    else
                        return false;
                }
            } catch(Exception) {}
            return false;
        }

        /// <summary>
        /// Reports the profile's AccountEnabled flag; an unknown id or a failed lookup counts as
        /// disabled.
        /// </summary>
        public bool EnabledIncomingCalls(int profile) 
        {
             try {
                Profile p = Settings.GetProfile(profile);
                if(p!=null) {
                    if(p.AccountEnabled)
                        return true;
                    else
                        return false;
                }
            } catch(Exception) {}
            return false;
        }

        //
        // This is the top level state machine for the connection
        //
        public void ProcessConnectionEvent(WelvoRixEvent ev)
        {
            // Every event is logged with the phase it arrived in, and the phase after handling is
            // printed at the end, so each transition shows in the log as a pair of lines.
            PresenceLog($"CSM: phase={_connectionPhase} event={ev.Id()}");
            try {
                // Ids with no case are ignored; each cast below assumes that the event object
                // matches its id, and a mismatch ends up in the catch, which leaves the phase
                // unchanged.
                switch(ev.Id()) {
                    case EventId.APPSTART:
                        HandleAppStart();
                        break;
                    case EventId.PUSH_APPSTART:
                        HandlePushAppStart((PushAppStartEvent)ev);
                        break;
                    case EventId.NETWORK_CONNECTED:
                        HandleNetworkConnected((NetworkConnected)ev);
                        break;
                    case EventId.NETWORK_UNAVAIL:
                        HandleNetworkUnavail();
                        break;
                    case EventId.BACKGROUND_EVENT:
                        // Connected → Background: do NOT destroy external SIP endpoints.
                        if (_connectionPhase != ConnectionPhase.Idle) {
                            _connectionPhase = ConnectionPhase.Background;
                        }
                        // The foreground watchdog is cancelled in every phase, including Idle.
                        CancelForegroundWatchdog();
                        break;
                    case EventId.SHUTDOWN_EVENT:
                        HandleShutdown(ev);
                        break;
                    case EventId.REG_DELAY_TIMER:
                        Console.WriteLine("CSM: REG_DELAY_TIMER received, starting reg init delay");
                        StartRegInitDelayTimer((RegDelayTimerEvent)ev);
                        break;
                    case EventId.PUSH_CONNECT:
                        HandlePushConnect((PushConnectEvent)ev);
                        break;
                    case EventId.TIMER_EVENT:
                        StartShutdownTimer((TimerEvent)ev);
                        break;
                    case EventId.PUSH_REGISTER:
                        PushRegister();
                        break;
                    case EventId.PUSH_PROFILE_REGISTER:
                        PushProfileRegister(((PushProfileRegisterEvent)ev).Profile(), false);
                        break;
                    case EventId.PUSH_EXPIRY:
                        StartPushExpiryTimer((PushExpiryEvent)ev);
                        break;
                    case EventId.BUSY_LAMP_SUBSCRIBE:
                        // Busy-lamp, transport and presence requests act only while Connected; in
                        // any other phase they are dropped, not held for later.
                        if (_connectionPhase == ConnectionPhase.Connected) {
                            var subEv = (BusyLampSubscribeEvent)ev;
                            SubscribeBusyLamp(subEv.Aor(), subEv.Subscribe());
                        }
                        break;
                    case EventId.REMOVE_TRANSPORTS:
                        if (_connectionPhase == ConnectionPhase.Connected) {
                            RemoveTransports();
                        }
                        break;
                    case EventId.ADD_TRANSPORTS:
                        if (_connectionPhase == ConnectionPhase.Connected) {
                            AddTransports();
                        }
                        break;
                    case EventId.PRESENCE_SUBSCRIBE:
                        PresenceLog($"[Presence] PRESENCE_SUBSCRIBE event, phase={_connectionPhase}");
                        if (_connectionPhase == ConnectionPhase.Connected) {
                            var psEv = (PresenceSubscribeEvent)ev;
                            SubscribePresence(psEv.Aor(), psEv.Subscribe());
                        } else {
                            PresenceLog($"[Presence] PRESENCE_SUBSCRIBE DROPPED - not connected");
                        }
                        break;
                    case EventId.PRESENCE_PUBLISH:
                        PresenceLog($"[Presence] PRESENCE_PUBLISH event, phase={_connectionPhase}");
                        if (_connectionPhase == ConnectionPhase.Connected) {
                            var pubEv = (PresencePublishEvent)ev;
                            PublishPresence(pubEv.Status(), pubEv.Activity(), pubEv.Note());
                        } else {
                            PresenceLog($"[Presence] PRESENCE_PUBLISH DROPPED - not connected");
                        }
                        break;
                    case EventId.EXIT:
                        SendExitEvent();
                        break;
                }
            } catch (Exception ex) {
                // Catching here keeps the queue loop going after a handler fails, at the cost of
                // losing the event.
                System.Console.WriteLine($"CSM: phase={_connectionPhase} Exception: {ex.Message}");
            }
            System.Console.WriteLine($"CSM: → phase={_connectionPhase}");
        }

        private void HandleAppStart()
        {
            // Handles startup in one of three ways, chosen by the current phase; a
            // WaitingForNetwork phase matches no case, and only the final push-wake check runs.
            _nativeLogger.LogInfo($"HandleAppStart: ENTERED phase={_connectionPhase} mSipStackState={mSipStackState} mTimerRunning={mTimerRunning}");

            // A prior PUSH_SHUTDOWN may have left IsShuttingDown set. A fresh app start must
            // clear it, otherwise registration controls early-return and the app stays dead.
            if (IsShuttingDown) {
                _nativeLogger.LogInfo("HandleAppStart: clearing stale IsShuttingDown latch");
                IsShuttingDown = false;
            }

            switch(_connectionPhase) {
                case ConnectionPhase.Idle:
                    _nativeLogger.LogInfo($"HandleAppStart: Idle → calling InitStateMachines, pushWakeMode={_pushWakeMode}");
                    // Push registration is removed on Android and iOS before the state machines
                    // are rebuilt.
                    if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                        PushUnregister();
                    InitStateMachines();
                    _nativeLogger.LogInfo($"HandleAppStart: InitStateMachines done, _profileRegStates.Count={_profileRegStates.Count}");
                    SyncPushProfiles();
                    // In push-wake mode the push server is not resolved again.
                    if (!_pushWakeMode)
                        ResolvePushServer();
                    InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, 0);
                    // The phase is set before the network check, so the NetworkConnected event
                    // queued below is handled in WaitingForNetwork.
                    _connectionPhase = ConnectionPhase.WaitingForNetwork;
                    bool avail = NetworkConnectivity.IsNetworkAvailable();
                    _nativeLogger.LogInfo($"HandleAppStart: NetworkAvailable={avail}");
                    if (avail) {
                        string ip = GetIPAddress();
                        _nativeLogger.LogInfo($"HandleAppStart: sending NetworkConnected ip={ip}");
                        // When reached through the connection queue this event is only queued, and
                        // it is processed after HandleAppStart returns.
                        ProcessConnectionEventQueueControl(new NetworkConnected(ip));
                    }
                    break;

                case ConnectionPhase.Background:
                    // Engine shut down while in Background. Reboot the stack rather than resuming.
                    if (mSipStackState == SipStackState.SIP_STACK_SHUTDOWN) {
                        _nativeLogger.LogInfo("HandleAppStart: Background but engine SHUTDOWN, reinitializing");
                        goto case ConnectionPhase.Idle;
                    }
                    // Background → Connected: the engine and listeners were not torn down,
                    // so there is no transport to rebuild; each profile is re-registered.
                    _connectionPhase = ConnectionPhase.Connected;
                    // Each profile is marked Registering with a timestamp, which lets a later app
                    // start in the Connected case treat it as in flight instead of registering it
                    // again; the keys are copied because the map is written inside the loop.
                    foreach (int k in _profileRegStates.Keys.ToList()) {
                        _profileRegStates[k] = ProfileRegState.Registering;
                        _profileRegisteringSinceUtc[k] = DateTime.UtcNow;
                        var infoBg = DisplayState?.SingleOrDefault(x => x.profileId == k);
                        if (infoBg != null) infoBg.state = RegistrationDisplayState.REGISTERING;
                    }

                    _nativeLogger.LogInfo("HandleAppStart: Background→Connected, re-registering (lightweight)");
                    foreach (int profileId in _profileRegStates.Keys.ToList()) {
                        // Re-registration runs synchronously for every profile, and only
                        // afterwards is the slower work moved off the calling thread.
                        _sipcontrol.ReRegisterProfile(profileId);
                    }

                    // Deferred: push-workers call blocks, platform storage reads.
                    // No endpoint recreation.
                    Task.Run(() => {
                        try {
                            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                                PushUnregister();
                            ResubscribePresence();
                            CreateXmppConnection();
                            if (!_pushWakeMode)
                                ResolvePushServer();
                        } catch (Exception ex) {
                            Console.WriteLine("HandleAppStart: deferred work error: " + ex.Message);
                        }
                    });
                    // The watchdog starts right after the re-registers are issued, without waiting
                    // for the deferred work.
                    StartForegroundRegistrationWatchdog();
                    break;

                case ConnectionPhase.Connected:
                    //
                    // Already connected at startup but reg layer not yet Registered - kick it off
                    //
                    if (mSipStackState == SipStackState.SIP_STACK_SHUTDOWN) {
                        _nativeLogger.LogInfo("HandleAppStart: Connected but engine SHUTDOWN, reinitializing");
                        goto case ConnectionPhase.Idle;
                    }
                    bool needReg = false;
                    bool regInFlight = false;
                    // A copy of the entries is walked because profiles are reset to Init inside
                    // the loop; profiles already Registered are left alone.
                    foreach (var kvp in _profileRegStates.ToList()) {
                        if (kvp.Value != ProfileRegState.Registered) {
                            // A REGISTER may already be in flight with its response still queued.
                            // Treat a recent Registering as in-flight and let it complete
                            // rather than re-registering.
                            if (kvp.Value == ProfileRegState.Registering &&
                                _profileRegisteringSinceUtc.TryGetValue(kvp.Key, out var since) &&
                                DateTime.UtcNow - since < RegisteringInFlightWindow) {
                                regInFlight = true;
                                _nativeLogger.LogInfo($"HandleAppStart: Connected — profile={kvp.Key} REGISTER in-flight ({(DateTime.UtcNow-since).TotalMilliseconds:F0}ms), leaving it to complete");
                                continue;
                            }
                            needReg = true;
                            _nativeLogger.LogInfo($"HandleAppStart: Connected but profile={kvp.Key} in {kvp.Value}, resetting to Init");
                            _profileRegStates[kvp.Key] = ProfileRegState.Init;
                            var info = DisplayState?.SingleOrDefault(x => x.profileId == kvp.Key);
                            if (info != null) {
                                info.state = RegistrationDisplayState.REGISTERING;
                            }
                            // Each reset profile gets its own RegInitEvent, so only the stale ones
                            // register again.
                            Service.SendRegistrationEvent(new RegInitEvent(kvp.Key));
                        }
                    }
                    // The watchdog starts when there is work to check, whether a new registration
                    // pass or one still in flight; if all profiles are Registered it is not
                    // started.
                    if (needReg || regInFlight) {
                        _nativeLogger.LogInfo($"HandleAppStart: Connected — reg pass (needReg={needReg} inFlight={regInFlight}), starting watchdog");
                        StartForegroundRegistrationWatchdog();
                    } else {
                        Console.WriteLine("CSM: HandleAppStart: already Connected, all profiles registered");
                    }
                    // Deferred: push RPCs, platform storage reads, DNS resolve — never block the calling thread
                    Task.Run(() => {
                        try {
                            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                                PushUnregister();
                            ResubscribePresence();
                            if (!_pushWakeMode)
                                ResolvePushServer();
                        } catch (Exception ex) {
                            Console.WriteLine("HandleAppStart Connected: deferred work error: " + ex.Message);
                        }
                    });
                    break;
            }
            // Clear _pushWakeActive when no push wake call is pending.
            if (_pushWakeCallId == null) {
                _pushWakeActive = false;
            }
        }
    }
}
