/*
 * Connects a native SIP engine to the app's call screens. Engine callbacks are bound by reflection
 * into one CallCallbacks bundle, which is handed to the SIP control each time the stack starts.
 * They turn native strings and state numbers into events for the background service. Call messages
 * from that service drive a per-call state machine, kept by call id, which calls back into this
 * class's actions (dial, hold, refer, record, timers) that forward to ISipControl. The listed call
 * groups and the current call mode are shared state, read by the UI and refreshed through Prism
 * events. A call needs NewCallResource before its events, because ProcessEvent drops unknown ids.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System.Timers;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace WelvoRix.Business
{
    /// <summary>
    /// Serves both as the app's ICallControl and as a concurrent message handler; the constructor
    /// registers it with the background service for Call messages only.
    /// </summary>
    public class CallControl : WelvoRix.Services.Interfaces.ICallControl, WelvoRix.Core.IConcurrentMessageHandler
    {
        WelvoRix.Core.IBackgroundService _backgroundService;
        WelvoRix.Services.Interfaces.ISettingsService _settings;
        WelvoRix.Services.Interfaces.ISipControl _sipcontrol = null;
        WelvoRix.Services.Interfaces.IRegistrationControl _registrationControl = null;
        Prism.Events.IEventAggregator _ea;
        WelvoRix.Core.IStringResource _stringResource;
        WelvoRix.Services.Interfaces.IAudioService _audioService = null;
        WelvoRix.Services.Interfaces.IAudioDetector _audiodetector = null;
        WelvoRix.Services.Interfaces.IParseService _parseService = null;
        WelvoRix.Services.Interfaces.ILookupContact _lookupContact = null;
        WelvoRix.Services.Interfaces.ICallKit _callManager;
        readonly ILogger<CallControl> _log;
        WelvoRix.Services.Interfaces.IAppConfiguration _appConfig;
        WelvoRix.Services.Interfaces.IMakeCall _makecall;
        WelvoRix.Services.Interfaces.INativeLogger _nativeLogger;
        /// <summary>
        /// Holds the current mode together with the current call's group and info; the first id in
        /// Info.callId is what GetCurrentCallId reports, and a null Info makes it -1.
        /// </summary>
        WelvoRix.Services.Interfaces.CallModeDetails? _callmode;
        int delayedtime = 2;

        /// <summary>
        /// True only while ProcessEventQueue is draining mEventQueue; it is reset once the queue is
        /// empty.
        /// </summary>
        bool mProcessingEvent;
        System.Collections.Generic.Queue<WelvoRix.Core.CallMachineEvent> mEventQueue;
        /// <summary>
        /// Keyed by call id. A null value marks a call whose resource exists but which has seen no
        /// event yet; ProcessEvent swaps it for a StateIdle on the first event.
        /// </summary>
        Dictionary<int, CallStateMachine.ICallBase> mStateMachineList;
        bool localPlaying = false;
        bool mOnmute = false;
        ObservableCollection<WelvoRix.Services.Interfaces.CallCollection> _callDisplayList = new ObservableCollection<WelvoRix.Services.Interfaces.CallCollection>(); //will show all of them that are active
        WelvoRix.Core.Preferences _userPreferences;
        public WelvoRix.Core.Preferences UserPreferences
        {
            get => _userPreferences;
            set => _userPreferences = value;
        }


        /// <summary>
        /// SynchronizationContext.Current is read once, when the instance is built, so this is the
        /// constructing thread's context, or null when that thread had none.
        /// </summary>
        readonly System.Threading.SynchronizationContext _uiContext = System.Threading.SynchronizationContext.Current;
        long conversationManager_;
        bool _inBackground = true; //we default it to true so we can avoid making driver calls on the engine and crashing the native app

        //
        //Constructor to call interfaces
        //
        public CallControl(WelvoRix.Services.Interfaces.ISettingsService settings, WelvoRix.Core.IBackgroundService backgroundService, WelvoRix.Services.Interfaces.ISipControl sipcontrol, WelvoRix.Services.Interfaces.IRegistrationControl registrationControl, Prism.Events.IEventAggregator ea, WelvoRix.Core.IStringResource stringResource, WelvoRix.Services.Interfaces.ICallKit callManager, WelvoRix.Services.Interfaces.IAudioService audioService, WelvoRix.Services.Interfaces.IAudioDetector audiodetector, WelvoRix.Services.Interfaces.ILookupContact lookupContact, WelvoRix.Services.Interfaces.IParseService parseService, WelvoRix.Services.Interfaces.IAppConfiguration appConfig, WelvoRix.Services.Interfaces.IMakeCall makecall, WelvoRix.Services.Interfaces.INativeLogger nativeLogger, ILogger<CallControl> log)
        {
            _backgroundService = backgroundService;
            _settings = settings;
            _sipcontrol = sipcontrol;
            _registrationControl = registrationControl;
            _stringResource = stringResource;
            _audioService = audioService;
            _audiodetector = audiodetector;
            _parseService = parseService;
            _lookupContact = lookupContact;
            _callManager = callManager;
            _appConfig = appConfig;
            _makecall = makecall;
            _nativeLogger = nativeLogger;
            _ea = ea;
            _log = log;
            // The dictionary must exist before any callback or message can arrive, since
            // NewCallResource and ProcessEvent both use it.
            mStateMachineList = new Dictionary<int, CallStateMachine.ICallBase>();
            // Gives the make-call service a back reference to this instance before any call can be
            // placed through it.
            _makecall.SetCallControl(this);
            // Starts in CALL mode with no call named, so GetCurrentCallId returns -1 until the
            // first call is listed.
            _callmode = new WelvoRix.Services.Interfaces.CallModeDetails(WelvoRix.Services.Interfaces.CallMode.CALL, null, null);
            // The bundle is built here but reaches the engine only when SipStackStarted fires and
            // SetCallControlCallbacks passes it on.
            _callcontrolCallbacks = CreateCallingCallbacks();
            // The as-cast yields null if the delegate could not be bound; StartVideoRender then
            // passes that null on to the renderers.
            _videoResizeCallback = CreateVideoResizeDelegate() as WelvoRix.Core.VideoResizeDelegate;

            //subscribing to event to dynamically register the callcontrol callbacks
            ea.GetEvent<WelvoRix.Core.SipStackStarted>().Subscribe(SetCallControlCallbacks);
            // Subscribed without a thread option, so the handler runs on whatever thread publishes
            // the device event.
            _ea.GetEvent<WelvoRix.Core.AudioDetectEvent>().Subscribe(AudioDetectedEvent);
            _ea.GetEvent<WelvoRix.Services.Interfaces.CallModeNotification>().Subscribe(UpdateCallMode, Prism.Events.ThreadOption.UIThread);
            _ea.GetEvent<WelvoRix.Core.VideoWindowResize>().Subscribe(VideoWindowResize, Prism.Events.ThreadOption.UIThread);
            _ea.GetEvent<WelvoRix.Core.SetVideoWindowSize>().Subscribe(SetVideoWindowSize, Prism.Events.ThreadOption.UIThread);
            _ea.GetEvent<WelvoRix.Core.RestartLocalRender>().Subscribe(RestartLocalVideo, Prism.Events.ThreadOption.UIThread);

            // Only Call messages are routed here; the background service invokes
            // ProcessEventHandler for each one.
            WelvoRix.Core.ConcurrentMessage.MessageId[] msginfo = { WelvoRix.Core.ConcurrentMessage.MessageId.Call };
            _backgroundService.RegisterMessageHandler(msginfo, this);

            // Only the first stored preference set is used; it is null when the settings hold
            // none.
            _userPreferences = _settings.UserPreferences.FirstOrDefault();
        }

        /// <summary>
        /// Binds this instance's VideoResizeCallback, found on the ICallControl interface, to the
        /// VideoResizeDelegate type. With throwOnBindFailure false, a signature that does not match
        /// gives null instead of an exception.
        /// </summary>
        public Delegate CreateVideoResizeDelegate()
        {
            var myVideoResize = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("VideoResizeCallback", BindingFlags.Instance | BindingFlags.Public);
            return Delegate.CreateDelegate(typeof(WelvoRix.Core.VideoResizeDelegate), this, myVideoResize, false);
        }

        /// <summary>
        /// Unlike RemoveFromCallList, the add runs on the caller's thread, and the refresh event
        /// carries the added group.
        /// </summary>
        public void AddToCallList(WelvoRix.Services.Interfaces.CallCollection cc)
        {

            CallDisplayList.Add(cc);
            _ea.GetEvent<WelvoRix.Services.Interfaces.RefreshCallListEvent>().Publish(cc);
        }
        public void RemoveFromCallList(WelvoRix.Services.Interfaces.CallCollection cc)
        {


            // The list is read by the UI, so removal runs on the UI thread this call control was
            // made on (the WPF program runs no Avalonia loop). When the last call goes, the call bar
            // is hidden and the mobile tabs are shown again.
            try
            {
                (_uiContext ?? new System.Threading.SynchronizationContext()).Post(
                    _ =>
                    {
                        // Runs later on the UI context, so the current-call check below sees the
                        // list with the group already gone.
                        CallDisplayList.Remove(cc);
                        // The current call, if it was this one, passes to a call still listed.
                        if (WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, GetCurrentCallId()) == null && CallDisplayList.Count > 0)
                        {
                            // Example: groups hold calls 3 and 7, call 3 is current, and its group
                            // is removed; FindItem for 3 fails while one group is left, so
                            // GetAlternateCall(3) gives 7 and call 7 becomes current.
                            SetCurrentCall(GetAlternateCall(GetCurrentCallId()));
                        }
                        if (CallDisplayList.Count == 0)
                        {
                            _ea.GetEvent<WelvoRix.Core.HideCallBarButtonEvent>().Publish();
                            _ea.GetEvent<WelvoRix.Core.NavigateMobileTabsContainer>().Publish();
                        }

                        // Published with null rather than a group, unlike AddToCallList.
                        _ea.GetEvent<WelvoRix.Services.Interfaces.RefreshCallListEvent>().Publish(null);


                        return;
                    }, null
                );
            }
            catch (Exception e)
            {
                // Only a failure to post lands here; an exception inside the posted delegate runs
                // later and never reaches this catch.
                System.Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// The setters of these four properties ignore the value, so the services stay the ones
        /// given to the constructor.
        /// </summary>
        public WelvoRix.Services.Interfaces.ISettingsService SettingsService { get => _settings; set { } }

        public WelvoRix.Services.Interfaces.ICallKit CallManager { get => _callManager; set { } }
        public Prism.Events.IEventAggregator EventAggregator { get => _ea; set { } }
        public WelvoRix.Services.Interfaces.IRegistrationControl RegistrationControl { get => _registrationControl; set { } }
        /// <summary>
        /// Handles the VideoWindowResize event that VideoResizeCallback publishes; the engine is
        /// resized only on macOS, and other platforms ignore it.
        /// </summary>
        public void VideoWindowResize(WelvoRix.Core.VideoSize size)
        {
            if (OperatingSystem.IsMacOS())
            {
                _sipcontrol.SetNewVideoSize(size);
            }
        }

        /// <summary>
        /// Same macOS-only resize as VideoWindowResize, reached through the SetVideoWindowSize
        /// event instead.
        /// </summary>
        public void SetVideoWindowSize(WelvoRix.Core.VideoSize size)
        {
            if (OperatingSystem.IsMacOS())
            {
                _sipcontrol.SetNewVideoSize(size);
            }
        }

        public ObservableCollection<WelvoRix.Services.Interfaces.CallCollection> CallDisplayList { get => _callDisplayList; set => _callDisplayList = value; }

        /// <summary>
        /// The current call is the call of the current call mode; -1 when there is none.
        /// </summary>
        public int GetCurrentCallId()
        {
            // Example: Info.callId [5, 9] gives 5, and a null mode or Info gives -1. An empty
            // callId list gives 0, since FirstOrDefault of int returns 0 and the ?? is never
            // reached.
            return _callmode?.Info?.callId.FirstOrDefault() ?? -1;
        }

        public void SetCurrentCall(int callId)
        {
            // The mode is kept and only the call changes; the group and the info are both looked
            // up by the same id in the listed groups.
            _callmode = new WelvoRix.Services.Interfaces.CallModeDetails(_callmode?.Mode ?? WelvoRix.Services.Interfaces.CallMode.CALL,
                WelvoRix.Services.Interfaces.ExtensionMethods.FindCollection(CallDisplayList, callId),
                WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, callId));
        }

        /// <summary>
        /// Another listed call than callId, or -1 when there is none.
        /// </summary>
        public int GetAlternateCall(int callId)
        {
            // Flattens every group's calls and each call's ids, including forked ids. Example:
            // group A holds a call with ids [3, 8], group B a call with [5]; for 3 the sequence 3,
            // 8, 5 filters to 8, 5, and 8 is returned. An empty remainder gives -1.
            return CallDisplayList.SelectMany(c => c.CallList).SelectMany(i => i.callId).Where(id => id != callId).DefaultIfEmpty(-1).First();
        }

        /// <summary>
        /// The merged calls: each group holds more than one call.
        /// </summary>
        public ObservableCollection<WelvoRix.Services.Interfaces.CallCollection> ConferenceGroupList
            => new ObservableCollection<WelvoRix.Services.Interfaces.CallCollection>(CallDisplayList.Where(c => c.CallList.Count > 1));

        public IEnumerable<WelvoRix.Core.PersonModel> MatchPhoneNumber(string number, string aor)
        {
            return _lookupContact.MatchPhoneNumber(number, aor);
        }

        public void CheckVideoPermissions()
        {
        }


        public void CancelNotifications()
        {
            _ea.GetEvent<WelvoRix.Core.CancelNotifications>().Publish();
        }

        public void SetConversationManager(long cm)
        {
            conversationManager_ = cm;
        }

        public WelvoRix.Services.Interfaces.ISettingsService Settings
        {
            get => _settings;
        }
        //added for local video preview
        public void VideoResizeCallback(int width, int height)
        {
            _ea.GetEvent<WelvoRix.Core.VideoWindowResize>().Publish(new WelvoRix.Core.VideoSize(width, height, null));

        }
        /// <summary>
        /// Process event from Audio Service when a device is detected
        /// </summary>
        /// <param name="info"></param>
        public void AudioDetectedEvent(WelvoRix.Core.MediaDeviceInfo info)
        {
            // The detected device is wrapped as a control event and handed to the background
            // service instead of being acted on here.
            WelvoRix.Core.Events.AudioDetectControlEvent ac = new WelvoRix.Core.Events.AudioDetectControlEvent(info);
            _backgroundService.SendControlEvent(ac);
        }

        private int mMissedMessageCount = 0;
        private int mMissedCallCount = 0;
        /// <summary>
        /// The missed counts live only in memory. Incrementing publishes nothing; the Clear methods
        /// reset the count and publish an event so the UI can reset its display.
        /// </summary>
        public void UpdateMissedMessageCount()
        {
            ++mMissedMessageCount;

        }

        public int MissedMessageCount()
        {
            return mMissedMessageCount;
        }
        public void ClearMissedMessageCount()
        {
            mMissedMessageCount = 0;
            _ea.GetEvent<WelvoRix.Core.ClearMissedMessageCount>().Publish();
        }

        public void UpdateMissedCallCount()
        {
            ++mMissedCallCount;

        }

        public int MissedCallCount()
        {
            return mMissedCallCount;
        }
        public void ClearMissedCallCount()
        {
            mMissedCallCount = 0;
            _ea.GetEvent<WelvoRix.Core.ClearMissedCallCount>().Publish();
        }

        /// <summary>
        /// Bound as a native callback by name in CreateCallingCallbacks, so its name and signature
        /// must stay as they are even with an empty body; the same holds for ClearMissedCall.
        /// </summary>
        public void MissedCallNotification(IntPtr callIdTag, int profile)
        {
        }

        public void ClearMissedCall(IntPtr callIdTag,int profileId)
        {

        }



        private void RestartLocalVideo(WelvoRix.Core.RenderInfo li)
        {
            // Sending video for the call is switched off first. After a one-second delay on a
            // thread-pool task, the restart of the local render is sent, also as a call event.
            WelvoRix.Core.Events.SendVideoEvent vev = new WelvoRix.Core.Events.SendVideoEvent(li.CallId, false);
            _backgroundService.SendCallEvent(vev);
            Task.Run(async () =>
            {
                await Task.Delay(ONE_SECOND_TIME_INTERVAL_MILLISECONDS);

                WelvoRix.Core.Events.RestartLocalVideoRender lr = new WelvoRix.Core.Events.RestartLocalVideoRender(li.CallId, li);
                _backgroundService.SendCallEvent(lr);
                return;
            });


        }

        public void StartLocalRinging()
        {
            _audioService.PlayLocalRingingSound();

        }
        public void StopLocalRinging()
        {
            _audioService.StopLocalRingingSound();

        }


        public void AddSessionCloudUser(int profileId, IDictionary<string, object> param)
        {

            // Fire-and-forget: the method returns before the parse call finishes, and a faulted or
            // canceled task simply ends the continuation without any report.
            _parseService.AddSessionCloudUser(param).ContinueWith((task => {
                if (task.IsFaulted || task.IsCanceled)
                {
                    return;
                }
                Parse.ParseObject obj = task.Result;
                return;
            }));

            return;
        }


        /// <summary>
        /// Each native callback is an ICallControl method found by name and bound to this instance.
        /// If a method is missing or mismatched, its field stays null. Any exception from
        /// reflection, such as an ambiguous name, is logged, and the default CallCallbacks is
        /// returned instead.
        /// </summary>
        public WelvoRix.Core.CallCallbacks CreateCallingCallbacks()
        {
            try
            {

                var myCallStateChanged = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("CallStateChanged");
                var CsLx = Delegate.CreateDelegate(typeof(WelvoRix.Core.CallStateChangedCallback), this, myCallStateChanged, false) as WelvoRix.Core.CallStateChangedCallback;

                var myCallStateChangedAlert = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("CallStateChangedAlert");
                var CsAla = Delegate.CreateDelegate(typeof(WelvoRix.Core.CallStateChangedAlertCallback), this, myCallStateChangedAlert, false) as WelvoRix.Core.CallStateChangedAlertCallback;

                var myForkedCallReceived = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("ForkedCallReceived");
                var ForkcbInstance = Delegate.CreateDelegate(typeof(WelvoRix.Core.ForkedCallReceivedCallback), this, myForkedCallReceived, false) as WelvoRix.Core.ForkedCallReceivedCallback;

                var myCall = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("IncomingCallReceived");
                var CbInstance = Delegate.CreateDelegate(typeof(WelvoRix.Core.IncomingCallReceivedCallback), this, myCall, false) as WelvoRix.Core.IncomingCallReceivedCallback;

                var myCallIdChanged = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("UpdateCallerId");
                var CiCb = Delegate.CreateDelegate(typeof(WelvoRix.Core.UpdateCallerIdCallback), this, myCallIdChanged, false) as WelvoRix.Core.UpdateCallerIdCallback;

                var myReferReceived = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("ReferReceived");
                var ReferCb = Delegate.CreateDelegate(typeof(WelvoRix.Core.ReferReceivedCallback), this, myReferReceived, false) as WelvoRix.Core.ReferReceivedCallback;

                var myCodecsRecvObserver = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("CodecsRecvObserver");
                var CRecvCb = Delegate.CreateDelegate(typeof(WelvoRix.Core.CodecsRecvObserverCallback), this, myCodecsRecvObserver, false) as WelvoRix.Core.CodecsRecvObserverCallback;

                var myCodecsSendObserver = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("CodecsSendObserver");
                var CSendCb = Delegate.CreateDelegate(typeof(WelvoRix.Core.CodecsSendObserverCallback), this, myCodecsSendObserver, false) as WelvoRix.Core.CodecsSendObserverCallback;

                var myMissedCallNotification = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("MissedCallNotification");
                var MissedCb = Delegate.CreateDelegate(typeof(WelvoRix.Core.MissedCallNotificationCallback), this, myMissedCallNotification, false) as WelvoRix.Core.MissedCallNotificationCallback;

                var myClearMissedCall = typeof(WelvoRix.Services.Interfaces.ICallControl).GetMethod("ClearMissedCall");
                var ClearMissedCb = Delegate.CreateDelegate(typeof(WelvoRix.Core.ClearMissedCallCallback), this, myClearMissedCall, false) as WelvoRix.Core.ClearMissedCallCallback;


                // Every callback the engine can raise is gathered in one bundle so
                // SetCallControlCallbacks can register them in a single call.
                WelvoRix.Core.CallCallbacks callingCallbacks = new WelvoRix.Core.CallCallbacks
                {
                    name = "callingCallbacks",
                    CallStateChanged = CsLx,
                    CallStateChangedAlert = CsAla,
                    ForkedCallReceived = ForkcbInstance,
                    IncomingCallReceived = CbInstance,
                    UpdateCallerId = CiCb,
                    ReferReceived = ReferCb,
                    CodecsRecvObserver = CRecvCb,
                    CodecsSendObserver = CSendCb,
                    MissedCallNotification = MissedCb,
                    ClearMissedCall = ClearMissedCb

                };

                return (callingCallbacks);

            }
            catch (Exception e)
            {
                _log.LogError(e.StackTrace);
            }



            return (default);
        }

        public void InitRingingDevice()
        {
            _audioService.SetRingtoneDevice();
        }

        public void SetAudioDevice()
        {

            _audioService.SetAudioDevice();

        }

        public void SetVideoDevice()
        {

            _audioService.SetVideoDevice();

        }


        public void SetSpeakerOn(bool on)
        {


        }

        public bool CallMuted()
        {
            return mOnmute;
        }

        public void StopRinging()
        {
            _log.LogInformation("Stopping ringtone");
            _audioService.StopRingtone();
        }

        /// <summary>
        /// The WPF screens announce a mode alone (no call named): the current call stays.
        /// </summary>
        void UpdateCallMode(WelvoRix.Services.Interfaces.CallModeDetails details)
        {
            // Example: the UI announces mode M with no call, while call 5 is current; the result
            // is (M, call 5's group, call 5's info). Details that name a call replace the whole
            // mode.
            _callmode = details.Info == null ? new WelvoRix.Services.Interfaces.CallModeDetails(details.Mode, _callmode?.Call, _callmode?.Info) : details;
        }

        /// <summary>
        /// Unlike UpdateCallMode, the whole value is replaced, so details with a null Info clear
        /// the current call and GetCurrentCallId becomes -1.
        /// </summary>
        public void SetCallMode(WelvoRix.Services.Interfaces.CallModeDetails details)
        {
            _callmode = details;
        }

        public WelvoRix.Services.Interfaces.CallModeDetails? GetCallMode()
        {
            return _callmode;
        }



        /// <summary>
        /// Runs on each SipStackStarted event, so a restarted stack gets the same bundle again.
        /// Exceptions are swallowed, which leaves the engine without these callbacks and gives no
        /// report.
        /// </summary>
        public void SetCallControlCallbacks()
        {

            try
            {
                // ask the sip control to register our callbacks
                _sipcontrol.SetCallControlCallbacks(_callcontrolCallbacks);
            }
            catch (Exception)
            {
            }

        }

        public void LaunchVideo(WelvoRix.Core.CallDisplayInfo info)
        {
            // A call without active video publishes nothing, so no video view opens for it.
            if (info.videoActive)
            {
                _ea.GetEvent<WelvoRix.Core.LaunchVideoViewNotification>().Publish(info);
            }
        }

        public void CloseVideo(WelvoRix.Core.CallDisplayInfo info)
        {
            _ea.GetEvent<WelvoRix.Core.VideoEndCallNotification>().Publish(info); //close window
        }



        /// <summary>
        /// Creates both halves of a call: a null state-machine slot and a listed CallCollection.
        /// When referId is given, the new group and the referring group point to each other through
        /// ReferId.
        /// </summary>
        public void NewCallResource(int callId, WelvoRix.Core.CallDisplayInfo info, WelvoRix.Services.Interfaces.CallCollection referId, WelvoRix.Services.Interfaces.INativeLogger log)
        {
            try
            {
                System.Console.WriteLine("NewCallResource for callId " + callId);
                // Adding first means a duplicate call id throws ArgumentException before anything
                // is listed; the catch only logs it through the passed-in logger.
                mStateMachineList.Add(callId, null);
                WelvoRix.Services.Interfaces.CallCollection cc = new WelvoRix.Services.Interfaces.CallCollection(_backgroundService, this, _makecall, _audioService, _ea, _stringResource, info);
                if (referId != null)
                {
                    cc.ReferId = referId;
                    referId.ReferId = cc;
                }
                cc.State = info.state;
                cc.calledPartyString = info.calledPartyString;
                cc.AccountName = info.accountName;
                CallDisplayList.Add(cc);

                // The first call in an empty list resets the call mode to Normal. Each new call
                // becomes the current call: the call screens show and act on the newest call.
                _callmode = new WelvoRix.Services.Interfaces.CallModeDetails(CallDisplayList.Count == 1 ? WelvoRix.Services.Interfaces.CallMode.CALL : _callmode?.Mode ?? WelvoRix.Services.Interfaces.CallMode.CALL, cc, info);
                _ea.GetEvent<WelvoRix.Services.Interfaces.RefreshCallListEvent>().Publish(cc);
            }
            catch (System.Exception e)
            {
                log.LogInfo(e.StackTrace);
            }
        }


        public void MergeCalls(int callId)
        {
            _sipcontrol.MergeCall(callId);
        }

        public void SplitCalls(int callId)
        {
            _sipcontrol.SplitCall(callId);
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so a caller's changes affect
        /// ProcessEvent directly.
        /// </summary>
        public Dictionary<int, CallStateMachine.ICallBase> StateMachineList()
        {
            return mStateMachineList;
        }

        public void StartVideoRender(int callId, WelvoRix.Core.VideoRenderInfo info)
        {
            // On desktop, the local and remote renderers each get their own handle, size, buttons
            // handle and the resize callback. On Android and iOS, both are set on the remote
            // handle with zero sizes, and only the local one gets the callback.
            if (!(OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()))
            {
                _sipcontrol.SetLocalRenderer(callId, info._localrender.handle, info._localrender.width, info._localrender.height, info._localrender.buttonshandle, _videoResizeCallback);
                _log.LogInformation("Remote video handle" + info._remoterender.handle.ToString());
                _sipcontrol.SetRemoteRenderer(callId, info._remoterender.handle, info._remoterender.width, info._remoterender.height, info._remoterender.buttonshandle, info._remoterender.localhandle, _videoResizeCallback);


            }
            else
            {
                _sipcontrol.SetRemoteRenderer(callId, info._remoterender.handle, 0, 0, 0, 0, null);
                _sipcontrol.SetLocalRenderer(callId, info._remoterender.handle, 0, 0, 0, _videoResizeCallback);

            }
        }

        public void StartTestVideoRender(int callId, WelvoRix.Core.TestVideoRenderInfo info)
        {
            _sipcontrol.SetTestLocalRenderer( info._localrender.handle, info._localrender.width, info._localrender.height); 
        }

        public void RestartLocalVideoRender(int callId, WelvoRix.Core.RenderInfo info)
        {
            _sipcontrol.SetLocalRenderer(callId, info.handle, info.width, info.height, info.buttonshandle,_videoResizeCallback);
        }

        public void CallTimerStart(int callId)
        {
            _log.LogInformation("CallTimerStart for callId"+callId.ToString());
            
            // The call must already be listed, since the info is used without a null check; a new
            // CallTimer replaces any timer already held by the info.
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, callId);
            info.incallTimer = new CallTimer(this, _ea, callId);

        }

        public void CallCollectionTimerStart(WelvoRix.Services.Interfaces.CallCollection cc)
        {
            // Group timers live on the CallCollection itself, separate from the per-call timers
            // held on CallDisplayInfo.
            cc.incallTimer = new WelvoRix.Services.Interfaces.CallCollectionTimer(this, _ea, cc);
        }
        public void CallCollectionRecordTimerStart(WelvoRix.Services.Interfaces.CallCollection cc)
        {
            cc.recordTimer = new WelvoRix.Services.Interfaces.CallCollectionRecordTimer(this, _ea, cc);
        }
        public void CallCollectionTimerStop(WelvoRix.Services.Interfaces.CallCollection cc)
        {
            // A null group or a group that never started a timer is simply skipped.
            if(cc!= null  && cc.incallTimer != null)
            {
                cc.incallTimer.StopTimer();
            }                                          
        }

        public void CallCollectionRecordTimerStop(WelvoRix.Services.Interfaces.CallCollection cc)
        {
            if (cc != null && cc.recordTimer != null)
            {
                cc.recordTimer.StopTimer();
            }
        }

        public void CallTimerStop(int callId)
        {

            _log.LogInformation("CallTimerStop for callId " + callId.ToString());
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, callId);
            if (info!=null && info.incallTimer !=null)
            {
                info.incallTimer.StopTimer();
            }                                          
        }

        public void RecordCallTimerStart(int callId)
        {

            _log.LogInformation("RecordCallTimerStart for callId" + callId.ToString());
            
            // As with CallTimerStart, the call must be listed, because the info is used without a
            // null check.
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, callId);
            info.recordTimer = new RecordTimer(this, _ea, callId);

        }

        public void RecordCallTimerStop(int callId)
        {

            _log.LogInformation("RecordCallTimerStop for callId" + callId.ToString());
            
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, callId);
            if (info !=null && info.recordTimer != null)
            {
                info.recordTimer.StopTimer();
            }                                         
        }



        public WelvoRix.Core.IBackgroundService Service()
        {
            return _backgroundService;
        }

        public void ProcessEventQueue()
        {
            WelvoRix.Core.CallMachineEvent ev = null;

            mProcessingEvent = true;

            // Drains the queue in FIFO order until it is empty, including events queued while
            // earlier ones were being processed.
            while (mEventQueue.Any())
            {
                try
                {
                    ev = mEventQueue.Peek();
                    // Each event is dequeued before it is processed, so an event that throws is
                    // dropped and the loop moves on instead of retrying it forever.
                    mEventQueue.Dequeue();
                    ProcessEvent(ev);
                    ev = null;
                }
                catch (System.Exception)
                {
                    ev = null;
                }
            }
            mProcessingEvent = false;
        }



        public void ProcessEventHandler(WelvoRix.Core.ConcurrentMessage msg)
        {
            if (msg.MessageIdentifier == WelvoRix.Core.ConcurrentMessage.MessageId.Call)
            {
                // The message's Event must be a CallMachineEvent; any other type throws
                // InvalidCastException here.
                ProcessEvent((WelvoRix.Core.CallMachineEvent)msg.Event);
            }
        }






        public void ProcessEvent(WelvoRix.Core.CallMachineEvent ev)
        {
            int callId = ev.CallId();
            bool state = false;
            int key = -1;

            // A linear search over the keys that amounts to ContainsKey; an event for a call id
            // with no resource falls through and is dropped.
            var iterator = mStateMachineList.Keys.GetEnumerator();
            while (iterator.MoveNext() && state == false)
            {
                key = iterator.Current;
                if (key == callId)
                {
                    state = true;
                }
            }

            if (state)
            {
                if (mStateMachineList[key] == null)
                {
                    // The first event for a call creates its machine in the idle state, which
                    // fills the null slot left by NewCallResource.
                    mStateMachineList[key] = new CallStateMachine.StateIdle();
                }

                CallStateMachine.ICallBase state2 = null;
                // OnEvent returns the next state, or null to stay put.
                state2 = mStateMachineList[key]?.OnEvent(this, key, ev);
                // Each entered state may hand back a further state from OnEnter, so transitions
                // chain until one returns null. Example: Idle gets an event and returns A; A is
                // stored and OnEnter(A) returns B; B is stored and OnEnter(B) returns null, so the
                // call rests in B.
                while (state2 != null)
                {
                    mStateMachineList[key] = state2;
                    state2 = null;

                    state2 = mStateMachineList[key]?.OnEnter(this, key);  //this for the next state
                }
            }
        }



        public bool MakeOutgoingCall(string dest, int callId)
        {
            _log.LogInformation("MakeOutgoingCall" + dest);


            // validate the dest
            string call;
            // The call must already be listed; its info selects the profile and receives the final
            // address.
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(_callDisplayList, callId);
            int pId;
            WelvoRix.Core.Profile p = null;
            // A call pinned to a profile uses that profile's settings; otherwise the active
            // profile supplies transport and domain.
            if (info.useThisProfile)
            {
                pId = info.profileId;
                p = Settings.GetProfile(pId);
            }
            else
            {
                pId = -1;
                p = Settings.ActiveProfile();
            }
            


            // Address rules: an address holding @ and starting with sip: in any case is used
            // unchanged. One holding @ without that prefix just gets sip: prepended. A bare user
            // gets sip:, then @, then the host built below.
            if (dest.Contains("@") == true)
            {
                if ((dest.Substring(0, 4)).Equals("sip:", StringComparison.OrdinalIgnoreCase))  // added to support initating a confernece call to an account from within your call center
                {
                    call = dest;
                }
                else
                {
                    // The prefix is sip: for each transport value.
                    if (p.Transport == "TLS")
                    {
                        call = "sip:";

                    }
                    else
                    {
                        call = "sip:";

                    }
                    call += dest;
                }

            }
            else
            {


                if (p.Transport == "TLS")
                {
                    call = "sip:";

                }
                else
                {
                    call = "sip:";

                }
                call += dest;

                call += "@";

                if (p.Subdomain != "" && p.Domain != "")
                {
                    call += p.Subdomain + "." + p.Domain;
                }
                else if (p.Subdomain != "")
                {
                    call += p.Subdomain;

                }
                else
                {
                    call += p.Domain;
                }
                _log.LogInformation("Sending Invite to add " + call);

            }



            info.sipAddress = call;
            // The end state stays cancelled unless DetermineCallState later sees ESTABLISHED and
            // overwrites it with accepted or answered.
            info.endCallState = _stringResource.GetString("cancelled");
            info.code = -1;

            bool result = _sipcontrol.MakeNativeOutgoingCall(call, callId, info.offerVideo); //state remains in calling at this point


            // Published whether or not the engine accepted the call, so the UI hears of the
            // attempt even when false is returned.
            _ea.GetEvent<WelvoRix.Core.OutgoingCallCreated>().Publish(info);


            if (result == false)
            {

                return false;

            }

            return true;

        }



        public void SetEchoMode(bool echo)
        {

        }


        public void MakeOutgoingSecondCallByRefer(ReferInfo info, int callId)
        {
        }

        /// <summary>
        /// EndCall maps to the SIP control's CancelCall, while EndEstablishedCall maps to its
        /// EndCall.
        /// </summary>
        public void EndCall(int callId)
        {

            _sipcontrol.CancelCall(callId);
        }

        public void EndEstablishedCall(int callId)
        {
            _sipcontrol.EndCall(callId);
        }

        public void Hold(int callId)
        {
            _sipcontrol.HoldCall(callId);
        }

        public void UnHold(int callId)
        {
            _sipcontrol.UnHoldCall(callId);
        }

        public void AcceptCall(int callId, bool acceptVideo)
        {
            _sipcontrol.AnswerCall(callId, acceptVideo);
        }

        /// <summary>
        /// Builds the target address by the same rules as MakeOutgoingCall, but changes nothing on
        /// the info and publishes no event.
        /// </summary>
        public void ForwardCall(string dest, int callId)
        {

            string call;
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(_callDisplayList, callId);
            int pId;
            WelvoRix.Core.Profile p = null;
            if (info.useThisProfile)
            {
                pId = info.profileId;
                p = Settings.GetProfile(pId);
            }
            else
            {
                pId = -1;
                p = Settings.ActiveProfile();
            }

            if (dest.Contains("@") == true)
            {
                if ((dest.Substring(0, 4)).Equals("sip:", StringComparison.OrdinalIgnoreCase))  // added to support initating a confernece call to an account from within your call center
                {
                    call = dest;
                }
                else
                {
                    if (p.Transport == "TLS")
                    {
                        call = "sip:";

                    }
                    else
                    {
                        call = "sip:";

                    }
                    call += dest;
                }

            }
            else
            {


                if (p.Transport == "TLS")
                {
                    call = "sip:";

                }
                else
                {
                    call = "sip:";

                }
                call += dest;

                call += "@";

                if (p.Subdomain != "" && p.Domain != "")
                {
                    call += p.Subdomain + "." + p.Domain;
                }
                else if (p.Subdomain != "")
                {
                    call += p.Subdomain;

                }
                else
                {
                    call += p.Domain;
                }
            }

            _sipcontrol.ForwardCall(call, callId);
        }

        public void DeclineCall(int callId)
        {

            _sipcontrol.DeclineCall(callId);
        }

        public void MuteCall(bool mute, int callId)
        {
            _log.LogInformation("Muting callId " + callId.ToString());
            this._sipcontrol.MuteCall(mute, callId);
        }

        public void SendProvisionalResponse(int callId, bool useVideo)
        {
            _log.LogInformation("Sending 180 ringing response for callId " + callId.ToString());
          
            _sipcontrol.SendProvisionalResponse(callId, useVideo);

        }

        public void Refer(string dest, int callId, bool attended, int alternate)
        {
            _log.LogInformation("Referring Call" + dest);


            // validate the dest
            string call;
            // The call must be listed. The address follows the same rules as MakeOutgoingCall.
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(_callDisplayList, callId);
            int pId;
            WelvoRix.Core.Profile p = null;
            if (info.useThisProfile)
            {
                pId = info.profileId;
                p = Settings.GetProfile(pId);
            }
            else
            {
                pId = -1;
                p = Settings.ActiveProfile();
            }



            if (dest.Contains("@") == true)
            {
                if ((dest.Substring(0, 4)).Equals("sip:", StringComparison.OrdinalIgnoreCase))  // added to support initating a confernece call to an account from within your call center
                {
                    call = dest;
                }
                else
                {
                    if (p.Transport == "TLS")
                    {
                        call = "sip:";

                    }
                    else
                    {
                        call = "sip:";

                    }
                    call += dest;
                }

            }
            else
            {


                if (p.Transport == "TLS")
                {
                    call = "sip:";

                }
                else
                {
                    call = "sip:";

                }
                call += dest;

                call += "@";

                if (p.Subdomain != "" && p.Domain != "")
                {
                    call += p.Subdomain + "." + p.Domain;
                }
                else if (p.Subdomain != "")
                {
                    call += p.Subdomain;

                }
                else
                {
                    call += p.Domain;
                }
            }


            info.code = -1;
            // Unlike MakeOutgoingCall, the event is published before the refer is sent to the
            // engine, and the address is not stored on the info.
            _ea.GetEvent<WelvoRix.Core.OutgoingCallCreated>().Publish(info);

            _sipcontrol.ReferCall(call, callId, attended, alternate); //state remains in calling at this point

        }


        public void SendInCallDTMF(int callId, int dtmfch)
        {

            // The mode number stays -1 when the call is not listed or the profile's DTMF mode
            // matches none of the strings below.
            int info = -1; //this means it is accepted

            WelvoRix.Core.CallDisplayInfo info2 = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(_callDisplayList, callId);

            if (info2 != null)
            {
                string dtmfMode;
                // The call's own profileId is always used here, even when useThisProfile is false.
                dtmfMode = Settings.GetProfile(info2.profileId).DTMFMode;
                // Matching is exact and case-sensitive: RFC2833 gives 1, while Rfc2833 gives -1.
                if (dtmfMode == "Audio" || dtmfMode == "Inband")
                {
                    info = 0; //CoreLib.DtmfMode.Audio
                }
                else if (dtmfMode == "rfc2833" || dtmfMode == "RFC2833")
                {
                    info = 1; //CoreLib.DtmfMode.Rfc2833
                }
                else if (dtmfMode == "SIP INFO" || dtmfMode == "SIPINFO")
                {
                    info = 2; // CoreLib.DtmfMode.SipInfo
                }
            }


            _log.LogInformation("SendInCallDTMF " + dtmfch.ToString());
            _sipcontrol.SendInCallDTMF(callId, dtmfch, info);
        }


        public void StopDtmfChar(int callId)
        {

            _log.LogInformation("StopDtmfChar ");
            _sipcontrol.StopDtmfChar(callId);
        }




        public void ProcessDtmfInfoResponse(int callId)
        {

        }





        public void ResumeCallRecording(int callId)
        {

            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(_callDisplayList, callId);
            // Only a paused recording resumes: StopCallRecording clears recordBtnActive but leaves
            // recording true, while CloseRecordAudio sets recording false, which blocks a resume.
            if (info != null && info.mp3FileName != null && info.recording == true && info.recordBtnActive == false)
            {
                RecordCallTimerStart(callId);
                // Recording restarts into the same file name as before.
                _sipcontrol.StartCallRecording(info.mp3FileName, callId);
                {
                    string filename = info.mp3FileName;
                    info.mp3FileName = filename;
                    info.mp3File = false;
                    info.recordBtnActive = true;
                    info.recording = true;
                }
                return;
            }

        }


        public void StartCallRecording(int callId)
        {
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(_callDisplayList, callId);
            WelvoRix.Services.Interfaces.CallCollection cc2 = WelvoRix.Services.Interfaces.ExtensionMethods.FindCollection(CallDisplayList, callId);
            if (info != null)
            {
                DateTime now = System.DateTime.Now;
                string time = System.DateTime.Now.ToString("h:mm:ss tt");
                string fn;
                // Name layout: for an incoming call with a call-id tag, the tag's first 10
                // characters, _, and the call id; otherwise just the call id. Then _, the called
                // party and .wav follow.
                if (info.callDirection == WelvoRix.Core.CallType.INCOMING)
                {


                    if ((info.callIdTag != null) && (info.callIdTag != ""))
                    {
                        fn = info.callIdTag.Substring(0, 10) + "_" + callId.ToString();
                    }
                    else
                    {
                        fn = callId.ToString();
                    }


                }
                else
                {
                    fn = callId.ToString();
                }
                // Example: incoming call 7 with tag abcdefghijklmn and called party *1001 gives
                // abcdefghij_7_*1001.wav, then abcdefghij_7_1001.wav once the star is removed.
                fn += "_";
                fn += info.calledPartyString;
                fn += ".wav";
                fn = fn.Replace("*", "");
                // Any path separator or other invalid character from the called party is replaced,
                // so the name cannot point into another folder.
                fn = ToFileNameComponent(fn);
                string accountname = _appConfig.AccountName();

                string path = WelvoRix.Core.EnvironmentUtils.GetFolderPath(true);
                string filename = null;

                // On Windows the file goes into a per-account subfolder of the base folder;
                // elsewhere it sits directly in the base folder.
                if (OperatingSystem.IsWindows() == true)
                {
                    filename = $@"{path}\{accountname}\{fn}";
                }
                else
                {
                    filename = path + @"/" + fn;
                }

                _sipcontrol.StartCallRecording(filename, callId);

                info.mp3FileName = filename;
                info.mp3File = false;
                info.recordBtnActive = true;
                info.recording = true;

                return;
            }
            return;
        }

        /// <summary>
        /// Replaces every character that is invalid in a file name with an underscore. Example on
        /// Windows: 7_a/b:c.wav becomes 7_a_b_c.wav.
        /// </summary>
        private static string ToFileNameComponent(string name)
        {
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // Both slashes are checked explicitly because the invalid set depends on the
                // platform; on Unix GetInvalidFileNameChars holds only the null character and /,
                // so a backslash would otherwise pass through.
                if (Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == '/' || chars[i] == '\\')
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }

        public void CloseRecordAudio(int callId)
        {
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(_callDisplayList, callId);
            if (info != null)
            {
                // Cleared before the file checks, so even a call with no recording file can no
                // longer be resumed.
                info.recording = false;
                if (info.mp3FileName != null && info.mp3FileName != "")
                {
                    try
                    {
                        info.mp3File = true;
                        // The engine's recording is ended before its .out file is converted and
                        // deleted.
                        EndCallRecording(callId);
                        // Swaps the trailing wav for out. Example: C:\rec\acct\7_1001.wav gives
                        // C:\rec\acct\7_1001.out, the file that is converted into the .wav name
                        // and then deleted.
                        string strippedpcmfilename = info.mp3FileName.Substring(0, info.mp3FileName.Length - "wav".Length);
                        strippedpcmfilename += "out";
                        // mp3FileName is passed by ref, so the converter can change the name
                        // stored on the info.
                        _audiodetector.ConvertPCMToWav(strippedpcmfilename, ref info.mp3FileName);
                        System.IO.File.Delete(strippedpcmfilename);
                    }
                    catch (System.Exception) { }
                }
            }
        }

        public void StopCallRecording(int callId, bool endcall)
        {
            WelvoRix.Core.CallDisplayInfo info = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(_callDisplayList, callId);
            WelvoRix.Services.Interfaces.CallCollection cc = WelvoRix.Services.Interfaces.ExtensionMethods.FindCollection(CallDisplayList, callId);
            if (info != null)
            {
                // Stopping only applies while recording is active; otherwise the call is left
                // untouched.
                if (info.recordBtnActive == true)
                {
                    // The group's record timer stops only when the group holds this single call,
                    // so in a merged group it keeps running for the other calls.
                    if(cc.CallList.Count == 1 )
                    {
                        CallCollectionRecordTimerStop(cc);
                    }
                    RecordCallTimerStop(callId);
                    _sipcontrol.StopRecording(callId,endcall);
                    // recording stays true, which lets ResumeCallRecording restart into the same
                    // file.
                    info.recordBtnActive = false;
                }
            }
        }

        public void EndCallRecording(int callId)
        {
            _sipcontrol.EndRecording(callId);
        }

        public void TargetRefreshCall(int callId)
        {

        }


        public void AdjustSendVideoCodecs(bool landscape)
        {
        }

        public void SetVideoEnable(bool enable)
        {
        }

        public void SetVideoQuality(int quality)
        {

        }

        public void EnableRendering(bool remote, bool local)
        {


        }

        public void CheckRenderRate(int callId, ref WelvoRix.Core.InteropVideoStats stats)
        {
            _sipcontrol.CheckRenderRate(callId, ref stats);
        }

        public void SendVideoForCall(bool send, int callId)
        {
            _sipcontrol.SendVideoForCall(send, callId);
        }

        public void RemoveVideo(int callId)
        {
            _sipcontrol.RemoveVideo(callId);
        }

        public void AddVideo(int callId)
        {
            _sipcontrol.AddVideo(callId);
        }

        public void SetEngineBackCamera()
        {
            _sipcontrol.ToggleMobileCamera();
        }

        public void CallEndedNotification(WelvoRix.Core.CallDisplayInfo info)
        {
            _log.LogInformation("All Calls EndedNotification ");
            // The notifications are published after one second, from a thread-pool task;
            // subscribers that asked for the UI thread are marshalled there by Prism.
            Task.Run(async () =>
            {
                await Task.Delay(ONE_SECOND_TIME_INTERVAL_MILLISECONDS);
                _ea.GetEvent<WelvoRix.Core.EndCallNotification>().Publish(info);

                _ea.GetEvent<WelvoRix.Core.VideoEndCallNotification>().Publish(info); //close window
                return;
            });


        }







        public void UpdateCallerId(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int profile, int callId)
        {

            try
            {
                // The engine passes ANSI C strings; a zero pointer becomes a null string.
                string remoteAor = Marshal.PtrToStringAnsi(IntPtrRemoteAor);
                string remoteUser = Marshal.PtrToStringAnsi(IntPtrRemoteUser);
                string remoteName = Marshal.PtrToStringAnsi(IntPtrDisplayName);

                WelvoRix.Core.Profile sipProfile = null;
                // An account matches when its own ProfileId equals profile or its push-profile
                // group contains profile; the first match wins. Example: account 1 with group [11,
                // 12] and account 2 with [] gives account 1 for profile 12.
                foreach (var item in Settings.SIPAccounts)
                {
                    bool found = false;
                    var group = Settings.PushProfileList[item.ProfileId];

                    foreach (var p1 in group)
                    {
                        if (p1 == profile)
                        {
                            found = true;
                        }
                    }

                    if (item.ProfileId == profile || found)
                    {
                        sipProfile = item;
                        break;
                    }
                }

                // A caller-id update for a profile that matches no account is dropped; any
                // exception in this callback is swallowed.
                if (sipProfile != null)
                {
                    WelvoRix.Core.Events.CallerIdUpdateEvent cev = new WelvoRix.Core.Events.CallerIdUpdateEvent(remoteAor, remoteUser, remoteName, profile, callId);
                    _backgroundService.SendCallEvent(cev);
                }
            }
            catch (Exception)
            {

            }
        }

        public async void IncomingCallReceived(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int profile, int callId, bool push, IntPtr IntPtrCallIdTag, bool useVideo)
        {

            try
            {
                _nativeLogger.LogInfo("CallControl ...IncomingCallReceived");
                _log.LogInformation("CallControl ...IncomingCallReceived");
                string remoteAor = Marshal.PtrToStringAnsi(IntPtrRemoteAor);
                string remoteUser = Marshal.PtrToStringAnsi(IntPtrRemoteUser);
                string remoteName = Marshal.PtrToStringAnsi(IntPtrDisplayName);

                string callIdTag = Marshal.PtrToStringAnsi(IntPtrCallIdTag);

                // Uses the same account matching as UpdateCallerId; an unmatched profile makes the
                // incoming call disappear without a resource or an event.
                WelvoRix.Core.Profile sipProfile = null;
                foreach (var item in Settings.SIPAccounts)
                {
                    bool found = false;
                    var group = Settings.PushProfileList[item.ProfileId];

                    if (group.Count > 0)
                    {
                        foreach (var p1 in group)
                        {
                            if (p1 == profile)
                            {
                                _nativeLogger.LogInfo("CallControl ...found push profile");
                                found = true;
                            }
                        }

                    }
                    else
                    {
                        _nativeLogger.LogInfo("CallControl ...no push profiles");
                    }
                    if (item.ProfileId == profile || found)
                    {
                        sipProfile = item;
                        break;
                    }
                }
                if (sipProfile != null)
                {
                    _nativeLogger.LogInfo("CallControl ...proifle username" + sipProfile.Username);
                    string withPushprofile = sipProfile.Username;
                    string accountName = sipProfile.AccountName;
                    WelvoRix.Core.CallDisplayInfo info = new WelvoRix.Core.CallDisplayInfo();
                    // profileId keeps the profile the engine reported, which may be a push
                    // profile, while pushOrigProfId records the matched account's own id.
                    info.profileId = profile;
                    info.accountName = accountName;
                    info.pushCall = push;

                    _nativeLogger.LogInfo("CallControl ... fillling info");
                    info.videoActive = useVideo;
                    info.callDirection = WelvoRix.Core.CallType.INCOMING;
                    info.calledPartyString = remoteUser;
                    info.callId.Add(callId);
                    info.pushOrigProfId = sipProfile.ProfileId;
                    info.callIdTag = callIdTag;
                    info.startDate = DateTime.Now;
                    info.state = WelvoRix.Core.CallDisplayState.RINGING;

                    _nativeLogger.LogInfo("CallControl ... calling NewCallResource");
                    // The resource is created before the event is sent, so the state-machine slot
                    // for this id exists when the event comes back as a Call message. The current
                    // call's group is linked to the new call through ReferId.
                    NewCallResource(callId, info, _callmode?.Call, _nativeLogger);

                    try
                    {
                        _nativeLogger.LogInfo("CallControl ...IncomingCallEvent");
                        // The matched account's username is passed as the push profile name.
                        WelvoRix.Core.Events.IncomingCallEvent ice = new WelvoRix.Core.Events.IncomingCallEvent(remoteAor, remoteName, accountName, callId, withPushprofile, profile, remoteUser, useVideo);
                        _backgroundService.SendCallEvent(ice);
                    }
                    catch (Exception e)
                    {
                        _nativeLogger.LogInfo("CallControl ...Exception" + e.Message);
                    }
                }

            }
            catch (Exception e)
            {
                _nativeLogger.LogInfo("CallControl ...Exception" + e.Message);
            }
        }

        public void MoveToPush()
        {

            // The push calls list is cleared in every case; the rest runs only when no call is
            // listed and the mode is not RunInBackground.
            string incomingCallsMode = _settings.UserPreferences.FirstOrDefault().incomingCallsMode;
            _registrationControl.ClearPushCallsList();
            if (CallDisplayList.Count == 0 && incomingCallsMode != "RunInBackground")
            {
                // Order of events: every account is unregistered, then a timer event is sent, then
                // push registration is sent for each account whose mode is not
                // MultipleRegistrations, and the shutdown comes last.
                foreach (WelvoRix.Core.Profile p in _settings.SIPAccounts)
                {

                    WelvoRix.Core.Events.BackgroundUnregisterEvent uev = new WelvoRix.Core.Events.BackgroundUnregisterEvent(p.ProfileId);
                    _backgroundService.SendRegistrationEvent(uev);
                }

                WelvoRix.Core.Events.TimerEvent t = new WelvoRix.Core.Events.TimerEvent();
                _backgroundService.SendConnectionEvent(t);
                foreach (WelvoRix.Core.Profile p in _settings.SIPAccounts)
                {
                    if (p.PushRegistrationMode != "MultipleRegistrations")
                    {
                        WelvoRix.Core.Events.PushProfileRegisterEvent ev = new WelvoRix.Core.Events.PushProfileRegisterEvent(p);
                        _backgroundService.SendConnectionEvent(ev);

                    }
                }
                WelvoRix.Core.Events.ShutdownEvent sh = new WelvoRix.Core.Events.ShutdownEvent(); //this will cause engine to shut down
                _backgroundService.SendConnectionEvent(sh);

            }
        }

        public void SetInBackground(bool background)
        {
            _inBackground = background;
        }


        public bool GetInBackground()
        {
            return _inBackground;
        }

        public void HandleIncomingCall(WelvoRix.Core.CallDisplayInfo info)
        {
            //we dont need to forward this to phone app voip screen becuase phone app is handing in the incoming calls
            _ea.GetEvent<WelvoRix.Core.IncomingCallCreated>().Publish(info);

            // The ringtone and the call-waiting sound can both play: with one call already listed,
            // a new incoming call makes two groups, so both sound when both preferences are on.
            if (UserPreferences.IncomingCallSounds)
            {
                _audioService.PlayRingtone();
            }

            // Counts listed groups, not single calls, so merged calls in one group count once.
            if ((_callDisplayList.Count> 1) && (UserPreferences.CallWaitingSounds))
            {
                _audioService.PlayCallWaitingSound();
            }
        }

        public void PlayRingtone()
        {
            if (UserPreferences.IncomingCallSounds)
            {
                _audioService.PlayRingtone();
            }

            if ((_callDisplayList.Count > 1) && (UserPreferences.CallWaitingSounds))
            {
                _audioService.PlayCallWaitingSound();
            }

        }

        public void ClearPushProfiles(int profile)
        {

            // Empties the whole push group of each account that contains profile. Example: groups
            // 1:[11, 12] and 2:[13] with profile 12 leave group 1 empty and group 2 unchanged.
            foreach (var item in Settings.SIPAccounts)
            {
                bool found = false;
                var group = Settings.PushProfileList[item.ProfileId];

                foreach (var p1 in group)
                {
                    if (p1 == profile)
                    {
                        found = true;
                    }
                }

                if (found)
                {
                   Settings.PushProfileList[item.ProfileId].Clear();
                }
            }

        }
        /// <summary>
        /// resync blocked registration push accounts
        /// </summary>
        /// <param name="profileId"></param>
        public void SyncBlockedRegPushAccounts(int profileId)
        {
            try
            {
                // Blocked push registrations are dropped first, then a fresh registration init is
                // sent for the given profile; errors are swallowed.
                _registrationControl.PushUnregisterBlockedReg();
                WelvoRix.Core.Events.RegInitEvent sev = new WelvoRix.Core.Events.RegInitEvent(profileId);
                _backgroundService.SendRegistrationEvent(sev);

            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Unlike the other native callbacks, this one has no catch. A refer for a profile that
        /// matches no account is ignored.
        /// </summary>
        public async void ReferReceived(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int callId, int profile, int origCallId)
        {

            string remoteAor = Marshal.PtrToStringAnsi(IntPtrRemoteAor);
            string remoteUser = Marshal.PtrToStringAnsi(IntPtrRemoteUser);
            string remoteName = Marshal.PtrToStringAnsi(IntPtrDisplayName);


            WelvoRix.Core.Profile p = null;
            // Uses the same account matching as IncomingCallReceived: own ProfileId or membership
            // in the account's push group, first match wins.
            foreach (var item in Settings.SIPAccounts)
            {
                bool found = false;
                var group = Settings.PushProfileList[item.ProfileId];
                foreach (var p1 in group)
                {
                    if (p1 == profile)
                    {
                        found = true;
                    }
                }

                if (item.ProfileId == profile || found)
                {
                    p = item;
                    break;
                }
            }


            

            if (p == null)
            {
                return;
            }
            // The new call's info carries only profile, account, ids and start time; no state or
            // direction is set here before the resource is created.
            WelvoRix.Core.CallDisplayInfo info = new WelvoRix.Core.CallDisplayInfo();
            info.profileId = profile;
            info.accountName = p.AccountName;
            info.code = -1;

            info.callId.Add(callId);
            info.pushOrigProfId = p.ProfileId;
            info.startDate = DateTime.Now;

            // As with incoming calls, the resource comes before the event, and origCallId travels
            // in the event so the refer can be tied to the original call.
            this.NewCallResource(callId, info, _callmode?.Call, _nativeLogger);
            WelvoRix.Core.Events.ReferEvent ce = new WelvoRix.Core.Events.ReferEvent(remoteAor, remoteUser, remoteName, callId, profile, origCallId);
            _backgroundService.SendCallEvent(ce);

        }


        /// <summary>
        /// Both codec observers are bound as native callbacks and only read the codec name.
        /// </summary>
        public void CodecsRecvObserver(IntPtr IntPtrCodec, int callId, int rate)
        {
            string codec = Marshal.PtrToStringAnsi(IntPtrCodec);
        }


        public void CodecsSendObserver(IntPtr IntPtrCodec, int callId, int rate)
        {
            string codec = Marshal.PtrToStringAnsi(IntPtrCodec);
        }

        public void UpdateVideoState(int callId, bool videostate)
        {
            // The call must be listed, since the group is used without a null check.
            WelvoRix.Services.Interfaces.CallCollection cc = WelvoRix.Services.Interfaces.ExtensionMethods.FindCollection(CallDisplayList, callId);
            cc.VideoState = videostate;

        }





        public void CallStateChanged(int s, bool videoactive, bool sendingVideo, int callId, int statusCode)
        {
            // Only calls in a listed group are handled; a state change for any other call id is
            // dropped.
            WelvoRix.Core.CallDisplayState state = ConvertNativeToDisplayState(s);

            WelvoRix.Services.Interfaces.CallCollection cc = WelvoRix.Services.Interfaces.ExtensionMethods.FindCollection(CallDisplayList, callId);
            if (cc != null)
            {
                // Despite its name, the list holds the states that are copied onto the group,
                // RINGING and ESTABLISHED among them. Example: CALLING (20) leaves cc.State
                // unchanged but is still forwarded below.
                var endstates = new List<WelvoRix.Core.CallDisplayState> { WelvoRix.Core.CallDisplayState.RINGING, WelvoRix.Core.CallDisplayState.ESTABLISHED, WelvoRix.Core.CallDisplayState.REMOTEHOLD, WelvoRix.Core.CallDisplayState.LOCALHOLD, WelvoRix.Core.CallDisplayState.INACTIVE, WelvoRix.Core.CallDisplayState.CALL_ENDING, WelvoRix.Core.CallDisplayState.CALL_ENDING };
                if (endstates.Contains(state))
                {
                    cc.State = state;
                    // Video is only ever turned on here, never off; UpdateVideoState is the way to
                    // clear it.
                    if (videoactive == true) cc.VideoState = true;
                }


                _log.LogInformation("CallStateChanged " + state.ToString() + " for callId " + callId.ToString());
                WelvoRix.Core.Events.CallStateChange msg = new WelvoRix.Core.Events.CallStateChange(state, callId, statusCode, "", videoactive, sendingVideo);
                _backgroundService.SendCallEvent(msg);
            }

        }





        public void CallStateChangedAlert(IntPtr IntPtrCalled, IntPtr IntPtrDisp, int s, int callId, int statusCode, bool localring)
        {
            try
            {

                string called = Marshal.PtrToStringAnsi(IntPtrCalled);
                string displayed = Marshal.PtrToStringAnsi(IntPtrDisp);
                WelvoRix.Core.CallDisplayState state = ConvertNativeToDisplayState(s);
                _log.LogInformation("CallStateChangedAlert " + state.ToString() + "for callId " + callId.ToString());

                // A false localring stops the locally played ringing sound before the alert is
                // forwarded.
                if (!localring)
                    StopLocalRinging();

                // Unlike CallStateChanged, the alert is forwarded even when the call id is not
                // listed.
                WelvoRix.Core.Events.CallStateChangeAlert msg = new WelvoRix.Core.Events.CallStateChangeAlert(state, callId, statusCode, "", called, displayed, localring);
                _backgroundService.SendCallEvent(msg);
            }
            catch (Exception) { }

        }


        public void ForkedCallReceived(int existingCall, int relatedCall)
        {
            WelvoRix.Core.CallDisplayInfo rc = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, existingCall);
            if (rc != null)
            {
                // The forked leg's id joins the existing call's id list, so GetAlternateCall sees
                // it, while GetCurrentCallId still reports the first id. An unknown existing call
                // is ignored.
                rc.callId.Add(relatedCall);
            }
        }

        public void SetNativeTrackSource(long source)
        {

        }

        public void InitCapturerCallBack()
        {

        }

        public void StartCapturerCallBack()
        {

        }

        public void StopCapturerCallBack()
        {

        }

        public void showRenderViewCallBack()
        {

        }

        public void hideRenderViewCallBack()
        {

        }

        public void createRenderViewCallBack()
        {

        }

        public void createRemoteRenderViewCallBack()
        {

        }

        public void removeRenderViewCallBack()
        {

        }

        public void removeRemoteRenderViewCallBack()
        {

        }

        /// <summary>
        /// Maps the engine's state numbers 0 to 20: 0 to 17 are CallDisplayState's own order, 18 to
        /// 20 the state one above (the engine has no DISMISS). Any other number is treated as
        /// Disconnected.
        /// </summary>
        public WelvoRix.Core.CallDisplayState ConvertNativeToDisplayState(int s)
        {
            // Numbers outside 0 to 20, negatives included, fall to CALL_ENDING. Example: 21 gives
            // CALL_ENDING, which CallStateChanged then copies onto the group.
            switch (s)
            {
                case 0: return WelvoRix.Core.CallDisplayState.IDLE;
                case 1: return WelvoRix.Core.CallDisplayState.ALERTING;
                case 2: return WelvoRix.Core.CallDisplayState.RINGING;
                case 3: return WelvoRix.Core.CallDisplayState.ACCEPTING;
                case 4: return WelvoRix.Core.CallDisplayState.OTHERPROGRESS;
                case 5: return WelvoRix.Core.CallDisplayState.ESTABLISHED;
                case 6: return WelvoRix.Core.CallDisplayState.LOCALHOLD;
                case 7: return WelvoRix.Core.CallDisplayState.REMOTEHOLD;
                case 8: return WelvoRix.Core.CallDisplayState.INACTIVE;
                case 9: return WelvoRix.Core.CallDisplayState.INCOMINGCALL;
                case 10: return WelvoRix.Core.CallDisplayState.REJECTING;
                case 11: return WelvoRix.Core.CallDisplayState.CALL_ENDING;
                case 12: return WelvoRix.Core.CallDisplayState.CALL_ENDED;
                case 13: return WelvoRix.Core.CallDisplayState.REFERRING;
                case 14: return WelvoRix.Core.CallDisplayState.REFER_PROGRESSING;
                case 15: return WelvoRix.Core.CallDisplayState.REFERRED;
                case 16: return WelvoRix.Core.CallDisplayState.REFER_FAILED;
                case 17: return WelvoRix.Core.CallDisplayState.FORWARDING;
                case 18: return WelvoRix.Core.CallDisplayState.DONTCARE;
                case 19: return WelvoRix.Core.CallDisplayState.REPLACEDCALL;
                case 20: return WelvoRix.Core.CallDisplayState.CALLING;
                default: return WelvoRix.Core.CallDisplayState.CALL_ENDING;
            }
        }


        public void AddToCallLog(WelvoRix.Core.CallDisplayInfo info, int callId)
        {
            _ea.GetEvent<WelvoRix.Core.CallLogNotification>().Publish(info);
        }



        /// <summary>
        /// For a listed call, state, code and status text are stored, the display strings are
        /// refreshed, and a CallUpdate is published. For an unlisted call, only CALL_ENDED is
        /// published, and its CallUpdate carries a null info.
        /// </summary>
        public void InformObserverOfStatus(WelvoRix.Core.CallDisplayState state, int callId, int code, string text)
        {

            _log.LogInformation("Call State = " + state.ToString() + " callId = " + callId.ToString() + " Code = " + code.ToString());


            WelvoRix.Core.CallDisplayInfo rc = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, callId);
            if (rc != null)
            {

                rc.state = state;
                rc.code = code;
                // Example: code 486 gives 486 Busy, while -1 or any code not in the table gives an
                // empty string.
                rc.statusText = CodeToText(code);
                DetermineCallState(rc);
                //send notification to event on UI with CallUpdate to the Event Aggregator 
                WelvoRix.Core.CallUpdate obj = new WelvoRix.Core.CallUpdate(state, rc, callId);
                _ea.GetEvent<WelvoRix.Core.CallStateNotification>().Publish(obj);
            }
            else
            {
                if (state == WelvoRix.Core.CallDisplayState.CALL_ENDED)
                {
                    //we send it for the push case where APP may have been closed so we can clear out the registration to proxy to dequeue the other call
                    WelvoRix.Core.CallUpdate obj = new WelvoRix.Core.CallUpdate(state, rc, callId);

                    _ea.GetEvent<WelvoRix.Core.CallStateNotification>().Publish(obj); //UI

                }
            }

        }

        /// <summary>
        /// Same flow as the overload with a code, but code and status text on the info are left
        /// unchanged.
        /// </summary>
        public void InformObserverOfStatus(WelvoRix.Core.CallDisplayState state, int callId)
        {
            _log.LogInformation("Call State = " + state.ToString() + " callId = " + callId.ToString());


            WelvoRix.Core.CallDisplayInfo rc = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, callId);
            if (rc != null)
            {
                rc.state = state;

                DetermineCallState(rc);
                WelvoRix.Core.CallUpdate obj = new WelvoRix.Core.CallUpdate(state, rc, callId);
                _ea.GetEvent<WelvoRix.Core.CallStateNotification>().Publish(obj);
            }
            else
            {
                if (state == WelvoRix.Core.CallDisplayState.CALL_ENDED)
                {
                    WelvoRix.Core.CallUpdate obj = new WelvoRix.Core.CallUpdate(state, rc, callId);
                    _ea.GetEvent<WelvoRix.Core.CallStateNotification>().Publish(obj);
                }
            }

        }

        /// <summary>
        /// Same flow again, also copying both video flags onto the info before the display strings
        /// are refreshed.
        /// </summary>
        public void InformObserverOfStatus(WelvoRix.Core.CallDisplayState state, int callId, bool videoactive, bool sendingvideo)
        {
            _log.LogInformation("Call State = " + state.ToString() + " callId = " + callId.ToString());


            WelvoRix.Core.CallDisplayInfo rc = WelvoRix.Services.Interfaces.ExtensionMethods.FindItem(CallDisplayList, callId);
            if (rc != null)
            {
                rc.state = state;
                rc.videoActive = videoactive;
                rc.sendingVideo = sendingvideo;
                DetermineCallState(rc);
                WelvoRix.Core.CallUpdate obj = new WelvoRix.Core.CallUpdate(state, rc, callId);
                _ea.GetEvent<WelvoRix.Core.CallStateNotification>().Publish(obj);
            }
            else
            {
                if (state == WelvoRix.Core.CallDisplayState.CALL_ENDED)
                {
                    WelvoRix.Core.CallUpdate obj = new WelvoRix.Core.CallUpdate(state, rc, callId);
                    _ea.GetEvent<WelvoRix.Core.CallStateNotification>().Publish(obj);
                }
            }

        }


        /// <summary>
        /// Only the listed SIP failure codes get text; any other code, such as 200, returns an
        /// empty string.
        /// </summary>
        public static string CodeToText(int code)
        {
            string text = "";
            switch (code)
            {
                case 400: text = "400 Bad request"; break;
                case 401: text = "401 Unauthorized"; break;
                case 403: text = "403 Forbidden"; break;
                case 404: text = "404 Not found"; break;
                case 406: text = "406 Not Acceptable"; break;
                case 405: text = "405 Method not allowed"; break;
                case 407: text = "407 Proxy auth required"; break;
                case 408: text = "408 Request Timeout"; break;
                case 410: text = "410 Gone"; break;
                case 423: text = "423 Interval too brief"; break;
                case 480: text = "480 Temporarily Unavailable"; break;
                case 482: text = "482 Loop detected"; break;
                case 483: text = "483 Too many hops"; break;
                case 486: text = "486 Busy"; break;
                case 487: text = "487 Request Terminated"; break;
                case 488: text = "488 Not acceptable Here"; break;
                case 500: text = "500 Internal Error"; break;
                case 503: text = "503 Server failure"; break;
                case 600: text = "600 Busy everywhere"; break;
                case 603: text = "603 Decline"; break;

            }
            return text;

        }

        /// <summary>
        /// Sets display strings from info.state through string-resource keys. States without a
        /// case, such as RINGING or CALL_ENDED, leave stateString as it was.
        /// </summary>
        public void DetermineCallState(WelvoRix.Core.CallDisplayInfo info)
        {
            switch (info.state)
            {
                case WelvoRix.Core.CallDisplayState.CALLING:
                case WelvoRix.Core.CallDisplayState.ACCEPTING:
                    {
                        info.stateString = _stringResource.GetString("Calling");
                        break;
                    }
                case WelvoRix.Core.CallDisplayState.ESTABLISHED:
                    {
                        info.stateString = _stringResource.GetString("Established");
                        info.establishedState = true;
                        // A forwarded call that becomes established is treated as incoming from
                        // then on, so it ends with accepted.
                        if (info.callDirection == WelvoRix.Core.CallType.FORWARDED)
                        {
                            info.callDirection = WelvoRix.Core.CallType.INCOMING;
                        }
                        if (info.callDirection == WelvoRix.Core.CallType.INCOMING)
                        {
                            info.endCallState = _stringResource.GetString("accepted");
                        }
                        else if (info.callDirection == WelvoRix.Core.CallType.OUTGOING)
                        {
                            info.endCallState = _stringResource.GetString("answered");
                        }
                        else
                        {
                            // Any direction other than incoming or outgoing falls to missed.
                            info.endCallState = _stringResource.GetString("missed");
                        }

                        break;
                    }
                case WelvoRix.Core.CallDisplayState.LOCALHOLD:
                    {
                        info.stateString = _stringResource.GetString("LocalHold");
                        break;
                    }
                case WelvoRix.Core.CallDisplayState.REMOTEHOLD:
                    {
                        info.stateString = _stringResource.GetString("RemoteHold");
                        break;
                    }
                case WelvoRix.Core.CallDisplayState.INACTIVE:
                    {
                        info.stateString = _stringResource.GetString("Inactive");
                        break;
                    }
                case WelvoRix.Core.CallDisplayState.CALL_ENDING:
                    {
                        info.stateString = _stringResource.GetString("Endcall");
                        break;
                    }
                default:
                    {
                        break;
                    }



            }
        }

        /// <summary>
        /// Holding the bundle and the resize delegate in fields keeps these delegate objects
        /// reachable for the lifetime of this instance.
        /// </summary>
        WelvoRix.Core.CallCallbacks _callcontrolCallbacks;
        WelvoRix.Core.VideoResizeDelegate _videoResizeCallback;

        //Constants
        private const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;
    }
}
