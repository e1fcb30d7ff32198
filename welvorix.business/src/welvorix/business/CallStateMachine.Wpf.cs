/*
 * Tracks each call's lifecycle as a set of state objects that implement ICallBase. OnEvent takes
 * one event for a call id and returns the next state object, or null when the event changes
 * nothing, and OnEnter does the entry work for a state. Each state reads and updates the per-call
 * record from control.CallDisplayList (FindItem) and its group (FindCollection), and reports
 * progress through control.InformObserverOfStatus. A typical path runs from Idle to Trying for
 * outgoing or referred calls, or to IncomingCall for incoming ones, then to Established,
 * Terminating and CallEnded. Most handlers turn any exception into a CALL_ENDED report and a move
 * to StateCallEnded. StateCallEnded's OnEnter tears down ringing, timers and recording, logs the
 * call, removes the call id from StateMachineList and schedules removal of the display entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Parse;
using Prism.Events;
using Prism.Ioc;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Business;

public class CallStateMachine
{
    private static string CSM_TAG = "CSM";

    /// <summary>
    /// Contract that every state class here implements. OnEvent handles one event for callId and
    /// returns a new state object, or null when that event leaves the current state in place.
    /// OnEnter runs the state's entry work and returns a state object or null.
    /// </summary>
    public interface ICallBase
    {
        ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev);
        ICallBase? OnEnter(CallControl control, int callId);
    }

    /// <summary>
    /// Starting state for a call id; its OnEvent chooses the first real state from the event id.
    /// </summary>
    public class StateIdle : ICallBase
    {
        /// <summary>
        /// Idle has no entry work and never returns a follow-on state.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            return null;
        }

        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            // Any event id not matched below leaves nextState null, so unhandled events keep the
            // call in Idle.
            ICallBase? nextState = null;

            try
            {
                // Audio and video devices are set before every event, including END_CALL and
                // SHUTDOWN. A throw here falls into the catch, which reports CALL_ENDED and moves
                // to StateCallEnded.
                control.SetAudioDevice();
                control.SetVideoDevice();

                // A false return from MakeOutgoingCall becomes an exception, so a failed dial goes
                // through the shared catch (CALL_ENDED, then StateCallEnded) rather than reaching
                // StateTrying.
                if (ev.Id() == EventId.OUTGOING_CALL)
                {
                    if (!control.MakeOutgoingCall(((OutgoingCall)ev).Destination(), callId))
                    {
                        throw new Exception("Make call failed");
                    }

                    nextState = new StateTrying();
                }
                else if (ev.Id() == EventId.REFER_CALL)
                {
                    // The referred call's record is filled from the refer event. A non-empty
                    // display name wins for calledPartyString, otherwise the remote username is
                    // used, and dialledNumber is always the remote username. For example,
                    // DisplayName "" and RemoteUsername "1002" give calledPartyString "1002" and
                    // dialledNumber "1002". If FindItem yields null, the assignment throws and the
                    // catch ends the call.
                    var callerInfo = control.CallDisplayList.FindItem(callId);

                    var referevent = (ReferEvent)ev;
                    var dispName = referevent.DisplayName();
                    var rusername = referevent.RemoteUsername();
                    if (dispName != "")
                    {
                        callerInfo.calledPartyString = dispName;
                    }
                    else
                    {
                        callerInfo.calledPartyString = rusername;
                    }

                    callerInfo.dialledNumber = rusername;

                    nextState = new StateTrying();
                }
                else if (ev.Id() == EventId.OUTGOING_2ND_CALL_BY_REFER)
                {
                    // The refer information from the event goes to control. Unlike OUTGOING_CALL,
                    // no return value is tested here, and the call moves to StateTrying in every
                    // case that does not throw.
                    control.MakeOutgoingSecondCallByRefer(
                        ((OutgoingSecondCallByReferEvent)ev).GetReferInfo(), callId);
                    nextState = new StateTrying();
                }
                else if (ev.Id() == EventId.INCOMING_CALL)
                {
                    // The ringing device is prepared before any caller data is read.
                    control.InitRingingDevice();

                    var displayName = ((IncomingCallEvent)ev).DisplayName();
                    var videoActive = ((IncomingCallEvent)ev).VideoActive();
                    var remoteAOR = ((IncomingCallEvent)ev).RemoteAor();
                    var accountName = ((IncomingCallEvent)ev).AccountName();
                    var username = ((IncomingCallEvent)ev).Username();
                    var remoteUsername = ((IncomingCallEvent)ev).RemoteUsername();
                    var profileId = ((IncomingCallEvent)ev).ProfileId();

                    // The profile drives both ignoreDisplayName and the video flags below. It may
                    // be null, and each use in this branch checks for that.
                    var profileData = control.Settings.GetProfile(profileId);

                    // The remote username replaces the display name when none was sent or when the
                    // profile says to ignore it. For example, an empty displayName and
                    // remoteUsername "200" give "200".
                    if (displayName == "" || (profileData != null && profileData.ignoreDisplayName))
                    {
                        displayName = remoteUsername;
                    }

                    // When the record exists, its party string is set here and the provisional
                    // response is sent later with the call's videoActive flag. When it is null, a
                    // provisional response is sent at once with video off, and the field setup
                    // further down is skipped.
                    var callerInfo = control.CallDisplayList.FindItem(callId);
                    if (callerInfo != null)
                    {
                        callerInfo.calledPartyString = displayName;
                    }
                    else
                    {
                        control.SendProvisionalResponse(callId, false);
                    }

                    // Exactly one matching contact replaces the party string with the contact's
                    // FullName, when set, and stores its ContactIdentifier. Zero or several
                    // matches set it to remoteUsername. For example, displayName "Alice" with two
                    // matching contacts ends as remoteUsername, not "Alice".
                    var matchList = control.MatchPhoneNumber(remoteUsername, remoteAOR).ToList();
                    if (matchList != null && matchList.Count == 1)
                    {
                        var contact = matchList.First();
                        if (contact.FullName != null)
                            callerInfo.calledPartyString = contact.FullName;

                        var id = contact.ContactIdentifier;
                        if (id != null)
                            callerInfo.contactId = contact.ContactIdentifier;
                    }
                    else if (callerInfo != null)
                    {
                        callerInfo.calledPartyString = remoteUsername;
                    }

                    if (callerInfo != null)
                    {
                        // The record is initialised as a fresh ringing incoming call: direction
                        // INCOMING, referrerCallId -1, endCallState empty, and the remote AOR,
                        // account, username and profile id copied from the event.
                        callerInfo.state = CallDisplayState.RINGING;
                        callerInfo.accountName = accountName;
                        callerInfo.username = username;
                        callerInfo.callDirection = CallType.INCOMING;
                        callerInfo.sipAddress = remoteAOR;
                        callerInfo.profileId = ((IncomingCallEvent)ev).ProfileId();
                        callerInfo.endCallState = "";
                        callerInfo.remoteUser = remoteUsername;
                        callerInfo.referrerCallId = -1;
                        callerInfo.videoActive = videoActive;

                        // The profile's video settings map onto the record. EnableSipVideo turns
                        // on videoEnabled and offerVideo, and AutoSendVideo and AutoSpeakerOn are
                        // copied into sendingVideo and autoSpeaker. With no profile, or with SIP
                        // video off, all four flags are false.
                        if (profileData != null && profileData.EnableSipVideo)
                        {
                            callerInfo.videoEnabled = true;
                            callerInfo.offerVideo = true;
                            if (profileData.AutoSendVideo)
                            {
                                callerInfo.sendingVideo = true;
                            }
                            else
                            {
                                callerInfo.sendingVideo = false;
                            }

                            if (profileData.AutoSpeakerOn)
                            {
                                callerInfo.autoSpeaker = true;
                            }
                            else
                            {
                                callerInfo.autoSpeaker = false;
                            }
                        }
                        else
                        {
                            callerInfo.videoEnabled = false;
                            callerInfo.offerVideo = false;
                            callerInfo.sendingVideo = false;
                            callerInfo.autoSpeaker = false;
                        }

                        // code is reset to -1 before the provisional response goes out carrying
                        // the remote side's video flag.
                        callerInfo.code = -1;
                        control.SendProvisionalResponse(callId, callerInfo.videoActive);
                    }

                    // The move to StateIncomingCall happens whether or not a record was found.
                    nextState = new StateIncomingCall();
                }
                else if (ev.Id() == EventId.END_CALL)
                {
                    // Put in call To Account from app startup keypad .call case, whereby no call object events received
                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                    // No engine call is made here; the END_CALL is only reported before the call
                    // is ended.
                    nextState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    // Shutdown makes no observer report, unlike the other ways out of Idle.
                    nextState = new StateCallShutdown();
                }
            }
            catch (Exception ex)
            {
                // Any exception from device setup, dialling or record access ends the call with a
                // CALL_ENDED report.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                nextState = new StateCallEnded();
            }

            return nextState;
        }
    }

    /// <summary>
    /// State for an incoming call that is ringing and waiting for the user or the remote side to
    /// act.
    /// </summary>
    public class StateIncomingCall : ICallBase
    {
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            // Entry sets the shared static flag PushExpiryEvent.Expired and requests no further
            // state.
            PushExpiryEvent.Expired = true;
            return null;
        }

        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? nextState = null;
            try
            {
                // Both lookups happen before dispatch. Several branches dereference them, so a
                // missing record or collection throws into the catch, which ends the call.
                var callerInfo = control.CallDisplayList.FindItem(callId);
                var collection = control.CallDisplayList.FindCollection(callId);

                if (ev.Id() == EventId.CALL_STATE)
                {
                    var state = (CallStateChange)ev;
                    var videoActive = state.VideoActive();
                    var sendingVideo = state.SendingVideo();

                    // INCOMINGCALL presents the ringing call. How it does so depends on the
                    // platform, on whether the app is in the background, and on the TelecomMode
                    // preference.
                    if (state.CallState() == CallDisplayState.INCOMINGCALL)
                    {
                        callerInfo.stateString = "Incoming Call";

                        // First() throws when there are no user preferences, and that path ends
                        // the call through the catch. On mobile in the foreground, TelecomMode
                        // "Disabled" uses control's own incoming-call handling, and any other
                        // value hands the call to CallManager.
                        var pref = control.SettingsService.UserPreferences.First();
                        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                        {
                            if (!control.GetInBackground())
                            {
                                if (pref.TelecomMode == "Disabled")
                                {
                                    control.HandleIncomingCall(callerInfo);
                                }
                                else
                                {
                                    control.CallManager.StartIncomingCall(callerInfo, callerInfo.dialledNumber);
                                }
                            }
                            else
                            {
                                // In the background, nothing happens unless the display list holds
                                // at least one entry. Then RINGING is reported with video flags.
                                // On iOS nothing more is done here.
                                if (control.CallDisplayList.Count != 0)
                                {
                                    control.InformObserverOfStatus(CallDisplayState.RINGING, callId, videoActive,
                                        sendingVideo);

                                    // On Android in the background, TelecomMode "SystemUI" hands
                                    // the call to CallManager. Any other mode publishes
                                    // IncomingCallCreated and plays the ringtone itself.
                                    if (OperatingSystem.IsAndroid())
                                    {
                                        if (pref.TelecomMode != "SystemUI")
                                        {
                                            control.EventAggregator.GetEvent<IncomingCallCreated>()!.Publish(callerInfo);
                                            control.PlayRingtone();
                                        }
                                        else
                                        {
                                            control.CallManager.StartIncomingCall(callerInfo, callerInfo.dialledNumber);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Platforms other than Android and iOS always use HandleIncomingCall,
                            // whatever the TelecomMode preference.
                            control.HandleIncomingCall(callerInfo);
                        }
                    }
                    else if (state.CallState() == CallDisplayState.FORWARDING)
                    {
                        // A forwarded call is marked FORWARDED with the current time as startDate
                        // and is then ended locally.
                        callerInfo.callDirection = CallType.FORWARDED;
                        callerInfo.startDate = DateTime.Now;
                        callerInfo.forwarded = true;
                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                        nextState = new StateCallEnded();
                    }
                    else if (state.CallState() == CallDisplayState.ACCEPTING)
                    {
                        // ACCEPTING, ALERTING and ESTABLISHED all lead to StateEstablished. Only
                        // ESTABLISHED also sets the collection state and passes the video flags on
                        // to observers.
                        control.InformObserverOfStatus(CallDisplayState.ACCEPTING, callId);
                        nextState = new StateEstablished();
                    }
                    else if (state.CallState() == CallDisplayState.ALERTING)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ALERTING, callId);
                        nextState = new StateEstablished();
                    }
                    else if (state.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        collection.State = CallDisplayState.ESTABLISHED;
                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId, videoActive, sendingVideo);
                        nextState = new StateEstablished();
                    }
                    else if (state.CallState() == CallDisplayState.CALL_ENDING)
                    {
                        // CALL_ENDING makes no observer report here. StateTerminating's OnEnter
                        // stops the timers.
                        nextState = new StateTerminating();
                    }
                    else if (state.CallState() == CallDisplayState.CALL_ENDED ||
                             state.CallState() == CallDisplayState.REJECTING)
                    {
                        // A rejection is handled exactly like CALL_ENDED: the collection is marked
                        // ended, observers are told, and the call moves to StateCallEnded.
                        collection.State = CallDisplayState.CALL_ENDED;
                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                        nextState = new StateCallEnded();
                    }
                }
                else if (ev.Id() == EventId.CALL_STATE_ALERT)
                {
                    // Only an ESTABLISHED alert is acted on; other alert states are ignored while
                    // ringing.
                    if (((CallStateChangeAlert)ev).CallState() == CallDisplayState.ESTABLISHED)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId);
                        nextState = new StateEstablished();
                    }
                }
                else if (ev.Id() == EventId.START_VIDEO_RENDER)
                {
                    var startRenderEvent = (StartVideoRender)ev;
                    // Video rendering can start before the call is answered, and the state does
                    // not change.
                    control.StartVideoRender(callId, startRenderEvent._info);
                }
                else if (ev.Id() == EventId.ACCEPT_CALL)
                {
                    // Accepting does not change state itself. StateEstablished is reached only
                    // through the CALL_STATE or CALL_STATE_ALERT branches above. Ringing stops
                    // after the engine accept call.
                    var acceptEvent = (AcceptCallEvent)ev;

                    control.AcceptCall(callId, acceptEvent.AcceptVideo());

                    control.StopRinging();
                    // Only records that carry a Connection are reported to CallManager as active.
                    if (callerInfo.Connection != null)
                    {
                        control.CallManager.SetActive(callerInfo);
                    }

                    // The keyboard is dismissed after accepting by publishing
                    // DismissSoftKeyboardEvent through the event aggregator.
                    control.EventAggregator.GetEvent<DismissSoftKeyboardEvent>()!.Publish();
                }
                else if (ev.Id() == EventId.FORWARD_CALL)
                {
                    var forwardEvent = (ForwardCall)ev;

                    // Forwarding keeps this state. The end of the call comes through the
                    // FORWARDING branch above.
                    control.ForwardCall(forwardEvent.DestinationAddress(), callId);
                    control.StopRinging();
                }
                else if (ev.Id() == EventId.DECLINE_CALL)
                {
                    // After the decline, CallManager receives the Rejected reason and ringing
                    // stops. No CALL_ENDED is reported here because StateCallEnded's OnEnter
                    // reports it.
                    control.DeclineCall(callId);
                    if (callerInfo.Connection != null)
                    {
                        control.CallManager.SetDisconnected(callerInfo, DisconnectReason.Rejected);
                    }

                    control.StopRinging();
                    nextState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.END_CALL)
                {
                    // An END_CALL while ringing hangs up through EndCall and disconnects any
                    // Connection with the Remote reason.
                    control.EndCall(callId);

                    if (callerInfo.Connection != null)
                    {
                        control.CallManager.SetDisconnected(callerInfo, DisconnectReason.Remote);
                    }

                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                    nextState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    // Shutdown still closes the CallManager connection before entering the
                    // terminal state.
                    if (callerInfo.Connection != null)
                    {
                        control.CallManager.SetDisconnected(callerInfo, DisconnectReason.Remote);
                    }

                    nextState = new StateCallShutdown();
                }
            }
            catch (Exception ex)
            {
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                // The record is fetched again because the try-block variable is out of scope. Here
                // ICallKit is resolved from the container instead of using control.CallManager.
                var callerInfo = control.CallDisplayList.FindItem(callId);
                if (callerInfo != null && callerInfo.Connection != null)
                {
                    var service = ContainerLocator.Container.Resolve<ICallKit>();
                    service.SetDisconnected(callerInfo, DisconnectReason.Remote);
                }

                nextState = new StateCallEnded();
            }

            return nextState;
        }
    }

    /// <summary>
    /// State for an outgoing or referred call that has been placed and is waiting for an answer or
    /// a failure.
    /// </summary>
    public class StateTrying : ICallBase
    {
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            // Trying has no entry work.
            return null;
        }

        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? nextState = null;
            try
            {
                var callerInfo = control.CallDisplayList.FindItem(callId);

                if (ev.Id() == EventId.CALL_STATE_ALERT)
                {
                    // Local ringback starts only when the engine asks for it and no remote ringing
                    // has yet been seen. Once remoteringing is set it stays set. For example,
                    // alerts with localRing true, false, true start local ringing, then set
                    // remoteringing and stop it, then stop it again. The inner catch keeps ringing
                    // errors from ending the call.
                    var localRing = ((CallStateChangeAlert)ev).LocalRing();

                    try
                    {
                        if (localRing && !callerInfo.remoteringing)
                        {
                            control.StartLocalRinging();
                        }
                        else
                        {
                            callerInfo.remoteringing = true;
                            control.StopLocalRinging();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else if (ev.Id() == EventId.CALL_STATE)
                {
                    var state = (CallStateChange)ev;
                    // The response code and status text go to observers only for CALL_ENDING and
                    // CALL_ENDED.
                    var code = state.Code();
                    var statusText = state.StatusText();

                    if (state.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        // ESTABLISHED, ALERTING and ACCEPTING all move to StateEstablished, whose
                        // OnEnter sets the record state, stops ringback and starts the timers.
                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId);
                        nextState = new StateEstablished();
                    }
                    else if (state.CallState() == CallDisplayState.ALERTING)
                    {
                        nextState = new StateEstablished();
                        control.InformObserverOfStatus(CallDisplayState.ALERTING, callId);
                    }
                    else if (state.CallState() == CallDisplayState.ACCEPTING)
                    {
                        nextState = new StateEstablished();
                        control.InformObserverOfStatus(CallDisplayState.ACCEPTING, callId);
                    }
                    else if (state.CallState() == CallDisplayState.CALL_ENDING)
                    {
                        // A call ending before answer reports CALL_ENDING with its code and waits
                        // in StateTerminating for the final CALL_ENDED.
                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDING, callId, code, statusText);
                        nextState = new StateTerminating();
                    }
                    else if (state.CallState() == CallDisplayState.CALL_ENDED)
                    {
                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId, code, statusText);
                        nextState = new StateCallEnded();
                    }
                }
                else if (ev.Id() == EventId.END_CALL)
                {
                    // A user hang-up before answer calls EndCall, then reports and enters
                    // StateCallEnded.
                    control.EndCall(callId);
                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                    nextState = new StateCallEnded();
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    nextState = new StateCallShutdown();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing record in the alert branch, ends the call.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                nextState = new StateCallEnded();
            }

            return nextState;
        }
    }

    /// <summary>
    /// State for an answered call. It handles hold, mute, DTMF, video, transfer, merge and split,
    /// and keeps refer progress in fields between events.
    /// </summary>
    public class StateEstablished : ICallBase
    {
        /// <summary>
        /// Set by a REFER_PROGRESSING alert and cleared by the next ESTABLISHED CALL_STATE, which
        /// then writes display and called into the record.
        /// </summary>
        private bool posstransfer;
        private string display;
        private string called;
        /// <summary>
        /// Set true on a REFERRING state change; nothing in this class clears it.
        /// </summary>
        private bool mReferring;

        /// <summary>
        /// Entry prepares devices, marks the record and its collection ESTABLISHED, and cancels
        /// notifications. It opens video only when it is both active and enabled, stops ringback
        /// and starts the timers. Any throw reports CALL_ENDED and returns StateCallEnded.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            ICallBase? state = null;
            try
            {
                control.SetAudioDevice();
                control.SetVideoDevice();

                var callerInfo = control.CallDisplayList.FindItem(callId);
                var collection = control.CallDisplayList.FindCollection(callId);

                callerInfo.state = CallDisplayState.ESTABLISHED;
                collection.State = CallDisplayState.ESTABLISHED;

                control.CancelNotifications();

                if (callerInfo.videoActive && callerInfo.videoEnabled)
                {
                    control.LaunchVideo(callerInfo);
                }

                control.StopLocalRinging();
                // The collection timer starts only when the collection holds exactly one call. For
                // a collection of two calls only the per-call timer below is started.
                if (collection.CallList.Count == 1)
                {
                    control.CallCollectionTimerStart(collection);
                }

                control.CallTimerStart(callId);

                // Start of SessionCloud add call
                var cloudType = control.Settings.AppConfig().SessionCloudType();
                // The SessionCloud user is added only when the app config enables it and the type
                // is exactly "SessionCloud". The request sends the profile username, the class
                // type and the cloudid of the first Config entry. Errors here are swallowed, so
                // the call stays established.
                if (control.Settings.AppConfig().SessionCloud())
                {
                    if(cloudType == "SessionCloud")
                    {
                        try
                        {
                            var profile = control.Settings.GetProfile(callerInfo.profileId);
                            var config = control.Settings.Config.FirstOrDefault();

                            IDictionary<string, object> parameters = new Dictionary<string, object>();
                            parameters.Add("username", profile.Username);
                            parameters.Add("classtype", cloudType);
                            parameters.Add("cloudid", config.cloudid);

                            control.AddSessionCloudUser(callerInfo.profileId, parameters);
                        }
                        catch (Exception e)
                        {
                        }
                    }                    
                }
                // End of SessionCloud add call
            }
            catch (Exception ex)
            {
                // A failure in entry work ends the call at once.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                state = new StateCallEnded();
            }

            return state;
        }

        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? state = null;

            try
            {
                var callerInfo = control.CallDisplayList.FindItem(callId);
                var collection = control.CallDisplayList.FindCollection(callId);

                if (ev.Id() == EventId.CALL_STATE)
                {
                    var callState = (CallStateChange)ev;
                    var code = callState.Code();
                    var statusText = callState.StatusText();

                    var videoActive = callState.VideoActive();
                    // The record's videoActive is refreshed on every call-state change before
                    // dispatch, so the video checks in the branches below see the new value.
                    callerInfo.videoActive = callState.VideoActive();
                    var sendingVideo = callState.SendingVideo();

                    if (callState.CallState() == CallDisplayState.CALL_ENDING)
                    {
                        // Timers are stopped here, and StateTerminating's OnEnter stops them
                        // again. The collection timer is stopped only when this is the
                        // collection's sole call.
                        control.CallTimerStop(callId);

                        if (collection.CallList.Count == 1)
                        {
                            control.CallCollectionTimerStop(collection);
                        }

                        state = new StateTerminating();
                    }
                    else if (callState.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        // A pending transfer is applied on the next ESTABLISHED. The stored
                        // display name wins when non-empty, otherwise the called party is used,
                        // and dialledNumber becomes called. For example, display "" and called
                        // "300" give "300" for both.
                        if (posstransfer)
                        {
                            if (display != "")
                            {
                                callerInfo.calledPartyString = display;
                            }
                            else
                            {
                                callerInfo.calledPartyString = called;
                            }

                            callerInfo.dialledNumber = called;
                            posstransfer = false;

                            var id = callerInfo.contactId;
                            // With a known contact id, the contact's non-empty FullName replaces
                            // the party string, and a record with a Connection is marked active
                            // through ICallKit.
                            if (id != Guid.Empty && id != null)
                            {
                                var container = ContainerLocator.Container;
                                var person =
                                    container.Resolve<IContactsService>().Contacts.FirstOrDefault(c =>
                                        c.ContactIdentifier == callerInfo.contactId);

                                if (person != null && person.FullName != null && person.FullName.Length != 0)
                                    callerInfo.calledPartyString = person.FullName;

                                var service = container.Resolve<ICallKit>();
                                if (callerInfo.Connection != null)
                                {
                                    service.SetActive(callerInfo);
                                }
                            }
                        }

                        // Video opens when it is both active and enabled. After the report, video
                        // that is enabled but no longer active is switched off in the engine and
                        // its view is closed, as happens when a renegotiation drops video.
                        if (callerInfo.videoActive && callerInfo.videoEnabled)
                        {
                            control.LaunchVideo(callerInfo);
                        }

                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId, videoActive, sendingVideo);
                        if (!callerInfo.videoActive && callerInfo.videoEnabled)
                        {
                            control.UpdateVideoState(callId, false);
                            control.CloseVideo(callerInfo);
                        }
                    }
                    else if (callState.CallState() == CallDisplayState.LOCALHOLD)
                    {
                        // Local hold reports the state and closes the video view when video is
                        // enabled but inactive.
                        control.InformObserverOfStatus(CallDisplayState.LOCALHOLD, callId);

                        if (!callerInfo.videoActive && callerInfo.videoEnabled)
                        {
                            control.CloseVideo(callerInfo);
                        }
                    }
                    else if (callState.CallState() == CallDisplayState.ALERTING)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ALERTING, callId);
                    }
                    else if (callState.CallState() == CallDisplayState.CALL_ENDED)
                    {
                        // A normal end stops the timers and passes the code and status text to
                        // observers before StateCallEnded.
                        control.CallTimerStop(callId);

                        if (collection.CallList.Count == 1)
                        {
                            control.CallCollectionTimerStop(collection);
                        }

                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId, code, statusText);
                        state = new StateCallEnded();
                    }
                    else if (callState.CallState() == CallDisplayState.REFERRING)
                    {
                        // The flag is recorded and observers are told; the call stays in this
                        // state while the refer proceeds.
                        mReferring = true;

                        control.InformObserverOfStatus(CallDisplayState.REFERRING, callId);
                    }
                    else if (callState.CallState() == CallDisplayState.ACCEPTING)
                    {
                        // ACCEPTING reports the state and, like hold, closes video that is enabled
                        // but inactive.
                        control.InformObserverOfStatus(CallDisplayState.ACCEPTING, callId);

                        if (!callerInfo.videoActive && callerInfo.videoEnabled)
                        {
                            control.CloseVideo(callerInfo);
                        }
                    }
                    else if (callState.CallState() == CallDisplayState.LOCALHOLD)
                    {
                        control.InformObserverOfStatus(CallDisplayState.LOCALHOLD, callId);
                    }
                    else if (callState.CallState() == CallDisplayState.REJECTING)
                    {
                        // REJECTING is reported first, then the established call is ended and
                        // CALL_ENDED is reported before the move to StateCallEnded.
                        control.InformObserverOfStatus(CallDisplayState.REJECTING, callId);
                        control.EndEstablishedCall(callId);
                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                        state = new StateCallEnded();
                    }
                    else if (callState.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId, code, statusText);
                    }
                }
                else if (ev.Id() == EventId.CALL_STATE_ALERT)
                {
                    var state2 = (CallStateChangeAlert)ev;
                    // REFER_PROGRESSING only stores the new party names for the next ESTABLISHED
                    // CALL_STATE. An ESTABLISHED alert applies names right away through locals
                    // named like the fields, leaving the stored fields and posstransfer untouched.
                    if (state2.CallState() == CallDisplayState.REFER_PROGRESSING)
                    {
                        posstransfer = true;
                        display = state2.DisplayName();
                        called = state2.CalledParty();
                    }
                    else if (state2.CallState() == CallDisplayState.ESTABLISHED)
                    {
                        var display = state2.DisplayName();
                        var called = state2.CalledParty();

                        if (display != "")
                        {
                            callerInfo.calledPartyString = display;
                        }
                        else
                        {
                            callerInfo.calledPartyString = called;
                        }

                        callerInfo.dialledNumber = called;

                        control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId);
                    }
                }
                else if (ev.Id() == EventId.TRANSFER_CALL)
                {
                    var transfer = (TransferCall)ev;
                    // The transfer request carries the destination, the attended flag and an
                    // alternate id, and the state does not change here.
                    control.Refer(transfer.DestinationAddress(), callId, transfer.AttendedTransfer(), transfer.AlternateId());
                }
                else if (ev.Id() == EventId.TARGET_REFRESH)
                {
                    // Target refresh
                    control.TargetRefreshCall(callId);
                }
                else if (ev.Id() == EventId.START_VIDEO_RENDER)
                {
                    var startRenderEvent = (StartVideoRender)ev;
                    control.StartVideoRender(callId, startRenderEvent._info);
                }
                else if (ev.Id() == EventId.RESTART_LOCAL_VIDEO_RENDER)
                {
                    var restartRenderEvent = (RestartLocalVideoRender)ev;
                    control.RestartLocalVideoRender(callId, restartRenderEvent._info);
                }
                else if (ev.Id() == EventId.HOLD)
                {
                    // Hold stops recording with the flag false, while StateCallEnded passes true.
                    // UNHOLD below restarts recording when the record's recording flag is set.
                    control.Hold(callId);
                    control.StopCallRecording(callId, false);
                }
                else if (ev.Id() == EventId.INCOMING_CALLERID)
                {
                    var callerEvent = (CallerIdUpdateEvent)ev;
                    var displayName = callerEvent.DisplayName();
                    var remoteAor = callerEvent.RemoteAor();
                    var remoteName = callerEvent.RemoteUsername();
                    var profileId = callerEvent.ProfileId();
                    callerInfo = control.CallDisplayList.FindItem(callId);
                    // Only the display name from a caller-id update is written, and it replaces
                    // calledPartyString even when empty.
                    callerInfo.calledPartyString = displayName;

                    control.InformObserverOfStatus(CallDisplayState.ESTABLISHED, callId);
                }
                else if (ev.Id() == EventId.UNHOLD)
                {
                    control.UnHold(callId);

                    var call = control.CallDisplayList.FindItem(callId);
                    if (call.recording)
                    {
                        control.StartCallRecording(callId);
                    }
                }
                else if (ev.Id() == EventId.MUTE)
                {
                    // MUTE and UNMUTE both go through MuteCall, with true and false.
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
                    var videoEvent = (SendVideoEvent)ev;
                    var enabled = videoEvent.SendingVideo();
                    // The event's sending flag turns outgoing video on or off for this call only.
                    control.SendVideoForCall(enabled, callId);
                }
                else if (ev.Id() == EventId.TOGGLE_CAMERA)
                {
                    // The camera toggle is not tied to callId.
                    control.SetEngineBackCamera();
                }
                else if (ev.Id() == EventId.UNMUTE)
                {
                    control.MuteCall(false, callId);
                }
                else if (ev.Id() == EventId.DTMF_DIGIT)
                {
                    var dtmfEvent = (DTMFDigit)ev;
                    var digit = dtmfEvent.Digit();
                    // Each digit event sends one DTMF digit, and DTMF_STOP below ends the current
                    // tone.
                    control.SendInCallDTMF(callId, digit);
                }
                else if (ev.Id() == EventId.DTMF_STOP)
                {
                    control.StopDtmfChar(callId);
                }
                else if (ev.Id() == EventId.MERGE_CALL)
                {
                    // Merge and split are delegated to control, and the call stays established.
                    control.MergeCalls(callId);
                }
                else if (ev.Id() == EventId.SPLIT_CALL)
                {
                    control.SplitCalls(callId);
                }
                else if (ev.Id() == EventId.END_CALL)
                {
                    // A hang-up while connected uses EndEstablishedCall, not the EndCall used in
                    // the ringing and trying states.
                    control.EndEstablishedCall(callId);
                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                    state = new StateCallEnded();
                }
                else if (ev.Id() == EventId.DTMF_INFO)
                {
                    control.ProcessDtmfInfoResponse(callId);
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    state = new StateCallShutdown();
                }
            }
            catch (Exception ex)
            {
                // Any exception while connected, such as a missing record, ends the call.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                state = new StateCallEnded();
            }

            return state;
        }
    }

    /// <summary>
    /// State after the call has begun to end, waiting for the final CALL_ENDED.
    /// </summary>
    public class StateTerminating : ICallBase
    {
        /// <summary>
        /// Entry stops the per-call timer, and the collection timer when this is the sole call. It
        /// has no catch, so a missing collection throws to the caller.
        /// </summary>
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            var collection = control.CallDisplayList.FindCollection(callId);
            control.CallTimerStop(callId);

            if (collection.CallList.Count == 1)
            {
                control.CallCollectionTimerStop(collection);
            }

            return null;
        }

        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase? state = null;

            try
            {
                var callerInfo = control.CallDisplayList.FindItem(callId);

                if (ev.Id() == EventId.CALL_STATE)
                {
                    var stateChange = (CallStateChange)ev;
                    var callState = stateChange.CallState();

                    // Only a CALL_STATE of CALL_ENDED moves on; other call states are ignored
                    // while ending.
                    if (callState == CallDisplayState.CALL_ENDED)
                    {
                        control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                        state = new StateCallEnded();
                    }
                }
                else if (ev.Id() == EventId.END_CALL)
                {
                    // A second hang-up request while ending calls EndCall and finishes the call
                    // locally.
                    control.EndCall(callId);
                    control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                    state = new StateCallEnded();
                }
                else if (ev.Id() == EventId.SHUTDOWN)
                {
                    state = new StateCallShutdown();
                }
            }
            catch (Exception ex)
            {
                // Any exception still leads to StateCallEnded.
                control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);
                state = new StateCallEnded();
            }

            return state;
        }
    }

    /// <summary>
    /// Final cleanup state for a call id. Its entry work releases everything the call held and
    /// removes it from the lists.
    /// </summary>
    public class StateCallEnded : ICallBase
    {
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            ICallBase? nextState = null;
            // CALL_ENDED is reported before the try, so observers hear it even if cleanup throws.
            // Many transitions into this state have already reported it, so InformObserverOfStatus
            // must accept a repeat for the same callId.
            control.InformObserverOfStatus(CallDisplayState.CALL_ENDED, callId);

            try
            {
                // Cleanup order: notifications, recording with the flag true, recorded audio, both
                // kinds of ringing and the call timer. Then CallManager is told of the disconnect
                // when the record has a Connection.
                control.CancelNotifications();
                control.StopCallRecording(callId, true);
                control.CloseRecordAudio(callId);
                control.StopLocalRinging();
                control.StopRinging();
                control.CallTimerStop(callId);

                var callerInfo = control.CallDisplayList.FindItem(callId);
                if (callerInfo.Connection != null)
                {
                    control.CallManager.SetDisconnected(callerInfo, DisconnectReason.Remote);
                }

                var collection = control.CallDisplayList.FindCollection(callId);
                if (collection.CallList.Count == 1)
                {
                    control.CallCollectionTimerStop(collection);
                }

                // The call is logged and the ended notification is sent while the record is still
                // in the display list.
                control.AddToCallLog(callerInfo, callId);
                control.CallEndedNotification(callerInfo);

                // Wait for recents to update for the ongoing and outgoing call tiles
                // need to wait to receive any call-id header for a re-invite or additional secondary call
                Task.Run(async () =>
                {
                    // After 500 ms a background task removes the whole collection when it still
                    // holds exactly this one call. Otherwise it removes only this call's item. It
                    // uses the collection and callerInfo captured above, and exceptions are
                    // written to the console.
                    await Task.Delay(500);

                    try
                    {
                        if (collection != null && collection.CallList.Count == 1)
                        {
                            if (control.CallDisplayList.Contains(collection))
                            {
                                control.RemoveFromCallList(collection);
                            }

                            // When the display list becomes empty, the profile decides push
                            // handling. blockExisting is true only when the profile's
                            // blockregpushcall is set and its id is in the push calls list. For
                            // example, blockregpushcall true with the id absent gives false.
                            if (control.CallDisplayList.Count == 0)
                            {
                                var pushTriggered = false;
                                var blockExisting = false;
                                var profile = control.Settings.GetProfile(callerInfo.profileId);
                                if (profile != null)
                                {
                                    pushTriggered = control.RegistrationControl.PushCallsListContains(profile.ProfileId);
                                    blockExisting = profile.blockregpushcall && pushTriggered;
                                }

                                if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                                {
                                    // On mobile in the background, control moves to push. In the
                                    // foreground with blockExisting, this profile is removed from
                                    // the push calls list, ClearPushCallsList is called and the
                                    // blocked accounts are synced for this profile. Other
                                    // platforms do nothing here.
                                    if (control.GetInBackground())
                                    {
                                        control.MoveToPush();
                                        
                                    }
                                    else
                                    {
                                        if (profile != null)
                                        {
                                            if (blockExisting)
                                            {
                                                if (control.RegistrationControl.PushCallsListContains(
                                                        profile.ProfileId))
                                                {
                                                    control.RegistrationControl
                                                        .RemoveFromPushCallsList(profile.ProfileId);
                                                }

                                                control.RegistrationControl.ClearPushCallsList();
                                                control.SyncBlockedRegPushAccounts(profile.ProfileId);
                                            }
                                        }
                                    }
                                }
                                
                            }
                            
                        }
                        else
                        {
                            // In a collection of several calls only this call's item is removed,
                            // so the collection and its other calls remain.
                            control.CallDisplayList.RemoveItem(callId);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                });

                // The call id leaves StateMachineList at once, before the delayed display removal
                // runs, so the display record can outlive the state machine by about 500 ms.
                control.StateMachineList().Remove(callId);

                Task.Run(async () =>
                {
                    await Task.Delay(1500);
                });
            }
            catch (Exception ex)
            {
            }

            return nextState;
        }

        /// <summary>
        /// After the end, SHUTDOWN leads to the terminal state and any other event returns a new
        /// StateIdle for this call id.
        /// </summary>
        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            ICallBase state;

            if (ev.Id() == EventId.SHUTDOWN)
            {
                state = new StateCallShutdown();
            }
            else
            {
                state = new StateIdle();
            }

            return state;
        }
    }

    /// <summary>
    /// Terminal state: it has no entry work, and every event returns null, so no further
    /// transitions come from it.
    /// </summary>
    public class StateCallShutdown : ICallBase
    {
        public ICallBase? OnEnter(CallControl control, int callId)
        {
            return null;
        }

        public ICallBase? OnEvent(CallControl control, int callId, CallMachineEvent ev)
        {
            return null;
        }
    }
}
