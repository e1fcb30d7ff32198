/*
 * Bridges the native SIP engine and the app's UI for calls. Native callbacks for incoming calls,
 * state changes, caller id, refers and codecs are bound as delegates, handed to the SIP control
 * when the stack starts, and turned into CallDisplayInfo and CallCollection records in
 * CallDisplayList plus typed events for the background service. That service returns Call messages
 * through ProcessEventHandler, which advances a per-call state machine registered by
 * NewCallResource. User actions such as dialing, answering, DTMF, recording and the native video
 * window's buttons flow back as ISipControl calls, while results reach the UI as Prism events.
 * CallDisplayList is shared across native and UI threads under _incomingCallLock.
 */
using static welvorix.business.CallStateMachine;
using Microsoft.Extensions.Logging;
using Parse;
using Prism.Events;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using static welvorix.core.ConcurrentMessage;
using DisplayState = welvorix.core.CallDisplayState;

namespace welvorix.business {
    public class CallControl : ICallControl, IConcurrentMessageHandler {
        private IBackgroundService _backgroundService;
        private ISettingsService _settings;
        private ISipControl _sipcontrol;        
        private IRegistrationControl _registrationControl;
        private IEventAggregator _ea;
        private IStringResource _stringResource;
        private IAudioService _audioService;
        private IAudioDetector _audiodetector;
        private IParseService _parseService;
        private ILookupContact _lookupContact;
        private ICallKit _callManager;
        private ILogger<CallControl> _log;
        private IAppConfiguration _appConfig;
        private IMakeCall _makecall;
        private INativeLogger _nativeLogger;
        public INativeLogger NativeLogger { get { return _nativeLogger; } }
        /// <summary>
        /// Current call mode together with the collection and info it concerns; it starts as a
        /// plain CALL with neither. NewCallResource replaces it when the first call appears in the
        /// list, and its Call is passed as the refer partner whenever an incoming or referred call
        /// is registered.
        /// </summary>
        private CallModeDetails? _callmode = new CallModeDetails(CallMode.CALL,null,null);
        /// <summary>
        /// One entry per registered call id. NewCallResource adds the id with a null state,
        /// ProcessEvent swaps that null for StateIdle on the first event and then stores every
        /// state the machine moves to. Events whose id has no entry here are ignored.
        /// </summary>
        private Dictionary<int, CallStateMachine.ICallBase> mStateMachineList;

        public Preferences UserPreferences { get; set; }
        private Queue<CallMachineEvent> mEventQueue = new Queue<CallMachineEvent>();
        /// <summary>
        /// A single mute flag for the whole object, not one per call; only the native video
        /// window's mute button flips it, and CallMuted reports it.
        /// </summary>
        private bool mOnmute = false;
        private long conversationManager_ = 0;

        /// <summary>
        /// Holding the callback table and the video delegates in fields keeps them reachable for as
        /// long as this object lives, which matters because they are passed on to the SIP control
        /// for native code to invoke.
        /// </summary>
        private CallCallbacks _callcontrolCallbacks;
        private VideoResizeDelegate _videoResizeCallback;
        private VideoButtonDelegate _videoButtonCallback;
        private VideoWindowClosedDelegate _videoWindowClosedCallback;
        /// <summary>
        /// Plain counters with no locking. The missed-call counter is also incremented from
        /// PersistCallLogEntry when a missed call is logged.
        /// </summary>
        private int mMissedMessageCount = 0;
        private int mMissedCallCount = 0;
        /// <summary>
        /// Guards changes to and scans of CallDisplayList in AddToCallList, RemoveFromCallList,
        /// NewCallResource and the duplicate checks in IncomingCallReceived. C# locks are
        /// re-entrant, so NewCallResource can take it again while IncomingCallReceived already
        /// holds it.
        /// </summary>
        private readonly object _incomingCallLock = new object();

        private const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

        public void CancelNotifications()
        {
            _ea.GetEvent<CancelNotifications>().Publish();
        }


        /// <summary>
        /// Written only through SetInBackground. MoveToPush logs it, but its decision rests on the
        /// call count and the incoming-calls preference instead.
        /// </summary>
        private bool _inBackground = false; // Track app lifecycle state

        public void SetConversationManager(long cm) {
            conversationManager_ = cm;
        }

        /// <summary>
        /// Binds VideoResizeCallback by reflection through the ICallControl interface method. With
        /// throwOnBindFailure set to false, a signature that does not match VideoResizeDelegate
        /// yields null instead of an exception, and the constructor's cast then stores null.
        /// </summary>
        public Delegate? CreateVideoResizeDelegate()
        {
            var method = typeof(ICallControl).GetMethod("VideoResizeCallback", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            return Delegate.CreateDelegate(typeof(VideoResizeDelegate), this, method,false);
        }


        /// <summary>
        /// Stores the services and then wires everything in an order that matters: the callback
        /// table is built before SipStackStarted is subscribed, so SetCallControlCallbacks has it
        /// to hand over, and the object registers with the background service last so
        /// ProcessEventHandler starts receiving Call messages only once setup is done.
        /// </summary>
        public CallControl(ISettingsService settings, IBackgroundService backgroundService, 
            ISipControl sipcontrol, IRegistrationControl registrationControl,
                IEventAggregator ea, IStringResource stringResource,ICallKit callManager, IAudioService audioService, 
                    IAudioDetector audiodetector, ILookupContact lookupContact, 
                        IParseService parseService, IAppConfiguration appConfig, IMakeCall makecall, INativeLogger nativeLogger, ILogger<CallControl> log)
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

            mStateMachineList = new Dictionary<int, CallStateMachine.ICallBase>();
            
            // Gives the make-call helper its back reference before any callback or event can reach
            // it.
            _makecall.SetCallControl(this);

            


            // Built once and reused on every stack start; if reflection fails inside
            // CreateCallingCallbacks this field holds the default value that method returns.
            _callcontrolCallbacks = CreateCallingCallbacks();
            _videoResizeCallback = (VideoResizeDelegate)CreateVideoResizeDelegate();
            _videoButtonCallback = OnVideoButtonClicked;
            _videoWindowClosedCallback = OnVideoWindowClosed;

            ea.GetEvent<SipStackStarted>().Subscribe(SetCallControlCallbacks);
            _ea.GetEvent<AudioDetectEvent>().Subscribe(AudioDetectedEvent);
            // This check-then-post pattern, repeated for the three subscriptions below, runs the
            // handler synchronously when the publisher is already on the Avalonia UI thread and
            // queues it there otherwise, so each handler always runs on the UI thread.
            _ea.GetEvent<CallModeNotification>().Subscribe( m =>
            {
                if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
                {
                    UpdateCallMode(m);
                }
                else
                {
                    Avalonia.Threading.Dispatcher.UIThread.Post(() => { UpdateCallMode(m); });
                }
            });
                
            _ea.GetEvent<VideoWindowResize>().Subscribe(v =>
            {
                if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
                {
                    VideoWindowResize(v);
                }
                else
                {
                    Avalonia.Threading.Dispatcher.UIThread.Post(() => { VideoWindowResize(v); });
                }
            });
            _ea.GetEvent<SetVideoWindowSize>().Subscribe(v =>
            {
                if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
                {
                    SetVideoWindowSize(v);
                }
                else
                {
                    Avalonia.Threading.Dispatcher.UIThread.Post(() => { SetVideoWindowSize(v); });
                }
            });
            _ea.GetEvent<RestartLocalRender>().Subscribe(r =>
                {
                    if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
                    {
                        RestartLocalVideo(r);
                    }
                    else
                    {
                        Avalonia.Threading.Dispatcher.UIThread.Post(() => { RestartLocalVideo(r); });
                    }
                });

            // Only Call messages are routed to this object; ProcessEventHandler checks the same id
            // again before casting the payload.
            MessageId[] msgs = { MessageId.Call };
            _backgroundService.RegisterMessageHandler(msgs, this);

            // The first stored preferences record, or null when none exists. OnVideoButtonClicked
            // writes resolution changes into this same object before saving it.
            UserPreferences = _settings.UserPreferences.FirstOrDefault();
       
        }

        /// <summary>
        /// Adds on the caller's thread under the lock, then announces the new collection. Unlike
        /// RemoveFromCallList, nothing here is marshalled to the UI thread.
        /// </summary>
        public void AddToCallList(CallCollection cc)
        {
            lock (_incomingCallLock)
            {
                CallDisplayList.Add(cc);
            }
            _ea.GetEvent<RefreshCallListEvent>().Publish(cc);            
        }

