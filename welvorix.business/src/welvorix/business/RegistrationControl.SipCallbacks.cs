/*
 * Handles callbacks from the native SIP engine: presence errors, voicemail notifications, text
 * messages, message delivery results, registration outcomes, log lines and audio device changes.
 * Each callback turns native UTF-8 pointers into managed strings, updates contacts, display state
 * or message settings, and then publishes Prism events or sends service events. Network refresh
 * waits until the local IP reading settles. If it changed, it rebuilds transports and re-registers
 * every profile, and handles active calls by reconnecting push calls or starting a target refresh.
 * The static refresh flag and timestamp are shared by all instances and throttle these refreshes.
 * The last helpers run state-machine and display work on the Avalonia UI thread.
 */
using Avalonia;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Ioc;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace welvorix.business;

public partial class RegistrationControl : IRegistrationControl, IConcurrentMessageHandler
{
    private static readonly TimeSpan RegisteringInFlightWindow = TimeSpan.FromSeconds(8);
    /// <summary>
    /// Static, so one value is shared by every instance. RegisterSuccessCallback sets it to the
    /// current UTC time, and DateTime.MinValue means no success has been recorded yet.
    /// </summary>
    public static DateTime LastRegisterSuccessUtc { get; private set; } = DateTime.MinValue;

    public static string PUSHAUTO = "auto";

