/*
 * Drives one call through its lifecycle as a set of nested state classes that share the ICallBase
 * contract. OnEnter runs setup work, and OnEvent turns each CallMachineEvent into either null
 * (stay put) or a new state object for the caller to switch to. The states keep almost nothing
 * themselves. Each handler gets the shared CallControl and the callId, then looks up the call's
 * CallDisplayInfo and its collection in control.CallDisplayList, so that list and CallControl hold
 * the real call state. The usual outgoing path is Idle, Trying, Established, Terminating, then
 * CallEnded. The incoming path is Idle, IncomingCall, Established, and so on. Caught exceptions
 * end the call, SHUTDOWN leads to the inert StateCallShutdown, and CallEnded tears the call down
 * and unregisters the machine.
 */
namespace welvorix.business;
using System.Collections.Concurrent;
using System.Linq;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Avalonia.Threading;
using System;
using Parse;
using Parse.Infrastructure.Data;
using System.Collections.Generic;
using Prism.Navigation;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

/// <summary>
/// Holds only the nested state types and the ICallBase interface; it has no fields or methods of
/// its own.
/// </summary>
public class CallStateMachine
{
    /**********************************

     StateIdle

     **********************************/
    public class StateIdle : ICallBase
    {
        /// <summary>
        /// Idle needs no setup on entry, so it never chains straight into another state.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            return null;
        }


