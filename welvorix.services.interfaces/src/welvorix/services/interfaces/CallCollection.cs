/*
 * Acts as the bindable model for one group of calls that the UI shows as a single call: a CallList
 * of CallDisplayInfo entries, which may hold one call or a merged conference, sits alongside other
 * groups in the shared ICallControl.CallDisplayList. Commands built in SetupCommands turn button
 * presses into call events sent through IBackgroundService.SendCallEvent, or into event-aggregator
 * publications that drive navigation and call-mode screens. Most commands act on the first entry
 * of CallList and on the first callId of that entry, so they expect the group to hold at least one
 * call. Split, merge and single-call end change group membership inside Avalonia UI-thread
 * callbacks. Each constructor stores its dependencies before calling SetupCommands, because
 * SetupCommands reads _stringResource.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using Prism.Navigation;
using Avalonia.Threading;
using welvorix.core;
using static welvorix.core.Events;
using DTMFDigit = welvorix.core.Events.DTMFDigit;


namespace welvorix.services.interfaces
{
    public class CallCollection : System.ComponentModel.INotifyPropertyChanged
    {
        private IBackgroundService _backgroundService;
        private IAudioService _audioService;
        private ICallControl _callControl;
        private IMakeCall _makeCall;
        private IEventAggregator _ea;
        private IRegionManager _regionManager;
        private IStringResource _stringResource;
        public CallBaseTimer incallTimer;
        public CallBaseTimer recordTimer;
        public int count;
        public int seconds;
        public int minutes;
        public int hours;
        private bool _videosendstate;
        private bool _videostate;
        private bool _mutestate;
        private bool _holdstate;
        private bool _recordstate;
        private bool _dtmfstate;
        private bool _attnTransferMode;
        private bool _transferMode;
        private bool _forwardMode;
        /// <summary>
        /// Time of the last EndCall press, used to spot a second press. It starts at
        /// DateTime.MinValue, so the first press is never taken as a second one.
        /// </summary>
        DateTime _lastEndCallRequestTime = DateTime.MinValue;
        private ObservableCollection<MultiIncallOption> _multiIncallOptions = new ObservableCollection<MultiIncallOption>();
        private string _addRemoveVideoText = string.Empty;
        private string _recordingText = string.Empty;
        /// <summary>
        /// The backing fields are public here, so writing _accountName or _calledPartyString
        /// directly skips the PropertyChanged notification that the matching properties raise.
        /// </summary>
        public string _accountName = string.Empty;
        public string _calledPartyString = string.Empty;
        private string _inCallTimeString = string.Empty;
        private string _recordTimeString = "00:00";

        public CallCollection (IBackgroundService backgroundService, ICallControl callControl, IMakeCall makeCall, IAudioService audioService,IEventAggregator ea, IStringResource stringResource)
        {
            _stringResource = stringResource;
            _backgroundService = backgroundService;
            _callControl = callControl;
            _makeCall = makeCall;
            _ea = ea;
            _audioService = audioService;
            // Random.Next(999999999) returns a value from 0 to 999999998. Each constructor draws
            // from a newly created Random, and nothing here checks the value against other groups.
            GroupId = new Random().Next(999999999);
            CallList = new ObservableCollection<CallDisplayInfo>();
            SetupCommands();
        }


        /// <summary>
        /// Builds a group around one existing call. SplitCall uses this constructor to move a call
        /// out of a conference into its own group.
        /// </summary>
        public CallCollection(IBackgroundService backgroundService, ICallControl callControl, IMakeCall makeCall, IAudioService audioService,IEventAggregator ea, IStringResource stringResource, CallDisplayInfo info)
        {
            _stringResource = stringResource;
            _backgroundService = backgroundService;
            _callControl = callControl;
            _makeCall = makeCall;
            _ea = ea;
            _audioService = audioService;
            GroupId = new Random().Next(999999999);
            CallList = new ObservableCollection<CallDisplayInfo>();
            CallList.Add(info);
            SetupCommands();

        }
 
        /// <summary>
        /// In this overload the IEventAggregator parameter comes before IAudioService, which is the
        /// reverse of the other two constructors, so callers must match this order.
        /// </summary>
        public CallCollection(IBackgroundService backgroundService,ICallControl callControl, IMakeCall makeCall, IEventAggregator ea, IAudioService audioService,IStringResource stringResource, ObservableCollection<CallDisplayInfo> calllist)
        {
            _stringResource = stringResource;
            _backgroundService = backgroundService; 
            _callControl = callControl;
            _makeCall = makeCall;
            _ea = ea;
            _audioService = audioService;
            GroupId = new Random().Next(999999999);
            // Stores the caller's collection itself rather than a copy, so later adds and removes
            // on either side are seen by both.
            CallList = calllist;
            SetupCommands();
        }

        public int GroupId { get; set; }
        /// <summary>
        /// Holds the other call group taken part in an attended transfer. The attended-transfer
        /// paths set it to the first group in CallDisplayList that is not this one.
        /// </summary>
        public CallCollection ReferId { get; set; }
        /// <summary>
        /// Set to true by MakeAttendedTransferCall before it dials the transfer target, with this
        /// group passed to DialNumber.
        /// </summary>
        public bool Referror { get; set; }
        public string ReferredNum {  get; set; }
        public DelegateCommand<object[]> DTMFKeyCommand { get; private set; }
        public DelegateCommand HideShowDTMFCommand { get; private set; }
        public DelegateCommand<string> DTMFBtnCommand { get; private set; }
        public DelegateCommand DTMFReleaseCommand { get; private set; }
        public DelegateCommand HideShowForwardCommand { get; private set; }
        public DelegateCommand HideShowAttnTransferCommand { get; private set; }
        public DelegateCommand HideShowTransferCommand { get; private set; }
        public DelegateCommand EndCallCommand { get; private set; }
        public DelegateCommand AnswerCallCommand { get; private set; }
        public DelegateCommand AnswerVideoCommand { get; private set; }
        public DelegateCommand MuteBtnCommand { get; private set; }
        public DelegateCommand StartStopRecordingCommand { get; private set; }
        public DelegateCommand AddCallCommand { get; private set; }
        public DelegateCommand AddVideoCommand { get; private set; }
        public DelegateCommand HoldBtnCommand { get; private set; }
        public DelegateCommand SwapCallCommand { get; private set; }
        public DelegateCommand ResumeBtnCommand { get; private set; }
        public DelegateCommand MergeCallsCommand { get; private set; }
        public DelegateCommand<string> ShowMoreOptionsCommand { get; private set; }
        public DelegateCommand VideoSendBtnCommand { get; private set; }
        public DelegateCommand TransferBtnCommand { get; private set; }
        public DelegateCommand ForwardBtnCommand { get; private set; }
        public DelegateCommand AttendedTransferBtnCommand { get; private set; }
        public DelegateCommand MakeAttendedTransferCallCommand { get; private set; }
        public DelegateCommand<CallDisplayInfo>? EndCallSingleCommand { get; private set; } // End Individual call in a multi call state
        public DelegateCommand<CallDisplayInfo>? SplitCallCommand { get; private set; } // Split Individual call in a multi call state


        /// <summary>
        /// Every property setter in this class raises PropertyChanged with a literal name string,
        /// even when the new value equals the old one. Renaming a property therefore also means
        /// updating its string.
        /// </summary>
        public ObservableCollection<MultiIncallOption> MultiIncallOptions
        {
            get { return _multiIncallOptions; }
            set
            {
                _multiIncallOptions = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("MultiIncallOptions"));
            }
        }
        public bool VideoSendState
        {
            get { return _videosendstate; }
            set
            {
                _videosendstate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("VideoSendState"));
            }
        }
        public string AddRemoveVideoText
        {
            get { return _addRemoveVideoText; }
            set
            {
                _addRemoveVideoText = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AddRemoveVideoText"));
            }
        }
        public string RecordingText
        {
            get { return _recordingText; }
            set
            {
                _recordingText = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("RecordingText"));
            }
        }
        public bool VideoState
        {
            get { return _videostate; }
            set
            {
                _videostate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("VideoState"));
            }
        }
        public bool MuteState
        {
            get { return _mutestate; }
            set
            {
                _mutestate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("MuteState"));
            }
        }
        public bool HoldState
        {
            get { return _holdstate; }
            set
            {
                _holdstate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HoldState"));
            }
        }
        public bool RecordState
        {
            get { return _recordstate; }
            set
            {
                _recordstate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("RecordState"));
            }
        }
        public bool DTMFState
        {
            get { return _dtmfstate; }
            set
            {
                _dtmfstate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("DTMFState"));
            }
        }
        public bool AttnTransferMode
        {
            get { return _attnTransferMode; }
            set
            {
                _attnTransferMode = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AttnTransferMode"));
            }
        }
        public bool TransferMode
        {
            get { return _transferMode; }
            set
            {
                _transferMode = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TransferMode"));
            }
        }
        public bool ForwardMode
        {
            get { return _forwardMode; }
            set
            {
                _forwardMode = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ForwardMode"));
            }
        }

        private void MuteSync(bool muteaudio)
        {
            MuteState = muteaudio;
        }


        private CallDisplayState _state;
        /// <summary>
        /// Static, so one logger receives State transitions from every CallCollection instance.
        /// </summary>
        public static Action<string>? StateLogger;

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Each assignment logs the old and new state along with a caller name, then notifies. The
        /// notification is raised even when the state does not change.
        /// </summary>
        public CallDisplayState State
        {
            get { return _state; }
            set
            {
                var old = _state;
                _state = value;
                // Logging sits in a try with an empty catch, so a failure to read the stack frame
                // or an exception from the logger cannot stop the PropertyChanged notification
                // that follows.
                try
                {
                    // Frame 0 is this setter, so frame 2 is the method that called the code which
                    // assigned State. Frames can shift when methods are inlined, which the "?"
                    // fallbacks absorb.
                    var caller = new System.Diagnostics.StackFrame(2, false).GetMethod();
                    var callerName = (caller?.DeclaringType?.Name ?? "?") + "." + (caller?.Name ?? "?");
                    StateLogger?.Invoke($"[CallCollectionState] {old} -> {value} (caller: {callerName})");
                }
                catch { }
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("State"));
            }
        }
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AccountName"));
            }
        }

        public string calledPartyString
        {
            get { return _calledPartyString; }
            set
            {
                _calledPartyString = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("calledPartyString"));
            }
        }
        public ObservableCollection<CallDisplayInfo> _callList;
        /// <summary>
        /// Assigning a new collection notifies bindings, but subscribers to the old collection's
        /// CollectionChanged stay attached to that old instance.
        /// </summary>
        public ObservableCollection<CallDisplayInfo> CallList
        {
            get { return _callList; }
            set
            {
                _callList = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CallList"));
            }
        }
        public string inCallTimeString
        {
            get { return _inCallTimeString; }
            set
            {
                _inCallTimeString = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("inCallTimeString"));
            }
        }
        public string recordTimeString
        {
            get { return _recordTimeString; }
            set
            {
                _recordTimeString = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("recordTimeString"));
            }
        }
        private string _dtmfstring;
        public string DTMFString
        {
            get { return _dtmfstring; }
            set
            {
                _dtmfstring = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("DTMFString"));
            }
        }

        /// <summary>
        /// Creates every command and resets the bindable state. It must run after _stringResource
        /// is set, because the two label texts at the end come from it.
        /// </summary>
        public void SetupCommands()
        {
            HideShowTransferCommand = new DelegateCommand(HideShowTranfer);
            HideShowForwardCommand = new DelegateCommand(HideShowForward);
            HideShowAttnTransferCommand = new DelegateCommand(HideShowAttnTranfer);
            HideShowDTMFCommand = new DelegateCommand(HideShowDTMF);
            EndCallCommand = new DelegateCommand(EndCall);
            AnswerCallCommand = new DelegateCommand(AnswerCall);
            AnswerVideoCommand = new DelegateCommand(AnswerVideoCall);
            MuteBtnCommand = new DelegateCommand(MuteAudio);
            DTMFKeyCommand = new DelegateCommand<object[]>(DTMFKey);
            DTMFBtnCommand = new DelegateCommand<string>(ProcessDTMF);
            DTMFReleaseCommand = new DelegateCommand(DTMFStop);
            StartStopRecordingCommand = new DelegateCommand(StartStopRecording);
            AddVideoCommand = new DelegateCommand(AddRemoveVideo);
            AddCallCommand = new DelegateCommand(AddCall);
            HoldBtnCommand = new DelegateCommand(HoldCall);
            ShowMoreOptionsCommand = new DelegateCommand<string>(ShowMoreOptions);
            ResumeBtnCommand = new DelegateCommand(ResumeCall);
            MergeCallsCommand = new DelegateCommand(MergeCalls);
            TransferBtnCommand = new DelegateCommand(TransferCall);
            ForwardBtnCommand = new DelegateCommand(ForwardCall);
            AttendedTransferBtnCommand = new DelegateCommand(AttendedTransferCall);
            MakeAttendedTransferCallCommand = new DelegateCommand(MakeAttendedTransferCall);
            VideoSendBtnCommand = new DelegateCommand(SendVideo);
            EndCallSingleCommand = new DelegateCommand<CallDisplayInfo>(EndSingleCall);
            SplitCallCommand = new DelegateCommand<CallDisplayInfo>(SplitCall);
            SwapCallCommand = new DelegateCommand(SwapCall);

            // Fills the options with every value of the MultiIncallOption enum, in declaration
            // order.
            MultiIncallOptions = Enum.GetValues(typeof(MultiIncallOption)).Cast<MultiIncallOption>().ToObservableCollection();
            // Initialize the states to their default values when the call object is created
            MuteState = false;
            RecordState = false;
            VideoState = false;
            DTMFState = false;
            AttnTransferMode = false;
            TransferMode = false;
            // A missing resource string falls back to an empty label rather than null.
            AddRemoveVideoText = _stringResource.GetString("AddVideo") ?? string.Empty;
            RecordingText = _stringResource.GetString("StartRecording") ?? string.Empty;
        }

        /// <summary>
        /// Sends the pressed digit as a DTMF start event for the first call, plays the tone
        /// locally, and sends a stop event 110 ms later on a thread-pool task. An empty CallList,
        /// an empty digit or a null digit throws inside the try, and the press is dropped without
        /// any message. For an empty or null digit, appending to DTMFString has already happened
        /// (and adds nothing) before digit[0] throws.
        /// </summary>
        void ProcessDTMF(string digit)
        {
            int callId;
            try
            {
                callId = CallList.First().callId.First();
                DTMFString += digit;
                // The first character's UTF-16 code is sent, so "5" becomes 53 and "#" becomes 35.
                // Only that first character of the string is used.
                DTMFDigit digitMsg = new DTMFDigit((int)digit[0], callId);
                _backgroundService.SendCallEvent(digitMsg);

                // Play local DTMF tone for every key press
                _audioService.PlayDTMFTone(digit[0]);

                // The stop is timed from this press alone. A quick second press starts its own 110
                // ms timer, and both stops are sent.
                Task.Run(async () => {
                    await Task.Delay(110);
                    DTMFStop sDigitMsg = new DTMFStop(callId);
                    _backgroundService.SendCallEvent(sDigitMsg);
                });
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Has no try block, so an empty CallList or an empty callId list makes First throw to the
        /// command's caller.
        /// </summary>
        void DTMFStop()
        {
            DTMFStop sDigitMsg = new DTMFStop(CallList.First().callId.First());
            _backgroundService.SendCallEvent(sDigitMsg);
        }
        /// <summary>
        /// Expects arr[0] to be the CallDisplayInfo of the target call and arr[1] a boxed char. A
        /// wrong type or a short array throws inside the try and the key is ignored. Unlike
        /// ProcessDTMF, it targets the given call rather than the group's first call.
        /// </summary>
        void DTMFKey(object[] arr)
        {
            int callId;
            try
            {
                CallDisplayInfo cinfo = (CallDisplayInfo)arr[0];
                char key = (char)arr[1];
                callId = cinfo.callId.First();

                DTMFString += key;
                DTMFDigit digitMsg = new DTMFDigit((int)key, callId);
                _backgroundService.SendCallEvent(digitMsg);

                // Play local DTMF tone for every key press
                _audioService.PlayDTMFTone(key);

                // Stop the transmission after a short delay to simulate a key press
                Task.Run(async () =>
                {
                    await Task.Delay(110);
                    DTMFStop sDigitMsg = new DTMFStop(callId);
                    _backgroundService.SendCallEvent(sDigitMsg);
                });
            }
            catch (Exception)
            {
                return;
            }
        }
        
        /// <summary>
        /// Publishes with no payload, so the subscriber decides which call list to show.
        /// </summary>
        void SwapCall()
        {
            _ea.GetEvent<NavigateMultiCallListEvent>().Publish();
        }

        void SendVideo()
        {
        }

        /// <summary>
        /// Clears all four in-call modes, brings back the call bar and tabs, and then announces
        /// TRANSFER mode with the group's first call. No Call reference is attached, unlike the
        /// attended-transfer and add-call notifications.
        /// </summary>
        void HideShowTranfer()
        {
            TransferMode = false;
            DTMFState = false;
            AttnTransferMode = false;
            ForwardMode = false;
            _ea.GetEvent<ShowCallBarButtonEvent>().Publish();
            _ea.GetEvent<NavigateMobileTabsContainer>().Publish();
            CallModeDetails modeDetails = new CallModeDetails();
            modeDetails.Mode = CallMode.TRANSFER;
            modeDetails.Info = CallList.First();
           _ea.GetEvent<CallModeNotification>().Publish(modeDetails);
         }

        /// <summary>
        /// Branches on how many groups the shared CallDisplayList holds. With one group it opens
        /// the dialer in ATTENDEDTRANSFER mode. With exactly two it transfers this group's call to
        /// the other group at once. With any other count, including zero, it asks for a pick from
        /// the call list.
        /// </summary>
        void HideShowAttnTranfer()
        {
            if (_callControl.CallDisplayList.Count == 1)
            {
                AttnTransferMode = false;
                DTMFState = false;
                TransferMode = false;
                ForwardMode = false;
                _ea.GetEvent<ShowCallBarButtonEvent>().Publish();
                _ea.GetEvent<NavigateMobileTabsContainer>().Publish();

                CallModeDetails modeDetails = new CallModeDetails();
                modeDetails.Mode = CallMode.ATTENDEDTRANSFER;
                modeDetails.Info = CallList.First();
                modeDetails.Call = this;
                _ea.GetEvent<CallModeNotification>().Publish(modeDetails);
                
            }
            else if (_callControl.CallDisplayList.Count == 2)
            {
                // With two groups this picks the one that is not this instance. The comparison is
                // by reference, since CallCollection does not override equality.
                foreach (CallCollection call in _callControl.CallDisplayList)
                {
                    if (call != this)
                    {
                        ReferId = call;
                        break;
                    }
                }
                AttnTransferMode = false;
                CallDisplayInfo info = CallList.First();

                // ReferId is not cleared first, so if the loop finds no other group, an earlier
                // ReferId value is used. This branch has no try block, so an empty CallList on
                // either side throws.
                if (ReferId != null)
                {
                    CallDisplayInfo refinfo = ReferId.CallList.First();
                    // singlenum and cancel should always be true here for attended transfer command
                    TransferCall transferCall = new TransferCall(refinfo.dialledNumber, info.callId.First(), true, refinfo.callId.First());
                    _backgroundService.SendCallEvent(transferCall);
                }

            }
            else
            {
                // Sends this group so the list screen can record the chosen partner, presumably in
                // ReferId, before SelectedAttendedTransferCall is run.
                _ea.GetEvent<NavigateMultiTransferCallListEvent>().Publish(this);
            }

        }
        /// <summary>
        /// Exposes the shared call controller, which holds CallDisplayList, to code that only has a
        /// reference to this group.
        /// </summary>
        public ICallControl GetCallControl()
        {
            return _callControl;
        }
        /// <summary>
        /// Same sequence as HideShowTranfer, but it announces FORWARDING mode for the first call.
        /// </summary>
        void HideShowForward()
        {
            ForwardMode = false;
            DTMFState = false;
            AttnTransferMode = false;
            TransferMode = false;
            _ea.GetEvent<ShowCallBarButtonEvent>().Publish();
            _ea.GetEvent<NavigateMobileTabsContainer>().Publish();
            CallModeDetails modeDetails = new CallModeDetails();
            modeDetails.Mode = CallMode.FORWARDING;
            modeDetails.Info = CallList.First();
            _ea.GetEvent<CallModeNotification>().Publish(modeDetails);
        }

        private string _forwardnum;
        public string ForwardNumber
        {
            get { return _forwardnum; }
            set
            {
                _forwardnum = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ForwardNumber"));
            }
        }

        private string _blindtransfernum;
        public string BlindTransferNumber
        {
            get { return _blindtransfernum; }
            set
            {
                _blindtransfernum = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("BlindTransferNumber"));
            }
        }
        private string _attendedtransfernum;
        public string AttendedTransferNumber
        {
            get { return _attendedtransfernum; }
            set
            {
                _attendedtransfernum = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AttendedTransferNumber"));
            }
        }
        /// <summary>
        /// Blind transfer of the group's first call to BlindTransferNumber. A null number is sent
        /// as an empty string, with false and 0 in the attended-transfer arguments.
        /// </summary>
        void TransferCall()
        {
            // Toggles rather than clears the mode, so pressing Transfer while TransferMode is
            // already false turns it on even though the transfer is sent.
            TransferMode = !TransferMode;
            CallDisplayInfo info = CallList.First();
            TransferCall transferCall = new TransferCall(BlindTransferNumber ?? String.Empty, info.callId.First(),false, 0);
            _backgroundService.SendCallEvent(transferCall);

        }
        /// <summary>
        /// Forwards the first call to ForwardNumber, or to an empty string when it is null, and
        /// toggles ForwardMode in the same way TransferCall toggles TransferMode.
        /// </summary>
        void ForwardCall()
        {
            ForwardMode = !ForwardMode;
            CallDisplayInfo info = CallList.First();
            ForwardCall forwardCall = new ForwardCall(ForwardNumber ?? string.Empty, info.callId.First());
            _backgroundService.SendCallEvent(forwardCall);
        }

        /// <summary>
        /// Finishes an attended transfer after the partner group has been placed in ReferId. When
        /// ReferId is null nothing is sent. Any exception is printed and then dropped.
        /// </summary>
        public void SelectedAttendedTransferCall()
        {
            try
            {
                AttnTransferMode = false;
                CallDisplayInfo info = CallList.First();

                if (ReferId != null)
                {
                    CallDisplayInfo refinfo = ReferId.CallList.First();
                    // singlenum and cancel should always be true here for attended transfer command
                    TransferCall transferCall = new TransferCall(refinfo.dialledNumber, info.callId.First(), true, refinfo.callId.First());
                    _backgroundService.SendCallEvent(transferCall);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Same two-group transfer as the matching branch of HideShowAttnTranfer, but wrapped in a
        /// try. Any count other than two goes to the transfer list instead. The one-group dialer
        /// path is not offered here.
        /// </summary>
        public void AttendedTransferCall()
        {
            try
            {
                if (_callControl.CallDisplayList.Count == 2)
                {
                    foreach (CallCollection call in _callControl.CallDisplayList)
                    {
                        if (call != this)
                        {
                            ReferId = call;
                            break;
                        }
                    }
                    AttnTransferMode = false;
                    CallDisplayInfo info = CallList.First();

                    if (ReferId != null)
                    {
                        CallDisplayInfo refinfo = ReferId.CallList.First();
                        // singlenum and cancel should always be true here for attended transfer command
                        TransferCall transferCall = new TransferCall(refinfo.dialledNumber, info.callId.First(), true, refinfo.callId.First());
                        _backgroundService.SendCallEvent(transferCall);
                    }

                }
                else
                {
                    _ea.GetEvent<NavigateMultiTransferCallListEvent>().Publish(this);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Dials AttendedTransferNumber as the consultation call, passing this group so the new
        /// call can be linked back to it. Referror marks this group as the side that started the
        /// transfer.
        /// </summary>
        void MakeAttendedTransferCall()
        {
            try
            {
                AttnTransferMode = false;
                Referror = true;
                _makeCall.DialNumber(AttendedTransferNumber, null, Guid.Empty, AttendedTransferNumber, false, false, this, null);

                // Clears the entered number 500 ms later from a thread-pool task, after DialNumber
                // has already been given the value.
                Task.Run(async () => {
                    await Task.Delay(500);
                    AttendedTransferNumber = "";
                });

            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        
        /// <summary>
        /// Toggles the keypad and turns off the three transfer and forward modes, so only one panel
        /// can be open at a time.
        /// </summary>
        void HideShowDTMF()
        {
            DTMFState = !DTMFState;
            TransferMode = false;
            AttnTransferMode = false;
            ForwardMode = false; // This mode is mutually exclusive
        }
        /// <summary>
        /// Dispatches the more-options menu by exact, case-sensitive string. An unknown option does
        /// nothing. The catch only covers work done synchronously, so errors inside the UI-thread
        /// callbacks of MergeCalls and SplitCall are not caught here.
        /// </summary>
        void ShowMoreOptions(string option)
        {
            try
            {
                switch (option)
                {
                    case "Record":
                        StartStopRecording();
                        break;

                    case "Merge":
                        MergeCalls();
                        break;
                    case "Split":
                        SplitCalls();
                        break;
                    case "Video":
                        AddRemoveVideo();
                        break;

                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Ends or declines every call in the group, and on a second press within 5 seconds also
        /// removes the group from the shared list. Example: a press at t=0 only sends events; a
        /// press at t=3 s gives 3 &lt; 5, so the group is removed 500 ms later, whether or not the
        /// call stack has reported the end.
        /// </summary>
        void EndCall()
        {
            // Double-tap detection: if EndCall was sent recently (<5s), assume the previous attempt
            // didn't work (e.g. the call stack did not respond) and force-clear the UI.
            DateTime now = DateTime.UtcNow;
            // The timestamp is overwritten on every press, so pressing three times in a row, each
            // within 5 seconds of the last, triggers the forced clear on both the second and the
            // third press.
            bool isSecondTap = (now - _lastEndCallRequestTime).TotalSeconds < 5.0;
            _lastEndCallRequestTime = now;


            // The decline-or-end choice reads the group's State, not the entry's own state, so
            // every call in the group gets the same kind of event.
            foreach (CallDisplayInfo info in CallList)
            {
                // Use DeclineCallEvent for ringing calls (REJECT) instead of EndCallEvent (BYE)
                if (State == CallDisplayState.RINGING || State == CallDisplayState.INCOMINGCALL)
                {
                    DeclineCallEvent declineCallEvent = new DeclineCallEvent(info.callId.First());
                    _backgroundService.SendCallEvent(declineCallEvent);
                }
                else
                {
                    EndCallEvent eventCallEnd = new EndCallEvent(info.callId.First());
                    _backgroundService.SendCallEvent(eventCallEnd);
                }
            }

            // Second tap within 5 seconds means the call stack didn't respond.
            // Force-clear this call from the list so the user gets immediate visual feedback.
            if (isSecondTap)
            {
                Console.WriteLine("CallCollection.EndCall: second tap detected — force clearing stuck call");
                // Captures this group and the controller for the delayed task. Removal runs on a
                // thread-pool thread, and any exception from RemoveFromCallList is only printed.
                var self = this;
                var ctrl = _callControl;
                Task.Run(async () => {
                    await Task.Delay(500);
                    try { ctrl.RemoveFromCallList(self); }
                    catch (Exception ex) { Console.WriteLine("CallCollection.EndCall: force-clear error: " + ex.Message); }
                });
            }
        }
        /// <summary>
        /// With more than two calls, a list is shown so one call can be chosen. With two or fewer,
        /// the first call is split off directly. With a single call, that split leaves this group's
        /// CallList empty.
        /// </summary>
        void SplitCalls()
        {
            if (CallList.Count > 2)
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("splitcall", this);
                _ea.GetEvent<NavigateMultiSplitListEvent>().Publish(parameters);
            }
            else
            {
                SplitCall(CallList.First());
            }
        }
        /// <summary>
        /// On the UI thread, moves one call into a new group of its own, registers that group with
        /// the call controller, and tells the call stack to split it. The triggerEvent flips are
        /// what make the bound views restyle; their value carries no meaning.
        /// </summary>
        public void SplitCall(CallDisplayInfo info)
        {
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => {

                // The call is removed before the new group is built, so it is never listed in both
                // groups at once.
                CallList.Remove(info);
                info.triggerEvent = !info.triggerEvent; // Triiger Restyling of the remaining calls.
                foreach (CallDisplayInfo calls in CallList)
                {
                    calls.triggerEvent = !calls.triggerEvent; // Restyling the remaining calls.
                }

                // Uses the single-call constructor, so the new group gets its own GroupId and
                // commands, and starts with the same services as this group.
                CallCollection childCall = new CallCollection(_backgroundService, _callControl, _makeCall, _audioService, _ea, _stringResource, info);

                _callControl.AddToCallList(childCall);
                // The state and account name are copied from the moved call after the group is
                // added to the controller, so the group is briefly listed with default values.
                childCall.State = (CallDisplayState)info.state;
                childCall.AccountName = (string)info.accountName;

                foreach (CallDisplayInfo calls in childCall.CallList) // This is to trigger the restyling of the call status, recording status and mute status for the single call
                {
                    calls.triggerEvent = !calls.triggerEvent; // Triggr Restyling of the remaining calls.
                }

                // The call stack is told only after the UI lists are already updated, and the
                // event carries the moved call's first id.
                SplitCallEvent splitCallEvent = new SplitCallEvent(info.callId.First());
                _backgroundService.SendCallEvent(splitCallEvent);

                // Only on iOS and Android does it navigate to the new group's in-call screen. On
                // other platforms the current view stays in place.
                if ((OperatingSystem.IsIOS() || OperatingSystem.IsAndroid()))
                {
                    NavigationParameters parameters = new NavigationParameters();
                    parameters.Add("maincall", childCall);
                    _ea.GetEvent<NavigateMultiInCallScreen>().Publish(parameters);
                }

            }, DispatcherPriority.Normal);
        }
        /// <summary>
        /// Ends one call of a conference from the UI thread, then publishes UpdateCallsEvent. It
        /// does not remove the entry from CallList here.
        /// </summary>
        private void EndSingleCall(CallDisplayInfo info)
        {
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => {
                info.triggerEvent = !info.triggerEvent; // Reverse the flag value so that the UI will trigger update to restyle the UI

                foreach (CallDisplayInfo calls in CallList)
                {
                    calls.triggerEvent = !calls.triggerEvent; // Triiger Restyling of the remaining calls.
                }

                EndCallEvent eventCallEnd = new EndCallEvent(info.callId.First());
                _backgroundService.SendCallEvent(eventCallEnd);
                _ea.GetEvent<UpdateCallsEvent>().Publish();
            }, DispatcherPriority.Normal);
        }
        /// <summary>
        /// Accepts every call in the group with video requested (true). An exception stops the
        /// loop, so later calls are left unanswered.
        /// </summary>
        void AnswerVideoCall()
        {
            try
            {
                foreach (var info in CallList)
                {
                    AcceptCallEvent accpetEvent = new AcceptCallEvent(info.callId.First(), true);
                    _backgroundService.SendCallEvent(accpetEvent);
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Same as AnswerVideoCall but with video off (false).
        /// </summary>
        void AnswerCall()
        {
            try
            {
                foreach (CallDisplayInfo info in CallList)
                {
                    AcceptCallEvent accpetEvent = new AcceptCallEvent(info.callId.First(), false);
                    _backgroundService.SendCallEvent(accpetEvent);
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Folds every other non-ESTABLISHED group into the first ESTABLISHED group, sends one
        /// merge event, and then deletes the folded groups. Example: A (ESTABLISHED, call 1) and B
        /// (on hold, calls 2 and 3) give A with calls 1, 2 and 3, B removed, and a
        /// MergeCallEvent(1). A second ESTABLISHED group is neither merged nor removed.
        /// </summary>
        void MergeCalls()
        {
            try
            {
                Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => {

                    // Every group not in the ESTABLISHED state is folded into the active one, including
                    // held and ringing groups; First throws when no group is ESTABLISHED, and because
                    // this runs inside the dispatcher callback the catch below does not see it.
                    var calls=_callControl.CallDisplayList.Where(c => c.State != CallDisplayState.ESTABLISHED).ToList();
                    var incallstate = _callControl.CallDisplayList.First(c => c.State == CallDisplayState.ESTABLISHED);
                    // The merge event names only the active group's first call. Which calls it
                    // joins is left to the receiver.
                    int acallid = incallstate.CallList.First().callId.First();
                   
                    foreach (var call in calls)
                    {
                        foreach (var ainfo in call.CallList)
                        {
                            // The entries are added to the active group before their old groups
                            // are removed, so each call always appears in at least one group.
                            incallstate.CallList.Add(ainfo);
                        }

                    }
                    MergeCallEvent mergeCallEvent = new MergeCallEvent(acallid);
                    _backgroundService.SendCallEvent(mergeCallEvent);

                    // Groups are removed from the controller only after the merge event is sent.
                    // Iterating the materialised list avoids changing CallDisplayList while
                    // reading it.
                    foreach (var call in calls)
                    {
                        _callControl.RemoveFromCallList(call);
                    }

                    foreach (CallDisplayInfo callinfo in incallstate.CallList)
                    {
                        callinfo.triggerEvent = !callinfo.triggerEvent; // Triiger Restyling of the remaining calls.
                    }
                        
                    // Published with a null payload as a signal for the call list views to
                    // refresh.
                    _ea.GetEvent<RefreshCallListEvent>().Publish(null);
                }, DispatcherPriority.Normal);
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Shows the dialer in CALL mode with this group attached, so a new call can be placed from
        /// it. An empty CallList throws at First, and the button press is then ignored.
        /// </summary>
        void AddCall()
        {
            try
            {
                _ea.GetEvent<ShowCallBarButtonEvent>().Publish();
                _ea.GetEvent<NavigateMobileTabsContainer>().Publish();
                CallModeDetails modeDetails = new CallModeDetails();

                modeDetails.Mode = CallMode.CALL;
                modeDetails.Info = CallList.First();
                modeDetails.Call = this;
                _ea.GetEvent<CallModeNotification>().Publish(modeDetails);

            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Decides per call from its videoActive flag, so in a mixed group some calls gain video
        /// while others lose it. The label and VideoState end up matching whichever call was
        /// handled last.
        /// </summary>
        void AddRemoveVideo()
        {
            try
            {
                foreach (CallDisplayInfo info in CallList)
                {
                    // VideoState and the label change as soon as the request is sent, before any
                    // reply from the call stack.
                    if (!info.videoActive)
                    {
                        AddVideoEvent addVideoCall = new AddVideoEvent(info.callId.First());
                        _backgroundService.SendCallEvent(addVideoCall);
                        AddRemoveVideoText = _stringResource.GetString("RemoveVideo") ?? string.Empty;
                        VideoState = true;
                    }
                    else
                    {
                        RemoveVideoEvent removeVideoCall = new RemoveVideoEvent(info.callId.First());
                        _backgroundService.SendCallEvent(removeVideoCall);
                        AddRemoveVideoText = _stringResource.GetString("AddVideo") ?? string.Empty;
                        VideoState = false;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Works out the direction once from MuteState before the loop, so every call in the group
        /// is muted or unmuted together. An empty CallList sends nothing and leaves MuteState
        /// unchanged.
        /// </summary>
        void MuteAudio()
        {
            // With MuteState false, muting is true, so MuteEvent is sent for each call and
            // MuteState becomes true.
            bool muting = !MuteState;
            foreach (CallDisplayInfo info in CallList)
            {
                if (muting)
                {
                    MuteEvent muteCall = new MuteEvent(info.callId.First());
                    _backgroundService.SendCallEvent(muteCall);
                    MuteState = true;

                }
                else
                {
                    UnMuteEvent muteCall = new UnMuteEvent(info.callId.First());
                    _backgroundService.SendCallEvent(muteCall);
                    MuteState = false;
                }
            }

        }
        /// <summary>
        /// Like AddRemoveVideo, this decides per call from recordBtnActive, so RecordState and
        /// RecordingText follow the last call in the list. Recording goes through ICallControl
        /// rather than through a background-service event, and the stop call passes false as its
        /// second argument.
        /// </summary>
        void StartStopRecording()
        {
            foreach (CallDisplayInfo info in CallList)
            {
                if (!info.recordBtnActive)
                {
                    RecordState = true;
                    _callControl.StartCallRecording(info.callId.First());
                    RecordingText = _stringResource.GetString("StopRecording") ?? string.Empty;
                }
                else
                {
                    RecordState = false;
                    _callControl.StopCallRecording(info.callId.First(),false);
                    RecordingText = _stringResource.GetString("StartRecording") ?? string.Empty;
                }
            }
        }


        /// <summary>
        /// Holds only the group's first call. Other calls in a merged group are not sent a hold
        /// event from here. An empty CallList throws to the caller.
        /// </summary>
        public void HoldCall()
        {
            HoldEvent holdcall = new HoldEvent(CallList.First().callId.First());
            _backgroundService.SendCallEvent(holdcall);
            
            
        }
        /// <summary>
        /// Resumes only the group's first call, the same call HoldCall puts on hold.
        /// </summary>
        public void ResumeCall()
        {
            UnHoldEvent resumecall = new UnHoldEvent(CallList.First().callId.First());
            _backgroundService.SendCallEvent(resumecall);
          
        }

    }
} 