    /// <summary>
    /// Finds the first presence-enabled contact whose phone number matches the native entity string
    /// and forces its first presence entry to Offline. It saves and publishes that contact, then
    /// sends a new subscribe request for the contact's first contact detail. Exceptions are logged
    /// and not rethrown, so none reach the native caller.
    /// </summary>
    public void IncomingPresenceError(IntPtr user, int statusCode)
    {
        try
        {
            string entity = Marshal.PtrToStringUTF8(user);
            PresenceLog($"[Presence] ERROR: entity={entity} statusCode={statusCode}");

            var contacts = _lookupContact.MatchPhoneNumber(entity, entity);
            var contactList = contacts?.ToList();
            // When several contacts match, the first presence-enabled one in lookup order is used.
            // A null lookup result or no enabled match leaves contact null, and the callback then
            // does nothing.
            var contact = contactList?.FirstOrDefault(p => p.PresenceEnabled);

            if (contact != null)
            {
                // An empty list gets one default entry so that FirstOrDefault below has an entry
                // to mark offline.
                if(contact.PresenceInfoList.Count == 0)
                    contact.PresenceInfoList.Add(new PresenceInfo());
                var info = contact.PresenceInfoList.FirstOrDefault();
                if (info != null)
                {
                    info.State = PresenceState.Offline;
                    info.StatusText = "";
                    info.Entity = entity;
                    // trigger ContactDetailView rebind (StatusChanged TwoWay binding on PersonModel.PresenceInfoList)
                    contact.PresenceInfoList = contact.PresenceInfoList;
                    PresenceLog($"[Presence] Error → set Offline: {contact.FullName}");
                    _contactsService.UpdateContact(contact);
                    _ea.GetEvent<UpdatePresenceStatus>().Publish(contact);
                }
                if (contact.PresenceEnabled)
                {
                    if(contact.ContactDetails?.Count > 0)
                    {
                        // The subscribe request uses the contact's first stored detail, which is
                        // not necessarily the entity string that produced the error.
                        var number = contact.ContactDetails.First().Detail;
                        if (!string.IsNullOrEmpty(number))
                        {
                            // The subscribe request goes out under the active profile. Without an
                            // active profile, no resubscribe is sent.
                            var profile = Settings.ActiveProfile();
                            if (profile != null)
                            {
                                var evt = new PresenceSubscribeEvent(profile.ProfileId, number, subscribe: true);
                                Service.SendConnectionEvent(evt);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _log.LogError($"IncomingPresenceError error: {ex.Message}");
        }
    }

    /// <summary>
    /// Handles message-waiting notifications. It replaces the profile's voicemail_info with a fresh
    /// NotifyInfo and republishes the current registration state so observers reread it. On desktop
    /// it then sets or clears the main window overlay icon. Elsewhere it publishes
    /// VoicemailNotification only when showMail is true.
    /// </summary>
    public void IncomingNotify(bool showMail, IntPtr IntPtrNewMsg, IntPtr IntPtrOldMsg, IntPtr vmuri, int profile)
    {
        var new_msg_info = Marshal.PtrToStringUTF8(IntPtrNewMsg);
        var old_msg_info = Marshal.PtrToStringUTF8(IntPtrOldMsg);
        var vm_uri = Marshal.PtrToStringUTF8(vmuri);
        // The native profile number is resolved through Settings.GetProfile, and the display state
        // is matched on the resulting ProfileId. SingleOrDefault throws if two display states
        // share that ID, and a missing one skips all updates.
        var p = Settings.GetProfile(profile); 
        var displaystate = DisplayState.SingleOrDefault(x => x.profileId == p.ProfileId);
        if (displaystate != null)
        {
            displaystate.voicemail_info = new NotifyInfo();
            displaystate.voicemail_info.available = showMail;
            displaystate.voicemail_info.new_messages = new_msg_info;
            displaystate.voicemail_info.old_messages = old_msg_info;
            displaystate.voicemail_info.voicemail_uri = vm_uri;
            // The registration state is passed on unchanged with -1 as the third argument, so
            // RegStateNotification listeners see the new voicemail_info without a state change.
            UpdateReg regupdate = new UpdateReg(displaystate.state, displaystate.profileId,-1);
            _ea.GetEvent<RegStateNotification>().Publish(regupdate);
            if(showMail)
            {
                // Windows, macOS and Linux show voicemail through the overlay icon instead of the
                // VoicemailNotification event. The icon is only touched when the lifetime is a
                // classic desktop one.
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    var mainWindow = Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
                    if (mainWindow != null)
                    {
                        var handle = mainWindow.MainWindow.TryGetPlatformHandle().Handle;
                        SetOverlayIcon(handle, OverlayIconType.Voicemail, null);
                    }
                }
                else
                    _ea.GetEvent<VoicemailNotification>().Publish(displaystate);
            }
            else
            {
                // On non-desktop platforms a false showMail publishes nothing, so clearing the
                // indicator there depends on other listeners of the RegStateNotification sent
                // above.
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    var mainWindow = Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
                    if (mainWindow != null)
                    {
                        var handle = mainWindow.MainWindow.TryGetPlatformHandle().Handle;
                        SetOverlayIcon(handle, OverlayIconType.None, null);
                  
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes the native log text straight to the SIP engine log after UTF-8 conversion.
    /// </summary>
    public void LogSipMessage(IntPtr msg)
    {
        string? message = Marshal.PtrToStringUTF8(msg);
        SipEngine.SipEngineLog(message);
    }

    public void DeviceChanged()
    {
        _ea.GetEvent<AudioDeviceChanged>().Publish();
    }

    public void RemoveTransports()
    {
        // Settings are rebuilt and stored in _interopSettings before removal, so the native layer
        // receives the current configuration. AddTransports takes no settings argument.
        _interopSettings = InitialiseSettings();
        _sipcontrol.RemoveTransports(_interopSettings);
    }

    public void AddTransports()
    {
        _sipcontrol.AddTransports();
    }

    /// <summary>
    /// Static guard shared by all instances. It is cleared when the polling loop finds a settled
    /// IP, or when the synchronous part of SendTargetRefresh throws.
    /// </summary>
    static bool refreshing = false;
    static DateTime lastRefreshStartedUtc = DateTime.MinValue;
    /// <summary>
    /// Rejects the call when a refresh is running or one began less than MinRefreshIntervalSeconds
    /// ago. For example, with a 5-second minimum, a call 3.2 s after the last start logs "3.2s ago"
    /// and returns. Otherwise it polls the IP in the background and calls RefreshCalls only if the
    /// IP differs from the snapshot taken before polling.
    /// </summary>
    public void SendTargetRefresh()
    {
        try
        {
            if(refreshing)
            {
                _nativeLogger?.LogInfo("SendTargetRefresh: already refreshing, skipping");
                return;
            }

            double secondsSinceLastRefresh = (DateTime.UtcNow - lastRefreshStartedUtc).TotalSeconds;
            if(secondsSinceLastRefresh < MinRefreshIntervalSeconds)
            {
                _nativeLogger?.LogInfo($"SendTargetRefresh: skipping — last refresh {secondsSinceLastRefresh:F1}s ago (min {MinRefreshIntervalSeconds}s)");
                return;
            }

            // The flag and timestamp are set before Task.Run returns, so a second call arriving
            // while the loop is still polling is rejected by the checks above.
            refreshing = true;
            lastRefreshStartedUtc = DateTime.UtcNow;

            // Snapshot used after polling to decide whether the IP actually changed.
            string ipBeforeRefresh = PreviousIP();

            Task.Run(async () =>
            {
                bool delayed = false;
                // Each pass waits one second and reads the current IP. After the first pass fails
                // to match, every later reading is passed to SetIPAddress before being compared
                // with PreviousIP. A null reading never meets the exit condition, so polling
                // continues.
                while (true)
                {
                    await Task.Delay(1000);
                    var ip1 = GetIPAddress();
                    if (delayed)
                        SetIPAddress(ip1);
                    var previousip = PreviousIP();
                    if (ip1 != null && ip1.Equals(previousip))
                    {
                        // The IP having settled is not enough to trigger work. Only a settled IP
                        // that differs from ipBeforeRefresh rebuilds transports. An unchanged IP
                        // just clears the flag.
                        if (ip1.Equals(ipBeforeRefresh))
                            _nativeLogger?.LogInfo($"SendTargetRefresh: IP unchanged ({ip1}) — skipping transport rebuild / re-register");
                        else
                        {
                            _nativeLogger?.LogInfo($"SendTargetRefresh: IP changed {ipBeforeRefresh} -> {ip1} — rebuilding transports / re-registering");
                            RefreshCalls();
                        }

                        refreshing = false;
                        break;
                    }
                    delayed = true;
                }
            });
        }
        catch (Exception)
        {
            refreshing = false;
        }
    }

    /// <summary>
    /// Resolves ICallControl from the Prism container and returns silently if the container is not
    /// initialised. Each displayed call with an id gets its own background task that removes
    /// transports, waits 1 s, adds them and waits 1.5 s. The task then either reconnects a push
    /// call or starts a target refresh before unregistering and re-registering all profiles. With
    /// no calls, the same rebuild runs once with a 1 s second wait.
    /// </summary>
    public void RefreshCalls()
    {
        Prism.Ioc.IContainerProvider? cp = null;
        if (ContainerLocator.IsInitialized)
            cp = ContainerLocator.Container;
        if (cp is null)
            return;
        var callcontrol = cp.Resolve<ICallControl>();
        if (callcontrol.CallDisplayList.Count > 0)
        {
            foreach (var call in callcontrol.CallDisplayList)
            {
                // Calls with no call info or no call id are skipped, and only the first id of the
                // first info is used.
                if (call.CallList.Count > 0 && call.CallList.First().callId.Count > 0)
                {
                    var callIdInt = call.CallList.First().callId.First();

                    _ = Task.Run(async () =>
                    {
                        var info = call.CallList.First();
                        if (info.pushCall)
                        {
                            var rt = new core.Events.RemoveTransports();
                            Service.SendConnectionEvent(rt);
                            await Task.Delay(1000);
                            var at = new core.Events.AddTransports();
                            Service.SendConnectionEvent(at);
                            await Task.Delay(1500);

                            // The push IP is looked up by callIdTag. A missing tag leaves pushIP
                            // at its default value, which is still sent in the connect event.
                            PushIPList!.TryGetValue(info.callIdTag, out var pushIP);
                            var psce = new core.Events.PushSuccessConnectEvent(callIdInt, info.pushOrigProfId, info.callIdTag, pushIP);
                            Service.SendCallEvent(psce);

                            UnregisterAll();
                            await Task.Delay(200);
                            RegisterAll();
                        }
                        else
                        {
                            var rt = new core.Events.RemoveTransports();
                            Service.SendConnectionEvent(rt);
                            await Task.Delay(1000);
                            var at = new core.Events.AddTransports();
                            Service.SendConnectionEvent(at);
                            await Task.Delay(1500);
                            // For non-push calls the target refresh timer starts after the new
                            // transports are added and before re-registration, with 200 ms gaps
                            // between the steps.
                            StartTargetRefreshTimer(callIdInt);
                            await Task.Delay(200);
                            UnregisterAll();
                            await Task.Delay(200);
                            RegisterAll();
                        }
                    });
                }
            }
        }
        else
        {
            // With no calls the only work is the transport rebuild followed by unregistering and
            // registering every profile.
            _ = Task.Run(async () =>
            {
                var rt = new core.Events.RemoveTransports();
                Service.SendConnectionEvent(rt);
                await Task.Delay(1000);
                var at = new core.Events.AddTransports();
                Service.SendConnectionEvent(at);
                await Task.Delay(1000);
                UnregisterAll();
                await Task.Delay(200);
                RegisterAll();
            });
        }
    }

    /// <summary>
    /// These delegates are handed to native code; keeping them in fields of the instance whose engine
    /// holds them stops the garbage collector from freeing them while that engine can still call back.
    /// </summary>
    ResipTimerDelegate? _resiptimerdelegate = null;
    IncomingTextDelegate? _incomingTextCallback = null;
    IncomingNotifyDelegate? _incomingNotifyCallback = null;
    LogSipMessageDelegate? _logSipMessageCallback = null;
    DeviceChangedDelegate? _deviceChangedCallback = null;


    /// <summary>
    /// Copies the native InteropTextMessageInfo into a managed struct and converts each string
    /// pointer. It wraps the result with the profile number in a TextMessageNotification and
    /// publishes it through IncomingMessageNotification.
    /// </summary>
    public void IncomingTextMessage(int handle, IntPtr textinfoptr, int profile)
    {
        var textinfo = (InteropTextMessageInfo)Marshal.PtrToStructure(textinfoptr, typeof(InteropTextMessageInfo))!;
        var msgInfo = new TextMessageInfo
        {
            mLocalAor = Marshal.PtrToStringUTF8(textinfo.mLocalAor),
            mLocalDisplayName = Marshal.PtrToStringUTF8(textinfo.mLocalDisplayName),
            mLocalUser = Marshal.PtrToStringUTF8(textinfo.mLocalUser),
            mRemoteAor = Marshal.PtrToStringUTF8(textinfo.mRemoteAor),
            mRemoteDisplayName = Marshal.PtrToStringUTF8(textinfo.mRemoteDisplayName),
            mRemoteUser = Marshal.PtrToStringUTF8(textinfo.mRemoteUser),
            mText = Marshal.PtrToStringUTF8(textinfo.mText),
        };
        // A null content type pointer is treated as an absent type.
        msgInfo.mContentType = textinfo.mContentType == IntPtr.Zero
            ? string.Empty
            : (Marshal.PtrToStringUTF8(textinfo.mContentType) ?? string.Empty);
                
        // The profile number travels with the message so listeners can tell which account received
        // it.
        var textMessageNotification = new TextMessageNotification(msgInfo,profile);

        _ea.GetEvent<IncomingMessageNotification>().Publish(textMessageNotification);
    }

    /// <summary>
    /// Repeated callbacks for the same handle are ignored, but only the most recent handle is
    /// remembered. A sequence A, B, A therefore processes A twice. Every MessageError with a
    /// matching MessageId across all summaries and messages is updated.
    /// </summary>
    public void MessageSuccess(int handle, int code)
    {

        if (mSuccessHandle == handle)
            return;
        mSuccessHandle = handle;

        var summaries = Settings.MessageSummaries;
        foreach (MessageSummary summary in summaries)
        {
            foreach (TextMessage message in summary.MessageList)
            {
                foreach (MessageError error in message.MessageErrors)
                {
                    if (error.MessageId == handle)
                    {
                        error.Error = false; //seems odd, but this then means that the send was successful
                    }
                }
            }
        }

    }

    /// <summary>
    /// Uses its own last-handle field, separate from MessageSuccess, so a success and a failure for
    /// the same handle both apply. Whichever callback arrives last decides the final Error value.
    /// </summary>
    public void MessageFailure(int handle, int code)
    {
        if (mFailHandle == handle)
            return;
        mFailHandle = handle;
        
        var summaries = Settings.MessageSummaries;
        foreach (MessageSummary summary in summaries)
        {
            foreach (TextMessage message in summary.MessageList)
            {                
                foreach (MessageError error in message.MessageErrors)
                {
                    if (error.MessageId == handle)
                    {
                        // A failure sets Error true and records the status code.
                        error.Error = true;
                        error.Code = code;
                    }
                }
            }
        }
    }
    public void RegisterSuccessCallback(int profile, int code)
    {
        // The timestamp is recorded before any logging or event sending.
        LastRegisterSuccessUtc = DateTime.UtcNow;
        SipEngine.SipEngineLog($"SIP callback: RegisterSuccess profile={profile} code={code}");
        _nativeLogger!.LogInfo($"SIP callback: RegisterSuccess profile={profile} code={code}");
        Service.SendRegistrationEvent(new core.Events.Registration(profile, RegistrationDisplayState.REGISTERED));

        // Single-use fallback: if PushConnect was deferred because registration wasn't ready yet, fire it now.
        if (_pushConnectPending)
        {
            // The flag is cleared before sending, so only the first RegisterSuccess after the
            // deferral fires the stored push connect values.
            _pushConnectPending = false;
            _nativeLogger!.LogInfo("CSM: RegisterSuccess triggered pending PushConnect");
            Service.SendConnectionEvent(new core.Events.PushConnectEvent(_pushWakeProfId, _pushWakeCallId, _pushWakePushIp, _pushWakeToken));
        }

        // Runs in the background and returns at once. Its subscriptions start about five seconds
        // later, after the presence publish below.
        ResubscribePresence();

        // Publish the user's saved presence state after registration is confirmed.
        try
        {
            // In the background phase, closed/offline is published whatever presence state was
            // saved.
            if (_connectionPhase == ConnectionPhase.Background)
            {
                Console.WriteLine($"[SIP-REG] Skipping saved presence publish — app is in background, publishing offline");
                PublishPresence("closed", "offline", "Offline");
            }
            else
            {
                var config = (Config)_settings?.Config?.FirstOrDefault()!;
                // A missing config or a lastPresenceState of 0 publishes nothing. Otherwise the
                // saved state maps to a status, activity and note: DoNotDisturb becomes open/busy
                // with note "Do Not Disturb", Idle becomes open/away, and any value not listed
                // becomes open/available.
                if (config != null && config.lastPresenceState != 0)
                {
                    (var status, var activity, var note) = ((PresenceState)config.lastPresenceState) switch
                    {
                        PresenceState.Away => ("open", "away", "Away"),
                        PresenceState.Busy => ("open", "busy", "Busy"),
                        PresenceState.OnThePhone => ("open", "on-the-phone", "On The Phone"),
                        PresenceState.DoNotDisturb => ("open", "busy", "Do Not Disturb"),
                        PresenceState.Idle => ("open", "away", "Idle"),
                        PresenceState.Offline => ("closed", "offline", "Offline"),
                        _ => ("open", "available", "Available")
                    };
                    Console.WriteLine($"[SIP-REG] Publishing saved presence: status={status} activity={activity} note={note} (lastPresenceState={config.lastPresenceState})");
                    PublishPresence(status, activity, note);
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[SIP-REG] Error publishing saved presence: {ex.Message}");
        }
    }

    /// <summary>
    /// Fire-and-forget task that waits five seconds and skips everything while any call is
    /// displayed. Otherwise it subscribes under the active profile to each presence-enabled contact
    /// that has contact details and no XmppJid, using the first detail. A detail equal to the
    /// profile username after trimming is skipped.
    /// </summary>
    private void ResubscribePresence()
    {
        _ = Task.Run(async () =>
        {
            try
            {
                await Task.Delay(5000); // wait for registration to complete

                // Skip entirely if a call is active — do not disturb an ongoing call
                try
                {
                    var cp = Prism.Ioc.ContainerLocator.Container;
                    var callCtrl = cp?.Resolve<ICallControl>();
                    if (callCtrl?.CallDisplayList?.Count > 0)
                    {
                        PresenceLog("[Presence] ResubscribePresence: call active — skipping");
                        return;
                    }
                }
                catch { }

                var contacts = _contactsService.Contacts;
                if (contacts == null)
                    return;

                var profile = Settings.ActiveProfile();
                if (profile == null)
                    return;


                // matched counts every contact that passes the filter, including self and empty
                // numbers. For example, 10 contacts with 3 eligible, one of them self, logs 3/10
                // and sends 2 subscribes.
                int total = contacts.Count(), matched = 0;
                foreach (var contact in contacts)
                {
                    if (contact.PresenceEnabled)
                    {
                        if(contact.ContactDetails?.Count > 0 && string.IsNullOrEmpty(contact.XmppJid))
                        {
                            matched++; 
                            var number = contact.ContactDetails.First().Detail;
                            if (!string.IsNullOrEmpty(number))
                            {
                                if (number.Trim() == profile.Username.Trim())
                                {
                                    PresenceLog($"[Presence] Skipping self: {number}");
                                    continue;
                                }
                                PresenceLog($"[Presence] Subscribing to: {contact.FullName} number={number}");
                                var evt = new PresenceSubscribeEvent(profile.ProfileId, number, subscribe: true);
                                Service.SendConnectionEvent(evt);
                            }
                        }
                    }

                }
                PresenceLog($"[Presence] ResubscribePresence: {matched}/{total} contacts have PresenceEnabled=true");
            }
            catch (Exception ex)
            {
                _log.LogError($"Error resubscribing presence: {ex.Message}");
            }
        });
    }

    /// <summary>
    /// Maps a native re-register callback to the REREGISTER display state for that profile.
    /// </summary>
    public void ReRegisterCallback(int profile, int code)
    {
        Console.WriteLine($"SIP callback: ReRegister profile={profile} code={code}");
        _nativeLogger!.LogInfo($"SIP callback: ReRegister profile={profile} code={code}");
        Service.SendRegistrationEvent(new core.Events.Registration(profile, RegistrationDisplayState.REREGISTER));
    }
    /// <summary>
    /// Only logs. No registration event is sent, so the displayed state stays as it was.
    /// </summary>
    public void RegisterRetryCallback(int profile, int code)
    {
        Console.WriteLine($"SIP callback: RegisterRetry profile={profile} code={code}");
        _nativeLogger!.LogInfo($"SIP callback: RegisterRetry profile={profile} code={code}");
    }

    /// <summary>
    /// Failure is the only registration callback that passes its status code along in the event.
    /// </summary>
    public void RegisterFailureCallback(int profile, int statuscode)
    {
        Console.WriteLine($"SIP callback: RegisterFailure profile={profile} code={statuscode}");
        _nativeLogger!.LogInfo($"SIP callback: RegisterFailure profile={profile} code={statuscode}");

        Service.SendRegistrationEvent(new core.Events.Registration(profile, RegistrationDisplayState.REGISTER_ERROR, statuscode));
    }

    /// <summary>
    /// Maps native removal of a registration to NOT_REGISTERED.
    /// </summary>
    public void RegisterRemoveCallback(int profile, int code)
    {
        Console.WriteLine($"SIP callback: RegisterRemove profile={profile} code={code}");
        _nativeLogger!.LogInfo($"SIP callback: RegisterRemove profile={profile} code={code}");
        Service.SendRegistrationEvent(new core.Events.Registration(profile, RegistrationDisplayState.NOT_REGISTERED));
    }

    /// <summary>
    /// Both overloads publish UpdateReg directly through the event aggregator instead of going
    /// through Service. This one includes an error code.
    /// </summary>
    public void InformObserverOfStatus(RegistrationDisplayState state, int profile, int err)
    {
        _log.LogInformation("InformObserverOfStatus State = " + state.ToString() + " Profile = " + profile.ToString()
                        + "Code = " + err.ToString());
        UpdateReg regupdate = new UpdateReg(state, profile, err);
        _ea.GetEvent<RegStateNotification>().Publish(regupdate);
    }

    /// <summary>
    /// Uses the two-argument UpdateReg constructor, without an error code.
    /// </summary>
    public void InformObserverOfStatus(RegistrationDisplayState state, int profile)
    {
        _log.LogInformation("InformObserverOfStatus State = " + state.ToString() + "  Profile = " + profile.ToString());
        UpdateReg regupdate = new UpdateReg(state, profile);
        _ea.GetEvent<RegStateNotification>().Publish(regupdate);
    }

    /// <summary>
    /// On the UI thread the work runs synchronously. From any other thread it is posted and the
    /// method returns at once, so callers cannot assume the work is done when it returns.
    /// </summary>
    void InitStateMachinesOnUIThread()
    {
        if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
        {
            InitStateMachines();
        }
        else
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() => {
                InitStateMachines();
            });
        }
    }

    /// <summary>
    /// The profile is captured by the posted lambda, so the same object is used when the UI thread
    /// runs it.
    /// </summary>
    void AddProfileToSMListOnUIThread(Profile p)
    {
        if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            AddProfileToSMList(p);
        else
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() => { AddProfileToSMList(p); });
        }
    }
    /// <summary>
    /// Follows the same pattern, synchronous on the UI thread and posted otherwise, for refreshing
    /// display state.
    /// </summary>
    void UpdateDisplayStateOnUIThread()
    {
        if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
        {
            UpdateDisplayState();
        }
        else
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() => {
                UpdateDisplayState();
            });
        }
    }

    /// <summary>
    /// Follows the same UI-thread pattern for video codec initialisation.
    /// </summary>
    void InitSIPVideoCodecsOnUIThread()
    {
        if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
        {
            InitSIPVideoCodecs();
        }
        else
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() => { 
                InitSIPVideoCodecs(); 
            });
        }
    }
}