        /// <summary>
        /// Queues the removal on the UI thread, so it takes effect after this method returns. When
        /// the list ends up empty, three events close the call screen, hide the call bar button and
        /// send mobile navigation back to its tabs; a refresh with a null payload follows whether
        /// or not the list emptied. Exceptions from posting and from the posted work are both
        /// swallowed.
        /// </summary>
        public void RemoveFromCallList(CallCollection cc)
        {
            try
            {
            Avalonia.Threading.Dispatcher.UIThread.Post(() => { 
            try {
                    lock (_incomingCallLock)
                    {
                        if (CallDisplayList.Contains(cc))
                        {
                            CallDisplayList.Remove(cc);
                        }
                    }

                    if (CallDisplayList.Count == 0)
                    {
                        _ea.GetEvent<UnregisterCallScreenEvent>().Publish();
                        _ea.GetEvent<HideCallBarButtonEvent>().Publish();
                        _ea.GetEvent<NavigateMobileTabsContainer>().Publish();
                    }
                    
                    _ea.GetEvent<RefreshCallListEvent>().Publish(null);   

            } catch (System.Exception) {}

            });
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// The setter ignores its value, so this property and the three below always expose the
        /// services passed to the constructor.
        /// </summary>
        public ISettingsService SettingsService
        {
            get => _settings;
            set { }
        }

        public ICallKit CallManager
        {
            get => _callManager;
            set { }
        }

        public IEventAggregator EventAggregator
        {
            get => _ea;
            set { }
        }

        public IRegistrationControl RegistrationControl
        {
            get => _registrationControl;
            set { }
        }


        /// <summary>
        /// Both this handler and SetVideoWindowSize forward the new size to the SIP control on
        /// macOS only; on every other platform the size is ignored here.
        /// </summary>
        public void VideoWindowResize(VideoSize size)
        {
            if (OperatingSystem.IsMacOS())
            {
                _sipcontrol.SetNewVideoSize(size);
            }
        }

        public void SetVideoWindowSize(VideoSize size)
        {
            if (OperatingSystem.IsMacOS())
            {
                _sipcontrol.SetNewVideoSize(size);
            }
        }

        /// <summary>
        /// Shared between native callback threads and the UI thread; see _incomingCallLock for
        /// which members take the lock around it.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<CallCollection> _callDisplayList = new System.Collections.ObjectModel.ObservableCollection<CallCollection>();

        public System.Collections.ObjectModel.ObservableCollection<CallCollection> CallDisplayList
        {
            get => _callDisplayList;
            set { _callDisplayList = value; }
        }

        public IEnumerable<PersonModel> MatchPhoneNumber(string number, string aor)
        {
            return _lookupContact.MatchPhoneNumber(number, aor);
        }

        public ISettingsService Settings
        {
            get => _settings;
        }

        
        /// <summary>
        /// Invoked by the native local renderer through _videoResizeCallback. It republishes the
        /// size as a VideoWindowResize event, whose constructor subscription moves to the UI thread
        /// and, on macOS only, passes it to SetNewVideoSize.
        /// </summary>
        public void VideoResizeCallback(int width, int height)
        {
            _ea.GetEvent<VideoWindowResize>().Publish(new VideoSize(width, height,null));
        }

        /// <summary>
        /// Receives AudioDetectEvent from the aggregator and hands it to the background service as
        /// a control event rather than acting on it inline.
        /// </summary>
        public void AudioDetectedEvent(MediaDeviceInfo info)
        {
            AudioDetectControlEvent ade = new AudioDetectControlEvent(info);
            
            _backgroundService.SendControlEvent(ade);
        }

        public void UpdateMissedMessageCount()
        {
            mMissedMessageCount++;
        }
        public int MissedMessageCount()
        {
            return mMissedMessageCount;
        }
        /// <summary>
        /// Resetting a counter also publishes a clear event so subscribers can reset their own
        /// display; incrementing publishes nothing.
        /// </summary>
        public void ClearMissedMessageCount()
        {
            mMissedMessageCount = 0;            
            _ea.GetEvent<ClearMissedMessageCount>().Publish();
        }
        public void UpdateMissedCallCount()
        {
            mMissedCallCount++;
        }
        public int MissedCallCount()
        {
            return mMissedCallCount;
        }
        public void ClearMissedCallCount()
        {
            mMissedCallCount = 0;
            _ea.GetEvent<ClearMissedCallCount>().Publish();
        }

        public void MissedCallNotification(System.IntPtr callIdTag, int profile)
        {
        }

        public void IncomingCallCancelled(System.IntPtr callIdTag, int profile)
        {
        }

        public void ClearMissedCall(IntPtr callIdTag, int profileId)
        {
        }

        public void DeviceRegistered(IntPtr aor, int profileId)
        {
        }

        public void DeviceUnregistered(IntPtr aor, int profileId)
        {
        }
        /// <summary>
        /// Restarts the local preview in two steps: first the background service is asked to stop
        /// sending video for the call, then, one second later on a thread-pool task, a
        /// RestartLocalVideoRender event carrying the same RenderInfo is sent. The delay is not
        /// awaited, so this method returns at once.
        /// </summary>
        private void RestartLocalVideo(RenderInfo li)
        {
            SendVideoEvent sve = new SendVideoEvent(li.CallId,false);
            _backgroundService.SendCallEvent(sve);

            Task.Run(async () =>
            {
                await Task.Delay( ONE_SECOND_TIME_INTERVAL_MILLISECONDS);
                RestartLocalVideoRender rvr = new RestartLocalVideoRender(li.CallId,li);
                _backgroundService.SendCallEvent(rvr);
            }
            );
            
        }


        /// <summary>
        /// Writes a console line and appends a timestamped line to ringback_debug.log in the user's
        /// documents folder, ignoring any file error, before starting the local ringback sound.
        /// CallStateChangedAlert stops it when native reports that ringing is not local.
        /// </summary>
        public void StartLocalRinging() {
            Console.WriteLine("[LocalRing] StartLocalRinging called");
            try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ringback_debug.log"), $"{System.DateTime.Now:HH:mm:ss.fff} [CallControl] StartLocalRinging called\n"); } catch { }
            _audioService.PlayLocalRingingSound();
        }

        /// <summary>
        /// Appends one timestamped line to outbound_debug.log in the documents folder. Any I/O
        /// failure is swallowed, so this tracing can never interrupt MakeOutgoingCall.
        /// </summary>
        private static void DebugLogOutbound(string line)
        {
            try
            {
                var p = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "outbound_debug.log");
                System.IO.File.AppendAllText(p, $"{System.DateTime.Now:HH:mm:ss.fff} [CallControl] {line}\n");
            }
            catch { }
        }

        public void StopLocalRinging() {
            Console.WriteLine("[LocalRing] StopLocalRinging called");
            try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ringback_debug.log"), $"{System.DateTime.Now:HH:mm:ss.fff} [CallControl] StopLocalRinging called\n"); } catch { }
            _audioService.StopLocalRingingSound();
        }
        
        /// <summary>
        /// Hands the parameters to the Parse service; a null task means nothing was started and the
        /// method returns at once. The continuation reads the result only when the task neither
        /// faulted nor was cancelled.
        /// </summary>
        public void AddSessionCloudUser(int profileId, IDictionary<string, object> param)
        {                
            
            
            var UploadTask = _parseService.AddSessionCloudUser(param);
            if (UploadTask == null)
            {
                return;
            }

            UploadTask.ContinueWith(task =>
            {
                if (!task.IsFaulted && !task.IsCanceled)
                {
                    var obj = task.Result;
                }
            });

        }
        
        /// <summary>
        /// Builds the callback table handed to native code. Eight entries are bound by reflection
        /// to ICallControl's public instance methods, each with throwOnBindFailure false so a
        /// mismatched signature leaves a null delegate in that slot; the five notification entries
        /// use method groups directly. Any exception, for example from a method name the interface
        /// lacks, is logged with its stack trace and the default CallCallbacks is returned.
        /// </summary>
        public CallCallbacks CreateCallingCallbacks()
        {
            try {
            MethodInfo method1 = typeof(ICallControl).GetMethod("CallStateChanged", BindingFlags.Public | BindingFlags.Instance);
            var del1 = Delegate.CreateDelegate(typeof(CallStateChangedCallback), this, method1,false);

            MethodInfo method2 = typeof(ICallControl).GetMethod("CallStateChangedAlert", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            var del2 = Delegate.CreateDelegate(typeof(CallStateChangedAlertCallback), this, method2,false);

            MethodInfo method3 = typeof(ICallControl).GetMethod("ForkedCallReceived", BindingFlags.Public | BindingFlags.Instance);
            var del3 = Delegate.CreateDelegate(typeof(ForkedCallReceivedCallback), this, method3, false);

            MethodInfo method4 = typeof(ICallControl).GetMethod("IncomingCallReceived", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            var del4 = Delegate.CreateDelegate(typeof(IncomingCallReceivedCallback), this, method4, false);

            MethodInfo method5 = typeof(ICallControl).GetMethod("UpdateCallerId", BindingFlags.Public | BindingFlags.Instance);
            var del5 = Delegate.CreateDelegate(typeof(UpdateCallerIdCallback), this, method5, false);

            MethodInfo method6 = typeof(ICallControl).GetMethod("ReferReceived", BindingFlags.Public | BindingFlags.Instance);
            var del6 = Delegate.CreateDelegate(typeof(ReferReceivedCallback), this, method6, false);

            // Codec observers for received and sent media
            MethodInfo recvmethod = typeof(ICallControl).GetMethod("CodecsRecvObserver", BindingFlags.Public | BindingFlags.Instance);
            var recvdel = Delegate.CreateDelegate(typeof(CodecsRecvObserverCallback), this, recvmethod, false);

            MethodInfo sendmethod = typeof(ICallControl).GetMethod("CodecsSendObserver", BindingFlags.Public | BindingFlags.Instance);
            var senddel = Delegate.CreateDelegate(typeof(CodecsSendObserverCallback), this, sendmethod, false);

            return new CallCallbacks()
            {
                name = "callingCallbacks",
                CallStateChanged = (CallStateChangedCallback)del1,
                CallStateChangedAlert = (CallStateChangedAlertCallback)del2,
                ForkedCallReceived = (ForkedCallReceivedCallback)del3,
                IncomingCallReceived = (IncomingCallReceivedCallback)del4,
                UpdateCallerId = (UpdateCallerIdCallback)del5,
                ReferReceived = (ReferReceivedCallback)del6,
                CodecsRecvObserver= (CodecsRecvObserverCallback)recvdel,
                CodecsSendObserver= (CodecsSendObserverCallback)senddel,
                MissedCallNotification = MissedCallNotification,
                ClearMissedCall = ClearMissedCall,
                DeviceRegistered = DeviceRegistered,
                DeviceUnregistered = DeviceUnregistered,
                IncomingCallCancelled = IncomingCallCancelled
            };
            }
            catch (System.Exception e)
            {
                 _log.LogError(e.StackTrace); 
                return default(CallCallbacks);
            }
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
            _audioService.SetSpeaker(on);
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
        /// Same assignment as SetCallMode; this one is reached through the CallModeNotification
        /// subscription on the UI thread, while SetCallMode writes on whatever thread calls it.
        /// </summary>
        private void UpdateCallMode(CallModeDetails details)
        {
            _callmode = details;            
        }

        public void SetCallMode(CallModeDetails details)
        {
            _callmode = details;
        }

        public CallModeDetails? GetCallMode()
        {
            return _callmode;
        }

        /// <summary>
        /// Runs each time SipStackStarted is published, so the same table is re-sent after every
        /// stack start. A failure is swallowed, leaving the stack without these callbacks.
        /// </summary>
        public void SetCallControlCallbacks() {
            try {
               _sipcontrol.SetCallControlCallbacks(_callcontrolCallbacks);
            }
            catch(System.Exception) {   }   
        }

        /// <summary>
        /// Opens the video view only when the call already has videoActive set; otherwise the
        /// attempt is only written to the console. AddVideo sets that flag just before calling
        /// here.
        /// </summary>
        public void LaunchVideo(CallDisplayInfo info)
        {
            Console.WriteLine($"LaunchVideo: videoActive={info.videoActive} callId={info.callId?.FirstOrDefault()} pushCall={info.pushCall}");

            if (info.videoActive)
            {
                Console.WriteLine($"LaunchVideo: Publishing LaunchVideoViewNotification");
                _ea.GetEvent<LaunchVideoViewNotification>().Publish(info);
            }
            else
            {
                Console.WriteLine($"LaunchVideo: SKIPPED - videoActive is false");
            }
        }

        /// <summary>
        /// On Windows and macOS, the native window of the call's first id is destroyed only when
        /// videoopen says one is open, and the flag is cleared so a second close skips it.
        /// VideoEndCallNotification is published on every platform and even when no window existed,
        /// so the UI side always unregisters its video view.
        /// </summary>
        public void CloseVideo(CallDisplayInfo info)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS())
            {
                if (info.callId.Any())
                {
                    // Clean up native resources first, then signal the UI

                    // 1. Destroy native video window
                    if (info.videoopen) {
                        _sipcontrol.DestroyNativeVideoWindow(info.callId.First());
                        info.videoopen = false;
                    }
                }
            }

            // 2. Then notify the UI that the video has ended
             _ea.GetEvent<VideoEndCallNotification>().Publish(info); //unregister
            
        }

        /// <summary>
        /// Registers a call: adds its id to mStateMachineList with a null state, creates its
        /// CallCollection and lists it. A non-null referId is linked both ways so each collection
        /// points at the other. A duplicate callId makes Dictionary.Add throw before the collection
        /// is built; the stack trace goes to the passed logger and nothing else changes.
        /// </summary>
        public void NewCallResource(int callId, CallDisplayInfo info, CallCollection? referId, INativeLogger log)
        {
            try {
                _log.LogInformation("NewCallResource for callId " + callId.ToString());

                mStateMachineList.Add(callId, null);

                CallCollection cc = new CallCollection(_backgroundService, this, _makecall, _audioService, _ea, _stringResource, info);

                if (referId != null)
                {
                    cc.ReferId = referId;
                    referId.ReferId = cc;
                }

                cc.State = info.state;
                cc.calledPartyString = info.calledPartyString;
                cc.AccountName = info.accountName;

                lock (_incomingCallLock)
                {
                    CallDisplayList.Add(cc);
                }

                // The first call in the list becomes the current call mode; when calls are already
                // present the mode is left as it was, so a second call does not take it over.
                if (CallDisplayList.Count == 1)
                {
                
                    _callmode = new CallModeDetails(CallMode.CALL, cc, info);
                
                }


                _ea.GetEvent<RefreshCallListEvent>().Publish(cc);
            }
            catch (Exception e)
            {
                log.LogInfo(e.StackTrace ?? string.Empty);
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
        /// Returns the live dictionary rather than a copy, so anything a caller changes here is
        /// what ProcessEvent sees next.
        /// </summary>
        public Dictionary<int, CallStateMachine.ICallBase> StateMachineList()
        {
            return mStateMachineList;
        }



    /// <summary>
    /// On desktop, opens a native video window titled with the call's called-party text and wired
    /// to OnVideoButtonClicked and OnVideoWindowClosed, then syncs its enabled and sending
    /// indicators when the call is listed; an unlisted call still gets a window, titled null. On
    /// Android and iOS, the remote render handle from info is passed to both renderers with zero
    /// sizes, and the local renderer gets the resize callback that feeds VideoResizeCallback.
    /// </summary>
    public void StartVideoRender(int callId, VideoRenderInfo info)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS())
            {
                // Look up the call title so the video window can render it in its title bar.
                var callInfo = ExtensionMethods.FindItem(CallDisplayList, callId);
                var title = callInfo?.calledPartyString;
                _sipcontrol.CreateNativeVideoWindow(callId, _videoButtonCallback, _videoWindowClosedCallback, title);
                if (callInfo != null)
                {
                    _sipcontrol.UpdateVideoEnabledState(callId, callInfo.videoActive);
                    _sipcontrol.UpdateVideoSendState(callId, callInfo.sendingVideo);
                }
            }
            else if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                _sipcontrol.SetRemoteRenderer(callId, info._remoterender.handle, 0, 0, 0,0, null);
                _sipcontrol.SetLocalRenderer(callId, info._remoterender.handle, 0, 0, 0, _videoResizeCallback);
            }
                        
        }


        /// <summary>
        /// Handles buttons from the native video window's bar. Ids 4 to 7 toggle mute, toggle
        /// incoming video, toggle sending video and end the call; ids of 100 and above carry a
        /// resolution choice as an offset; any other id is ignored.
        /// </summary>
        private void OnVideoButtonClicked(int callId, int buttonId)
        {
            Console.WriteLine($"OnVideoButtonClicked: callId={callId} buttonId={buttonId}");
            switch (buttonId)
            {
                case 4:
                    // Flips the shared mute flag and pushes the new value both to the engine and
                    // to the window's mute indicator.
                    mOnmute = !mOnmute;
                    _sipcontrol.MuteCall(mOnmute, callId);
                    _sipcontrol.UpdateVideoMuteState(callId, mOnmute);
                    break;
                case 5:
                    // Toggle incoming video on/off per-call
                    var callItem = ExtensionMethods.FindItem(CallDisplayList, callId);
                    if (callItem != null)
                    {
                        // Turning video off closes the native window before RemoveVideo, which
                        // also publishes VideoEndCallNotification; turning it on goes through
                        // AddVideo, which opens the view again through LaunchVideo.
                        if (callItem.videoActive)
                        {
                            Console.WriteLine($"OnVideoButtonClicked: Disable video for call {callId}");
                            _sipcontrol.CloseNativeVideoWindow(callId);
                            RemoveVideo(callId);
                            _sipcontrol.UpdateVideoEnabledState(callId, false);
                        }
                        else
                        {
                            Console.WriteLine($"OnVideoButtonClicked: Enable video for call {callId}");
                            AddVideo(callId);
                            _sipcontrol.UpdateVideoEnabledState(callId, true);
                        }
                    }
                    break;
                case 6:
                    var cdiSend = ExtensionMethods.FindItem(CallDisplayList, callId);
                    if (cdiSend != null)
                    {
                        // The flag is flipped first and the window indicator updated at once,
                        // while the engine call runs on a pool task so the button handler does not
                        // wait on it; a failure there is only written to the console.
                        cdiSend.sendingVideo = !cdiSend.sendingVideo;
                        Task.Run(() =>
                        {
                            try { _sipcontrol.SendVideoForCall(cdiSend.sendingVideo, callId); }
                            catch (System.Exception ex) { Console.WriteLine($"OnVideoButtonClicked: SendVideoForCall failed: {ex}"); }
                        });
                        _sipcontrol.UpdateVideoSendState(callId, cdiSend.sendingVideo);
                    }
                    break;
                case 7:
                    Console.WriteLine($"OnVideoButtonClicked: END_CALL for call {callId}");
                    // Tear down the native video window BEFORE ending the call.
                    _sipcontrol.DestroyNativeVideoWindow(callId);
                    // EndCall runs on a pool task so the handler returns at once; an exception is
                    // written to the console and not rethrown.
                    Task.Run(() =>
                    {
                        try { _sipcontrol.EndCall(callId); }
                        catch (System.Exception ex) { Console.WriteLine($"OnVideoButtonClicked: EndCall failed: {ex}"); }
                    });
                    break;
                default:
                    // Resolution change from video window button bar
                    if (buttonId >= 100)
                    {
                        // Example: id 102 gives quality 2 and HD720, 103 gives HD1080, while 100,
                        // 101 and any larger offset fall back to 480P. The choice is written into
                        // UserPreferences, the same object loaded in the constructor, and saved
                        // through the settings service.
                        int quality = buttonId - 100;
                        string resolution = quality switch
                        {
                            2 => "HD720",
                            3 => "HD1080",
                            _ => "480P"
                        };
                        Console.WriteLine($"OnVideoButtonClicked: Resolution changed to {resolution} (quality={quality})");
                        var prefs = UserPreferences;
                        prefs.videoQuality = resolution;
                        _settings.UpdatePreferences(prefs);
                    }
                    break;
            }
        }

        /// <summary>
        /// Closing the native window ends the call on the calling thread; a failure is only written
        /// to the console.
        /// </summary>
        private void OnVideoWindowClosed(int callId)
        {
            try
            {
                _sipcontrol.EndCall(callId);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine($"OnVideoWindowClosed: EndCall failed: {ex}");
            }
        }


        public void StartTestVideoRender(int callId, TestVideoRenderInfo info)
        {            
            _sipcontrol.SetTestLocalRenderer(info._localrender.handle, info._localrender.width, info._localrender.height);
        }

        /// <summary>
        /// Rebinds the local renderer with the handle, size and button handle from RenderInfo and
        /// attaches the resize callback again, so size reports keep flowing to VideoResizeCallback.
        /// </summary>
        public void RestartLocalVideoRender(int callId, RenderInfo info)
        {
            _sipcontrol.SetLocalRenderer(callId,info.handle, info.width, info.height, info.buttonshandle,_videoResizeCallback); 
        }

        /// <summary>
        /// The call must already be in CallDisplayList; the new CallTimer replaces whatever timer
        /// its display info held.
        /// </summary>
        public void CallTimerStart(int callId)
        {
            _log.LogInformation("CallTimerStart for callId" + callId.ToString());
            ExtensionMethods.FindItem(CallDisplayList, callId).incallTimer = new CallTimer(this, _ea, callId);
        }
        /// <summary>
        /// Collection-level timers live on the CallCollection, separate from the per-call timers
        /// held on CallDisplayInfo.
        /// </summary>
        public void CallCollectionTimerStart(CallCollection cc)
        {
            cc.incallTimer = new CallCollectionTimer(this, _ea, cc);
        }

        public void CallCollectionRecordTimerStart(CallCollection cc)
        {
            cc.recordTimer = new CallCollectionRecordTimer(this, _ea, cc);
        }
        /// <summary>
        /// Stopping is tolerant here and in the three stop methods below: a null collection, an
        /// unlisted call or a timer never started is simply skipped.
        /// </summary>
        public void CallCollectionTimerStop(CallCollection cc)
        {
            if (cc != null)
            {
                if (cc.incallTimer != null)
                {
                    cc.incallTimer.StopTimer();
                }
            }
        }

        public void CallCollectionRecordTimerStop(CallCollection cc)
        {
            if (cc != null)
            {
                if (cc.recordTimer != null)
                {
                    cc.recordTimer.StopTimer();
                }
            }
        }
        public void CallTimerStop(int callId)
        {
            _log.LogInformation("CallTimerStop for callId " + callId.ToString());

            CallDisplayInfo cdi = ExtensionMethods.FindItem(CallDisplayList, callId);
            if (cdi != null)
            {
                if (cdi.incallTimer != null)
                {
                    cdi.incallTimer.StopTimer();
                }
            }
        }

        /// <summary>
        /// ResumeCallRecording calls this before the engine restarts recording, so the record timer
        /// runs again from a fresh instance.
        /// </summary>
        public void RecordCallTimerStart(int callId)
        {
            _log.LogInformation("RecordCallTimerStart for callId" + callId.ToString());
            ExtensionMethods.FindItem(CallDisplayList, callId).recordTimer = new RecordTimer(this, _ea, callId);
        }

        public void RecordCallTimerStop(int callId)
        {
            _log.LogInformation("RecordCallTimerStop for callId" + callId.ToString());
            CallDisplayInfo cdi = ExtensionMethods.FindItem(CallDisplayList, callId);
            if (cdi != null)
            {
                if (cdi.recordTimer != null)
                {
                    cdi.recordTimer.StopTimer();
                }
            }
        }

        public IBackgroundService Service()
        {
            return _backgroundService;
        }

        /// <summary>
        /// Drains mEventQueue in FIFO order. Each event is dequeued before it is processed, so one
        /// that throws is dropped rather than retried and the loop moves on to the next.
        /// </summary>
        public void ProcessEventQueue()
        {
            CallMachineEvent? item = null;
            while (mEventQueue.Any())
            {
                try
                {
                    item = mEventQueue.Peek();
                    mEventQueue.Dequeue();
                    ProcessEvent(item);                    
                    item = null;
                }
                catch (System.Exception)
                {
                    // should not happen; the failed event is dropped
                    item = null;
                }
            }
        }

        /// <summary>
        /// Entry point for messages the background service delivers to this handler; only Call
        /// messages are processed, and their payload is taken to be a CallMachineEvent.
        /// </summary>
        public void ProcessEventHandler(ConcurrentMessage msg)
        {
            if (msg.MessageIdentifier == MessageId.Call)
            {
                CallMachineEvent ev = (CallMachineEvent)msg.Event;
                ProcessEvent(ev);
            }
        }

        /// <summary>
        /// Runs one event through its call's state machine; ids not registered by NewCallResource
        /// are ignored. The current state's OnEvent returns the next state or null, and each
        /// returned state is stored and its OnEnter may return yet another. Example: Idle handles
        /// the event and returns A; A is stored and A.OnEnter returns B; B is stored and its
        /// OnEnter returns null, leaving B current.
        /// </summary>
        public void ProcessEvent(CallMachineEvent? ev)
        {

            int callId = ev.CallId();
            // is this callId in our list
            bool foundId = false;
            int indx = -1;

            Dictionary<int, CallStateMachine.ICallBase>.KeyCollection keys = mStateMachineList.Keys;

            var enumerator = keys.GetEnumerator();

            // Linear scan over the keys that stops as soon as the call id is seen, leaving indx
            // equal to callId.
            while (enumerator.MoveNext() && !foundId)
            {
                indx = enumerator.Current;
                if (indx == callId)
                    foundId = true;
            }

            if (foundId)
            {


                // Creates the initial state lazily, the first time any event arrives for the call.
                if (mStateMachineList[indx] == null)
                    mStateMachineList[indx] = new StateIdle();

                CallStateMachine.ICallBase? pNewState = null;

                pNewState = mStateMachineList[indx]?.OnEvent(this, indx, ev);

                while (pNewState != null)
                {
                    mStateMachineList[indx] = pNewState;
                    pNewState = null;
                    pNewState = mStateMachineList[indx]?.OnEnter(this, indx);
                }
            }
            
        }

        /// <summary>
        /// Builds a SIP URI for dest from the call's own profile when useThisProfile is set,
        /// otherwise from the active profile, stores it on the call's display info and asks the
        /// engine to place the call. OutgoingCallCreated is published after the native attempt
        /// whether or not it succeeded; a native exception is traced and rethrown, so in that case
        /// no event goes out. The call must already be listed.
        /// </summary>
        public bool MakeOutgoingCall(String dest, int callId)
        {
            _log.LogInformation("MakeOutgoingCall" + dest);
            DebugLogOutbound($"MakeOutgoingCall ENTER dest='{dest}' callId={callId}");
            String destAddress;

            CallDisplayInfo info = ExtensionMethods.FindItem(_callDisplayList, callId);
            DebugLogOutbound($"MakeOutgoingCall info {(info == null ? "NULL" : "OK")} callId={callId}");
            int accountId;
            Profile profile = null;

            if (info.useThisProfile == true)
            {
                accountId = info.profileId;
                profile = Settings.GetProfile(accountId);
            }
            else
            {
                accountId = -1;
                profile = Settings.ActiveProfile();
            }

            DebugLogOutbound("MakeOutgoingCall profile " + (profile == null ? "NULL" : $"ok id={profile.ProfileId} transport={profile.Transport} subdomain='{profile.Subdomain}' domain='{profile.Domain}'"));
            DebugLogOutbound("MakeOutgoingCall _sipcontrol " + (_sipcontrol == null ? "NULL" : "ok"));

            if (dest.Contains("@"))
            {
                if (dest.Substring(0,4).Equals("sip:",StringComparison.OrdinalIgnoreCase))
                {
                    destAddress = dest;
                }
                else
                {
                    if (profile.Transport == "TLS")
                    {
                        destAddress = "sip:";
                    }
                    else
                    {
                        destAddress = "sip:";
                    }
                    destAddress += dest;
                }
            }
            else
            {
                if (profile.Transport == "TLS")
                {
                    destAddress = "sip:";
                }
                else
                {
                    destAddress = "sip:";
                }
                destAddress += dest;

                destAddress += '@';

                if (profile.Subdomain != "" && profile.Domain != "")
                {
                    destAddress += profile.Subdomain; destAddress += '.'; destAddress += profile.Domain;
                }
                else if (profile.Subdomain != "")
                {
                    destAddress += profile.Subdomain;
                }
                else
                {
                    destAddress += profile.Domain;
                }

                _log.LogInformation("Sending Invite to add " + destAddress);
            }

            // The end state starts as cancelled and the code as -1; DetermineCallState overwrites
            // the end state once the call reaches ESTABLISHED, so within this class an outgoing
            // call that never connects keeps cancelled.
            info.sipAddress = destAddress;
            info.endCallState = _stringResource.GetString("cancelled");
            info.code = -1;

            DebugLogOutbound($"MakeOutgoingCall calling native: destAddress='{destAddress}' callId={callId} offerVideo={info.offerVideo}");
            bool success;
            try
            {
                success = _sipcontrol.MakeNativeOutgoingCall(destAddress, callId, info.offerVideo);
            }
            catch (System.Exception ex)
            {
                DebugLogOutbound($"MakeOutgoingCall native THREW {ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}");
                throw;
            }
            DebugLogOutbound($"MakeOutgoingCall native returned success={success}");

            _ea.GetEvent<OutgoingCallCreated>().Publish(info);


            if (!success)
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
        /// Differs from EndEstablishedCall only in asking the engine to cancel rather than end. The
        /// lookup and log line are wrapped in a catch-all so they cannot prevent the cancel.
        /// </summary>
        public void EndCall(int callId) {
            try {
                var dbgInfo = CallDisplayList.FindItem(callId);
                _nativeLogger?.LogInfo($"[DEBUG-HANGUP] CallControl.EndCall callId={callId} state={dbgInfo?.state} established={dbgInfo?.establishedState} pushCall={dbgInfo?.pushCall} callIdTag={dbgInfo?.callIdTag}");
            } catch { }
            _sipcontrol.CancelCall(callId);

        }

    
        public void EndEstablishedCall(int callId)
        {

            try {
                var dbgInfo = CallDisplayList.FindItem(callId);
                _nativeLogger?.LogInfo($"[DEBUG-HANGUP] CallControl.EndEstablishedCall callId={callId} state={dbgInfo?.state} established={dbgInfo?.establishedState} pushCall={dbgInfo?.pushCall} callIdTag={dbgInfo?.callIdTag}");
            } catch { }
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

        /// <summary>
        /// On iOS, a push call that offered video is answered with video even when acceptVideo was
        /// false. The info's video flags take the final choice before AnswerCall because
        /// CallStateChanged drops native video activation for any call whose offerVideo is false;
        /// declining also clears sendingVideo.
        /// </summary>
        public void AcceptCall(int callId, bool acceptVideo)
        {
            var info = CallDisplayList.FindItem(callId);
            Console.WriteLine($"AcceptCall: callId={callId} acceptVideo={acceptVideo} info.videoActive={info?.videoActive} info.pushCall={info?.pushCall} info.videoEnabled={info?.videoEnabled}");

            if (OperatingSystem.IsIOS() && info != null && !acceptVideo && info.pushCall && info.offerVideo)
            {
                Console.WriteLine($"AcceptCall: VIDEO OVERRIDE (push) - forcing acceptVideo=true (offerVideo={info.offerVideo} pushCall={info.pushCall})");
                acceptVideo = true;
            }

            // Update videoActive/offerVideo to match the user's choice BEFORE calling native AnswerCall.
            if (info != null)
            {
                if (acceptVideo)
                {
                    info.offerVideo = true;
                    info.videoActive = true;
                }
                else
                {
                    info.offerVideo = false;
                    info.videoActive = false;
                    info.sendingVideo = false;
                }
            }

            _sipcontrol.AnswerCall(callId, acceptVideo);
        }

        /// <summary>
        /// Resolves dest into a SIP URI with the same profile choice and address rules as
        /// MakeOutgoingCall, then asks the engine to forward the call. Unlike MakeOutgoingCall it
        /// neither touches the display info nor publishes anything.
        /// </summary>
        public void ForwardCall(String dest, int callId)
        {
            String destAddress;

            CallDisplayInfo info = ExtensionMethods.FindItem(_callDisplayList, callId);

            int accountId;
            Profile profile = null;

            if (info.useThisProfile == true)
            {
                accountId = info.profileId;
                profile = Settings.GetProfile(accountId);
            }
            else
            {
                accountId = -1;
                profile = Settings.ActiveProfile();
            }

            if (dest.Contains("@"))
            {
                if (dest.Substring(0, 4).Equals("sip:", StringComparison.OrdinalIgnoreCase))
                {
                    destAddress = dest;
                }
                else
                {
                    if (profile.Transport == "TLS")
                    {
                        destAddress = "sip:";
                    }
                    else
                    {
                        destAddress = "sip:";
                    }
                    destAddress += dest;
                }
            }
            else
            {
                if (profile.Transport == "TLS")
                {
                    destAddress = "sip:";
                }
                else
                {
                    destAddress = "sip:";
                }
                destAddress += dest;
                destAddress += '@';                    
                if (profile.Subdomain != "" && profile.Domain != "")
                {
                    destAddress += profile.Subdomain; destAddress += '.'; destAddress += profile.Domain;
                }
                else if (profile.Subdomain != "")
                {
                    destAddress += profile.Subdomain;
                }
                else
                {
                    destAddress += profile.Domain;
                }

            }

            _sipcontrol.ForwardCall(destAddress, callId);
        }

        public void DeclineCall(int callId)
        {
            _sipcontrol.DeclineCall(callId);
        }

        public void MuteCall(bool mute, int callId)
        {
            _log.LogInformation("Muting callId " + callId.ToString());
            _sipcontrol.MuteCall(mute,callId);
        }

        public void SendProvisionalResponse(int callId, bool useVideo)
        {
            _log.LogInformation("Sending 180 ringing response for callId " + callId.ToString());
            _sipcontrol.SendProvisionalResponse(callId, useVideo);
        }
        /// <summary>
        /// Uses the same profile choice and address rules as MakeOutgoingCall. Before the engine is
        /// asked to refer, the call's code is reset to -1 and OutgoingCallCreated is published with
        /// this call's info; attended and alternate pass to the engine unchanged.
        /// </summary>
        public void Refer(String dest, int callId, bool attended, int alternate)
        {
            _log.LogInformation("Referring Call" + dest);

            String destAddress;
            CallDisplayInfo info = ExtensionMethods.FindItem(_callDisplayList, callId);
            int accountId;
            Profile profile = null;

            
            if (info.useThisProfile == true)
            {
                accountId = info.profileId;
                profile = Settings.GetProfile(accountId);
            }
            else
            {
                accountId = -1;
                profile = Settings.ActiveProfile();
            }

            

            if (dest.Contains("@"))
            {
                if (dest.Substring(0, 4).Equals("sip:", StringComparison.OrdinalIgnoreCase))
                {
                    destAddress = dest;
                }
                else
                {
                    if (profile.Transport == "TLS")
                    {
                        destAddress = "sip:";
                    }
                    else
                    {
                        destAddress = "sip:";
                    }
                    destAddress += dest;
                }
            }
            else
            {
                if (profile.Transport == "TLS")
                {
                    destAddress = "sip:";
                }
                else
                {
                    destAddress = "sip:";
                }
                destAddress += dest;

                destAddress += '@';

                if (profile.Subdomain != "" && profile.Domain != "")
                {
                    destAddress += profile.Subdomain; destAddress += '.'; destAddress += profile.Domain;
                }
                else if (profile.Subdomain != "")
                {
                    destAddress += profile.Subdomain;
                }
                else
                {
                    destAddress += profile.Domain;
                }
            }
            info.code = -1;
            _ea.GetEvent<OutgoingCallCreated>().Publish(info);
            
            _sipcontrol.ReferCall(destAddress, callId,attended,alternate);
        }

       
        /// <summary>
        /// Maps the call profile's DTMF mode text onto the engine's numbers: Audio or Inband give
        /// 0, rfc2833 or RFC2833 give 1, SIP INFO or SIPINFO give 2. Any other text, or a call not
        /// in the list, leaves -1, which is passed on unchanged. Matching is exact and case
        /// sensitive, so Rfc2833 gives -1.
        /// </summary>
        public void SendInCallDTMF(int callId,int dtmfch)
        {
            int dtmfMode = -1;

            CallDisplayInfo info = ExtensionMethods.FindItem(_callDisplayList, callId);

            if (info != null)
            {
                // Look up profile by profileId
                var profile = Settings.GetProfile(info.profileId);
                String DtmfModeString = profile.DTMFMode;

                if (DtmfModeString == "Audio" || DtmfModeString=="Inband")
                {
                    dtmfMode = 0;
                }
                else if (DtmfModeString == "rfc2833" || DtmfModeString == "RFC2833")
                {
                    dtmfMode = 1;
                }
                else if (DtmfModeString == "SIP INFO" || DtmfModeString == "SIPINFO")
                {
                    dtmfMode = 2;
                }
            }
            _log.LogInformation("SendInCallDTMF " + dtmfch.ToString());
            _sipcontrol.SendInCallDTMF(callId,dtmfch,dtmfMode);
        }

        public void StopDtmfChar(int callId)
        {
            _log.LogInformation("StopDtmfChar ");
            _sipcontrol.StopDtmfChar(callId);
        }

        public void ProcessDtmfInfoResponse(int callId)
        {
        }

        /// <summary>
        /// Restarts recording into the same file only when a file name exists, recording is still
        /// true and the record button is off, which is the state StopCallRecording leaves behind.
        /// The record timer starts before the engine call and the button is marked active again
        /// afterwards.
        /// </summary>
        public void ResumeCallRecording(int callId)
        {
            CallDisplayInfo info = ExtensionMethods.FindItem(_callDisplayList, callId);
            if (info != null && info.mp3FileName!=null && info.recording==true && info.recordBtnActive==false)
            {
                RecordCallTimerStart(callId);
                _sipcontrol.StartCallRecording(info.mp3FileName, callId);
                String filePath =  info.mp3FileName;                
                info.mp3FileName = filePath;
                info.mp3File = false;
                info.recordBtnActive = true;                
                info.recording = true;
            }
        }
        /// <summary>
        /// Derives a per-call file name, starts native recording into it and marks the call as
        /// recording with the button active. Incoming calls with a call-id tag use its first ten
        /// characters, then _ and the call id; every other call uses the call id alone. The
        /// called-party text and .wav follow, stars are removed and file-name-invalid characters
        /// plus both slashes become _. Example: outgoing call 7 to *123 gives 7_*123.wav, then
        /// 7_123.wav.
        /// </summary>
        public void StartCallRecording(int callId)
        {
            CallDisplayInfo info = ExtensionMethods.FindItem(_callDisplayList, callId);

            CallCollection callc = ExtensionMethods.FindCollection(CallDisplayList, callId);

            if (info != null)
            {
                DateTime CurrentSystemDate = DateTime.Now;
                String CurrentSystemTime = DateTime.Now.ToString("h:mm:ss tt");


                String filePath;
                if (info.callDirection == CallType.INCOMING)
                {
                    if (info.callIdTag != null && info.callIdTag!="")
                        filePath = info.callIdTag.Substring(0, 10) + "_" + callId.ToString();
                    else
                        filePath = callId.ToString();
                }
                else
                    filePath = callId.ToString();

                filePath += "_";

                filePath += info.calledPartyString;

                filePath += ".wav";

                filePath = filePath.Replace("*","");

                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                {
                    filePath = filePath.Replace(invalidChar, '_');
                }
                filePath = filePath.Replace('/', '_').Replace('\\', '_');

                String accountName = _appConfig.AccountName();
                String docuemntsFolder = EnvironmentUtils.GetFolderPath(true);
                String fullPath=null;

                // On Windows the file goes into a per-account folder under the documents folder;
                // other platforms write straight into the folder returned by EnvironmentUtils.
                if (OperatingSystem.IsWindows())
                    fullPath = $@"{docuemntsFolder}\{accountName}\{filePath}";
                else
                    fullPath = $@"{docuemntsFolder}/{filePath}";

                _sipcontrol.StartCallRecording(fullPath, callId);
                info.mp3FileName = fullPath;
                // mp3File stays false until CloseRecordAudio converts the capture;
                // PersistCallLogEntry attaches a duration and a recorded call type only when it is
                // true.
                info.mp3File = false;

                info.recordBtnActive = true;
                info.recording = true;
            }
        }

        /// <summary>
        /// Finishes recording for good: clears recording, sets mp3File, ends the native recording
        /// and converts the raw capture. The raw name is the wav name with its last three
        /// characters replaced by out, so x/7_123.wav gives x/7_123.out; the converter receives
        /// that name and the wav name by reference, and the raw file is deleted afterwards. Any
        /// failure is swallowed.
        /// </summary>
        public void CloseRecordAudio(int callId)
        {
            CallDisplayInfo info = ExtensionMethods.FindItem(_callDisplayList, callId);

            if (info != null)
            {
                info.recording = false;
                if (info.mp3FileName!=null && info.mp3FileName!="")
                {
                    try
                    {
                        info.mp3File = true;

                        EndCallRecording(callId);

                        string strippedFileName = info.mp3FileName.Substring(0, (info.mp3FileName.Length - ("wav").Length));
                        strippedFileName += "out";
                        _audiodetector.ConvertPCMToWav(strippedFileName, ref info.mp3FileName);
                        File.Delete(strippedFileName);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Pauses rather than closes: only while the button is active, it stops the per-call record
        /// timer, stops the collection's record timer only when that collection holds exactly one
        /// call, tells the engine to stop and turns the button off. recording stays true, which
        /// lets ResumeCallRecording pick up again; endcall is passed to the engine unchanged.
        /// </summary>
        public void StopCallRecording(int callId,bool endcall)
        {
            CallDisplayInfo info = ExtensionMethods.FindItem(_callDisplayList, callId);
            CallCollection cc = ExtensionMethods.FindCollection(CallDisplayList, callId);

            if (info!=null)
            {
                if (info.recordBtnActive == true)
                {
                    if (cc.CallList.Count == 1)
                        CallCollectionRecordTimerStop(cc);
                    
                    RecordCallTimerStop(callId);
                    _sipcontrol.StopRecording(callId, endcall);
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
            _sipcontrol.RefreshCall(callId);
        }

        public void TerminateConnections()
        {
            _nativeLogger?.LogInfo("[DEBUG-HANGUP] CallControl.TerminateConnections");
            _sipcontrol.TerminateConnections();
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
        /// <summary>
        /// The engine fills the caller's struct in place through the ref parameter; GetCallStats
        /// below works the same way.
        /// </summary>
        public void CheckRenderRate(int callId, ref InteropVideoStats stats)
        {
            _sipcontrol.CheckRenderRate(callId, ref stats);
        }

        public void GetCallStats(int callId, ref InteropCallStats stats)
        {
            _sipcontrol.GetCallStats(callId, ref stats);
        }

        // In-call video options

        public void SendVideoForCall(bool send, int callId)
        {
            _sipcontrol.SendVideoForCall(send,callId);
        } 

        /// <summary>
        /// Clears the call's video flags and closes its window and view before telling the engine,
        /// then marks the collection's video state off.
        /// </summary>
        public void RemoveVideo(int callId)
        {
            var info = ExtensionMethods.FindItem(CallDisplayList, callId);
            if (info != null)
            {
                info.videoActive = false;
                info.offerVideo = false;
                info.sendingVideo = false;
                CloseVideo(info);
            }
            UpdateVideoState(callId, false);
            _sipcontrol.RemoveVideo(callId);
        }

        /// <summary>
        /// Sets all four video flags, marks the collection as video, asks the engine to add video
        /// and then opens the view through LaunchVideo, which now sees videoActive true.
        /// </summary>
        public void AddVideo(int callId)
        {
            var info = ExtensionMethods.FindItem(CallDisplayList, callId);
            if (info != null)
            {
                info.offerVideo = true;
                info.videoActive = true;
                info.videoEnabled = true;
                info.sendingVideo = true;
            }
            UpdateVideoState(callId, true);
            _sipcontrol.AddVideo(callId);
            if (info != null)
            {
                LaunchVideo(info);
            }
        }

        public void SetEngineBackCamera()
        {
            _sipcontrol.ToggleMobileCamera();
        }

        /// <summary>
        /// Unlike CloseVideo, destroys the desktop window of the call's first id without checking
        /// videoopen. Two events follow on every platform, in this order: one unregisters the video
        /// view model and one ends the call in the UI.
        /// </summary>
        public void CallEndedNotification(CallDisplayInfo info)
        {
            _log.LogInformation("All Calls EndedNotification ");

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS())
            {
                if (info.callId.Any())
                {
                    // Destroy native video window
                    _sipcontrol.DestroyNativeVideoWindow(info.callId.First());
                    info.videoopen = false;
                }
            }

            _ea.GetEvent<VideoEndCallNotification>().Publish(info); //unregister view model
            _ea.GetEvent<EndCallNotification>().Publish(info); // end call
        }

        /// <summary>
        /// Native callback: converts the UTF-8 strings and forwards a CallerIdUpdateEvent only when
        /// profile names a known account, directly or through a push-profile list. Exceptions are
        /// swallowed so nothing propagates back into native code.
        /// </summary>
        public void UpdateCallerId(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int profile, int callId)
        {
            try
            {
                String RemoteAor = Marshal.PtrToStringUTF8(IntPtrRemoteAor);
                String RemoteUser = Marshal.PtrToStringUTF8(IntPtrRemoteUser);
                String DisplayName = Marshal.PtrToStringUTF8(IntPtrDisplayName);

                Profile pm = null;
                foreach (Profile p in Settings.SIPAccounts)
                {
                    bool found = false;
                    if (Settings.PushProfileList.ContainsKey(p.ProfileId))
                    {
                        foreach(int pi in Settings.PushProfileList[p.ProfileId])
                        {
                            if (pi==profile)
                                found = true;
                        }

                    }

                    if (p.ProfileId == profile || found)
                    {
                        pm = p;
                        break;
                    }
                }


                if (pm != null)
                {
                    CallerIdUpdateEvent cue = new CallerIdUpdateEvent(RemoteAor, RemoteUser, DisplayName, profile, callId);

                    _backgroundService.SendCallEvent(cue);
                }
            }
            catch (System.Exception)
            {
            }
        }
        
        /// <summary>
        /// Native callback for a new incoming call, direct or pushed. It drops the call during
        /// shutdown, clears stale background events, resolves the account, filters duplicates,
        /// registers the call through NewCallResource and sends an IncomingCallEvent that opens the
        /// UI. A call for an unknown profile is dropped without a decline. Every exception is
        /// logged and swallowed so none returns to native code.
        /// </summary>
        public void IncomingCallReceived(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int profile, int callId, bool push, IntPtr IntPtrCallIdTag, bool useVideo)
        {
            try
            {
                _nativeLogger.LogInfo($"[Push] CallControl IncomingCallReceived: profile={profile}, callId={callId}, push={push}");

                _log.LogInformation("CallControl ...IncomingCallReceived");

                Console.WriteLine($"IncomingCallReceived: useVideo={useVideo} push={push} callId={callId} profile={profile}");

                // Skip processing if we're shutting down
                bool isShuttingDown = false;
                // The registration control is resolved from the container at call time; any
                // failure in that lookup counts as not shutting down.
                try { isShuttingDown = Prism.Ioc.ContainerLocator.Container?.Resolve<IRegistrationControl>()?.IsShuttingDown == true; } catch { }
                if (isShuttingDown)
                {
                    _nativeLogger.LogInfo($"[Push] IncomingCallReceived: shutdown in progress, ignoring callId={callId}");
                    return;
                }

                // Drop stale background events left in the queue from the
                // prior UI session before handling the new call.
                _backgroundService?.FlushStaleBackgroundEvents();

                String RemoteAor = Marshal.PtrToStringUTF8(IntPtrRemoteAor);
                String RemoteUser = Marshal.PtrToStringUTF8(IntPtrRemoteUser);
                String DisplayName = Marshal.PtrToStringUTF8(IntPtrDisplayName);
                String CallIdTag = Marshal.PtrToStringUTF8(IntPtrCallIdTag);

                Profile? pm = null;
                // Accounts are checked in SIPAccounts order and the first whose own id matches or
                // whose push list contains profile wins. Example: with account 1 listing push
                // profiles 5 and 6, a callback for profile 6 resolves to account 1.
                foreach (Profile p in Settings.SIPAccounts)
                {
                    bool found = false;


                    if (Settings.PushProfileList.ContainsKey(p.ProfileId))
                    {
                        List<int> pl = Settings.PushProfileList[p.ProfileId];

                        if (pl.Count != 0) { 

                            foreach(int pi in pl) {
                                if (pi==profile)
                                {
                                    _nativeLogger.LogInfo("CallControl ...found push profile");
                                    found=true;
                                }
                            }
                        }
                        else
                        {
                            _nativeLogger.LogInfo("CallControl ...no push profiles");
                        }
                    }
                    else
                    {
                        _nativeLogger.LogInfo("CallControl ...PushProfileList missing key " + p.ProfileId.ToString());
                    }


                    if (p.ProfileId == profile || found)
                    {
                        pm = p;
                        break;
                    }
                }


                if (pm != null)
                {
                    _nativeLogger.LogInfo("CallControl ...proifle username" + pm.Username);
                    Console.WriteLine($"IncomingCallReceived: profile={pm.Username} EnableSipVideo={pm.EnableSipVideo} videoActive={useVideo}");

                    // Multi-registration: a direct SIP INVITE can arrive alongside the push.
                    // If a direct call record already exists for this profile,
                    // decline the push fork immediately and drop it — the direct call will ring.
                    if (push && pm.PushRegistrationMode == "MultipleRegistrations")
                    {
                        lock (_incomingCallLock)
                        {
                            foreach (CallCollection ccDup in CallDisplayList)
                            {
                                var existingDupCall = ccDup.CallList?.FirstOrDefault();
                                // Only a non-push record for the same account whose first call is
                                // in OTHERPROGRESS, INCOMINGCALL or ESTABLISHED triggers the
                                // decline, and the push fork is declined to the engine before
                                // anything about it is recorded.
                                if (existingDupCall != null && existingDupCall.pushOrigProfId == pm.ProfileId && !existingDupCall.pushCall)
                                {
                                    // A direct (non-push) call is already in the list for this profile.
                                    var dupState = existingDupCall.state;
                                    if (dupState == CallDisplayState.OTHERPROGRESS ||
                                        dupState == CallDisplayState.INCOMINGCALL ||
                                        dupState == CallDisplayState.ESTABLISHED)
                                    {
                                        _nativeLogger.LogInfo($"[Push] IncomingCallReceived: multi-reg — direct leg already present, declining push fork callId={callId} from {RemoteUser}");
                                        _sipcontrol.DeclineCall(callId);
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    String accountUsername = pm.Username;
                    String accountName = pm.AccountName;

                    // The duplicate check and NewCallResource run under a single hold of the lock,
                    // so two forks arriving on different native threads cannot both pass the check
                    // before either is listed.
                    lock (_incomingCallLock)
                    {
                        // Dedup: if an active call is already in CallDisplayList for
                        // this profile within the last 3 seconds, treat the new one as a retry
                        // fork of the same INVITE and ignore it.
                        foreach (CallCollection ccDup in CallDisplayList)
                        {
                            var existing = ccDup.CallList?.FirstOrDefault();
                            if (existing != null && existing.pushOrigProfId == pm.ProfileId)
                            {
                                var s = existing.state;
                                if (s == CallDisplayState.INCOMINGCALL || s == CallDisplayState.OTHERPROGRESS || s == CallDisplayState.ESTABLISHED)
                                {
                            // Example: a second fork arriving 2 seconds after a listed call for
                            // the same account started is ignored without a decline; at 3 seconds
                            // or later it is registered as a new call. Push and non-push records
                            // are both compared here.
                            if ((DateTime.Now - existing.startDate).TotalSeconds < 3)
                            {
                                _nativeLogger.LogInfo($"[Push] Duplicate INVITE fork — ignoring callId={callId} remoteUser={RemoteUser} (existing callId={existing.callId.FirstOrDefault()} existingRemote={existing.dialledNumber} existingPush={existing.pushCall} push={push})");
                                return;
                            }
                                }
                            }
                        }

                    CallDisplayInfo info = new CallDisplayInfo();
                    info.profileId = profile;
                    info.accountName = accountName;
                    info.pushCall = push;
                    _nativeLogger.LogInfo("CallControl ... fillling info");

                    info.videoActive = useVideo;

                    info.callDirection = CallType.INCOMING;

                    // An empty or missing display name falls back to the remote user for the text
                    // shown in the UI and the call log.
                    if (DisplayName!=null && DisplayName!="")
                        info.calledPartyString = DisplayName;
                    else
                        info.calledPartyString = RemoteUser;

                    info.callId.Add(callId);


                    info.dialledNumber = RemoteUser ?? string.Empty;

                    info.pushOrigProfId = pm.ProfileId;

                    info.callIdTag = CallIdTag;
                    info.startDate = DateTime.Now;

                    info.state = DisplayState.INCOMINGCALL;

                    _nativeLogger.LogInfo("CallControl ... calling NewCallResource");

                    // The current call mode's collection, if any, is passed as the refer partner,
                    // linking the new call to it in both directions.
                    NewCallResource(callId, info,_callmode?.Call,_nativeLogger);
                    } // lock

                    // Sent after the lock is released; a failure here is logged, and the call
                    // stays registered in the list and the state machine table.
                    try {
                        _nativeLogger.LogInfo("CallControl ...IncomingCallEvent");

                        IncomingCallEvent ice = new IncomingCallEvent(RemoteAor, DisplayName,accountName, callId, accountUsername, profile, RemoteUser,useVideo); // opens UI

                        _backgroundService.SendCallEvent(ice);
                    }
                    catch (Exception ex)
                    {
                        _nativeLogger.LogInfo("CallControl ...Exception" + ex.Message);
                    }
                }
            }
            catch (Exception e)
            {
                _nativeLogger.LogInfo("CallControl ...Exception" + e.Message);
            }
        }

        /// <summary>
        /// Clears pending push calls first in every case. The rest runs only with no calls listed
        /// and an incoming-calls mode other than RunInBackground: offline presence is published,
        /// every account gets an unregister event, every account not in MultipleRegistrations mode
        /// gets a push registration event, and a BackgroundEvent follows. The SIP stack itself is
        /// left running.
        /// </summary>
        public void MoveToPush()
        {
            _log.LogInformation($"[Lifecycle] MoveToPush called: _inBackground={_inBackground}, CallDisplayList.Count={CallDisplayList.Count}");

            String pushmode = _settings.UserPreferences.FirstOrDefault().incomingCallsMode;

            _log.LogInformation("[Lifecycle] MoveToPush: pushmode=" + pushmode);

            // Clear pending push calls BEFORE any early returns
            _registrationControl.ClearPushCallsList();

            // Only switch to push if not in background mode and no active calls
            if (CallDisplayList.Count == 0 && pushmode != "RunInBackground")
            {
                _log.LogInformation("[Lifecycle] MoveToPush: Unregistering SIP and switching to push mode");


                try
                {
                    _registrationControl.PublishPresence("closed", "offline", "Offline");
                    System.Console.WriteLine("[MoveToPush] Published offline presence directly");
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("[MoveToPush] Failed to publish offline presence: " + ex.Message);
                }

                // First unregister all accounts
                foreach (Profile p in Settings.SIPAccounts)
                {
                    BackgroundUnregisterEvent bre = new BackgroundUnregisterEvent(p.ProfileId);
                    _backgroundService.SendRegistrationEvent(bre);
                }

                // Then register each profile for push
                _nativeLogger.LogInfo($"[Push] MoveToPush: SIPAccounts.Count={Settings.SIPAccounts.Count}");
                foreach (Profile p in Settings.SIPAccounts)
                {
                    // MultipleRegistrations profiles keep their permanent registration alive,
                    // so no push registration is needed.
                    if (p.PushRegistrationMode == "MultipleRegistrations")
                    {
                        _nativeLogger.LogInfo($"[Push] MoveToPush: profile={p.Username} MultipleRegistrations — push is permanent, skipping");
                        continue;
                    }
                    _nativeLogger.LogInfo($"[Push] MoveToPush: profile={p.Username}, PushRegistrationMode={p.PushRegistrationMode}");
                PushProfileRegisterEvent pre = new PushProfileRegisterEvent(p);
                _backgroundService.SendConnectionEvent(pre);
                }
                BackgroundEvent be = new BackgroundEvent();

                _backgroundService.SendConnectionEvent(be);

                _log.LogInformation("[Lifecycle] MoveToPush: PJSIP stack left running (unregistered only)");
            }
        }


        public void SetInBackground(bool background)
        {
            _log.LogInformation($"[Lifecycle] SetInBackground: {_inBackground} -> {background}");

            _inBackground = background;
        }

        public bool GetInBackground() { return _inBackground; }

        /// <summary>
        /// Publishes IncomingCallCreated, then plays the ringtone when incoming-call sounds are on,
        /// and also the call-waiting sound when more than one collection is listed and that
        /// preference is on. PlayRingtone below applies the same sound rules without publishing.
        /// </summary>
        public void HandleIncomingCall(CallDisplayInfo info)
        {
            var preferences = _settings.UserPreferences.FirstOrDefault();

            var ev = _ea.GetEvent<IncomingCallCreated>();
            _nativeLogger?.LogInfo($"[EA-PROBE] HandleIncomingCall publishing IncomingCallCreated: eaHash={_ea.GetHashCode()} evtHash={ev.GetHashCode()} thread={System.Threading.Thread.CurrentThread.ManagedThreadId} callId={info?.callId?.FirstOrDefault()}");
            ev.Publish(info);
            _nativeLogger?.LogInfo($"[EA-PROBE] HandleIncomingCall publish returned");

            if (preferences.IncomingCallSounds == true)
            {
                _audioService.PlayRingtone();
            }

            if (_callDisplayList.Count > 1 && preferences.CallWaitingSounds == true)
            {
                _audioService.PlayCallWaitingSound();
            }                        
        }

        public void PlayRingtone()
        {
            var preferences = _settings.UserPreferences.FirstOrDefault();

            if (preferences.IncomingCallSounds == true)
            {
                _audioService.PlayRingtone();
            }

            if (_callDisplayList.Count > 1 && preferences.CallWaitingSounds == true)
            {
                _audioService.PlayCallWaitingSound();
            }          
        }

        /// <summary>
        /// Empties the whole push list of every account that contains profile, not only the
        /// matching entry. Example: account 1 listing 5 and 6, cleared for 6, ends with an empty
        /// list.
        /// </summary>
        public void ClearPushProfiles(int profile)
        {
            foreach (Profile p in Settings.SIPAccounts)
            {
                bool found = false;

                if (Settings.PushProfileList.ContainsKey(p.ProfileId))
                {
                        foreach(int pi in Settings.PushProfileList[p.ProfileId])
                    {
                        if (pi==profile)
                        {
                            found=true;
                        }
                    }
                        if (found)
                        {
                            Settings.PushProfileList[p.ProfileId].Clear();
                        }
                    
                }
            }
        }

        public void SyncBlockedRegPushAccounts(int profileId)
        {
            try
            {
                // The registration control sends the RegInitEvent only after the push unregister
                // has finished; this will re-register with only blocked reg push as push account
                _registrationControl.SyncBlockedRegPushAccounts(profileId);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Unlike the other callbacks, nothing here is wrapped in a try. A refer for an unmatched
        /// profile is dropped.
        /// </summary>
        public void ReferReceived(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int callId, int profile, int origCallId)
        {
            String RemoteAor = Marshal.PtrToStringUTF8(IntPtrRemoteAor);
            String RemoteUser = Marshal.PtrToStringUTF8(IntPtrRemoteUser);
            String DisplayName = Marshal.PtrToStringUTF8(IntPtrDisplayName);

            Profile pm = null;
            foreach (Profile p in Settings.SIPAccounts)
            {
                bool found = false;

                if (Settings.PushProfileList.ContainsKey(p.ProfileId))
                {
                        foreach(int pi in Settings.PushProfileList[p.ProfileId])
                    {
                        if (pi==profile)
                        {
                            found=true;
                        }
                    }

                }

                if (p.ProfileId == profile || found)
                {
                    pm = p;
                    break;
                }
            }

            if (pm == null)
                return;

            // The refer leg gets its own display info with code -1 and is registered through
            // NewCallResource, linked to the current call mode's collection, before ReferEvent
            // reaches the background service.
            CallDisplayInfo info = new CallDisplayInfo();
            info.profileId = profile;
            info.accountName = pm.AccountName;
            info.code = -1;            
            info.callId.Add(callId);
            info.pushOrigProfId = pm.ProfileId;

            info.startDate = DateTime.Now;
            NewCallResource(callId, info,_callmode?.Call,_nativeLogger);

            ReferEvent re = new ReferEvent(RemoteAor, RemoteUser, DisplayName, callId, profile, origCallId);

            _backgroundService.SendCallEvent(re);
        }

        /// <summary>
        /// Both codec observers only convert the native string and hand off; the display update
        /// itself is posted to the UI thread by UpdateCodecDisplay.
        /// </summary>
        public void CodecsRecvObserver(IntPtr IntPtrCodec, int callId, int rate)
        {
            String Codec = Marshal.PtrToStringUTF8(IntPtrCodec);
            UpdateCodecDisplay(callId, Codec, rate, true);
        }

        public void CodecsSendObserver(IntPtr IntPtrCodec, int callId, int rate)
        {
            String Codec = Marshal.PtrToStringUTF8(IntPtrCodec);
            UpdateCodecDisplay(callId, Codec, rate, false);
        }

        /// <summary>
        /// Writes the normalized codec and rate into the receive or send fields of the call's info
        /// on the UI thread; a report for a call already gone from the list is dropped.
        /// </summary>
        private void UpdateCodecDisplay(int callId, string codec, int rate, bool receive)
        {
           
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                var info = CallDisplayList.FindItem(callId);
                if (info == null)
                {
                    return;
                }

                string normalizedCodec = NormalizeCodecName(codec);
                if (receive)
                {
                    info.codecDisplayrecv = normalizedCodec;
                    info.recvrate = rate;
                }
                else
                {
                    info.codecDisplaysend = normalizedCodec;
                    info.sendrate = rate;
                }
            });
        }

        /// <summary>
        /// Reduces an engine codec string to a display name: blank or null gives UNKNOWN, text from
        /// the first slash on is dropped unless the slash comes first, and known names match
        /// case-insensitively. Example: pcmu/8000 becomes PCMU and then G711U; opus/48000/2 becomes
        /// Opus. Unknown names keep their original case, so speex/16000 shows as speex.
        /// </summary>
        private static string NormalizeCodecName(string codec)
        {
            if (string.IsNullOrWhiteSpace(codec))
            {
                return "UNKNOWN";
            }

            string normalized = codec.Trim();
            int slashIndex = normalized.IndexOf('/');
            if (slashIndex > 0)
            {
                normalized = normalized.Substring(0, slashIndex);
            }

            return normalized.ToUpperInvariant() switch
            {
                "PCMU" or "G711U" or "G.711U" => "G711U",
                "PCMA" or "G711A" or "G.711A" => "G711A",
                "G722" or "G.722" => "G722",
                "ILBC" => "iLBC",
                "GSM" => "GSM",
                "G729" or "G.729" => "G729",
                "OPUS" => "Opus",
                _ => normalized
            };
        }

        /// <summary>
        /// Sets the video flag on the call's whole collection; the collection must be listed.
        /// </summary>
        public void UpdateVideoState(int callId, bool videostate)
        {
            ExtensionMethods.FindCollection(CallDisplayList,callId).VideoState = videostate;      
        }

        /// <summary>
        /// Native callback for call state changes. With the call's collection found, it filters the
        /// native video flags, closes video that vanished mid-call, copies selected states onto the
        /// collection and always forwards a CallStateChange to the background service. Without a
        /// collection only ending states act: the native window for that id is destroyed and a
        /// CallStateChange with video off is still sent.
        /// </summary>
        public void CallStateChanged(int s, bool videoactive, bool sendingVideo, int callId, int statusCode)
        {
            CallDisplayState state = this.ConvertNativeToDisplayState(s);

            CallCollection callc = ExtensionMethods.FindCollection(CallDisplayList, callId);

            if (callc != null) { 

                CallDisplayInfo info = ExtensionMethods.FindItem(CallDisplayList, callId);

                Console.WriteLine($"CallStateChanged: state={state} videoactive={videoactive} sendingVideo={sendingVideo} callId={callId} offerVideo={info?.offerVideo} direction={info?.callDirection}");

                // If we didn't offer video, ignore any video activation from native
                if (videoactive && info != null && !info.offerVideo)
                {
                    Console.WriteLine($"CallStateChanged: OVERRIDING videoactive to false (offerVideo=false)");
                    videoactive = false;
                    sendingVideo = false;
                }

                // Detect video stream removal mid-call.
                // Tear down the local video window so it doesn't keep showing a stale remote image.
                if (info != null && info.videoActive && !videoactive && state == CallDisplayState.ESTABLISHED)
                {
                    Console.WriteLine($"CallStateChanged: video removed mid-call, closing video for callId={callId}");
                    info.videoActive = false;
                    info.offerVideo = false;
                    CloseVideo(info);
                }

                // Only these states are mirrored onto the collection; progress states such as
                // CALLING or OTHERPROGRESS leave its state and video flag untouched and travel
                // only in the event.
                if (state == CallDisplayState.INCOMINGCALL || state == CallDisplayState.ESTABLISHED ||
                    state == CallDisplayState.REMOTEHOLD || state == CallDisplayState.LOCALHOLD ||
                    state == CallDisplayState.INACTIVE || state == CallDisplayState.CALL_ENDING ||
                    state == CallDisplayState.CALL_ENDED)
                {
                    if (state == CallDisplayState.INCOMINGCALL && callc.State == CallDisplayState.ESTABLISHED)
                    {
                        // Native may report INCOMING after the call was already accepted and
                        // ESTABLISHED; writing INCOMING back would undo the established state.
                        _log.LogInformation($"InformObserverOfStatus: ignoring INCOMINGCALL for callId {callId} — cc already ESTABLISHED");
                    }
                    else
                    {
                        callc.State = state;
                        callc.VideoState = videoactive;
                    }
                }

                _log.LogInformation("CallStateChanged " + state.ToString() + " for callId " + callId.ToString());

                CallStateChange csc = new CallStateChange(state, callId, statusCode,"",videoactive,sendingVideo);

                _backgroundService.SendCallEvent(csc);
            
            }else {


                var callState = state;

                Console.WriteLine($"CallStateChanged: cc is null for callId={callId} state={callState}, forcing cleanup");

                // Safety net: if native fires DISCONNECTING/DISCONNECTED but cc was already
                // removed from CallDisplayList, close the video window here directly.
                if (callState == CallDisplayState.CALL_ENDED ||
                    callState == CallDisplayState.CALL_ENDING)
                {
                    _sipcontrol.DestroyNativeVideoWindow(callId);

                    CallStateChange csc = new CallStateChange(callState, callId, statusCode, "", false, false);
                    _backgroundService.SendCallEvent(csc);
                }
            }
         


        }

        /// <summary>
        /// When native reports that ringing is not local, the local ringback started by
        /// StartLocalRinging is stopped before the alert goes to the background service. Every
        /// exception is swallowed.
        /// </summary>
        public void CallStateChangedAlert(IntPtr IntPtrCalled, IntPtr IntPtrDisp, int s, int callId, int statusCode, bool localring)
        {
            try
            {

                String Called = Marshal.PtrToStringUTF8(IntPtrCalled);
                String Disp = Marshal.PtrToStringUTF8(IntPtrDisp);

                CallDisplayState state = this.ConvertNativeToDisplayState(s);
                _log.LogInformation("CallStateChangedAlert " + state.ToString() + "for callId " + callId.ToString());

                if (!localring)
                {
                    StopLocalRinging();
                }

                CallStateChangeAlert csca = new CallStateChangeAlert(state, callId, statusCode,"",Called,Disp, localring);

                _backgroundService.SendCallEvent(csca);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Records a forked leg by appending its id to the existing call's id list; code that reads
        /// callId.First() still sees the original id. A fork for an unlisted call is ignored.
        /// </summary>
        public void ForkedCallReceived(int existingCall, int relatedCall)
        {
            CallDisplayInfo info = ExtensionMethods.FindItem(CallDisplayList, existingCall);

            if (info != null)
                info.callId.Add(relatedCall);
        }

        //
        // Local video renderer callbacks
        //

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
        /// Example: native 5 gives display state 5, 17 gives 17, 19 gives 20, and -1 or 21 and
        /// above give CALL_ENDED. No native value produces display state 18.
        /// </summary>
        public DisplayState ConvertNativeToDisplayState(int s)
        {
            DisplayState state;

            // Native states 0..17 map one to one onto display states;
            // native states 18..20 map onto the display state one above.
            switch (s)
            {
                case 18:
                case 19:
                case 20:
                    state = (DisplayState)(s + 1); break;

                default:
                    if (s >= 0 && s <= 17)
                        state = (DisplayState)s;
                    else
                        state = DisplayState.CALL_ENDED;
                    break;

            }

            return state;
        }

        /// <summary>
        /// Persists the call, then publishes CallLogNotification; a persistence failure is logged
        /// and the notification is still published, even for a null info.
        /// </summary>
        public void AddToCallLog(CallDisplayInfo info, int callId)
        {
            _nativeLogger?.LogInfo($"[CALLLOG] AddToCallLog ENTER callId={callId} direction={info?.callDirection} dialled='{info?.dialledNumber}' remote='{info?.remoteUser}' established={info?.establishedState}");

            try { if (info != null) PersistCallLogEntry(info);}
                catch (System.Exception ex) {
            _nativeLogger?.LogInfo($"[CALLLOG] AddToCallLog persist EXCEPTION: {ex.GetType().Name}: {ex.Message}");
                    Microsoft.Extensions.Logging.LoggerExtensions.LogDebug(this._log, ex.StackTrace); }
            _ea.GetEvent<CallLogNotification>().Publish(info);  // to MainWindowViewModel CallLogNotification

        }

        /// <summary>
        /// Turns a finished call into a CallDetail and files it under a CallSummary, also writing
        /// back into info: its end date and, for profiles with stripDomain, the dialled number
        /// without its domain. An @ after the first character yields a SIP user part that replaces
        /// the stored number and, without called-party text, the name. Example: dialled 1001@host
        /// with no called-party text gives name and number 1001.
        /// </summary>
        private void PersistCallLogEntry(CallDisplayInfo info)
        {
                CallDetail? callRecord = new CallDetail();

              
                string sipUsername = "";
                int atPosition = info.dialledNumber?.IndexOf("@") ?? -1;
                if (atPosition > 0)
                    sipUsername = info.dialledNumber.Substring(0, atPosition);

                // Where stripDomain is set, store the number without its domain
                Profile? profile = _settings.GetProfile(info.profileId);
                if (profile != null && profile.stripDomain && sipUsername != "")
                {
                    info.dialledNumber = sipUsername;
                }

                if (!string.IsNullOrEmpty(info.calledPartyString))
                {
                    callRecord.name = info.calledPartyString;
                }
                else
                {
                    callRecord.name = info.dialledNumber;
                    if (sipUsername != "")
                    {
                        callRecord.name = sipUsername;
                    }
                }
                // Outgoing calls take the dialled number and every other direction the remote
                // user, before the SIP user part, when present, overrides either.
                if (info.callDirection == CallType.OUTGOING)
                {
                    callRecord.number = info.dialledNumber;
                }
                else if(info.callDirection == CallType.INCOMING)
                {
                    callRecord.number = info.remoteUser;
                }
                else
                {
                  callRecord.number = info.remoteUser;
                }

                if (sipUsername!="")
                {
                    callRecord.number = sipUsername;
                }

                callRecord.phonetype = info.phonelabel;
                callRecord.sipAccount = info.accountName;

                info.endDate = DateTime.Now;

                callRecord.endDate = info.endDate;                
                callRecord.endCallState = info.endCallState;                
                callRecord.callType = info.callDirection;                
                callRecord.startdate = info.startDate;
                callRecord.ContactIdentifier = info.contactId;
                callRecord.profileId = info.profileId;
                callRecord.remoteUser = info.remoteUser;
                callRecord.sipAddress = info.sipAddress;
                callRecord.callId = info.callId.First();
                callRecord.recordFile = info.mp3File;
                callRecord.recordFileName = info.mp3FileName;
                callRecord.Position = 0d;
                callRecord.forwarded = info.forwarded;
                callRecord.forwardNumber = info.forwardNumber;

                // Second-call types are folded into plain IN or OUT here. A recorded call is then
                // retagged with the REC variants.
                if (callRecord.callType == CallType.SECOND_INCOMING)
                    callRecord.callType = CallType.INCOMING;
                if (callRecord.callType == CallType.SECOND_OUTGOING)
                    callRecord.callType = CallType.OUTGOING;


                // Example: a recorded SECOND_OUTGOING call is first folded to OUTGOING, then
                // stored as SECOND_OUTGOING_RECORD with a duration read from its wav file and
                // maxVal equal to that duration's whole seconds.
                if (callRecord.recordFile && !String.IsNullOrEmpty(callRecord.recordFileName))
                {
                    callRecord.Duration = _audiodetector.GetWavDuration(callRecord.recordFileName);
                    callRecord.maxVal = (int)callRecord.Duration.TotalSeconds;

                    if (callRecord.callType == CallType.INCOMING)
                        callRecord.callType = CallType.SECOND_INCOMING_RECORD;
                    if (callRecord.callType == CallType.OUTGOING)
                        callRecord.callType = CallType.SECOND_OUTGOING_RECORD;
                }

                // The direction tested here is the one on info; calls that reached ESTABLISHED had
                // MISSED turned into INCOMING by DetermineCallState, so they do not count as
                // missed.
                if (info.callDirection == CallType.MISSED)
                {
                    UpdateMissedCallCount();
                    MissedCallInfo mci = new MissedCallInfo();

                    mci.numcalls = MissedCallCount();
                    mci.remoteuser = info.remoteUser;
                    _ea.GetEvent<MissedCallNotification>().Publish(mci);
                }

                // Summaries are walked newest first; the first whose first detail has the same
                // number takes the record at the top of its list, gets its date, name, type,
                // number and contact refreshed and is saved, and no other summary is touched. With
                // no match, or no summaries at all, a new summary is created, named Unknown when
                // the record has no name.
                bool matchedExisting = false;
                var callSummaries = _settings.CallSummaries;
                if (callSummaries != null)
                {
                    System.Collections.ObjectModel.ObservableCollection<CallSummary> cs = callSummaries;

                    var sortedCS = new SortableObservableCollection<CallSummary>(cs);


                    //sort
                    sortedCS.Sort<DateTime>(x => x.Date, ListSortDirection.Descending);
                    foreach (CallSummary csg in sortedCS)
                    {
                        var cds = csg.CallDetailList.FirstOrDefault();
                        if (cds?.number != null && cds.number.Equals(callRecord.number))
                        {
                            var list = csg.CallDetailList as ObservableCollection<CallDetail>;
                            if (list != null)
                            {
                                callRecord.CallSummaryId = csg.Id;
                                list.Insert(0, callRecord);
                            }

                            csg.Date = callRecord.startdate;
                            csg.Name = callRecord.name;
                            csg.Type = callRecord.callType;
                            csg.Number = callRecord.number;
                            csg.ContactIdentifier = callRecord.ContactIdentifier;

                            _settings.UpdateCallSummary(csg);
                            csg.NotifyLatestChanged();
                            matchedExisting = true;
                            break;
                        }

                    }
                }

                if (!matchedExisting)
                {
                    var csNew = new CallSummary();
                    if (string.IsNullOrEmpty(callRecord.name))
                    {
                        csNew.Name = _stringResource.GetString("Unknown");
                    }
                    else
                    {
                        csNew.Name = callRecord.name;
                    }

                    csNew.Number = callRecord.number;
                    csNew.Date = callRecord.startdate;
                    csNew.Type = callRecord.callType;
                    csNew.ContactIdentifier = callRecord.ContactIdentifier;

                    var csNewList = csNew.CallDetailList as ObservableCollection<CallDetail>;
                    if (csNewList != null)
                    {
                        csNewList.Insert(0, callRecord);
                    }

                    _settings.UpdateCallSummary(csNew);
                }
            _nativeLogger?.LogInfo($"[CALLLOG] AddToCallLog persisted (matchedExisting={matchedExisting})");
        }

        /// <summary>
        /// Updates the call's state, code and status text, refreshes its derived strings through
        /// DetermineCallState and publishes CallStateNotification. For a call no longer listed,
        /// only DISMISS is published, with a null info; other states are dropped. The two overloads
        /// below follow the same rules, one without a code and one that also sets the video flags.
        /// </summary>
        public void InformObserverOfStatus(DisplayState state, int callId, int code, string text)
        {
            _log.LogInformation("Call State = " + state.ToString() + " callId = " + callId.ToString() + " Code = " + code.ToString());

            CallDisplayInfo info = ExtensionMethods.FindItem(CallDisplayList, callId);

            if (info != null)
            {
                info.state = state;
                info.code = code;
                info.statusText = CodeToText(code);

                DetermineCallState(info);


                CallUpdate cu = new CallUpdate(state, info, callId);

                _ea.GetEvent<CallStateNotification>().Publish(cu);
            }
            else
            {
                if (state == DisplayState.DISMISS) {

                    CallUpdate cu = new CallUpdate(state, info, callId);

                    _ea.GetEvent<CallStateNotification>().Publish(cu);
                }
            }
        }

        public void CheckVideoPermissions()
        {

        }

        public void InformObserverOfStatus(DisplayState state, int callId)
        {

            _log.LogInformation("Call State = " + state.ToString() + " callId = " + callId.ToString());

            CallDisplayInfo info = ExtensionMethods.FindItem(CallDisplayList, callId);

            if (info != null)
            {
                info.state = state;


                DetermineCallState(info);


                CallUpdate cu = new CallUpdate(state, info, callId);

                _ea.GetEvent<CallStateNotification>().Publish(cu);
            }
            else
            {
                if (state == DisplayState.DISMISS) {

                    CallUpdate cu = new CallUpdate(state, info, callId);

                    _ea.GetEvent<CallStateNotification>().Publish(cu);
                }
            }
        }

        /// <summary>
        /// The native video flags are copied as given, without the offerVideo filter that
        /// CallStateChanged applies.
        /// </summary>
        public void InformObserverOfStatus(DisplayState state, int callId, bool videoactive, bool sendingvideo)
        {

            _log.LogInformation("Call State = " + state.ToString() + " callId = " + callId.ToString());

            CallDisplayInfo? info = ExtensionMethods.FindItem(CallDisplayList, callId);

            if (info != null)
            {
                Console.WriteLine($"InformObserverOfStatus: state={state} callId={callId} videoactive={videoactive} sendingvideo={sendingvideo} prev.videoActive={info.videoActive}");
                info.state = state;
                info.videoActive = videoactive;

                info.sendingVideo = sendingvideo;


                DetermineCallState(info);


                CallUpdate cu = new CallUpdate(state, info, callId);

                _ea.GetEvent<CallStateNotification>().Publish(cu);
            }
            else
            {
                if (state == DisplayState.DISMISS) {

                    CallUpdate cu = new CallUpdate(state, info, callId);

                    _ea.GetEvent<CallStateNotification>().Publish(cu);
                }
            }
        }


        /// <summary>
        /// Maps selected SIP final response codes to fixed English text; any other code, success
        /// codes included, gives an empty string. Example: 486 gives 486 Busy.
        /// </summary>
        public static String CodeToText(int code)
        {                     
            String title = "";            
            switch (code)
            {

                case 400: 
                    title = "400 Bad request";
                    break;
                case 401: 
                    title = "401 Unauthorized";
                    break;
                case 403: 
                    title = "403 Forbidden";
                    break;
                case 404: 
                    title = "404 Not found";
                    break;
                case 406: 
                    title = "406 Not Acceptable";
                    break;
                case 405: 
                    title = "405 Method not allowed";
                    break;
                case 407:  
                    title = "407 Proxy auth required";
                    break;              
                case 408: 
                    title = "408 Request Timeout";
                    break;           
                case 410: 
                    title = "410 Gone";
                    break;
                case 423: 
                    title = "423 Interval too brief";
                    break;       
                case 480: 
                    title = "480 Temporarily Unavailable";
                    break;              
                case 482: 
                    title = "482 Loop detected";
                    break;           
                case 483: 
                    title = "483 Too many hops";
                    break;           
                case 486: 
                    title = "486 Busy";
                    break;           
                case 487: 
                    title = "487 Request Terminated";
                    break;           
                case 488: 
                    title = "488 Not acceptable Here";
                    break;           
                case 500: 
                    title = "500 Internal Error";
                    break;           
                case 503: 
                    title = "503 Server failure";
                    break;            
                case 600: 
                    title = "600 Busy everywhere";
                    break;          
                case 603: 
                    title = "600 Decline";
                    break;                
            }

            return title;
        }

        /// <summary>
        /// Sets the localized state text for states that have one and leaves it unchanged for the
        /// rest. ESTABLISHED also marks the call established and sets its end-call text: a MISSED
        /// direction is first turned into INCOMING, so incoming calls read accepted, outgoing calls
        /// answered, and any other direction reads Missed.
        /// </summary>
        public void DetermineCallState(CallDisplayInfo info)
        {
            switch (info.state)
            {                

                case DisplayState.OTHERPROGRESS:
                case DisplayState.CALLING:  
                    info.stateString = _stringResource.GetString("Calling");
                    break;
                case DisplayState.ESTABLISHED:
                    info.stateString = _stringResource.GetString("Established");
                    info.establishedState = true;

                    if (info.callDirection == CallType.MISSED)
                        info.callDirection = CallType.INCOMING;

                    if (info.callDirection == CallType.INCOMING)
                    {
                        info.endCallState = _stringResource.GetString("accepted");                       
                    }
                    else if (info.callDirection == CallType.OUTGOING)
                    {
                        info.endCallState = _stringResource.GetString("answered");                        
                    }
                    else
                    {
                        info.endCallState = _stringResource.GetString("Missed");
                    }

                    break;
                case DisplayState.LOCALHOLD:
                    info.stateString = _stringResource.GetString("LocalHold");
                    break;
                case DisplayState.REMOTEHOLD:
                    info.stateString = _stringResource.GetString("RemoteHold");
                    break;
                case DisplayState.INACTIVE:
                    info.stateString = _stringResource.GetString("Inactive");
                    break;             
                
                case DisplayState.CALL_ENDED:
                    info.stateString = _stringResource.GetString("EndCall");
                    break;
            }
        }
    }
}
