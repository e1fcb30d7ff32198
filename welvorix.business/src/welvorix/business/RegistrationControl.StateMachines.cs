/*
 * Drives connection setup and per-profile SIP registration through two layers of state. The first
 * is the connection phase in _connectionPhase, which moves between Idle, WaitingForNetwork,
 * Connected and Background. The second is a per-profile map, _profileRegStates, holding each
 * profile's registration state. Push wakes, network changes, shutdown and push-connect requests
 * move the phase. A push that arrives before the SIP stack is up is stored in the _pushWake*
 * fields and sent by HandleNetworkConnected once the user agent exists. A network loss sets
 * _engineSuspendedNoNetwork, and the next NetworkConnected performs the IP-change resume.
 * ProcessEventHandler routes queued messages by id, while ProcessRegistrationEvent and
 * ProcessTunnelEvent move one profile at a time through its state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.business
{
    public partial class RegistrationControl : IRegistrationControl, IConcurrentMessageHandler
    {
        // ---- CSM event handlers ----

        private void HandlePushAppStart(Events.PushAppStartEvent ev)
        {
            int    profId    = ev.ProfId();
            string callId    = ev.CallId();
            string pushToken = ev.PushToken();

            string pushIp    = ev.PushIp();

            // Resolve the push IP actually used for this wake.
            string effectivePushIp = ResolveEffectivePushIp(pushIp);
            // The comparison ignores case, so an override that differs only in letter case is not
            // logged. The resolved address is used from here on either way.
            if (!string.Equals(pushIp, effectivePushIp, StringComparison.OrdinalIgnoreCase))
            {
                _nativeLogger.LogInfo($"HandlePushAppStart: overriding puship '{pushIp}' → '{effectivePushIp}'");
            }

            // The entry is keyed by call id and written before the phase switch, so every phase
            // records it. A second wake for the same call id replaces the earlier address.
            PushIPList[callId] = effectivePushIp;

            _nativeLogger.LogInfo($"HandlePushAppStart: phase={_connectionPhase} sipState={mSipStackState} profId={profId} callId={callId} puship={effectivePushIp} token={(!string.IsNullOrEmpty(pushToken) ? "present" : "null")}");

            // A push wake means the app is no longer terminating — clear a stale latch.
            if (IsShuttingDown)
            {
                _nativeLogger.LogInfo("HandlePushAppStart: clearing stale IsShuttingDown latch");
                IsShuttingDown = false;
            }

            // A local copy is taken so that the override below changes only which branch runs. For
            // example, if _connectionPhase is Connected but the stack reads SIP_STACK_SHUTDOWN,
            // the Idle branch runs and sets _connectionPhase to WaitingForNetwork.
            ConnectionPhase phase = _connectionPhase;

            // Check that SIP stack is actually running — if not, restart it from Idle
            if ((phase == ConnectionPhase.Connected || phase == ConnectionPhase.Background) &&
                mSipStackState == SipStackState.SIP_STACK_SHUTDOWN)
            {
                _nativeLogger.LogInfo($"HandlePushAppStart: {_connectionPhase} but sipState={mSipStackState}, restarting from Idle");
                phase = ConnectionPhase.Idle;
            }

            // A phase not matched by any case leaves everything as it is, apart from the
            // PushIPList entry and the cleared shutdown latch above.
            switch (phase)
            {
                case ConnectionPhase.Idle:
                    _nativeLogger.LogInfo("HandlePushAppStart: Idle → fast push wake init");

                    InitStateMachines();
                    SyncPushProfiles();
                    // Signal UI the app is starting
                    InformObserverOfStatus(RegistrationDisplayState.NETWORK_UNAVAILABLE, 0);

                    // Stash push info for deferred PushConnect after SIP stack is ready
                    _pushWakeActive = true;
                    // These fields, together with _pushWakeActive, are the hand-off to
                    // HandleNetworkConnected. That method reads them only while _pushWakeActive is
                    // true and clears the flag before sending.
                    _pushWakeProfId = profId;
                    _pushWakeCallId = callId;
                    _pushWakePushIp = effectivePushIp;
                    _pushWakeToken = pushToken;

                    // The phase must be WaitingForNetwork before any NetworkConnected is handled,
                    // because HandleNetworkConnected creates the SIP user agent only in that
                    // phase.
                    _connectionPhase = ConnectionPhase.WaitingForNetwork;

                    // If network is already available, kick off the SIP stack now.
                    // HandleNetworkConnected will see _pushWakeActive and run the fast path.
                    if (NetworkConnectivity.IsNetworkAvailable())
                    {
                        // A NetworkConnected event is built from the current address, so the same
                        // setup path runs as for a real connectivity change.
                        var ipAddr = GetIPAddress();
                        ProcessConnectionEventQueueControl(new Events.NetworkConnected(ipAddr));
                    }
                    break;

                case ConnectionPhase.WaitingForNetwork:
                    // SIP stack is starting — store push info for fast path in HandleNetworkConnected
                    _nativeLogger.LogInfo("HandlePushAppStart: WaitingForNetwork → storing push info");
                    // Nothing is started here; the NetworkConnected still pending uses this stash.
                    // A second push in this phase replaces the first, so only the latest call id,
                    // address and token are sent.
                    _pushWakeActive = true;
                    _pushWakeProfId = profId;
                    _pushWakeCallId = callId;
                    _pushWakePushIp = effectivePushIp;
                    _pushWakeToken = pushToken;
                    break;

                case ConnectionPhase.Connected:
                case ConnectionPhase.Background:
                    // SIP stack running — send PushConnect immediately
                    _nativeLogger.LogInfo($"HandlePushAppStart: {_connectionPhase} → SendPushConnectMessage directly");
                    // Background reaches this case only when the stack is not SIP_STACK_SHUTDOWN,
                    // because the check above turns that combination into Idle. _pushWakeActive is
                    // left unset, so these fields only record the latest push and trigger nothing
                    // later.
                    SendPushConnectMessage(profId, callId, effectivePushIp, pushToken);
                    _pushWakeProfId = profId;
                    _pushWakeCallId = callId;
                    _pushWakePushIp = effectivePushIp;
                    _pushWakeToken = pushToken;
                    break;
            }
        }

        /// <summary>
        /// Handles two phases: in WaitingForNetwork it builds the SIP user agent, connection and
        /// XMPP connection, and in Connected it handles an address change or a resume after
        /// suspension. A NetworkConnected in any other phase is ignored.
        /// </summary>
        private void HandleNetworkConnected(Events.NetworkConnected ev)
        {
            _nativeLogger.LogInfo($"HandleNetworkConnected: ENTERED phase={_connectionPhase} ip={ev.IpAddress()}");

            if (_connectionPhase == ConnectionPhase.WaitingForNetwork)
            {
                // If creating the user agent fails, the phase falls back to Idle only when no push
                // wake is pending. With a push pending, the phase stays WaitingForNetwork, so a
                // later NetworkConnected tries again and still finds the stash.
                bool success = CreateSIPUserAgent();
                _nativeLogger.LogInfo($"HandleNetworkConnected: CreateSIPUserAgent returned {success}");
                if (success)
                {
                    // The phase becomes Connected as soon as the user agent exists, before the
                    // connection is created. The results of CreateSIPConnection and
                    // CreateXmppConnection are only logged and do not change the phase.
                    _connectionPhase = ConnectionPhase.Connected;
                    _nativeLogger.LogInfo("HandleNetworkConnected: calling CreateSIPConnection");
                    bool connSuccess = CreateSIPConnection();
                    _nativeLogger.LogInfo($"HandleNetworkConnected: CreateSIPConnection returned {connSuccess}, mSipStackState={mSipStackState}");

                    // Start the XMPP connection
                    bool xmppSuccess = CreateXmppConnection();
                    _nativeLogger.LogInfo($"HandleNetworkConnected: CreateXmppConnection returned {xmppSuccess}");

                    // Start the reg_delay timer.
                    ProcessConnectionEventQueueControl(new Events.RegDelayTimerEvent());

                    // Fast push wake — send PushConnect immediately if push info is pending.
                    if (_pushWakeActive)
                    {
                        // The flag is cleared before sending, so the stored push is used once. A
                        // later NetworkConnected in this phase will not send it again.
                        _pushWakeActive = false;
                        _nativeLogger.LogInfo("CSM: sending PushConnect immediately (SIP stack running)");
                        SendPushConnectMessage(_pushWakeProfId, _pushWakeCallId,
                            _pushWakePushIp, _pushWakeToken);
                    }
                }
                else
                {
                    // Fall back to Idle unless a push wake is pending
                    if (!_pushWakeActive)
                        _connectionPhase = ConnectionPhase.Idle;
                }
            }
            else if (_connectionPhase == ConnectionPhase.Connected)
            {
                // The address is compared with mCurrentIP before SetIPAddress below records it, so
                // the comparison sees the previous address.
                string newIp = ev.IpAddress();

                // Resume if either we observed an IP change, or an earlier
                // engine suspend left things dead while phase still reads Connected.
                // Then nudge every profile that is not Registered with a REG_INIT.
                bool ipChanged = !string.IsNullOrEmpty(newIp) &&
                                 !string.Equals(newIp, mCurrentIP, StringComparison.Ordinal);
                if (_engineSuspendedNoNetwork || ipChanged)
                {
                    _nativeLogger?.LogInfo($"HandleNetworkConnected: resuming engine suspended={_engineSuspendedNoNetwork} ipChanged={ipChanged} {mCurrentIP} -> {newIp}, invoking HandleIpChange");
                    // The suspend flag is cleared first, so one NetworkConnected performs the
                    // resume only once.
                    _engineSuspendedNoNetwork = false;
                    // Android only: snapshot every stale Contact before HandleIpChange.
                    var staleContacts = new Dictionary<int, string>();
                    if (OperatingSystem.IsAndroid())
                    {
                        // Contacts are read before HandleIpChange, so the recorded values are
                        // those in place before the address change. Profiles with an empty or null
                        // contact are left out of the snapshot.
                        foreach (Profile p in _settings.SIPAccounts)
                        {
                            string c = _sipcontrol.GetAccountContact(p.ProfileId);
                            if (!string.IsNullOrEmpty(c))
                                staleContacts[p.ProfileId] = c;
                        }
                        _nativeLogger?.LogInfo($"HandleNetworkConnected: snapshotted {staleContacts.Count} stale contacts");
                    }

                    // The SIP engine's own IP-change handling runs between taking the contact
                    // snapshot and scheduling the un-REGs.
                    _sipcontrol.HandleIpChange();

                    // Android only: un-register the stale contacts after a short delay.
                    if (OperatingSystem.IsAndroid() && staleContacts.Count > 0)
                    {
                        // The task is not awaited, so this handler returns before the un-REGs are
                        // sent, and nothing thrown inside the task reaches this method. The
                        // snapshot is not changed after this point, so the task reads a fixed set
                        // of contacts.
                        _ = System.Threading.Tasks.Task.Run(async () =>
                        {
                            await System.Threading.Tasks.Task.Delay(500); // let ReInit settle
                            foreach (var kv in staleContacts)
                            {
                                _nativeLogger?.LogInfo($"HandleNetworkConnected: sending stale-contact un-REG for profile={kv.Key} contact={kv.Value}");
                                _sipcontrol.SendStaleContactUnreg(kv.Key, kv.Value);
                            }
                        });
                    }

                    // The loop walks a copy of the map, so it does not depend on any state changes
                    // made while the events are sent. Every profile not in Registered, including
                    // Error and BackgroundUnregistered, gets a REG_INIT.
                    foreach (var entry in _profileRegStates.ToList())
                    {
                        if (entry.Value != ProfileRegState.Registered)
                        {
                            _nativeLogger?.LogInfo($"HandleNetworkConnected: post-IpChange kicking profile={entry.Key} state={entry.Value} with REG_INIT");
                            Service.SendRegistrationEvent(new Events.RegInitEvent(entry.Key));
                        }
                    }
                }

                // These two calls run on every NetworkConnected in the Connected phase, whether or
                // not the resume block ran.
                SetIPAddress(newIp);
                SendTargetRefresh();
            }
        }

        /// <summary>
        /// Only the Connected phase reacts; every other phase just logs. The engine is not stopped:
        /// profiles are marked Init, the UI is told, and the suspend flag is left for
        /// HandleNetworkConnected.
        /// </summary>
        private void HandleNetworkUnavail()
        {
            _nativeLogger.LogInfo($"HandleNetworkUnavail: ENTERED phase={_connectionPhase}");

            if (_connectionPhase == ConnectionPhase.Connected)
            {
                // Reset every profile to Init and tell the UI right away that
                // connectivity is gone.
                try
                {
                    // The keys are copied because the loop writes new values into the same map.
                    var pids = _profileRegStates.Keys.ToList();
                    foreach (int pid in pids)
                    {
                        _profileRegStates[pid] = ProfileRegState.Init;
                        // SingleOrDefault throws if two display entries share a profile id. The
                        // catch below then ends the loop, so profiles after that one keep their
                        // old state and get no notification.
                        var info = DisplayState?.SingleOrDefault(x => x.profileId == pid);
                        if (info != null)
                        {
                            info.state = RegistrationDisplayState.NETWORK_UNAVAILABLE;
                        }
                        // Observers are notified for each profile even when it has no display
                        // entry.
                        InformObserverOfStatus(RegistrationDisplayState.NETWORK_UNAVAILABLE, pid);
                    }
                }
                catch (Exception ex)
                {
                    _nativeLogger.LogInfo($"HandleNetworkUnavail: status flip error: {ex.Message}");
                }

                // The watchdog is cancelled even if the status loop above threw, because the
                // try/catch ends before this call.
                CancelForegroundWatchdog();

                // Keep the engine alive; mark that we suspended so HandleNetworkConnected
                // finishes the resume path on the next NetworkConnected.
                _engineSuspendedNoNetwork = true;
                _nativeLogger.LogInfo($"HandleNetworkUnavail: EXIT phase={_connectionPhase} (engine kept alive — handleIpChange will recover on next NetworkConnected)");
            }
            else
            {
                _nativeLogger.LogInfo($"HandleNetworkUnavail: ignoring, not Connected (phase={_connectionPhase})");
            }
        }

        /// <summary>
        /// Tears the stack down in a fixed order: stop the timer, then (only if Connected) publish
        /// offline presence, stop XMPP and unregister, then destroy the SIP engine. Each step has
        /// its own catch, so a failure does not skip later steps. The state reset at the end always
        /// runs.
        /// </summary>
        private void HandleShutdown(WelvoRixEvent ev)
        {
            _nativeLogger.LogInfo($"HandleShutdown: ENTERED phase={_connectionPhase} mSipStackState={mSipStackState}");

            // The resip timer stops first, so no further SipTimer ticks drive ProcessSIP or
            // ProcessXmpp during teardown.
            Service.StopResipTimer();
            mTimerRunning = false;

            try
            {
                // Presence, XMPP and unregistration are handled only from Connected. In Background
                // or WaitingForNetwork, teardown goes straight to destroying the engine.
                if (_connectionPhase == ConnectionPhase.Connected)
                {
                    // Publish offline presence before stopping XMPP and libresip
                    try
                    {
                        // Presence is published before StopXmppConnection, which it needs to run
                        // before. Its own catch lets XMPP and SIP still stop if publishing fails.
                        PublishPresence("closed", "offline", "Offline");
                        Console.WriteLine("[HandleShutdown] Published offline presence before teardown");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[HandleShutdown] Failed to publish offline presence: " + ex.Message);
                    }

                    StopXmppConnection();
                    StopConnection(); // Unregister all profiles
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("HandleShutdown: StopConnection error: " + ex.Message);
            }

            try
            {
                // The engine is destroyed in every phase, including Idle.
                _sipcontrol.DestroySIPEngine();
                Console.WriteLine("HandleShutdown: DestroySIPEngine completed");
            }
            catch (Exception ex)
            {
                Console.WriteLine("HandleShutdown: DestroySIPEngine error: " + ex.Message);
            }

            // After this, the phase is Idle and the stack reads SIP_STACK_SHUTDOWN. A later push
            // wake therefore takes the Idle branch of HandlePushAppStart and rebuilds the state
            // machines.
            mSipStackState = SipStackState.SIP_STACK_SHUTDOWN;
            ClearStateMachines();
            _connectionPhase = ConnectionPhase.Idle;
            _pushWakeActive = false;
            _pushConnectPending = false;
            // No watchdog from the Connected phase should outlive a shutdown.
            CancelForegroundWatchdog();
            // The completion flag is set after all the reset fields above are written.
            _shutdownComplete = true;

            _nativeLogger.LogInfo($"HandleShutdown: EXIT phase={_connectionPhase} mSipStackState={mSipStackState}");
        }

        /// <summary>
        /// Unlike HandlePushAppStart, this sends only in Connected; a request arriving in any other
        /// phase is dropped, not stored.
        /// </summary>
        private void HandlePushConnect(Events.PushConnectEvent ev)
        {
            if (_connectionPhase == ConnectionPhase.Connected)
            {
                SendPushConnectMessage(ev.ProfId(), ev.CallId(), ev.PushIp(), ev.PushToken());
            }
        }

        #region state machines

        /// <summary>
        /// Runs the tunnel state machine for one profile. OnEvent returns the next state or null.
        /// Each returned state is installed and its OnEnter may return a further state, until one
        /// returns null. For example, Init.OnEvent returns A, A.OnEnter returns B, and B.OnEnter
        /// returns null, so B is stored. An event for a profile id that is not a key is ignored.
        /// </summary>
        public void ProcessTunnelEvent(TunnelStateEvent ev)
        {
            _log.LogInformation("ProcessTunnelEvent");
            int targetProfileId = ev.ProfileId();
            bool foundProfile = false;
            int searchProfileId = -1;

            // The scan is a key lookup. When it breaks, searchProfileId equals targetProfileId;
            // when nothing matches, foundProfile stays false and searchProfileId is never used.
            foreach (var searchId in _tunnelStateMachineList.Keys)
            {
                searchProfileId = searchId;
                if (searchId == targetProfileId)
                {
                    foundProfile = true;
                    break;
                }
            }

            if (foundProfile)
            {
                // A profile registered with a null state starts from StateTunnelInit before the
                // event is applied.
                if (_tunnelStateMachineList[searchProfileId] == null)
                    _tunnelStateMachineList[searchProfileId] = new TunnelStateMachine.StateTunnelInit();

                TunnelStateMachine.IBase nextTunnelSM = null;
                nextTunnelSM = _tunnelStateMachineList[searchProfileId].OnEvent(this, searchProfileId, ev);
                while (nextTunnelSM != null)
                {
                    // The new state is stored before its OnEnter is called, so OnEnter sees itself
                    // as the profile's current state.
                    _tunnelStateMachineList[searchProfileId] = nextTunnelSM;
                    nextTunnelSM = null;
                    nextTunnelSM = _tunnelStateMachineList[searchProfileId].OnEnter(this, searchProfileId);
                }
            }
        }

        /// <summary>
        /// Each message id maps to one handler. Unmatched ids do nothing. A message whose Event
        /// does not match the cast for its id throws InvalidCastException out of this method.
        /// </summary>
        public void ProcessEventHandler(ConcurrentMessage msg)
        {
            switch (msg.MessageIdentifier)
            {
                case ConcurrentMessage.MessageId.SipTimer:
                    // A timer tick drives the SIP stack first, then XMPP, on the same thread.
                    ProcessSIP();
                    ProcessXmpp();
                    break;
                // Registration events, internal ones included, share one message id.
                case ConcurrentMessage.MessageId.Registration:
                    ProcessEventQueueControl((RegMachineEvent)msg.Event);
                    break;
                case ConcurrentMessage.MessageId.Tunnel:
                    ProcessTunnelEventQueueControl((TunnelStateEvent)msg.Event);
                    break;
                case ConcurrentMessage.MessageId.Connection:
                    ProcessConnectionEventQueueControl((ConnectionStateEvent)msg.Event);
                    break;
            }
        }

        /// <summary>
        /// Moves one profile through its registration state for one event. The state is read once
        /// at entry. Events for profiles not in _profileRegStates are dropped before any work is
        /// done. Exceptions are caught and logged, and any state written before the throw is kept.
        /// </summary>
        public void ProcessRegistrationEvent(RegMachineEvent ev)
        {
            int profile = ev.ProfileId();

            if (!_profileRegStates.ContainsKey(profile))
            {
                _nativeLogger.LogInfo($"ProcessRegistrationEvent: profile={profile} NOT in _profileRegStates (count={_profileRegStates.Count}), SKIPPING event={ev.Id()}");
                // Event for a profile this FSM doesn't know about.
                return;
            }

            // Branches below test this snapshot, not the map, so a write made earlier in the same
            // branch does not change which tests pass.
            ProfileRegState state = _profileRegStates[profile];

            _nativeLogger.LogInfo($"RSM: profile={profile} state={state} event={ev.Id()} phase={_connectionPhase} sipState={mSipStackState}");

            try
            {
                switch (ev.Id())
                {
                    case EventId.REG_INIT:
                        // ======================================================
                        //  REG_INIT: (Re)register this profile
                        // ======================================================
                        if (state == ProfileRegState.Unregistering)
                        {
                            // The event is dropped, not queued, so the profile needs another
                            // REG_INIT once it has left Unregistering.
                            _nativeLogger.LogInfo($"RSM: profile={profile} REG_INIT deferred while unregistering");
                            break;
                        }

                        // Only Init, Error and BackgroundUnregistered may start a registration.
                        // Registering, Registered and Unregistering fall to the else branch.
                        bool canRegister = state == ProfileRegState.Init ||
                                           state == ProfileRegState.Error ||
                                           state == ProfileRegState.BackgroundUnregistered;

                        // Only register SIP if CSM has established connection
                        if (canRegister && _connectionPhase != ConnectionPhase.Background)
                        {
                            // With the stack not running, the REG_INIT is skipped and the
                            // profile's state is left as it was.
                            if (CurrentSipStackState() == SipStackState.SIP_STACK_RUNNING)
                            {
                                _nativeLogger.LogInfo($"RSM: REG_INIT calling DetermineRegistration for profile={profile} (prevState={state})");
                                bool regStarted = DetermineRegistration(profile);
                                if (regStarted)
                                {
                                    _nativeLogger.LogInfo($"RSM: DetermineRegistration returned true, setting Registering for profile={profile}");
                                    _profileRegStates[profile] = ProfileRegState.Registering;
                                    // The timestamp records when the current Registering attempt
                                    // started; it is refreshed each time the profile re-enters
                                    // Registering.
                                    _profileRegisteringSinceUtc[profile] = DateTime.UtcNow;
                                    InformObserverOfStatus(RegistrationDisplayState.REGISTERING, profile);
                                    SetOverlayIconNotRegistered(profile);
                                }
                                else
                                {
                                    _nativeLogger.LogInfo($"RSM: DetermineRegistration returned false for profile={profile}");
                                    // Registration not started — go back to Init so the UI
                                    // does not stay frozen.
                                    _profileRegStates[profile] = ProfileRegState.Init;
                                    InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, profile);
                                    SetOverlayIconNotRegistered(profile);
                                }
                            }
                            else
                            {
                                _nativeLogger.LogInfo($"RSM: REG_INIT skipped: sipState={CurrentSipStackState()} (need RUNNING)");
                            }
                        }
                        else
                        {
                            // Reached when the state cannot register, or when the phase is
                            // Background. Only a profile in Init, in Background with a running
                            // stack, is registered here. Error and BackgroundUnregistered profiles
                            // in Background are skipped.
                            if (state == ProfileRegState.Init && _connectionPhase == ConnectionPhase.Background && CurrentSipStackState() == SipStackState.SIP_STACK_RUNNING)
                            {
                                // Engine is live while CSM reads Background — bump CSM
                                // to Connected and register freshly.
                                _nativeLogger.LogInfo($"RSM: REG_INIT for fresh profile={profile} while phase=Background — bumping CSM to Connected and registering");
                                // The phase changes to Connected before DetermineRegistration and
                                // stays Connected even if it returns false. In that case the
                                // profile's state is not written, so it stays Init.
                                _connectionPhase = ConnectionPhase.Connected;
                                if (DetermineRegistration(profile))
                                {
                                    _profileRegStates[profile] = ProfileRegState.Registering;
                                    _profileRegisteringSinceUtc[profile] = DateTime.UtcNow;
                                    InformObserverOfStatus(RegistrationDisplayState.REGISTERING, profile);
                                    SetOverlayIconNotRegistered(profile);
                                }
                                else
                                {
                                    InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, profile);
                                    SetOverlayIconNotRegistered(profile);
                                }
                            }
                            else if (state == ProfileRegState.Registered)
                            {
                                // Already registered — no new REGISTER is sent.
                                Console.WriteLine($"RSM: profile={profile} REG_INIT while Registered — skipping, already registered");
                            }
                            else
                            {
                                // For example, a profile in Registering gets here, as does an
                                // Error profile while the phase is Background.
                                _nativeLogger.LogInfo($"RSM: profile={profile} REG_INIT skipped (state={state}, phase={_connectionPhase}, sipState={CurrentSipStackState()})");
                            }
                        }
                        break;

                    case EventId.REGISTRATION:
                        // The cast assumes a REGISTRATION id always carries Events.Registration. A
                        // different type throws, and the outer catch logs it.
                        RegistrationDisplayState status = ((Events.Registration)ev).RegDisplayState();

                        if (status == RegistrationDisplayState.REGISTERED)
                        {
                            // The pending entry is cleared for REGISTERED, NOT_REGISTERED and
                            // REGISTER_ERROR, but not for REREGISTER.
                            lock (_pendingRegLock) { _pendingRegistrations.Remove(profile); }

                            _profileRegStates[profile] = ProfileRegState.Registered;
                            // DisplayState is used without a null check here, unlike in
                            // HandleNetworkUnavail. If it is null, the outer catch logs the
                            // exception after the state is already Registered.
                            var accountInfo = DisplayState.SingleOrDefault(x => x.profileId == profile);
                            if (accountInfo != null)
                            {
                                accountInfo.state = RegistrationDisplayState.REGISTERED;
                            }
                            InformObserverOfStatus(RegistrationDisplayState.REGISTERED, profile);
                            SetOverlayIconRegistered(profile);
                        }
                        else if (status == RegistrationDisplayState.NOT_REGISTERED)
                        {
                            lock (_pendingRegLock) { _pendingRegistrations.Remove(profile); }

                            // During termination or shutdown the profile goes to Init with no
                            // retry, whatever its previous state, BackgroundUnregistered included.
                            if (AppTerminationState.IsTerminating || IsShuttingDown)
                            {
                                _nativeLogger.LogInfo($"RSM: profile={profile} NOT_REGISTERED during terminate/shutdown — suppressing re-register");
                                _profileRegStates[profile] = ProfileRegState.Init;
                                var accountInfo = DisplayState.SingleOrDefault(x => x.profileId == profile);
                                if (accountInfo != null)
                                {
                                    accountInfo.state = RegistrationDisplayState.NOT_REGISTERED;
                                }
                                InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, profile);
                                SetOverlayIconNotRegistered(profile);
                            }
                            else if (state != ProfileRegState.BackgroundUnregistered)
                            {
                                // Profiles unregistered for background keep their state.
                                if ((state == ProfileRegState.Registering || state == ProfileRegState.Unregistering) && _connectionPhase == ConnectionPhase.Connected)
                                {
                                    // Registering/Unregistering cancelled while connected — retry
                                    _nativeLogger.LogInfo($"RSM: profile={profile} NOT_REGISTERED while {state} (connected) — scheduling re-register");
                                    // Only a Registering or Unregistering profile in the Connected
                                    // phase retries. The state goes to Init, and a REG_INIT is
                                    // posted 500 ms later from a pool thread. The display entry
                                    // and observers are not switched to NOT_REGISTERED on this
                                    // path, so the UI keeps its previous status.
                                    _profileRegStates[profile] = ProfileRegState.Init;
                                    // Use Task.Run to avoid re-entrant call into native libresip
                                    _ = System.Threading.Tasks.Task.Run(async () =>
                                    {
                                        await System.Threading.Tasks.Task.Delay(500);
                                        Service.SendRegistrationEvent(new Events.RegInitEvent(profile));
                                    });
                                    break; // exit switch; skip the normal state path
                                }
                                else
                                {
                                    // Covers Init, Error and Registered, and Registering or
                                    // Unregistering outside Connected. The profile goes to Init
                                    // and is shown as NOT_REGISTERED with no retry. A
                                    // BackgroundUnregistered profile skips both branches and keeps
                                    // its state.
                                    _profileRegStates[profile] = ProfileRegState.Init;
                                    var accountInfo = DisplayState.SingleOrDefault(x => x.profileId == profile);
                                    if (accountInfo != null)
                                    {
                                        accountInfo.state = RegistrationDisplayState.NOT_REGISTERED;
                                    }
                                    InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, profile);
                                    SetOverlayIconNotRegistered(profile);
                                }
                            }
                        }
                        else if (status == RegistrationDisplayState.REREGISTER)
                        {
                            // The profile is known to be in the map because of the check at the
                            // top, so the Init default does not come into play here.
                            ProfileRegState current = _profileRegStates.GetValueOrDefault(profile, ProfileRegState.Init);
                            if (current == ProfileRegState.BackgroundUnregistered)
                            {
                                Console.WriteLine($"RSM: profile={profile} REREGISTER — in BackgroundUnregistered, ignoring");
                            }
                            else if (current != ProfileRegState.Registered)
                            {
                                // Any state other than BackgroundUnregistered and Registered is
                                // promoted, including Init, Error and Unregistering. The
                                // pending-registration entry is left in place.
                                Console.WriteLine($"RSM: profile={profile} REREGISTER — state was {current}, promoting to Registered");
                                _profileRegStates[profile] = ProfileRegState.Registered;
                                var accountInfo = DisplayState.SingleOrDefault(x => x.profileId == profile);
                                if (accountInfo != null)
                                {
                                    accountInfo.state = RegistrationDisplayState.REGISTERED;
                                }
                                InformObserverOfStatus(RegistrationDisplayState.REGISTERED, profile);
                                SetOverlayIconRegistered(profile);
                            }
                            else
                            {
                                Console.WriteLine($"RSM: profile={profile} REREGISTER — already Registered, no change");
                            }
                        }
                        else if (status == RegistrationDisplayState.REGISTER_ERROR)
                        {
                            lock (_pendingRegLock) { _pendingRegistrations.Remove(profile); }
                            // The error is an integer code cast to SipError for display. For
                            // example, 503 additionally triggers ReloadDNS on the retry and error
                            // paths.
                            int error = ((Events.Registration)ev).Error();

                            if (AppTerminationState.IsTerminating || IsShuttingDown)
                            {
                                // Error during terminate/shutdown is expected — no retry.
                                _nativeLogger.LogInfo($"RSM: profile={profile} REGISTER_ERROR during terminate/shutdown (err={error}) — suppressing retry");
                                _profileRegStates[profile] = ProfileRegState.Error;
                                {
                                    var accountInfo = DisplayState.SingleOrDefault(x => x.profileId == profile);
                                    if (accountInfo != null)
                                    {
                                        accountInfo.state = RegistrationDisplayState.REGISTER_ERROR;
                                        accountInfo.regerror = (SipError)error;
                                    }
                                    InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, profile, error);
                                    SetOverlayIconNotRegistered(profile);
                                }
                            }
                            else if (state == ProfileRegState.Registered)
                            {
                                // Transient error while Registered — retry instead of
                                // leaving the UI stuck in error
                                Console.WriteLine($"RSM: profile={profile} REGISTER_ERROR (err={error}) while Registered — retrying");
                                // A Registered profile moves back to Registering, and DNS is
                                // reloaded first on 503. The result of DetermineRegistration is
                                // ignored, so the state stays Registering even when no
                                // registration starts, and the UI is not shown an error.
                                _profileRegStates[profile] = ProfileRegState.Registering;
                                _profileRegisteringSinceUtc[profile] = DateTime.UtcNow;
                                if (error == 503)
                                    ReloadDNS();
                                DetermineRegistration(profile);
                            }
                            else
                            {
                                // Any non-Registered state ends in Error with the code shown. On
                                // 503, ReloadDNS runs after observers are told but no registration
                                // is retried here.
                                _profileRegStates[profile] = ProfileRegState.Error;
                                {
                                    var accountInfo = DisplayState.SingleOrDefault(x => x.profileId == profile);
                                    if (accountInfo != null)
                                    {
                                        accountInfo.state = RegistrationDisplayState.REGISTER_ERROR;
                                        accountInfo.regerror = (SipError)error;
                                    }
                                    InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, profile, error);
                                    SetOverlayIconNotRegistered(profile);
                                    if (error == 503)
                                        ReloadDNS();
                                }
                            }
                        }
                        break;

                    case EventId.BACKGROUND_UNREGISTER:
                        {
                            // ======================================================
                            //  APP_TERMINATE: Unregister for background
                            // ======================================================
                            AppTerminateRegister(profile);
                            // The state is set after AppTerminateRegister, whatever it was before.
                            // Later NOT_REGISTERED results are then ignored and REREGISTER cannot
                            // promote the profile.
                            _profileRegStates[profile] = ProfileRegState.BackgroundUnregistered;
                            // First() throws if UserPreferences is empty. The outer catch then
                            // logs it, with the state already BackgroundUnregistered and no UI
                            // update.
                            string mode = SettingsService.UserPreferences.First().incomingCallsMode;
                            var accountInfo = DisplayState.SingleOrDefault(x => x.profileId == profile);

                            // Only transition to Waiting for new call when the profile is
                            // actually enabled.
                            var apTermProfile = Settings.GetProfile(profile);
                            bool apTermEnabled = apTermProfile != null && apTermProfile.AccountEnabled;
                            // The mode test is an exact, case-sensitive match on "Push". A missing
                            // or disabled profile is shown NOT_REGISTERED even in push mode, and
                            // no UpdateDisplayStateNotification is published.
                            if (mode == "Push" && apTermEnabled)
                            {
                                if (accountInfo != null)
                                {
                                    accountInfo.state = RegistrationDisplayState.PUSH;
                                }
                                InformObserverOfStatus(RegistrationDisplayState.PUSH, profile);
                                EventAggregator.GetEvent<UpdateDisplayStateNotification>().Publish();
                            }
                            else
                            {
                                if (accountInfo != null)
                                {
                                    accountInfo.state = RegistrationDisplayState.NOT_REGISTERED;
                                }
                                InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, profile);
                            }
                            SetOverlayIconNotRegistered(profile);
                        }
                        break;

                    case EventId.UNREGISTER:
                        // ======================================================
                        //  REG_UNREGISTER: User-initiated full unregister
                        // ======================================================
                        Unregister(profile);
                        // A NOT_REGISTERED that arrives in this state while Connected goes through
                        // the retry branch above, which posts a REG_INIT. A REG_INIT arriving
                        // before that result is dropped.
                        _profileRegStates[profile] = ProfileRegState.Unregistering;
                        {
                            var accountInfo = DisplayState.SingleOrDefault(x => x.profileId == profile);
                            if (accountInfo != null)
                            {
                                accountInfo.state = RegistrationDisplayState.UNREGISTERING;
                            }
                            InformObserverOfStatus(RegistrationDisplayState.UNREGISTERING, profile);
                            SetOverlayIconNotRegistered(profile);
                        }
                        break;

                    case EventId.SUBSCRIPTION:
                        // ======================================================
                        //  SUBSCRIPTION_NOTIFICATION: UI-only, no state machine
                        // ======================================================
                        Dictionary<string, int> notifyStore = ((Events.SubscriptionEvent)ev).Store();
                        // The profile id is read again from the event; it is the same value as
                        // profile. This event only refreshes the notification view and leaves the
                        // registration state unchanged.
                        int targetProfileId = ev.ProfileId();
                        UpdateNotificationView(notifyStore, targetProfileId);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The method still prints the profile's final state
                // below.
                Console.WriteLine($"RSM: profile={profile} Exception: {ex.Message}");
            }

            // GetValueOrDefault gives the enum's default value if the profile was removed from the
            // map while the event was being handled.
            Console.WriteLine($"RSM: profile={profile} → new state={_profileRegStates.GetValueOrDefault(profile)}");
        }

        /// <summary>
        /// The profile argument is not used: one overlay icon covers the main window, so the most
        /// recent call from any profile decides the icon. On platforms other than Windows, macOS
        /// and Linux, nothing happens.
        /// </summary>
        private void SetOverlayIconRegistered(int profile)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime lifetime =
                    Avalonia.Application.Current?.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
                if (lifetime != null)
                {
                    IntPtr hwnd = lifetime.MainWindow.TryGetPlatformHandle().Handle;
                    SetOverlayIcon(hwnd, OverlayIconType.Registered, null);
                }
            }
        }

        /// <summary>
        /// Mirrors SetOverlayIconRegistered with the NotRegistered icon. Because the icon is
        /// shared, one profile dropping out shows NotRegistered even while other profiles stay
        /// registered.
        /// </summary>
        private void SetOverlayIconNotRegistered(int profile)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime lifetime =
                    Avalonia.Application.Current?.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
                if (lifetime != null)
                {
                    IntPtr hwnd = lifetime.MainWindow.TryGetPlatformHandle().Handle;
                    SetOverlayIcon(hwnd, OverlayIconType.NotRegistered, null);
                }
            }
        }

        #endregion
    }
}