        /// <summary>
        /// Starts a call from rest. An outgoing request, a blind or attended transfer leg, or an
        /// incoming INVITE each lead to the matching next state. END_CALL and SHUTDOWN are honoured
        /// even here, and any other event leaves the machine idle.
        /// </summary>
        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            // Stays null for events not handled below, which keeps the machine in Idle.
            ICallBase? newState = null;
            // The outer try covers every branch. Any exception, including the deliberate one for a
            // failed dial, lands in the catch and ends the call.
            try
            {
                // Device setup runs for every event except an incoming call, including events that
                // cause no state change.
                if (ev.Id() != EventId.INCOMING_CALL) // ignore this case: simplify debug
                {
                    // Each device call has its own try. A failing audio device therefore neither
                    // skips the video setup nor reaches the outer catch, which would end the call.
                    try { control.SetAudioDevice(); } catch (Exception ex) { control.NativeLogger?.LogInfo($"StateIdle SetAudioDevice EXCEPTION {ex.GetType().Name}: {ex.Message}"); }
                    try { control.SetVideoDevice(); } catch (Exception ex) { control.NativeLogger?.LogInfo($"StateIdle SetVideoDevice EXCEPTION {ex.GetType().Name}: {ex.Message}"); }
                }

            if (ev.Id() == EventId.OUTGOING_CALL)
            {
                // This cast is valid only because the event id was checked first. The same pattern
                // holds for every event cast in this file.
                var info = (welvorix.core.Events.OutgoingCall)ev;
                // A false result turns into an exception on purpose, so the outer catch logs it,
                // reports CALL_ENDED and moves to StateCallEnded.
                if (control.MakeOutgoingCall(info.Destination(), callId) == false)
                    throw new Exception("Make call failed");
                newState = new StateTrying();
            }
            else if (ev.Id() == EventId.REFER_CALL) // blind xfer call
            {
                // The display entry must already exist for this callId. If it does not, the
                // property writes below throw and the catch ends the call.
                var info = control.CallDisplayList.FindItem(callId);
                var i = ((welvorix.core.Events.ReferEvent)ev);
                var dispname = i.DisplayName();
                var riu = i.RemoteUsername();
                // With display name "Reception" and remote user "2001", the screen shows
                // "Reception". With an empty display name it shows "2001". In both cases
                // dialledNumber becomes the remote username.
                if (dispname != "")
                    info.calledPartyString = dispname;
                else
                    info.calledPartyString = riu;
                info.dialledNumber = riu;
                // This branch places no call. It only relabels the entry and moves to StateTrying
                // to follow the call's progress.
                newState = new StateTrying();
            }
            else if (ev.Id() == EventId.OUTGOING_2ND_CALL_BY_REFER) // attended xfer call
            {
                // The referral info from the event is passed straight to CallControl, which makes
                // the second leg under this callId.
                control.MakeOutgoingSecondCallByRefer(((welvorix.core.Events.OutgoingSecondCallByReferEvent)ev).GetReferInfo(), callId);
                newState = new StateTrying();
            }
            else if (ev.Id() == EventId.INCOMING_CALL)
            {
                control.NativeLogger.LogInfo($"CSM StateIdle: INCOMING_CALL callId={callId}");
                // The ringing device is prepared before any display work, so a ringtone can start
                // as soon as the next state asks for it.
                control.InitRingingDevice();

                var info = control.CallDisplayList.FindItem(callId);
                var disp = ((welvorix.core.Events.IncomingCallEvent)ev).DisplayName();
                var vidin = ((welvorix.core.Events.IncomingCallEvent)ev).VideoActive();
                var rai = ((welvorix.core.Events.IncomingCallEvent)ev).RemoteAor();
                var an = ((welvorix.core.Events.IncomingCallEvent)ev).AccountName();
                var un = ((welvorix.core.Events.IncomingCallEvent)ev).Username();
                var ru = ((welvorix.core.Events.IncomingCallEvent)ev).RemoteUsername();
                int prid = ((welvorix.core.Events.IncomingCallEvent)ev).ProfileId();
                // The profile may be null; every later use checks for that before reading profile
                // flags.
                Profile pr = control.Settings.GetProfile(prid);
                // With the profile's ignoreDisplayName set, a caller showing "Front Desk" from
                // user "3001" is shown as "3001". An empty display name also falls back to the
                // remote username.
                if (disp == "" || (pr != null && pr.ignoreDisplayName))
                    disp = ru;

                // Without a display entry the provisional response is sent at once with video off.
                // With an entry it is sent at the end, carrying the SDP video flag.
                if (info != null)
                    info.calledPartyString = disp;
                else
                    control.SendProvisionalResponse(callId, false);

                // Attempt to resolve the caller against contacts

                var matchedList = control.MatchPhoneNumber(ru, rai)?.ToList();
                // Only an exact single contact match is used. Zero or several matches leave the
                // display name chosen above.
                if (matchedList != null && matchedList.Count == 1 && info != null)
                {
                    var p = matchedList.First();

                    if (p.FullName != null)
                        info.calledPartyString = p.FullName;
                    // Guid.Empty means the contact carries no identifier, so contactId is left as
                    // it was.
                    if (p.ContactIdentifier != Guid.Empty)
                        info.contactId = p.ContactIdentifier;
                }

                if (info != null)
                {
                    // The entry is stamped as ringing and filled from the INVITE before the
                    // response goes out.
                    info.state = CallDisplayState.RINGING;
                    info.accountName = an;
                    info.username = un;
                    // The direction starts as MISSED. In this file only the FORWARDING branch of
                    // StateIncomingCall sets another direction on an incoming call.
                    info.callDirection = CallType.MISSED;
                    info.sipAddress = rai;
                    info.profileId = ((welvorix.core.Events.IncomingCallEvent)ev).ProfileId();
                    info.endCallState = "";
                    info.remoteUser = ru;
                    // -1 marks that this call did not come from a referral.
                    info.referrerCallId = -1;
                    info.videoActive = vidin;

                    // support auto video
                    if (pr != null && pr.EnableSipVideo)
                    {
                        info.videoEnabled = true;
                        info.offerVideo = vidin; // video active from SDP
                        info.sendingVideo = vidin;

                        // Auto speaker needs both conditions. For example, an audio-only call on a
                        // profile with AutoSpeakerOn true still gets autoSpeaker false.
                        if (vidin == true && pr.AutoSpeakerOn == true)
                        {
                            info.autoSpeaker = true;
                        }
                        else
                        {
                            info.autoSpeaker = false;
                        }
                    }
                    else
                    {
                        info.videoEnabled = false;
                        info.offerVideo = false;
                        info.sendingVideo = false;
                        info.autoSpeaker = false;
                    }

                    // -1 clears any status code left on the entry.
                    info.code = -1;
                    control.SendProvisionalResponse(callId, info.videoActive);
                }

                // The machine moves to StateIncomingCall even without a display entry, and that
                // state handles the missing-entry case.
                newState = new StateIncomingCall();
            }
            else if (ev.Id() == EventId.END_CALL)
            {
                // Observers are told before the move, and StateCallEnded.OnEnter reports
                // CALL_ENDED again on entry.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                newState = new StateCallEnded();
            }
            else if (ev.Id() == EventId.SHUTDOWN)
            {
                newState = new StateCallShutdown();
            }
            }
            catch (Exception ex)
            {
                // Writing the log file has its own try and empty catch, so a failed write cannot
                // stop the observer update and state change below.
                try
                {
                    // The trace is appended to a file in the user's Documents folder, with a
                    // millisecond time stamp, the event id, the callId and the stack trace.
                    var logPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "outbound_debug.log");
                    System.IO.File.AppendAllText(logPath, $"{DateTime.Now:HH:mm:ss.fff} [StateIdle] EXCEPTION {ex.GetType().Name}: {ex.Message} ev={ev?.Id()} callId={callId}\n{ex.StackTrace}\n");
                }
                catch { }
                control.NativeLogger?.LogInfo("StateIdle EXCEPTION " + ex.GetType().Name + ": " + ex.Message);
                // Any failure while starting a call is reported as an ended call, so the UI never
                // stays in a half-started state.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                newState = new StateCallEnded();
            }
            return newState;
        }

    }

    /*********************************

    StateIncomingCall

    **********************************/

    public class StateIncomingCall : ICallBase
    {
        /// <summary>
        /// Entry only sets the static PushExpiryEvent.Expired flag. Being static, it is shared
        /// across all calls in the process.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            PushExpiryEvent.Expired = true; // expired by virtue of receiving the data - don't know if time is synced on notification subsystem so may not be completely accurate
            return null;
        }

        /// <summary>
        /// Handles a ringing inbound call. It presents the ring per platform, then accepts,
        /// declines, forwards or ends it, and moves to Established, Terminating, CallEnded or
        /// Shutdown. Any exception ends the call.
        /// </summary>
        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? newState = null;
            try
            {
                control.NativeLogger.LogInfo($"CSM StateIncomingCall: event={ev.Id()} callId={callId}");
                // Both lookups run on every event. cc may be null even when info exists, so each
                // use of cc below is checked.
                var info = control.CallDisplayList.FindItem(callId);
                var cc = control.CallDisplayList.FindCollection(callId);

                // Guard: if FindItem failed (callId not in display list), this state
                // machine is stale/orphaned. Transition to StateCallEnded so the
                // StateMachineList entry is cleaned up.
                if (info == null)
                {
                    // Without a display entry, only the end-type call states (ended, ending,
                    // rejecting) and the END_CALL, DECLINE_CALL and SHUTDOWN events are acted on.
                    // Each one silences ringing, clears notifications and ends the machine.
                    if (ev.Id() == EventId.CALL_STATE)
                    {
                        var cs = (welvorix.core.Events.CallStateChange)ev;
                        if (cs.CallState() == CallDisplayState.CALL_ENDED || cs.CallState() == CallDisplayState.CALL_ENDING || cs.CallState() == CallDisplayState.REJECTING)
                        {
                            control.StopRinging();
                            control.CancelNotifications();
                            newState = new StateCallEnded();
                            return newState;
                        }
                    }
                    else if (ev.Id() == EventId.END_CALL || ev.Id() == EventId.DECLINE_CALL || ev.Id() == EventId.SHUTDOWN)
                    {
                        control.StopRinging();
                        control.CancelNotifications();
                        newState = new StateCallEnded();
                        return newState;
                    }
                    // For any other event type with null info, just ignore — don't try to operate on stale state
                    return newState;
                }

                // Call-state updates from the signalling layer drive most transitions. The video
                // flags are read up front for the ESTABLISHED report.
                if (ev.Id() == EventId.CALL_STATE)
                {
                    var cs = (welvorix.core.Events.CallStateChange)ev;
                    var vid = cs.VideoActive();
                    var sven = cs.SendingVideo();

                    // INCOMINGCALL picks one of several ways to present the ring. On iOS it uses
                    // CallManager; on Android it depends on foreground or background and the
                    // telecom mode; elsewhere it uses HandleIncomingCall.
                    if (cs.CallState() == CallDisplayState.INCOMINGCALL)
                    {
                        control.NativeLogger.LogInfo($"CSM RINGING: callId={callId} inBackground={control.GetInBackground()}");

                        if (info == null)
                        {
                            control.NativeLogger.LogInfo($"CSM RINGING: WARNING - info is null for callId={callId}, skipping RINGING handling");
                            return newState;
                        }

                        info.stateString = "Incoming Call";

                        // With no user preferences stored, the telecom mode is unknown. iOS still
                        // tries CallManager first, and any failure or other platform falls back to
                        // HandleIncomingCall.
                        var pref = control.SettingsService?.UserPreferences?.FirstOrDefault();
                        if (pref == null)
                        {
                            if (OperatingSystem.IsIOS())
                            {
                                // A successful StartIncomingCall returns from inside the try. An
                                // exception is swallowed and execution falls through to
                                // HandleIncomingCall.
                                try { info.inBackground = control.GetInBackground(); control.CallManager.StartIncomingCall(info, info.dialledNumber); return newState; } catch { }
                            }
                            control.HandleIncomingCall(info);
                            return newState;
                        }

                        control.NativeLogger.LogInfo($"CSM RINGING: TelecomMode={pref.TelecomMode} isIOS={OperatingSystem.IsIOS()}");
                        // On iOS the TelecomMode preference is not consulted. CallManager is
                        // always tried first, with HandleIncomingCall as the fallback on any
                        // exception.
                        if (OperatingSystem.IsIOS())
                        {
                            try
                            {
                                info.inBackground = control.GetInBackground();
                                control.CallManager.StartIncomingCall(info, info.dialledNumber);
                            }
                            catch (Exception ex)
                            {
                                control.HandleIncomingCall(info);
                            }
                        }
                        else if (OperatingSystem.IsAndroid())
                        {
                            // In the foreground, TelecomMode decides between in-app ringing and
                            // the platform telecom layer.
                            if (!control.GetInBackground()) // in foreground with the app
                            {
                                info.inBackground = false;

                                // The comparison is an exact, case-sensitive match on the string
                                // "Disabled". Any other value counts as enabled.
                                if (pref.TelecomMode == "Disabled")
                                {
                                    control.NativeLogger.LogInfo($"CSM RINGING: foreground + TelecomDisabled → HandleIncomingCall");
                                    control.HandleIncomingCall(info);
                                }
                                else
                                {
                                    // Inside the Android branch OperatingSystem.IsIOS() is false,
                                    // so the telecom layer receives info.dialledNumber.
                                    var remoteUser = OperatingSystem.IsIOS()
                                        ? (!string.IsNullOrEmpty(info.remoteUser) ? info.remoteUser : info.calledPartyString)
                                        : info.dialledNumber;
                                    control.NativeLogger.LogInfo($"CSM RINGING: foreground + TelecomEnabled → StartIncomingCall remote=" + remoteUser);
                                    // Observers hear RINGING before the telecom layer starts the
                                    // call, along with the call's video flags.
                                    control.InformObserverOfStatus(CallDisplayState.RINGING, callId, info.videoActive, info.sendingVideo);
                                    control.CallManager.StartIncomingCall(info, remoteUser);
                                }
                            }
                            else // on Android this is a notification screen not causing window focus loss
                            {
                                control.NativeLogger.LogInfo($"CSM RINGING: BACKGROUND path");
                                control.InformObserverOfStatus(CallDisplayState.RINGING, callId, info.videoActive, info.sendingVideo);
                                info.inBackground = true;

                                if (OperatingSystem.IsAndroid())
                                {
                                    // In the background the app publishes IncomingCallCreated and
                                    // plays its own ringtone first. It then adds the telecom call
                                    // unless TelecomMode is "Disabled".
                                    control.EventAggregator.GetEvent<IncomingCallCreated>().Publish(info);
                                    control.PlayRingtone();

                                    if (pref.TelecomMode != "Disabled")
                                    {
                                        control.CallManager.StartIncomingCall(info, info.dialledNumber);
                                    }
                                }
                                else if (OperatingSystem.IsIOS())
                                {
                                    control.NativeLogger.LogInfo($"CSM RINGING: iOS background → CallKit StartIncomingCall");
                                    // pass full display name not bare username
                                    var iosBgRemoteUser = !string.IsNullOrEmpty(info.remoteUser) ? info.remoteUser : info.calledPartyString;
                                    control.CallManager.StartIncomingCall(info, iosBgRemoteUser);
                                }
                            }
                        }
                        else
                        {
                            // Desktop and other platforms always show the call through
                            // HandleIncomingCall.
                            control.HandleIncomingCall(info);
                        }

                    }
                    else if (cs.CallState() == CallDisplayState.FORWARDING)
                    {
                        // A forwarded call gets the FORWARDED direction and a start time, then
                        // ends at once in this app.
                        info.callDirection = CallType.FORWARDED;
                        info.startDate = DateTime.Now;
                        info.forwarded = true;

                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                        newState = new StateCallEnded();

                    }
                    else if (cs.CallState() == CallDisplayState.ACCEPTING)
                    {
                        // ACCEPTING and ALERTING both move straight to StateEstablished, whose
                        // OnEnter does the media and timer setup.
                        control.InformObserverOfStatus(CallDisplayState.ACCEPTING, callId);
                        newState = new StateEstablished();
                    }
                    else if (cs.CallState() == CallDisplayState.ALERTING)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ALERTING, callId);
                        newState = new StateEstablished();
                    }
                    else if (cs.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        control.NativeLogger?.LogInfo($"CSM StateIncomingCall: ESTABLISHED callId={callId}");
                        if (cc != null)
                        {
                            // The collection is marked established before observers are told, so
                            // listeners see a consistent collection state.
                            cc.State = CallDisplayState.ESTABLISHED;
                        }

                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId, vid, sven);

                        // auto launch in-call screen if established when not on a call screen
                        if (cc != null)
                        {
                            // The in-call screen opens only on mobile, and only when a collection
                            // exists to pass as "maincall".
                            if (OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
                            {
                                NavigationParameters navObject = new NavigationParameters();
                                navObject.Add("maincall", cc);

                                control.EventAggregator.GetEvent<NavigateMultiInCallScreen>().Publish(navObject);
                            }
                        }

                        newState = new StateEstablished();
                    }
                    else if (cs.CallState() == CallDisplayState.CALL_ENDING)
                    {
                        // No observer update is sent here. StateTerminating waits for the final
                        // CALL_ENDED before reporting.
                        newState = new StateTerminating();
                    }
                    else if (cs.CallState() == CallDisplayState.CALL_ENDED || cs.CallState() == CallDisplayState.REJECTING)
                    {
                        // Ended and rejected calls share one path: mark the collection ended,
                        // close CallKit's screen on iOS, then report and move to StateCallEnded.
                        if (cc != null)
                            cc.State = CallDisplayState.CALL_ENDED;

                        // Tell CallKit immediately so it closes the native iOS incoming call screen.
                        if (OperatingSystem.IsIOS())
                        {
                            control.CallManager.SetDisconnected(info, DisconnectReason.Remote);
                        }

                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                        newState = new StateCallEnded();
                    }
                }
                else if (ev.Id() == EventId.CALL_STATE_ALERT) // deprecated since 2.20
                {
                    if (((welvorix.core.Events.CallStateChangeAlert)ev).CallState() == CallDisplayState.ESTABLISHED)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId);
                        newState = new StateEstablished();
                    }
                }
                else if (ev.Id() == EventId.START_VIDEO_RENDER)
                {
                    var sv = (welvorix.core.Events.StartVideoRender)ev;
                    // Video render requests change no state, so the call keeps ringing or waiting.
                    control.StartVideoRender(callId, sv._info);
                }
                else if (ev.Id() == EventId.ACCEPT_CALL)
                {
                    var info_ = (welvorix.core.Events.AcceptCallEvent)ev;
                    control.NativeLogger?.LogInfo($"CSM StateIncomingCall: ACCEPT_CALL callId={callId}");
                    // The steps run in order: accept in the engine, silence the ringtone, mark the
                    // native call active, then update the UI. The ringtone therefore stops only
                    // after AcceptCall returns.
                    control.AcceptCall(callId, info_.AcceptVideo());
                    control.StopRinging();

                    // report to callkit
                    if (info != null)
                    {
                        // The native call layer is updated when a telecom Connection exists
                        // (Android) or on iOS, where CallKit is always used.
                        if (info.Connection != null || OperatingSystem.IsIOS())
                        {
                            control.CallManager.SetActive(info);
                        }
                    }

                    if (info != null)
                    {
                        info.inBackground = false;
                    }

                    if (cc != null)
                    {
                        cc.State = CallDisplayState.ESTABLISHED;
                    }

                    // The accepted call is reported with the caller's chosen video flag and
                    // sending-video false.
                    control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId, info_.AcceptVideo(), false);
                    // The soft keyboard is dismissed before the navigation request, so the in-call
                    // screen does not open under it.
                    control.EventAggregator.GetEvent<DismissSoftKeyboardEvent>().Publish();

                    if (OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
                    {
                        control.NativeLogger?.LogInfo("CSM ACCEPT_CALL: navigating to MultiInCallScreen");
                        NavigationParameters navObject = new NavigationParameters();
                        navObject.Add("maincall", cc);

                        control.EventAggregator.GetEvent<NavigateMultiInCallScreen>().Publish(navObject);
                    }

                    newState = new StateEstablished();
                }
                else if (ev.Id() == EventId.FORWARD_CALL)
                {
                    var info_ = (welvorix.core.Events.ForwardCall)ev;
                    // Forwarding stays in this state. The later FORWARDING call state is what ends
                    // the machine.
                    control.ForwardCall(info_.DestinationAddress(), callId);
                    control.StopRinging();
                }
                else if (ev.Id() == EventId.DECLINE_CALL)
                {
                    // Decline reports no CALL_ENDED here; StateCallEnded.OnEnter sends that report
                    // on entry.
                    control.DeclineCall(callId);
                    // callkit: decline
                    if (info != null)
                    {
                        if (info.Connection != null || OperatingSystem.IsIOS())
                        {
                            control.CallManager.SetDisconnected(info, DisconnectReason.Rejected);
                        }
                    }

                    control.StopRinging();
                    newState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.END_CALL)
                {
                    control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateIncomingCall END_CALL callId={callId}");
                    // Unlike decline, the end path reports CALL_ENDED itself before the move, and
                    // StateCallEnded reports it again.
                    control.EndCall(callId);
                    // callkit: reset
                    if (info != null)
                    {
                        if (info.Connection != null || OperatingSystem.IsIOS())
                        {
                            control.CallManager.SetDisconnected(info, DisconnectReason.Cancelled);
                        }
                    }

                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                    newState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    // Shutdown releases the native call but makes no EndCall request to the
                    // engine.
                    control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateIncomingCall SHUTDOWN callId={callId}");

                    // callkit: reset
                    if (info != null)
                    {
                        if (info.Connection != null || OperatingSystem.IsIOS())
                        {
                            control.CallManager.SetDisconnected(info, DisconnectReason.Cancelled);
                        }
                    }
                    newState = new StateCallShutdown();
                }

            }
            catch (Exception ex)
            {
                // The catch first reports the end, then looks up the entry again, because the info
                // from the try block is out of scope here.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                var info = control.CallDisplayList.FindItem(callId);
                // callkit: reset on handler exception
                if (info != null && info.Connection != null)
                {
                    // Here ICallKit comes from the Prism container rather than CallManager, and it
                    // is called only when a Connection exists, with no iOS-only case.
                    var callkit = Prism.Ioc.ContainerLocator.Container.Resolve<ICallKit>();
                    callkit.SetDisconnected(info, DisconnectReason.Cancelled);
                }
                newState = new StateCallEnded();

            }
            return newState;
        }

    }
    /*********************************

    StateTrying

    **********************************/

    public class StateTrying : ICallBase
    {
        /// <summary>
        /// Trying has no entry work; it waits for alerts and state changes about the outgoing leg.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            return null;
        }

        /// <summary>
        /// Tracks an outgoing call until it is answered, fails or is cancelled. It switches between
        /// local ringback and remote ringing, and moves to Established, Terminating, CallEnded or
        /// Shutdown.
        /// </summary>
        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? newState = null;
            try
            {
                // info may be null here, for example when an alert arrives before the display
                // entry exists, so each branch checks it.
                var info = control.CallDisplayList.FindItem(callId);

                if (ev.Id() == EventId.CALL_STATE_ALERT)
                {
                    // local ringback started or stopped marks local ringback for end/start though

                    var c = ((welvorix.core.Events.CallStateChangeAlert)ev);
                    var f = c.LocalRing();
                    control.NativeLogger.LogInfo($"StateTrying CALL_STATE_ALERT: localring={f} info={info != null} remoteringing={info?.remoteringing}");
                    // A local-ring alert starts the app's own ringback, but only while
                    // remoteringing is still false or no entry exists yet.
                    if (f == true)
                    {
                        // REMOTE ring false and LOCAL ringing true
                        if (info != null && info.remoteringing == false)
                        {
                            control.StartLocalRinging();
                        }
                        else if (info == null)
                        {
                            // Race: alert arrived before state-change created info
                            control.StartLocalRinging();
                        }
                    }
                    else
                    {
                        // REMOTE ringing

                        if (info != null && (c.Code() >= 180 && c.Code() < 200)) // SIP specification
                        {
                            // Once remoteringing is true, later local-ring alerts are ignored. For
                            // example, a 183 makes this change, while a 100 leaves local ringback
                            // running.
                            info.remoteringing = true;
                            control.StopLocalRinging();
                        }
                    }
                }
                else if (ev.Id() == EventId.CALL_STATE)
                {
                    var csc = (welvorix.core.Events.CallStateChange)ev;

                    var code = csc.Code();
                    var text = csc.StatusText();

                    // ESTABLISHED, ALERTING and ACCEPTING all move to StateEstablished. Only
                    // ESTABLISHED tells observers before picking the next state, and newState is
                    // just a local, so the order has no effect.
                    if (csc.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId);
                        newState = new StateEstablished();
                    }
                    else if (csc.CallState() == CallDisplayState.ALERTING)
                    {
                        newState = new StateEstablished();
                        control.InformObserverOfStatus(CallDisplayState.ALERTING, callId);
                    }
                    else if (csc.CallState() == CallDisplayState.ACCEPTING)
                    {
                        newState = new StateEstablished();
                        control.InformObserverOfStatus(CallDisplayState.ACCEPTING, callId);
                    }
                    else if (csc.CallState() == CallDisplayState.CALL_ENDING)
                    {
                        // The SIP code and status text are passed on, so the UI can show why the
                        // call is ending, for example a busy response.
                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDING, callId, code, text);
                        newState = new StateTerminating();
                    }
                    else if (csc.CallState() == CallDisplayState.CALL_ENDED)
                    {
                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId, code, text);
                        newState = new StateCallEnded();
                    }
                }

                else if (ev.Id() == EventId.END_CALL)
                {
                    // A user cancel tells the engine to end the call, then updates observers
                    // before the move to StateCallEnded.
                    control.EndCall(callId);
                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);

                    newState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    newState = new StateCallShutdown();
                }
            }
            catch (Exception ex)
            {
                // Any failure while dialling is reported as an ended call.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                newState = new StateCallEnded();

            }
            return newState;
        }


    }


    /*********************************

    StateEstablished

    **********************************/

    public class StateEstablished : ICallBase
    {
        /// <summary>
        /// Set by a LOCALHOLD alert. It means the far end may be replaced by a transfer, and it is
        /// used up on the next ESTABLISHED call state.
        /// </summary>
        bool posstransfer = false;
        /// <summary>
        /// The display name held with the possible transfer; if empty, called is shown instead.
        /// </summary>
        string display = String.Empty;
        /// <summary>
        /// The called party held with the possible transfer; it becomes dialledNumber once the call
        /// is established again.
        /// </summary>
        string called = String.Empty;

        /// <summary>
        /// Makes this call the active one. It sets up devices, puts established calls in other
        /// collections on hold, starts video and timers, and optionally registers the user with the
        /// session cloud. It returns StateCallEnded only if setup fails or the call has no display
        /// entry.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            ICallBase? newState = null;
            try
            {
                // These calls sit in the outer try without their own catch, unlike in Idle, so a
                // device failure here ends the call.
                control.SetAudioDevice();
                control.SetVideoDevice();

                var info = control.CallDisplayList.FindItem(callId);
                var cc = control.CallDisplayList.FindCollection(callId);

                if (info == null || cc == null)
                {
                    Console.WriteLine($"StateEstablished.OnEnter: info or cc is null for callId={callId}, skipping");
                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                    return new StateCallEnded();
                }

                info.state = CallDisplayState.ESTABLISHED;
                cc.State = CallDisplayState.ESTABLISHED;

                // Only one collection may be live. Every established call in another collection is
                // put on hold and its recording stopped. A merged collection keeps all its calls
                // active.
                foreach (var item in control.CallDisplayList)
                {
                    if (item != cc)
                    {
                        foreach (var cx in item.CallList)
                        {
                            if (cx.state == CallDisplayState.ESTABLISHED)
                            {
                                // callId is a collection; only its first element is held and has
                                // its recording stopped.
                                if (cx.callId?.Any() == true)
                                {
                                    var cid = cx.callId.First();
                                    control.Hold(cid);
                                    control.StopCallRecording(cid, false);
                                }
                            }
                        }
                    }
                }

                // Pending incoming-call notifications are cleared now that a call is connected.
                control.CancelNotifications();

                Console.WriteLine($"StateEstablished.OnEnter: callId={callId} videoActive={info.videoActive} videoEnabled={info.videoEnabled} offerVideo={info.offerVideo} pushCall={info.pushCall}");
                // Video starts only when the SDP has video active and the profile allowed video,
                // as set up for incoming calls in StateIdle.
                if (info.videoActive && info.videoEnabled)
                {
                    Console.WriteLine($"StateEstablished.OnEnter: CALLING LaunchVideo for callId={callId}");
                    control.LaunchVideo(info);
                }
                else
                {
                    Console.WriteLine($"StateEstablished.OnEnter: SKIPPING LaunchVideo - videoActive={info.videoActive} videoEnabled={info.videoEnabled}");
                }

                control.StopLocalRinging();

                // The collection timer starts only for the first call in a collection. Merged-in
                // calls start just their own call timer.
                if (cc.CallList.Count == 1)
                {
                    control.CallCollectionTimerStart(cc);
                }
                control.CallTimerStart(callId);

                // sessioncloud
                var classtype = control.Settings.AppConfig().SessionCloudType();
                if (control.Settings.AppConfig().SessionCloud() == true)
                {
                    // Session cloud registration errors are swallowed, so a missing profile or
                    // config never ends an established call.
                    try
                    {
                        var profile = control.Settings.GetProfile(info.profileId);
                        var config = control.Settings.Config.FirstOrDefault();

                        var dict = new Dictionary<string, object>();
                        // The dictionary carries the profile username, the configured class type
                        // and the first config's cloudid.
                        dict.Add("username", profile.Username);
                        dict.Add("classtype", classtype);
                        dict.Add("cloudid", config.cloudid);
                        control.AddSessionCloudUser(info.profileId, dict);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                // Any other setup failure reports the end and returns StateCallEnded for the
                // caller to move to.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                newState = new StateCallEnded();
            }
            return newState;
        } 

        /// <summary>
        /// Handles everything during a connected call: call-state updates, transfers, hold and
        /// resume, mute, video, DTMF, merge and split, and hangup. Most events act through
        /// CallControl without a state change; only the ending, referred, end-call and shutdown
        /// paths leave this state.
        /// </summary>
        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? newState = null;
            try
            {

                var info = control.CallDisplayList.FindItem(callId);
                var cc = control.CallDisplayList.FindCollection(callId);

                // With no entry or collection, every event is ignored, including SHUTDOWN and
                // END_CALL, and the machine stays here.
                if (info == null || cc == null)
                {
                    Console.WriteLine($"StateEstablished.OnEvent: info or cc is null for callId={callId}, skipping");
                    return null;
                }

                if (ev.Id() == EventId.CALL_STATE)
                {
                    var csc = (welvorix.core.Events.CallStateChange)ev;

                    var code = csc.Code();
                    var text = csc.StatusText();
                    bool vid = csc.VideoActive();

                    // videoActive is updated before the branch is chosen, so each check below sees
                    // the new video state.
                    info.videoActive = csc.VideoActive();
                    bool sven = csc.SendingVideo();

                    // Both timers stop here, and StateTerminating.OnEnter stops the call timer
                    // again on entry.
                    if (csc.CallState() == CallDisplayState.CALL_ENDING)
                    {
                        control.CallTimerStop(callId);
                        if (cc.CallList.Count == 1)
                        {
                            control.CallCollectionTimerStop(cc);
                        }

                        newState = new StateTerminating();
                    }

                    else if (csc.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        // The first ESTABLISHED after a LOCALHOLD alert applies the stored
                        // transfer target and then clears the flag.
                        if (posstransfer == true)
                        {
                            if (display != "")
                                info.calledPartyString = display;
                            else
                                info.calledPartyString = called;

                            info.dialledNumber = called;

                            posstransfer = false;

                            // Transfer has changed the callee - re-resolve the contact so the name follows
                            if (info.contactId != Guid.Empty)
                            {
                                var container = Prism.Ioc.ContainerLocator.Container;
                                var contact = container.Resolve<IContactsService>().Contacts
                                    ?.FirstOrDefault(c => c.ContactIdentifier == info.contactId);
                                if (contact != null && !string.IsNullOrEmpty(contact.FullName))
                                    info.calledPartyString = contact.FullName;

                                var calkit = container.Resolve<ICallKit>();
                                if (info.Connection != null)
                                    calkit.SetActive(info);
                            }
                        }

                        // Video starts again if it is active and enabled, for example after a
                        // re-INVITE that restores video.
                        if (info.videoActive == true && info.videoEnabled == true)
                        {
                            control.LaunchVideo(info);
                        }

                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId, vid, sven);
                        // Active false with enabled true means the far end dropped video. The
                        // engine is told video is off and the video view is closed.
                        if (info.videoActive == false && info.videoEnabled == true)
                        {
                            control.UpdateVideoState(callId, false);
                            control.CloseVideo(info);
                        }

                        // A re-establish, such as a resume from hold, holds established calls in
                        // other collections again, as OnEnter does.
                        foreach (var item in control.CallDisplayList)
                        {
                            if (item != cc)
                            {
                                foreach (var cx in item.CallList)
                                {
                                    if (cx.state == CallDisplayState.ESTABLISHED)
                                    {
                                        if (cx.callId?.Any() == true)
                                        {
                                            var cid = cx.callId.First();
                                            control.Hold(cid);
                                            control.StopCallRecording(cid, false);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    else if (csc.CallState() == CallDisplayState.LOCALHOLD)
                    {
                        // Local hold closes the video view if video is no longer active, and the
                        // call stays in this state.
                        control.InformObserverOfStatus(CallDisplayState.LOCALHOLD, callId);
                        if (info.videoActive == false && info.videoEnabled == true)
                        {
                            control.CloseVideo(info);
                        }
                    }
                    else if (csc.CallState() == CallDisplayState.ALERTING)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ALERTING, callId);
                    }
                    else if (csc.CallState() == CallDisplayState.CALL_ENDED)
                    {
                        control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateEstablished CALL_ENDED callId={callId} code={code} text={text}");
                        control.CallTimerStop(callId);

                        // The collection timer stops only when this is the collection's last call.
                        if (cc.CallList.Count == 1)
                        {
                            control.CallCollectionTimerStop(cc);
                        }

                        // callkit: reset
                        if (info.Connection != null || OperatingSystem.IsIOS())
                        {
                            control.CallManager.SetDisconnected(info, DisconnectReason.Remote);
                        }

                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId, code, text);

                        newState = new StateCallEnded();
                    }

                    else if (csc.CallState() == CallDisplayState.REMOTEHOLD)
                    {
                        control.InformObserverOfStatus(CallDisplayState.REMOTEHOLD, callId);
                    }

                    else if (csc.CallState() == CallDisplayState.ACCEPTING)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ACCEPTING, callId);
                        if (info.videoActive == false && info.videoEnabled == true)
                        {
                            control.CloseVideo(info);
                        }
                    }

                    else if (csc.CallState() == CallDisplayState.REFER_FAILED)
                    {
                        control.InformObserverOfStatus(CallDisplayState.REFER_FAILED, callId);
                    }

                    else if (csc.CallState() == CallDisplayState.REFERRED)
                    {
                        // A finished referral ends this leg locally and reports REFERRED then
                        // CALL_ENDED before the move.
                        control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateEstablished REFERRED callId={callId}");
                        control.InformObserverOfStatus(CallDisplayState.REFERRED, callId);
                        control.EndEstablishedCall(callId);

                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                        newState = new StateCallEnded();
                    }
                    else if (csc.CallState() == CallDisplayState.REFERRING)
                    {
                        // REFERRING is passed on with its code and text, and the call stays
                        // established until REFERRED or a failure arrives.
                        control.InformObserverOfStatus(CallDisplayState.REFERRING, callId, code, text);
                    }
                }
                else if (ev.Id() == EventId.CALL_STATE_ALERT) // deprecated since 2.20
                {
                    var cca = ((welvorix.core.Events.CallStateChangeAlert)ev);

                    // A LOCALHOLD alert only records a possible transfer target. The display
                    // update waits for the next ESTABLISHED call state.
                    if (cca.CallState() == CallDisplayState.LOCALHOLD)
                    {
                        posstransfer = true;
                        display = cca.DisplayName();
                        called = cca.CalledParty();
                    }
                    else if (cca.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        // disp + callee could become something different - as per above.  but presenting not currently propagated through this path
                        var dispr = cca.DisplayName();
                        var dial = cca.CalledParty();
                        // With display "Sales" and called party "4000", the screen shows "Sales"
                        // and dialledNumber becomes "4000".
                        if (dispr != "")
                            info.calledPartyString = dispr;
                        else
                            info.calledPartyString = dial;

                        info.dialledNumber = dial;

                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId);
                    }

                }
                else if (ev.Id() == EventId.TRANSFER_CALL)
                {
                    var ti = (welvorix.core.Events.TransferCall)ev;
                    // The transfer goes to Refer as attended or blind, with the alternate call id.
                    // The state does not change until REFERRED arrives.
                    control.Refer(ti.DestinationAddress(), callId, ti.AttendedTransfer(), ti.AlternateId());
                }
                else if (ev.Id() == EventId.TERMINATE_CONNECTIONS)
                {
                    control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateEstablished TERMINATE_CONNECTIONS callId={callId}");
                    control.TerminateConnections();
                }
                else if (ev.Id() == EventId.TARGET_REFRESH)
                {
                    control.TargetRefreshCall(callId);
                }
                else if (ev.Id() == EventId.PUSH_CONNECT)
                {
                    // The push-connect details from the event are passed on unchanged to the
                    // registration control, with null as the last argument.
                    int profid = ((welvorix.core.Events.PushSuccessConnectEvent)ev).ProfId();
                    string callid = ((welvorix.core.Events.PushSuccessConnectEvent)ev).CallIdStr();
                    string puship = ((welvorix.core.Events.PushSuccessConnectEvent)ev).PushIp();
                    control.RegistrationControl.SendPushConnectMessage(profid, callid, puship, null);
                }
                else if (ev.Id() == EventId.START_VIDEO_RENDER)
                {
                    var sv = (welvorix.core.Events.StartVideoRender)ev;
                    control.StartVideoRender(callId, sv._info);
                }
                else if (ev.Id() == EventId.RESTART_LOCAL_VIDEO_RENDER)
                {
                    var sv = (welvorix.core.Events.RestartLocalVideoRender)ev;

                    control.RestartLocalVideoRender(callId, sv._info);
                }
                else if (ev.Id() == EventId.HOLD)
                {
                    // Hold stops recording with false, while StateCallEnded uses true when the
                    // call ends.
                    control.Hold(callId);
                    control.StopCallRecording(callId, false);
                }
                else if (ev.Id() == EventId.INCOMING_CALLERID)
                {
                    var displaynameau = ((welvorix.core.Events.CallerIdUpdateEvent)ev).DisplayName();
                    var raiau = ((welvorix.core.Events.CallerIdUpdateEvent)ev).RemoteAor();
                    var ru = ((welvorix.core.Events.CallerIdUpdateEvent)ev).RemoteUsername();
                    var remoteUser = ((welvorix.core.Events.CallerIdUpdateEvent)ev).ProfileId();

                    // Only the display name from the update is applied. The AOR, remote username
                    // and profile id are read but left unused.
                    info = control.CallDisplayList.FindItem(callId);
                    info.calledPartyString = displaynameau;
                    control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId);
                }
                else if (ev.Id() == EventId.UNHOLD)
                {
                    control.UnHold(callId);
                    // Recording starts again after resume only when the entry's recording flag is
                    // set.
                    if (control.CallDisplayList.FindItem(callId).recording)
                    {
                        control.StartCallRecording(callId);
                    }
                }
                else if (ev.Id() == EventId.MUTE)
                {
                    control.MuteCall(true, callId);
                }
                else if (ev.Id() == EventId.ADD_VIDEO)
                {
                    control.AddVideo(callId);
                }
                else if (ev.Id() == EventId.REMOVE_VIDEO)
                {
                    control.RemoveVideo(callId);
                }
                else if (ev.Id() == EventId.SEND_VIDEO)
                {
                    // The flag from the event decides whether this call sends video.
                    var vidret = ((welvorix.core.Events.SendVideoEvent)ev).SendingVideo();
                    control.SendVideoForCall(vidret, callId);
                }
                else if (ev.Id() == EventId.TOGGLE_CAMERA)
                {
                    // The camera switch goes to the engine and takes no callId.
                    control.SetEngineBackCamera();
                }
                else if (ev.Id() == EventId.UNMUTE)
                {
                    control.MuteCall(false, callId);
                }
                else if (ev.Id() == EventId.DTMF_DIGIT)
                {
                    var ti = (welvorix.core.Events.DTMFDigit)ev;
                    // The digit is passed as an int to the engine for the call's in-band DTMF.
                    int r = ti.Digit();
                    control.SendInCallDTMF(callId, r);
                }
                else if (ev.Id() == EventId.DTMF_STOP)
                {
                    control.StopDtmfChar(callId);
                }
                else if (ev.Id() == EventId.MERGE_CALL)
                {
                    // Merge and split act on the collections through CallControl; the state stays
                    // established.
                    control.MergeCalls(callId);
                }
                else if (ev.Id() == EventId.SPLIT_CALL)
                {
                    control.SplitCalls(callId);
                }
                else if (ev.Id() == EventId.END_CALL)
                {
                    control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateEstablished END_CALL callId={callId}");
                    // A user hangup ends the established call in the engine, tells the native call
                    // layer it was cancelled, then reports and moves on.
                    control.EndEstablishedCall(callId);

                    // callkit: reset
                    if (info != null)
                    {
                        if (info.Connection != null || OperatingSystem.IsIOS())
                        {
                            control.CallManager.SetDisconnected(info, DisconnectReason.Cancelled);
                        }
                    }
                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);

                    newState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.DTMF_INFO)
                {
                    control.ProcessDtmfInfoResponse(callId);
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateEstablished SHUTDOWN callId={callId}");
                    newState = new StateCallShutdown();
                }



            }
            catch (Exception ex)
            {
                // Any failure in an established call ends it, so the UI does not stay on a broken
                // call.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                newState = new StateCallEnded();
            }
            return newState;
        }
    }

    /*********************************


    StateTerminating


    **********************************/

    public class StateTerminating : ICallBase
    {
        /// <summary>
        /// Entry stops timing at once. This method has no try/catch, so an exception here leaves
        /// the method.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {

                var cc = control.CallDisplayList.FindCollection(callId);
                // The call timer stops before the collection check, so it stops even without a
                // collection.
                control.CallTimerStop(callId);

                if(cc != null)
                {
                // The collection timer stops only when this call is the only one left in its
                // collection.
                if (cc.CallList.Count == 1)
                {
                    control.CallCollectionTimerStop(cc);
                }
            }

            return null;
        }

        /// <summary>
        /// Waits for the engine's final CALL_ENDED. A user END_CALL or SHUTDOWN can still cut the
        /// wait short.
        /// </summary>
        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? newState = null;
            try
            {
                var info = control.CallDisplayList.FindItem(callId);
                if (ev.Id() == EventId.CALL_STATE)
                {
                    // Call states other than CALL_ENDED are ignored, so the machine stays
                    // terminating until the engine confirms the end.
                    if (((welvorix.core.Events.CallStateChange)ev).CallState() == CallDisplayState.CALL_ENDED)
                    {
                        // callkit: reset
                        if (OperatingSystem.IsIOS())
                        {
                            control.CallManager.SetDisconnected(info, DisconnectReason.Remote);
                        }

                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                        newState = new StateCallEnded();
                    }
                }
                else if (ev.Id() == EventId.END_CALL)
                {
                    control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateTerminating END_CALL callId={callId}");
                    // A second hangup during termination ends the call in the engine again and
                    // tells iOS it was cancelled.
                    control.EndCall(callId);

                    // callkit: reset
                    if (OperatingSystem.IsIOS())
                    {
                        control.CallManager.SetDisconnected(info, DisconnectReason.Cancelled);
                    }
                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                    newState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    control.NativeLogger?.LogInfo($"[DEBUG-HANGUP] StateTerminating SHUTDOWN callId={callId}");
                    newState = new StateCallShutdown();
                }

            }
            catch (Exception ex)
            {
                // Any failure while terminating is reported as an ended call.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                newState = new StateCallEnded();

            }
            return newState;
        }

    }

    /*********************************


    StateCallEnded


    **********************************/

    public class StateCallEnded : ICallBase
    {
        /// <summary>
        /// Does all call teardown. It reports the end, stops notifications, recording, ringing and
        /// timers, and releases the native call. It then logs the call, removes it from the display
        /// list, queues UI and push-account cleanup on the UI thread, and unregisters the machine.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            ICallBase? newState = null;
            // Sent before the try, so observers hear CALL_ENDED even if teardown fails. Earlier
            // states often sent this already, so listeners may get it twice.
            control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);

            CallDisplayInfo? info = null;

            try
            {
                control.CancelNotifications();
                // The true flag is used here at call end, while hold uses false.
                control.StopCallRecording(callId, true);

                control.CloseRecordAudio(callId);
                control.StopLocalRinging();
                control.StopRinging();

                control.CallTimerStop(callId);

                // The entry is fetched before it is removed below, so the call log, closure and
                // catch can still use it.
                info = control.CallDisplayList.FindItem(callId);
                // callkit: end/reset
                if (info != null)
                {
                    if (info.Connection != null || OperatingSystem.IsIOS())
                    {
                        control.CallManager.SetDisconnected(info, DisconnectReason.Cancelled);
                    }
                }

                var cc = control.CallDisplayList.FindCollection(callId);

                if(cc != null)
                {
                    if (cc.CallList.Count == 1)
                    {
                        control.CallCollectionTimerStop(cc);
                    }
                }

                // The call log entry is written before removal, with info possibly null.
                control.AddToCallLog(info, callId);

                // A collection whose last call this is gets removed whole. Otherwise only this
                // call's item is dropped. For example, ending one of three merged calls leaves a
                // collection of two.
                if (cc != null && cc.CallList.Count == 1)
                {
                    if (control.CallDisplayList.Contains(cc))
                    {
                        control.RemoveFromCallList(cc);
                    }
                }
                else
                {
                    control.CallDisplayList.RemoveItem(callId);
                }

                // Locals hold the entry and control for the posted closure, which runs after this
                // method has returned.
                var endedInfo = info;
                var endedControl = control;
                // This work runs later on the Avalonia UI thread, after the StateMachineList
                // removal below.
                Dispatcher.UIThread.Post(() =>
                {
                    // The calls left in a merged group restyle now that this call has left it
                    // (ending one from the screen flips them before it is removed).
                    if (cc != null)
                        foreach (var rest in cc.CallList) rest.triggerEvent = !rest.triggerEvent;

                    // Push-account handling runs only once no call collections remain.
                    if (endedControl.CallDisplayList.Count == 0)
                    {
                        bool pushcall = false;

                        bool blockprimary = false;

                        var efffected = endedInfo != null ? endedControl.Settings.GetProfile(endedInfo.profileId) : null;

                        if (efffected != null)
                        {
                            pushcall = endedControl.RegistrationControl.PushCallsListContains(efffected.ProfileId);

                            // The non-short-circuit & still needs both to be true. For example,
                            // blockregpushcall true with pushcall false gives false.
                            blockprimary = efffected.blockregpushcall & pushcall;
                        }

                        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                        {
                            // In the background on mobile, the app hands over to push mode. In the
                            // foreground, a blocked push profile is taken out of the push calls
                            // list, the list is cleared, and the blocked accounts are synced.
                            if (endedControl.GetInBackground())
                            {
                                endedControl.MoveToPush();
                            }
                            else
                            {
                                if (efffected != null)
                                {
                                    if (blockprimary)
                                    {
                                        if (endedControl.RegistrationControl.PushCallsListContains(efffected.ProfileId))
                                        {
                                            endedControl.RegistrationControl.RemoveFromPushCallsList(efffected.ProfileId);
                                        }
                                        endedControl.RegistrationControl.ClearPushCallsList();

                                        endedControl.SyncBlockedRegPushAccounts(efffected.ProfileId);
                                    }
                                }
                            }
                        }
                    }
                    // The end-of-call notification goes last, whatever the remaining call count.
                    if (endedInfo != null)
                        endedControl.CallEndedNotification(endedInfo);
                });

                // Unregisters this call's machine synchronously, before the posted UI work runs.
                control.StateMachineList().Remove(callId);
            }
            catch (Exception ex)
            {
                // On failure the error is written to the console, and the notification is still
                // tried if the entry has a call id.
                Console.WriteLine($"StateCallEnded.OnEnter error: {ex}");
                // Ensure the end-of-call notification is still sent even if a later step failed
                if (info != null && info.callId.Any())
                {
                    try { control.CallEndedNotification(info); } catch { }
                }
            }
            return newState;
        }

        /// <summary>
        /// Ended is transient. SHUTDOWN leads to StateCallShutdown, and any other event leads to
        /// StateIdle without the event itself being handled by Idle.
        /// </summary>
        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? newState = null;

            if (ev.Id() == EventId.SHUTDOWN)
            {
                newState = new StateCallShutdown();
            }
            else // if any other event we want to show the dial screen for a new action
            {
                newState = new StateIdle();
            }
            return newState;
        }
    }

    /*********************************

    StateCallShutdown

    **********************************/

    public class StateCallShutdown : ICallBase
    {
        /// <summary>
        /// Shutdown is terminal: entry does nothing and OnEvent always returns null, so no event
        /// moves the machine on.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            return null;
        }

        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            return null;
        }
    }

    /// <summary>
    /// The contract every state follows. Both methods get the shared CallControl and the callId; a
    /// null return means stay, and a non-null return is the next state.
    /// </summary>
    public interface ICallBase
    {
        /// <summary>
        /// Handles one event for the call; a non-null result is the state to move to.
        /// </summary>
        ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev);
        /// <summary>
        /// Runs the new state's setup; a non-null result, as StateEstablished returns on failure,
        /// names a follow-on state.
        /// </summary>
        ICallBase? OnEnter(CallControl control, int callId);
    }
}
