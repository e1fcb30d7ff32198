/*
 * Acts as a bindable view-model for one group of calls that share a panel, holding one or more
 * CallDisplayInfo entries in CallList. Bound properties raise PropertyChanged, and the Prism
 * commands built in SetupCommands route button presses to handlers. Those handlers either wrap a
 * call id into an event for _backgroundService.SendCallEvent or publish aggregator events that
 * drive navigation and mode panels. Most handlers act only on the first entry and its first call
 * id. Split, merge and single-end run on the Avalonia UI thread and move entries between the
 * groups held in the shared _callControl.CallDisplayList.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Prism.Events;

namespace WelvoRix.Services.Interfaces
{
    public class CallCollection : INotifyPropertyChanged
    {
        private IBackgroundService _backgroundService;
        private IAudioService _audioService;
        private ICallControl _callControl;
        private IMakeCall _makeCall;
        private IEventAggregator _ea;
        private IRegionManager _regionManager;
        private IStringResource _stringResource;
        /// <summary>
        /// Replaced in SetupCommands by a collection of every MultiIncallOption value, so this
        /// initial empty collection never stays bound.
        /// </summary>
        ObservableCollection<MultiIncallOption> _multiIncallOptions = new ObservableCollection<MultiIncallOption>();
        public int GroupId { get; set; }
        /// <summary>
        /// The other group chosen as the attended-transfer target. It is set by the two-group
        /// branch of HideShowAttnTranfer and AttendedTransferCall, or from outside before
        /// SelectedAttendedTransferCall runs. It keeps its old value when no other group is found.
        /// </summary>
        public CallCollection ReferId { get; set; }
        /// <summary>
        /// Set to true by MakeAttendedTransferCall when this group dials the attended-transfer
        /// number.
        /// </summary>
        public bool Referror { get; set; }
        public string ReferredNum { get; set; }

        public CallBaseTimer incallTimer;
        public CallBaseTimer recordTimer;
        public int count = 0;
        public int seconds = 0;
        public int minutes = 0;
        public int hours = 0;

        bool _videosendstate = false;
        string _addRemoveVideoText;
        string _recordingText;
        bool _videostate = false;
        bool _mutestate = false;
        bool _holdstate = false;
        bool _recordstate = false;
        bool _dtmfstate = false;
        bool _attnTransferMode = false;
        bool _transferMode = false;
        bool _forwardMode = false;
        /// <summary>
        /// Starts at 00:00 so the recording time has text before any update.
        /// </summary>
        string _recordTimeString = "00:00";
        CallDisplayState _state;
        /// <summary>
        /// These public fields back properties below; writing a field directly skips
        /// PropertyChanged, so bound views are not told.
        /// </summary>
        public string _accountName;
        public string _calledPartyString;
        public ObservableCollection<CallDisplayInfo> _callList;
        string _inCallTimeString;
        string _dtmfstring;
        string _forwardnum;
        string _blindtransfernum;
        string _attendedtransfernum;

        public event PropertyChangedEventHandler PropertyChanged;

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
        public DelegateCommand<CallDisplayInfo> EndCallSingleCommand { get; private set; }
        public DelegateCommand<CallDisplayInfo> SplitCallCommand { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<MultiIncallOption> MultiIncallOptions
        {
            get { return _multiIncallOptions; }
            set
            {
                _multiIncallOptions = value;
                // Every setter in this class raises PropertyChanged even when the value is
                // unchanged. The string must match the property name exactly, including lowercase
                // names such as calledPartyString, or bindings miss the update.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MultiIncallOptions"));
            }
        }
        public bool VideoSendState
        {
            get { return _videosendstate; }
            set
            {
                _videosendstate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VideoSendState"));
            }
        }

        public string AddRemoveVideoText
        {
            get { return _addRemoveVideoText; }
            set
            {
                _addRemoveVideoText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AddRemoveVideoText"));
            }
        }
        public string RecordingText
        {
            get { return _recordingText; }
            set
            {
                _recordingText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RecordingText"));
            }
        }

        public bool VideoState
        {
            get { return _videostate; }
            set
            {
                _videostate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VideoState"));
            }
        }
        public bool MuteState
        {
            get { return _mutestate; }
            set
            {
                _mutestate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MuteState"));
            }
        }
        public bool HoldState
        {
            get { return _holdstate; }
            set
            {
                _holdstate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HoldState"));
            }
        }
        public bool RecordState
        {
            get { return _recordstate; }
            set
            {
                _recordstate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RecordState"));
            }
        }

        public bool DTMFState
        {
            get { return _dtmfstate; }
            set
            {
                _dtmfstate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DTMFState"));
            }
        }
        public bool AttnTransferMode
        {
            get { return _attnTransferMode; }
            set
            {
                _attnTransferMode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AttnTransferMode"));
            }
        }

        public bool TransferMode
        {
            get { return _transferMode; }
            set
            {
                _transferMode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TransferMode"));
            }
        }
        public bool ForwardMode
        {
            get { return _forwardMode; }
            set
            {
                _forwardMode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ForwardMode"));
            }
        }

        private void MuteSync(bool muteaudio)
        {
            MuteState = muteaudio;
        }
        public CallDisplayState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("State"));
            }
        }

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AccountName"));
            }
        }
        /// <summary>
        /// The name starts lowercase and the PropertyChanged string below matches it, so bindings
        /// must use the same spelling.
        /// </summary>
        public string calledPartyString
        {
            get { return _calledPartyString; }
            set
            {
                _calledPartyString = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("calledPartyString"));
            }
        }
        /// <summary>
        /// Replacing the collection raises CallList; adds and removes inside it are reported by
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<CallDisplayInfo> CallList
        {
            get { return _callList; }
            set
            {
                _callList = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CallList"));
            }
        }
        public string inCallTimeString
        {
            get { return _inCallTimeString; }
            set
            {
                _inCallTimeString = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("inCallTimeString"));
            }
        }
        public string recordTimeString
        {
            get { return _recordTimeString; }
            set
            {
                _recordTimeString = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("recordTimeString"));
            }
        }
        public string DTMFString
        {
            get { return _dtmfstring; }
            set
            {
                _dtmfstring = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DTMFString"));
            }
        }
        /// <summary>
        /// Public and rerunnable: each call builds new command objects and resets mute, record,
        /// video, DTMF and both transfer modes, but leaves HoldState and ForwardMode as they are.
        /// It reads _stringResource, so every constructor stores the services before calling it.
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
            // Lists every MultiIncallOption value in Enum.GetValues order, which sorts by
            // underlying value.
            MultiIncallOptions = Enum.GetValues(typeof(MultiIncallOption)).Cast<MultiIncallOption>().ToObservableCollection();
            MuteState = false;
            RecordState = false;
            VideoState = false;
            DTMFState = false;
            AttnTransferMode = false;
            TransferMode = false;
            // Labels start in the off state, matching VideoState and RecordState being false.
            AddRemoveVideoText = _stringResource.GetString("AddVideo");
            RecordingText = _stringResource.GetString("StartRecording");
        }

        /// <summary>
        /// Starts a group with an empty CallList.
        /// </summary>
        public CallCollection(IBackgroundService backgroundService, ICallControl callControl,IMakeCall makeCall, IAudioService audioService, IEventAggregator ea, IStringResource stringResource)
        {
            _stringResource = stringResource;
            _backgroundService = backgroundService;
            _callControl= callControl;
            _makeCall= makeCall;
            _ea = ea;
            _audioService = audioService;
            // Random tag from 0 to 999,999,998, since Next excludes its bound; nothing here checks
            // that two groups get different tags.
            GroupId = new Random().Next(999999999);
            CallList = new ObservableCollection<CallDisplayInfo>();
            SetupCommands();
        }
        /// <summary>
        /// Same as the first constructor but seeds CallList with one entry; SplitCall uses it to
        /// give a removed entry its own group.
        /// </summary>
        public CallCollection(IBackgroundService backgroundService, ICallControl callControl, IMakeCall makeCall, IAudioService audioService, IEventAggregator ea, IStringResource stringResource, CallDisplayInfo info)
        {
            _stringResource = stringResource;
            _backgroundService = backgroundService;
            _callControl= callControl;
            _makeCall= makeCall;
            _ea = ea;
            _audioService = audioService;
            GroupId = new Random().Next(999999999);
            CallList = new ObservableCollection<CallDisplayInfo>();
            CallList.Add(info);
            SetupCommands();
        }

        /// <summary>
        /// Takes the event aggregator before the audio service, unlike the other two overloads, so
        /// positional callers must follow this order. The list is stored by reference, so the
        /// caller and this group share one collection.
        /// </summary>
        public CallCollection(IBackgroundService backgroundService, ICallControl callControl, IMakeCall makeCall, IEventAggregator ea, IAudioService audioService, IStringResource stringResource, ObservableCollection<CallDisplayInfo> calllist)
        {
            _stringResource = stringResource;
            _backgroundService = backgroundService;
            _callControl= callControl;
            _makeCall= makeCall;
            _ea = ea;
            _audioService= audioService;
            GroupId = new Random().Next(999999999);
            CallList = calllist;
            SetupCommands();
        }
        /// <summary>
        /// Press half of a press/release pair: sends a DTMFDigit for the first call and plays a
        /// local tone, while DTMFStop sends the stop on release. '#' and '*' map to the fixed tone
        /// codes 35 and 42 and digits to their own value, so "7" gives 7.
        /// </summary>
        private void ProcessDTMF(string digit)
        {
            try
            {
                // The call id is read first, so an empty CallList throws before DTMFString changes
                // and the catch leaves everything as it was.
                var callId = CallList.First().callId.First();
                // The digit is appended before parsing; a key such as "A" stays in DTMFString even
                // though Int32.Parse then throws and no event or tone is sent.
                DTMFString += digit;
                int tone = 0;
                if (digit == "#")
                {
                    tone = 35;
                }
                else if (digit == "*")
                {
                    tone = 42;
                }
                else
                {
                    tone = Int32.Parse(digit.ToString());
                }
                var e = new DTMFDigit(tone, callId);
                _backgroundService.SendCallEvent(e);
                // Only the first character of the string reaches the audio service.
                _audioService.PlayDTMFTone(digit[0]);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Release half of the ProcessDTMF pair; it targets the same first call id of the first
        /// entry.
        /// </summary>
        private void DTMFStop()
        {
            var e = new DTMFStop(CallList.First().callId.First());
            _backgroundService.SendCallEvent(e);
        }

        /// <summary>
        /// Self-contained keypress: arr[0] must be a CallDisplayInfo and arr[1] a boxed char, and a
        /// wrong shape or a non-digit key is swallowed by the catch. Unlike ProcessDTMF it
        /// addresses the given entry rather than the first one, and it sends its own stop.
        /// </summary>
        private void DTMFKey(object[] arr)
        {
            int callId;
            try
            {
                var c = (CallDisplayInfo)arr[0];
                var digit = (char)arr[1];
                callId = c.callId.First();
                DTMFString += digit;
                int tone = 0;
                if (digit == '#')
                {
                    tone = 35;
                }
                else if (digit == '*')
                {
                    tone = 42;
                }
                else
                {
                    tone = Int32.Parse(digit.ToString());
                }
                var e = new DTMFDigit(tone, callId);
                _backgroundService.SendCallEvent(e);
                _audioService.PlayDTMFTone(digit);
                // The stop goes out about 110 ms later on a thread-pool task that is not awaited,
                // so the command returns at once; callId is captured, so the stop reaches the same
                // call.
                Task.Run(async () =>
                {
                    await Task.Delay(110);
                    var stop = new DTMFStop(callId);
                    _backgroundService.SendCallEvent(stop);
                });
            }
            catch (Exception)
            {

            }

            
        }
        private void SwapCall()
        {
            // Only asks, through the aggregator, for the multi-call list; no call event is sent
            // here.
            _ea.GetEvent<NavigateMultiCallListEvent>().Publish();
        }

        private void SendVideo()
        {
        }
        /// <summary>
        /// Clears every mode flag rather than toggling, asks for the call bar and the tabs
        /// container, then announces TRANSFER mode with the first entry through
        /// CallModeNotification.
        /// </summary>
        private void HideShowTranfer()
        {
            TransferMode = false;
            DTMFState = false;
            AttnTransferMode = false;
            ForwardMode = false;
            _ea.GetEvent<ShowCallBarButtonEvent>().Publish();
            _ea.GetEvent<NavigateMobileTabsContainer>().Publish();
            CallModeDetails details = new CallModeDetails();
            details.Mode = CallMode.TRANSFER;
            details.Info = CallList.First();
            _ea.GetEvent<CallModeNotification>().Publish(details);
        }

        /// <summary>
        /// Chooses by how many groups the shared call control holds. With one, it opens
        /// ATTENDEDTRANSFER mode and passes this group as details.Call. With two, it transfers
        /// straight to the other group. With none or three or more, it publishes this group to the
        /// transfer-target list.
        /// </summary>
        private void HideShowAttnTranfer()
        {
            if (_callControl.CallDisplayList.Count == 1)
            {
                AttnTransferMode = false;
                DTMFState = false;
                TransferMode = false;
                ForwardMode = false;
                _ea.GetEvent<ShowCallBarButtonEvent>().Publish();
                _ea.GetEvent<NavigateMobileTabsContainer>().Publish();
                CallModeDetails details = new CallModeDetails();
                details.Mode = CallMode.ATTENDEDTRANSFER;
                details.Info = CallList.First();
                details.Call = this;
                _ea.GetEvent<CallModeNotification>().Publish(details);
            }
            else if (_callControl.CallDisplayList.Count == 2)
            {

                // Reference comparison picks the first group that is not this one as the target.
                foreach(var call in _callControl.CallDisplayList)
                {
                    if (call != this)
                    {
                        ReferId = call;
                        break;
                    }
                }
                AttnTransferMode = false;
                var returncall = CallList.First();
                if (ReferId != null) 
                {
                    var callInfo = ReferId.CallList.First();
                    // TransferCall gets the target's dialled number, this group's first call id,
                    // true for attended, and the target's first call id. Example: with this group
                    // on call 11 and the other on call 12 dialled to 200, the event carries 200,
                    // 11, true, 12.
                    var tevt = new TransferCall(callInfo.dialledNumber, returncall.callId.First(), true, callInfo.callId.First());
                    _backgroundService.SendCallEvent(tevt);
                }
            }
            else
            {
                _ea.GetEvent<NavigateMultiTransferCallListEvent>().Publish(this);
            }
        }

        /// <summary>
        /// Gives callers the shared call control that holds every group.
        /// </summary>
        public ICallControl GetCallControl()
        {
            return _callControl;
        }
        /// <summary>
        /// Same sequence as HideShowTranfer, but it announces FORWARDING mode instead.
        /// </summary>
        private void HideShowForward()
        {
            ForwardMode = false;
            DTMFState = false;
            AttnTransferMode = false;
            TransferMode = false;
            _ea.GetEvent<ShowCallBarButtonEvent>().Publish();
            _ea.GetEvent<NavigateMobileTabsContainer>().Publish();
            CallModeDetails details = new CallModeDetails();
            details.Mode = CallMode.FORWARDING;
            details.Info = CallList.First();
            _ea.GetEvent<CallModeNotification>().Publish(details);
        }

        public string ForwardNumber
        {
            get { return _forwardnum; }
            set
            {
                _forwardnum = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ForwardNumber"));
            }
        }

        public string BlindTransferNumber
        {
            get { return _blindtransfernum; }
            set
            {
                _blindtransfernum = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BlindTransferNumber"));
            }
        }
        public string AttendedTransferNumber
        {
            get { return _attendedtransfernum; }
            set
            {
                _attendedtransfernum = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AttendedTransferNumber"));
            }
        }
       
        /// <summary>
        /// Flips TransferMode and sends a blind transfer of the first call to BlindTransferNumber
        /// as it stands; false and 0 fill the attended flag and second call id that the attended
        /// path uses.
        /// </summary>
        private void TransferCall()
        {
            TransferMode = !TransferMode;
            var callinfo = CallList.First();
            var tevt = new TransferCall(BlindTransferNumber, callinfo.callId.First(), false,0);
            _backgroundService.SendCallEvent(tevt);
        }
        /// <summary>
        /// Flips ForwardMode and sends a ForwardCall for the first call with ForwardNumber as it
        /// stands.
        /// </summary>
        private void ForwardCall()
        {
            ForwardMode = !ForwardMode;
            var callinfo = CallList.First();
            var fevt = new ForwardCall(ForwardNumber, callinfo.callId.First());
            _backgroundService.SendCallEvent(fevt);
        }
        /// <summary>
        /// Finishes an attended transfer once ReferId has been set from outside; with ReferId null
        /// nothing is sent. Errors, such as an empty CallList, are only printed to the console.
        /// </summary>
        public void SelectedAttendedTransferCall()
        {
            try
            {
                AttnTransferMode = false;
                var returncall = CallList.First();
                if (ReferId != null)
                {
                    var callInfo = ReferId.CallList.First();
                    var tevt = new TransferCall(callInfo.dialledNumber, returncall.callId.First(), true, callInfo.callId.First());
                    _backgroundService.SendCallEvent(tevt);
                }
            }
            catch (Exception ex) 
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// Public counterpart of HideShowAttnTranfer without the one-group branch: exactly two
        /// groups transfer to the other, and any other count opens the target list. With a single
        /// group, that means the list is shown rather than a mode change.
        /// </summary>
        public void AttendedTransferCall()
        {
            try
            {
                if (_callControl.CallDisplayList.Count == 2)
                {
                    foreach (var call in _callControl.CallDisplayList)
                    {
                        if (call != this)
                        {
                            ReferId = call;
                            break;
                        }
                    }
                    AttnTransferMode = false;
                    var returncall = CallList.First();
                    if (ReferId != null)
                    {
                        var callInfo = ReferId.CallList.First();
                        var tevt = new TransferCall(callInfo.dialledNumber, returncall.callId.First(), true, callInfo.callId.First());
                        _backgroundService.SendCallEvent(tevt);
                    }
                }
                else
                {
                    _ea.GetEvent<NavigateMultiTransferCallListEvent>().Publish(this);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// Marks this group as the referrer and dials AttendedTransferNumber, passing the number
        /// twice and this group as arguments to DialNumber.
        /// </summary>
        private void MakeAttendedTransferCall()
        {
            try
            {
                AttnTransferMode = false;
                Referror = true;
                _makeCall.DialNumber(AttendedTransferNumber, null, Guid.Empty, AttendedTransferNumber, false, false, this, null);
                // The number is reset to empty half a second later on a thread-pool task;
                // DialNumber has already received the string, so the reset only clears the bound
                // value.
                Task.Run(async () =>
                {
                    await Task.Delay(500);
                    AttendedTransferNumber = "";
                });
            }
            catch (Exception ex) 
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// The one show/hide handler that truly toggles: DTMFState flips and the transfer and
        /// forward modes are cleared, so at most the DTMF flag stays on.
        /// </summary>
        private void HideShowDTMF()
        {
            DTMFState = !DTMFState;
            TransferMode = false;
            AttnTransferMode = false;
            ForwardMode = false;
        }

        /// <summary>
        /// Routes the more-options menu by exact, case-sensitive strings; any other value does
        /// nothing, and exceptions thrown by the called handler are swallowed here.
        /// </summary>
        private void ShowMoreOptions(string option)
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
            }
        }
        /// <summary>
        /// State belongs to the group, not the entry, so every entry gets the same choice: decline
        /// while the group is INCOMINGCALL, end otherwise. An empty CallList sends nothing.
        /// </summary>
        private void EndCall()
        {
            foreach (CallDisplayInfo c in CallList)
            {
                if (State == CallDisplayState.INCOMINGCALL)
                {
                    var dclnevt = new DeclineCallEvent(c.callId.First());
                    _backgroundService.SendCallEvent(dclnevt);
                }
                else
                {
                    var evt = new EndCallEvent(c.callId.First());
                    _backgroundService.SendCallEvent(evt);
                }
            }
        }

        /// <summary>
        /// More than two entries opens a chooser with this group under "splitcall". Otherwise the
        /// first entry leaves: with two entries, the first moves to a new group and the second
        /// stays; with one, the only entry moves and this group is left empty.
        /// </summary>
        private void SplitCalls()
        {
            if (CallList.Count > 2)
            {
                var parameters = new NavigationParameters();
                parameters.Add("splitcall", this);
                _ea.GetEvent<NavigateMultiSplitListEvent>().Publish(parameters);
            }
            else
            {
                SplitCall(CallList.First());
            }
        }

        /// <summary>
        /// Runs on the Avalonia UI thread because it edits collections that views are bound to. The
        /// entry is removed here and wrapped in a new group that copies its state and account name.
        /// That group is registered with the call control, and a SplitCallEvent is sent for the
        /// entry's first call id.
        /// </summary>
        public void SplitCall(CallDisplayInfo info)
        {
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                CallList.Remove(info);
                // Flips triggerEvent on the moved entry and on each entry that remains.
                info.triggerEvent = !info.triggerEvent;
                foreach (CallDisplayInfo c in CallList)
                {
                    c.triggerEvent = !c.triggerEvent;
                }
                // Argument order matches the overload that takes a single CallDisplayInfo, with
                // the audio service before the aggregator.
                var newCollection = new CallCollection(_backgroundService, _callControl, _makeCall, _audioService, _ea, _stringResource, info);
                _callControl.AddToCallList(newCollection);
                // State and account name are set after AddToCallList, so the group is already
                // registered when these change notifications fire.
                newCollection.State = info.state;
                newCollection.AccountName = info.accountName;
                foreach (CallDisplayInfo c in newCollection.CallList)
                {
                    c.triggerEvent = !c.triggerEvent;
                }
                var evt = new SplitCallEvent(info.callId.First());
                _backgroundService.SendCallEvent(evt);

#pragma warning disable CA1416
                if (OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
                {
                    var parameters = new NavigationParameters();
                    parameters.Add("maincall", newCollection);
                    _ea.GetEvent<NavigateMultiInCallScreen>().Publish(parameters);
                }
#pragma warning restore CA1416
            }, Avalonia.Threading.DispatcherPriority.Normal);
            
        }

        /// <summary>
        /// Drops one entry on the UI thread, flips triggerEvent on it and on the rest, ends its
        /// first call id, then publishes UpdateCallsEvent.
        /// </summary>
        private void EndSingleCall(CallDisplayInfo info)
        {
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                CallList.Remove(info);
                info.triggerEvent = !info.triggerEvent;
                foreach (CallDisplayInfo c in CallList)
                {
                    c.triggerEvent = !c.triggerEvent;
                }
                var evt = new EndCallEvent(info.callId.First());
                _backgroundService.SendCallEvent(evt);
                _ea.GetEvent<UpdateCallsEvent>().Publish();
            }, Avalonia.Threading.DispatcherPriority.Normal);    
        }

        /// <summary>
        /// Accepts every entry with the video flag set to true; an exception, such as an entry with
        /// no call ids, is swallowed and skips the entries after it.
        /// </summary>
        private void AnswerVideoCall()
        {
            try
            {
                foreach (CallDisplayInfo c in CallList)
                {
                    var evt = new AcceptCallEvent(c.callId.First(), true);
                    _backgroundService.SendCallEvent(evt);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Audio-only counterpart of AnswerVideoCall, passing false.
        /// </summary>
        private void AnswerCall()
        {
            try
            {
                foreach (CallDisplayInfo c in CallList)
                {
                    var evt = new AcceptCallEvent(c.callId.First(), false);
                    _backgroundService.SendCallEvent(evt);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Folds every group not in LOCALHOLD into the first group that is; at least one held group
        /// must exist, or First throws. Example: held group A with call 5 and active group B with
        /// calls 7 and 8 leave A holding 5, 7 and 8, send MergeCallEvent(5) and drop B. Any other
        /// held groups are untouched.
        /// </summary>
        private void MergeCalls()
        {
            try
            {
                Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Lazy query: it is enumerated again at each use, so it reads CallDisplayList
                    // before any removal happens.
                    var newcalls = _callControl.CallDisplayList.Where(c => c.State != CallDisplayState.LOCALHOLD);
                    var primecall = _callControl.CallDisplayList.First(c => c.State == CallDisplayState.LOCALHOLD);
                    var primecallid = primecall.CallList.First().callId.First();
                    foreach (var newcall in newcalls)
                    {
                        foreach (var newsubcall in newcall.CallList)
                        {
                            primecall.CallList.Add(newsubcall);
                        }
                    }
                    var mevt = new MergeCallEvent(primecallid);
                    _backgroundService.SendCallEvent(mevt);
                    // ToList copies the groups first, so RemoveFromCallList can change
                    // CallDisplayList without breaking this loop.
                    foreach (var removecall in newcalls.ToList())
                    {
                        _callControl.RemoveFromCallList(removecall);
                    }
                    // Flips triggerEvent on every entry now in the held group, including the ones
                    // just moved in.
                    foreach (var c in primecall.CallList)
                    {
                        c.triggerEvent = !c.triggerEvent;
                    }
                    // The refresh is published with a null payload.
                    _ea.GetEvent<RefreshCallListEvent>().Publish(null);
                }, Avalonia.Threading.DispatcherPriority.Normal);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows the call bar and the tabs, then announces CALL mode with the first entry and this
        /// group as details.Call. With an empty CallList, First throws after the two navigation
        /// events have gone out, and the catch hides it.
        /// </summary>
        private void AddCall()
        {
            try
            {
                _ea.GetEvent<ShowCallBarButtonEvent>().Publish();
                _ea.GetEvent<NavigateMobileTabsContainer>().Publish();
                CallModeDetails details = new CallModeDetails();
                details.Mode = CallMode.CALL;
                details.Info = CallList.First();
                details.Call = this;

                _ea.GetEvent<CallModeNotification>().Publish(details);
    
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Each entry toggles on its own videoActive flag, while the label and VideoState end up
        /// showing the last entry handled. Example: first entry with video on and second off gives
        /// the first a RemoveVideoEvent and the second an AddVideoEvent, leaving the AddVideo text
        /// with VideoState false.
        /// </summary>
        private void AddRemoveVideo()
        {
            try
            {
                foreach (CallDisplayInfo c in CallList)
                {
                    if (!c.videoActive)
                    {
                        var evt = new AddVideoEvent(c.callId.First());
                        _backgroundService.SendCallEvent(evt);
                        AddRemoveVideoText = _stringResource.GetString("RemoveVideo");
                        VideoState = true;
                    }
                    else
                    {
                        var evt = new RemoveVideoEvent(c.callId.First());
                        _backgroundService.SendCallEvent(evt);
                        AddRemoveVideoText = _stringResource.GetString("AddVideo");
                        VideoState = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The direction comes from the group's MuteState before the loop, so every entry gets the
        /// same mute or unmute even if the entries differ. MuteState only changes inside the loop,
        /// so an empty CallList leaves it as it was.
        /// </summary>
        private void MuteAudio()
        {
            bool muting = !MuteState;
            foreach (CallDisplayInfo c in CallList)
            {
                if (muting)
                {
                    var evt = new MuteEvent(c.callId.First());
                    _backgroundService.SendCallEvent(evt);
                    MuteState = true;
                }
                else
                {
                    var evt = new UnMuteEvent(c.callId.First());
                    _backgroundService.SendCallEvent(evt);
                    MuteState = false;
                }
            }
        }

        /// <summary>
        /// Per entry, recordBtnActive decides start or stop, and recording goes through the call
        /// control instead of a background event; RecordState and the label follow the last entry
        /// handled.
        /// </summary>
        private void StartStopRecording()
        {
            foreach (CallDisplayInfo c in CallList)
            {
                if (!c.recordBtnActive)
                {
                    RecordState = true;
                    _callControl.StartCallRecording(c.callId.First());
                    RecordingText = _stringResource.GetString("StopRecording");
                }
                else
                {
                    RecordState = false;
                    _callControl.StopCallRecording(c.callId.First(), false);
                    RecordingText = _stringResource.GetString("StartRecording");
                }
            }
        }
        /// <summary>
        /// Holds only the first call id of the first entry; HoldState is not changed here.
        /// </summary>
        public void HoldCall()
        {
            var evt = new HoldEvent(CallList.First().callId.First());
            _backgroundService.SendCallEvent(evt);

        }
        /// <summary>
        /// Resumes that same first call id of the first entry; HoldState is not changed here
        /// either.
        /// </summary>
        public void ResumeCall()
        {
            var evt = new UnHoldEvent(CallList.First().callId.First());
            _backgroundService.SendCallEvent(evt);
        }
    }
}
