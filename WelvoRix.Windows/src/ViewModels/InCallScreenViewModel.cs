/*
 * Runs the in-call screen. Call details, timers and button labels are exposed as bindable
 * properties, and button presses become call events sent through the background service. Display
 * data comes from event-aggregator subscriptions, which run on the UI thread, and from the
 * navigation parameter read in OnNavigatedTo. A refresh is applied only when the update names the
 * call control's current call. The number of calls in the display list, and whether a conference
 * group exists, choose the mode of the add-call button, which AddCall then switches on. The call
 * actions read the current call id when they run, so after a swap they act on the other call.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Holds a string helper that sits next to the view model; nothing in this class itself calls
    /// it.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// Stripts punctuation and whitespace chars
        /// </summary>        
        public static string StripPunctuation(this string s)
        {
            // Builds a copy of the string that keeps only the characters that pass the filter
            // below. For example, "(555) 123-4567" becomes "5551234567". A '+' is a math symbol
            // rather than punctuation, so "+1 555" keeps it and becomes "+1555". A null string
            // throws when the foreach begins, and an empty string returns empty.
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                // Brackets, hyphens and periods count as punctuation here, and spaces, tabs and
                // newlines count as whitespace.
                if (!char.IsPunctuation(c) && !char.IsWhiteSpace(c))
                    sb.Append(c);
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Stays as one instance across navigations because IsNavigationTarget always returns true.
    /// OnNavigatedTo therefore has to reset the per-visit state: mute, the typed DTMF digits, the
    /// speaker state and the labels.
    /// </summary>
    public class InCallScreenViewModel : BindableBase, INavigationAware
    {
        private IContactsService _contactsService;
        private ITabScreenCommands _tabScreenCommands;
        private ICallControl _callcontrol;
        private IBackgroundService _backgroundService;
        private ISettingsService _settingsService;
        private IAudioService _audioService;
        private IAudioDetector _audioDetector;
        private IStringResource _stringResource;
        private IEventAggregator _ea;
        private ILogger<InCallScreenViewModel> _log;
        /// <summary>
        /// Holds the contact matched to the displayed call by FindPerson, or null when no contact
        /// has the call's contact id.
        /// </summary>
        private PersonModel _contact;
        private string _addRemoveVideoText;
        private string _recordingText;
        private Config _config;
        private string _tranferText;
        private string _attendedtranferText;
        /// <summary>
        /// Chooses what AddCall does: ADDCALL with one call, MERGE with several calls and no
        /// conference group, SPLIT with several calls and a conference group. It is set by
        /// UpdateDisplay and OnNavigatedTo.
        /// </summary>
        private CallGroupMode _callGroupModeType;
        /// <summary>
        /// Collects the DTMF digits typed during this visit so the called-party line can echo them.
        /// OnNavigatedTo resets it to empty.
        /// </summary>
        private string _dtmfstring;
        /// <summary>
        /// Holds the slider value. Setting it does not change the audio level; only VolumeCommand
        /// passes it on to the audio detector.
        /// </summary>
        private int _volume;
        /// <summary>
        /// Represents the desired hold state of the current call. HoldCall sends hold or unhold
        /// from it, and call-state updates overwrite it for hold states only.
        /// </summary>
        private bool _holdstate;
        private bool _mutestate;
        private bool _speakerstate;
        private string _calledParty;
        private string _addCallText;
        private string _callstate;
        private string _calltime;
        private string _recordTime;
        private bool _recordingCall;
        private string _accountName;
        private object _keyGestureObject;

        public Preferences UserPreferences { get; set; }
        public DelegateCommand DTMFKeyReleasedCommand { get; private set; }
        public DelegateCommand HoldBtnCommand { get; private set; }
        public DelegateCommand MoreBtnCommand { get; private set; }
        public DelegateCommand MuteBtnCommand { get; private set; }
        public DelegateCommand SpeakerBtnCommand { get; private set; }
        public DelegateCommand<string> AddCallBtnCommand { get; private set; }
        public DelegateCommand<string> EndCallCommand { get; private set; }
        public DelegateCommand<string> DTMFKeyCommand { get; private set; }
        public DelegateCommand VolumeCommand { get; private set; }
        public DelegateCommand StartStopRecordingCommand { get; private set; }
        public DelegateCommand AddVideoCommand { get; private set; }
        public DelegateCommand<string> NavigateBackCommand { get; private set; }
        public DelegateCommand<string> TransferCommand { get; private set; }
        public DelegateCommand SwapCallsCommand { get; private set; }

        public PersonModel Contact
        {
            get { return _contact; }
            set { SetProperty(ref _contact, value); }
        }
        public string AddRemoveVideoText
        {
            get { return _addRemoveVideoText; }
            set { SetProperty(ref _addRemoveVideoText, value); }
        }
        public string RecordingText
        {
            get { return _recordingText; }
            set { SetProperty(ref _recordingText, value); }
        }
        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }
        }
        public string TransferText
        {
            get { return _tranferText; }
            set { SetProperty(ref _tranferText, value); }
        }
        public string AttendedTransferText
        {
            get { return _attendedtranferText; }
            set { SetProperty(ref _attendedtranferText, value); }
        }
        public CallGroupMode CallGroupModeType
        {
            get { return _callGroupModeType; }
            set { SetProperty(ref _callGroupModeType, value); }
        }
        public int Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }
        public bool HoldState
        {
            get { return _holdstate; }
            set { SetProperty(ref _holdstate, value); }
        }
        public bool MuteState
        {
            get { return _mutestate; }
            set { SetProperty(ref _mutestate, value); }
        }
        public bool SpeakerState
        {
            get { return _speakerstate; }
            set { SetProperty(ref _speakerstate, value, "SpeakerState"); }
        }
        public string CalledParty
        {
            get { return _calledParty; }
            set { SetProperty(ref _calledParty, value); }
        }
        public string AddCallText
        {
            get { return _addCallText; }
            set { SetProperty(ref _addCallText, value); }
        }
        public string CallState
        {
            get { return _callstate; }
            set { SetProperty(ref _callstate, value); }
        }
        public string CallTime
        {
            get { return _calltime; }
            set { SetProperty(ref _calltime, value); }
        }

        public string RecordTime
        {
            get { return _recordTime; }
            set { SetProperty(ref _recordTime, value); }
        }

        public bool RecordingCall
        {
            get { return _recordingCall; }
            set { SetProperty(ref _recordingCall, value); }
        }

        public string AccountName
        {
            get { return _accountName; }
            set { SetProperty(ref _accountName, value); }
        }
        public ISettingsService Settings
        {
            get { return _settingsService; }
        }
        public object KeyGestureObject
        {
            get { return _keyGestureObject; }
            set { SetProperty(ref _keyGestureObject, value); }
        }

        /// <summary>
        /// Stores the services, wires each command to its handler, sets the starting labels and
        /// subscribes to call events. Every subscription uses ThreadOption.UIThread, so the
        /// handlers can set bound properties even when the event is published from a background
        /// thread.
        /// </summary>
        public InCallScreenViewModel(ITabScreenCommands tabScreenCommands, IEventAggregator ea, IBackgroundService backgroundService, IContactsService contactsService, ICallControl callcontrol, ISettingsService settingsService, IAudioService audioService, IStringResource stringResource, IAudioDetector audioDetector, ILogger<InCallScreenViewModel> log)
        {
            _tabScreenCommands = tabScreenCommands;
            _callcontrol = callcontrol;
            _backgroundService = backgroundService;
            _settingsService = settingsService;
            _audioService = audioService;
            _stringResource = stringResource;
            _audioDetector = audioDetector;
            _contactsService = contactsService;
            _ea = ea;
            _log = log;

            VolumeCommand = new DelegateCommand(VolumeChanged);
            EndCallCommand = new DelegateCommand<string>(EndCall);
            DTMFKeyCommand = new DelegateCommand<string>(DTMFKeyPressed);
            DTMFKeyReleasedCommand = new DelegateCommand(DTMFKeyReleased);
            HoldBtnCommand = new DelegateCommand(HoldCall);
            MuteBtnCommand = new DelegateCommand(MuteAudio);
            SpeakerBtnCommand = new DelegateCommand(EnableSpeaker);
            AddCallBtnCommand = new DelegateCommand<string>(AddCall);
            StartStopRecordingCommand = new DelegateCommand(StartStopRecording);
            AddVideoCommand = new DelegateCommand(AddRemoveVideo);
            NavigateBackCommand = new DelegateCommand<string>(NavigateBack);
            TransferCommand = new DelegateCommand<string>(TransferCall);
            SwapCallsCommand = new DelegateCommand(SwapCalls);

            // Sets the starting labels before any call update arrives; UpdateDisplay and
            // SetRecordingProperties replace them later.
            RecordingText = _stringResource.GetString("StartRecording");
            AddCallText = _stringResource.GetString("addcall");

            // Call-state updates drive most of the screen through UpdateDisplay, while the two
            // timer events only reformat their clock text.
            ea.GetEvent<CallStateNotification>().Subscribe(UpdateDisplay, ThreadOption.UIThread);
            ea.GetEvent<IncallTimerNotification>().Subscribe(UpdateIncallTime, ThreadOption.UIThread);
            ea.GetEvent<RecordCallTimerNotification>().Subscribe(UpdateRecordTime, ThreadOption.UIThread);
            ea.GetEvent<OutgoingCallCreated>().Subscribe(OutgoingCall, ThreadOption.UIThread);
            ea.GetEvent<MuteUnmute>().Subscribe(ShortCutKeyMuteAudio, ThreadOption.UIThread);
            ea.GetEvent<MuteSpeaker>().Subscribe(ShortCutKeySpeaker, ThreadOption.UIThread);
            // Subscribes to MuteSyncEvent, which this class also publishes from MuteAudio. A mute
            // change made here therefore comes back through MuteSync with the same value, and
            // SetProperty makes that a no-op.
            ea.GetEvent<MuteSyncEvent>().Subscribe(MuteSync, ThreadOption.UIThread);
            ea.GetEvent<LaunchVideoViewNotification>().Subscribe(LaunchVideoEventReceived, ThreadOption.UIThread);

            CallState = "";
            CalledParty = "";
            MuteState = false;
            // Starts the volume at 50. The audio detector is not told of this value until
            // VolumeCommand runs.
            Volume = 50;

            // Takes the first stored Config and Preferences entry. If the collection is empty,
            // these are null.
            Config = settingsService.Config.FirstOrDefault();
            UserPreferences = _settingsService.UserPreferences.FirstOrDefault();
        }

        /// <summary>
        /// Sets the video button label from a video-view launch notification, so that the label
        /// offers removal while video is active.
        /// </summary>
        private void LaunchVideoEventReceived(CallDisplayInfo info)
        {
            if (info.videoActive)
            {
                AddRemoveVideoText = _stringResource.GetString("RemoveVideo");
            }
            else
            {
                AddRemoveVideoText = _stringResource.GetString("AddVideo");
            }
        }

        /// <summary>
        /// Reflects a mute change published anywhere in the app, including this class's own
        /// MuteAudio, without sending another mute event.
        /// </summary>
        private void MuteSync(bool muteaudio)
        {
            MuteState = muteaudio;
        }

        /// <summary>
        /// Looks up the contact whose identifier equals the call's contact id. With no match,
        /// Contact becomes null, which clears any contact shown for a previous call.
        /// </summary>
        private void FindPerson(CallDisplayInfo info)
        {
            var contact = _contactsService.Contacts.FirstOrDefault(c => c.ContactIdentifier == info.contactId);
            Contact = contact;
        }

        /// <summary>
        /// Switches between two calls: it holds the current one, resumes the other, makes the other
        /// current, then refreshes the labels from that call's display entry.
        /// </summary>
        private void SwapCalls()
        {
            var thisCall = _callcontrol.GetCurrentCallId();
            int alterCallIndex = _callcontrol.GetAlternateCall(thisCall);
            // GetAlternateCall returns -1 when there is no other call to swap to. In that case the
            // swap command ends the current call instead.
            if (alterCallIndex == -1)
            {
                // This is a single call so we are just going to call EndCall
                var evt = new EndCallEvent(thisCall);
                _backgroundService.SendCallEvent(evt);
                return;
            }

            // The hold is sent before the unhold, so both calls are briefly on hold rather than
            // both active.
            var holdCall = new HoldEvent(thisCall);
            _backgroundService.SendCallEvent(holdCall);

            var unholdcall = new UnHoldEvent(alterCallIndex);
            _backgroundService.SendCallEvent(unholdcall);

            // Must happen before the display refresh below, because later commands and
            // UpdateDisplay filter on the current call id.
            _callcontrol.SetCurrentCall(alterCallIndex); //set current call
            var info = _callcontrol.CallDisplayList.FindItem(alterCallIndex);
            this.CalledParty = info.calledPartyString;
            FindPerson(info);
            this.CallState = info.stateString;
            SetRecordingProperties(info);
            // A count of zero on the new call's entry clears the clock; otherwise the old call's
            // time stays until the next timer tick.
            if (info.count == 0)
                CallTime = "";

            // Only the two plain hold states change HoldState here. The H450 states that
            // HandleCallState also handles, and all other states, leave it as it was.
            if (info.state == CallDisplayState.REMOTEHOLD)
            {
                HoldState = false;
            }
            else if (info.state == CallDisplayState.LOCALHOLD)
            {
                HoldState = true;
            }
        }
        /// <summary>
        /// Copies the call's recording flag into RecordingCall and picks the matching button text.
        /// It is used after a swap and on each update for the current call.
        /// </summary>
        private void SetRecordingProperties(CallDisplayInfo info)
        {
            RecordingCall = info.recording;
            if (RecordingCall)
            {
                RecordingText = _stringResource.GetString("StopRecording");
            }
            else
            {
                RecordingText = _stringResource.GetString("StartRecording");
            }
        }
        /// <summary>
        /// Toggles recording on the current call. It decides from the display entry's
        /// recordBtnActive flag rather than from RecordingCall, and updates the label before
        /// telling the call control.
        /// </summary>
        private void StartStopRecording()
        {
            var id = _callcontrol.GetCurrentCallId();
            if (!_callcontrol.CallDisplayList.FindItem(id).recordBtnActive)
            {
                RecordingCall = true;
                RecordingText = _stringResource.GetString("StopRecording");
                _callcontrol.StartCallRecording(id);
            }
            else
            {
                RecordingCall = false;
                RecordingText = _stringResource.GetString("StartRecording");
                // The second argument to StopCallRecording is always false from this screen.
                _callcontrol.StopCallRecording(id, false);
            }
        }
        /// <summary>
        /// Asks for video to be added or removed on the current call, depending on whether the
        /// call's display entry reports video as active. The label is switched at once, before any
        /// reply.
        /// </summary>
        private void AddRemoveVideo()
        {
            try
            {
                int id = _callcontrol.GetCurrentCallId();
                if (!_callcontrol.CallDisplayList.FindItem(id).videoActive)
                {
                    AddRemoveVideoText = _stringResource.GetString("RemoveVideo");
                    var evt = new AddVideoEvent(id);
                    _backgroundService.SendCallEvent(evt);
                }
                else
                {
                    AddRemoveVideoText = _stringResource.GetString("AddVideo");
                    var evt = new RemoveVideoEvent(id);
                    _backgroundService.SendCallEvent(evt);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Only logs the release; the tone is stopped by the delayed task started in
        /// DTMFKeyPressed.
        /// </summary>
        private void DTMFKeyReleased()
        {
            _log.LogInformation($"DTMFKeyReleased");
        }
        /// <summary>
        /// Sends one DTMF tone for the pressed key and schedules a stop 110 ms later. The typed
        /// digits are echoed in place of the called-party text.
        /// </summary>
        private void DTMFKeyPressed(string digit)
        {
            _log.LogInformation($"DTMFKeyPressed {digit}");
            // The digit is appended and shown before it is parsed, so the display updates even if
            // parsing later fails.
            _dtmfstring += digit;
            this.CalledParty = _dtmfstring;

            var id = _callcontrol.GetCurrentCallId();
            int dtmfcode = 0;
            // '#' and '*' are sent as their character codes 35 and 42, while digit keys are sent
            // as their numeric value: "7" becomes 7. Any other text makes Int32.Parse throw a
            // FormatException, and no event is sent.
            if (digit == "#")
                dtmfcode = 35;
            else if (digit == "*")
                dtmfcode = 42;
            else
                dtmfcode = Int32.Parse(digit);
            var evt = new DTMFDigit(dtmfcode, id);

            _backgroundService.SendCallEvent(evt);
            // Start a task to delay 110ms then send off the next message
            Task.Run(async () =>
            {
                await Task.Delay(110);
                var e = new DTMFStop(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(e);
            });
        }
        /// <summary>
        /// Does one of three things depending on CallGroupModeType. ADDCALL switches the app into
        /// normal call mode and closes this screen so a new number can be dialled. MERGE and SPLIT
        /// send the matching request for the current call and keep the screen open.
        /// </summary>
        private void AddCall(string navigatePath)
        {
            if (CallGroupModeType == CallGroupMode.ADDCALL)
            {
                _ea.GetEvent<CallModeNotification>().Publish(new CallModeDetails(CallMode.CALL, null));
                _tabScreenCommands.CloseCallScreenCompositeCommand.Execute(navigatePath);
            }
            else if (CallGroupModeType == CallGroupMode.MERGE)
            {
                var evt = new MergeCallEvent(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(evt);
            }
            else if (CallGroupModeType == CallGroupMode.SPLIT)
            {
                var evt = new SplitCallEvent(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(evt);
            }
        }
        /// <summary>
        /// Passes the bound slider value to the audio detector. The value is not checked or clamped
        /// here.
        /// </summary>
        private void VolumeChanged()
        {
            _audioDetector.SetVolume(Volume);
        }
        /// <summary>
        /// Saves SpeakerState into the first stored preferences and re-initialises the audio
        /// devices. It relies on SpeakerState already holding the wanted value, either through the
        /// binding or through ShortCutKeySpeaker. It also assumes at least one preferences entry
        /// exists.
        /// </summary>
        private void EnableSpeaker()
        {
            var userPreferences = Settings.UserPreferences.FirstOrDefault();
            if (SpeakerState)
            {
                userPreferences.SpeakerMode = true;
            }
            else
            {
                userPreferences.SpeakerMode = false;
            }
            Settings.UpdatePreferences(userPreferences);
            // The preference is saved before the devices are re-initialised, so InitAudioDevices
            // can read the new speaker mode.
            Settings.SaveChanges();

            _audioService.InitAudioDevices();
        }
        /// <summary>
        /// Handles the keyboard shortcut by flipping SpeakerState itself, because no button binding
        /// has changed it, and then applying it through EnableSpeaker.
        /// </summary>
        private void ShortCutKeySpeaker()
        {
            if (SpeakerState)
            {
                SpeakerState = false;
                EnableSpeaker();
            }
            else
            {
                SpeakerState = true;
                EnableSpeaker();
            }
        }
        /// <summary>
        /// Handles the keyboard shortcut by flipping MuteState, then sending it through MuteAudio
        /// exactly as the button path does.
        /// </summary>
        private void ShortCutKeyMuteAudio()
        {
            if (MuteState)
            {
                MuteState = false;
                MuteAudio();
            }
            else
            {
                MuteState = true;
                MuteAudio();
            }
        }
        /// <summary>
        /// Sends mute or unmute for the current call to match MuteState, then publishes MuteState
        /// so other listeners can show the same state.
        /// </summary>
        private void MuteAudio()
        {
            if (MuteState)
            {
                var muteCall = new MuteEvent(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(muteCall);
                _ea.GetEvent<MuteSyncEvent>().Publish(MuteState);
            }
            else
            {
                var unMuteCall = new UnMuteEvent(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(unMuteCall);
                _ea.GetEvent<MuteSyncEvent>().Publish(MuteState);
            }
        }
        /// <summary>
        /// Sends hold when HoldState is true and unhold otherwise. HoldState must already hold the
        /// wanted state when this runs.
        /// </summary>
        private void HoldCall()
        {
            if (HoldState)
            {
                var holdCall = new HoldEvent(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(holdCall);
            }
            else
            {
                var holdCall = new UnHoldEvent(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(holdCall);
            }
        }
        /// <summary>
        /// Fills the called party and contact as soon as an outgoing call is created, before any
        /// state update arrives.
        /// </summary>
        private void OutgoingCall(CallDisplayInfo info)
        {
            CalledParty = info.calledPartyString;
            FindPerson(info);
        }
        /// <summary>
        /// Formats the call clock as m:ss, with minutes padded to two digits, below one hour, and
        /// as h:mm:ss from one hour on, with hours unpadded. Hours 0, minutes 5 and seconds 7 give
        /// "05:07". Hours 1, minutes 2 and seconds 30 give "1:02:30". It is called for every timer
        /// tick, without checking which call the tick belongs to.
        /// </summary>
        private void UpdateIncallTime(CallDisplayInfo info)
        {
            try
            {
                string strTime = "";

                if (info.hours == 0)
                {
                    if (info.minutes <= 9)
                    {
                        strTime += "0";
                    }
                    strTime += info.minutes.ToString();
                    strTime += ":";
                    if (info.seconds <= 9)
                    {
                        strTime += "0";
                    }
                    strTime += info.seconds.ToString();
                    this.CallTime = strTime;
                }
                else
                {
                    strTime = "";
                    strTime += info.hours.ToString();
                    strTime += ":";
                    if (info.minutes <= 9)
                    {
                        strTime += "0";
                    }
                    strTime += info.minutes.ToString();
                    strTime += ":";
                    if (info.seconds <= 9)
                    {
                        strTime += "0";
                    }
                    strTime += info.seconds.ToString();
                    this.CallTime = strTime;
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Formats the recording clock from the record-time fields, with the same padding rules as
        /// UpdateIncallTime. Recording minutes 0 and seconds 45 give "00:45".
        /// </summary>
        private void UpdateRecordTime(CallDisplayInfo info)
        {
            try
            {
                string strTime = "";

                if (info.recordHours == 0)
                {
                    if (info.recordMinutes <= 9)
                    {
                        strTime += "0";
                    }
                    strTime += info.recordMinutes.ToString();
                    strTime += ":";
                    if (info.recordSeconds <= 9)
                    {
                        strTime += "0";
                    }
                    strTime += info.recordSeconds.ToString();
                    this.RecordTime = strTime;
                }
                else
                {
                    strTime = "";
                    strTime += info.recordHours.ToString();
                    strTime += ":";
                    if (info.recordMinutes <= 9)
                    {
                        strTime += "0";
                    }
                    strTime += info.recordMinutes.ToString();
                    strTime += ":";
                    if (info.recordSeconds <= 9)
                    {
                        strTime += "0";
                    }
                    strTime += info.recordSeconds.ToString();
                    this.RecordTime = strTime;
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Refreshes the screen from a call-state update. Call fields change only when the update
        /// includes the current call id. The add-call mode and the transfer label are recomputed
        /// from the call lists for every update, even one without info.
        /// </summary>
        private void UpdateDisplay(CallUpdate cu)
        {
            var info = cu._info;
            if (info != null)
            {
                var thisCall = _callcontrol.GetCurrentCallId();
                if (info.callId.Contains(thisCall))
                {
                    // A code other than -1 means the update carries a status text, which is shown
                    // instead of the generic state string.
                    if (info.code != -1)
                    {
                        CallState = info.statusText;
                    }
                    else
                    {
                        CallState = info.stateString;
                    }
                    CalledParty = info.calledPartyString;
                    FindPerson(info);
                    HandleCallState(info.state);
                    SetRecordingProperties(info);
                }
            }

            // With no calls in the display list, neither branch runs, and the mode and labels keep
            // their last values.
            if (_callcontrol.CallDisplayList.Count == 1)
            {
                CallGroupModeType = CallGroupMode.ADDCALL;
                AddCallText = _stringResource.GetString("addcall");
            }
            else if (_callcontrol.CallDisplayList.Count > 1)// we are two calls so merge is possible
            {
                // An empty conference group list means the calls are separate, so the button
                // offers merge; otherwise it offers split.
                if (_callcontrol.ConferenceGroupList.Count == 0)
                {
                    CallGroupModeType = CallGroupMode.MERGE;
                    AddCallText = _stringResource.GetString("merge");
                }
                else
                {
                    CallGroupModeType = CallGroupMode.SPLIT;
                    AddCallText = _stringResource.GetString("split");

                }

                var thisCall = _callcontrol.GetCurrentCallId();
                var alterCall = _callcontrol.GetAlternateCall(thisCall);
                // With more than one call, -1 can still come back. In that case the plain
                // "Transfer" label is used instead of naming a target.
                if (alterCall == -1)
                {
                    TransferText = _stringResource.GetString("Transfer");
                }
                else
                {
                    var info2 = _callcontrol.CallDisplayList.FindItem(alterCall);
                    // For example, with the other call's party string "Alice", the label reads the
                    // TransferTo text, a space, then "Alice".
                    TransferText = _stringResource.GetString("TransferTo") + " " + info2.calledPartyString;
                }


            }

            // The video label is refreshed from every update that has info, even one for a call
            // other than the current one.
            if (info != null)
            {
                if (info.videoActive)
                {
                    AddRemoveVideoText = _stringResource.GetString("RemoveVideo");
                }
                else
                {
                    AddRemoveVideoText = _stringResource.GetString("AddVideo");
                }
            }

        }
        /// <summary>
        /// Maps hold states to the hold button. Local hold, plain or H450, means this side holds,
        /// so HoldState is true. Remote hold means the far end holds, so HoldState is false. Any
        /// other state keeps the current value.
        /// </summary>
        private void HandleCallState(CallDisplayState state)
        {
            if (state == CallDisplayState.REMOTEHOLD)
            {
                HoldState = false;
            }
            else if (state == CallDisplayState.LOCALHOLD)
            {
                HoldState = true;
            }
            else if (state == CallDisplayState.PUB_STATE_H450_HOLD_REMOTE)
            {
                HoldState = false;
            }
            else if (state == CallDisplayState.PUB_STATE_H450_HOLD_LOCAL)
            {
                HoldState = true;
            }
        }
        /// <summary>
        /// Closes the call screen without touching the call, which keeps running.
        /// </summary>
        private void NavigateBack(string navigatePath)
        {
            _tabScreenCommands.CloseCallScreenCompositeCommand.Execute(navigatePath);
        }
        /// <summary>
        /// With more than one call, this transfers the current call to the other call's SIP address
        /// in one step and closes the screen. With a single call, it switches the app into transfer
        /// mode and closes the screen so a target can be chosen.
        /// </summary>
        private void TransferCall(string navigatePath)
        {
            if (_callcontrol.CallDisplayList.Count > 1)
            {
                var attendedTransfer = _callcontrol.GetCurrentCallId();
                var previous = _callcontrol.GetAlternateCall(attendedTransfer);
                // Passes the current call id and the alternate id along with the alternate's
                // address; the third argument is always true here.
                var evt = new TransferCall(_callcontrol.CallDisplayList.FindItem(previous).sipAddress, attendedTransfer, true, previous);
                _backgroundService.SendCallEvent(evt);
                _tabScreenCommands.CloseCallScreenCompositeCommand.Execute(navigatePath);
            }
            else
            {
                _ea.GetEvent<CallModeNotification>().Publish(new CallModeDetails(CallMode.TRANSFER, null));
                _tabScreenCommands.CloseCallScreenCompositeCommand.Execute(navigatePath);
            }
        }
        /// <summary>
        /// Switches the app back to normal call mode, clears the recording flag, closes the screen,
        /// then sends the end-call event for the current call.
        /// </summary>
        private void EndCall(string navigatePath)
        {
            _ea.GetEvent<CallModeNotification>().Publish(new CallModeDetails(CallMode.CALL, null));

            if (RecordingCall)
            {
                RecordingCall = false;
            }
            _tabScreenCommands.CloseCallScreenCompositeCommand.Execute(navigatePath);

            // The current call id is read after the screen is closed.
            int callid = _callcontrol.GetCurrentCallId();
            var alterCallId = _callcontrol.GetAlternateCall(callid);
            var evt = new EndCallEvent(callid);
            _backgroundService.SendCallEvent(evt);
        }


        /// <summary>
        /// Refreshes the screen from the "callinfo" navigation parameter and resets per-visit
        /// state, because the same instance is reused. The parameter is used only if it is a
        /// CallDisplayInfo that includes the current call id.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var info = navigationContext.Parameters["callinfo"] as CallDisplayInfo;
            if (info != null)
            {
                var thisCallId = _callcontrol.GetCurrentCallId();
                if (info.callId.Contains(thisCallId))
                {
                    if (info.code != -1)
                    {
                        CallState = info.statusText;
                    }
                    else
                    {
                        CallState = info.stateString;
                    }
                    CalledParty = info.calledPartyString;
                    FindPerson(info);
                }
            }

            // Unlike UpdateDisplay, this sets the mode and transfer label but not AddCallText.
            if (_callcontrol.CallDisplayList.Count == 1)
            {
                CallGroupModeType = CallGroupMode.ADDCALL;
                TransferText = _stringResource.GetString("Transfer");
            }
            else if (_callcontrol.CallDisplayList.Count > 1)// we are two calls so merge is possible
            {
                if (_callcontrol.ConferenceGroupList.Count == 0)
                {
                    CallGroupModeType = CallGroupMode.MERGE;
                }
                else
                {
                    CallGroupModeType = CallGroupMode.SPLIT;
                }

                // With more than one call, an alternate call is expected here. Unlike
                // UpdateDisplay, -1 is not checked before the lookup. The label gets no
                // space before the name.
                var alterCall = _callcontrol.GetAlternateCall(_callcontrol.GetCurrentCallId());
                var info2 = _callcontrol.CallDisplayList.FindItem(alterCall);
                TransferText = _stringResource.GetString("TransferTo") + info2.calledPartyString;
            }


            // Reloads the speaker toggle from saved preferences on each visit. It assumes at least
            // one preferences entry exists.
            if (!Settings.UserPreferences.FirstOrDefault().SpeakerMode)
            {
                SpeakerState = false;
            }
            else
            {
                SpeakerState = true;
            }

            // Every visit starts unmuted on screen and with no typed DTMF digits. No unmute event
            // is sent.
            MuteState = false;
            _dtmfstring = "";
        }

        /// <summary>
        /// Always returning true makes the region reuse this instance for every navigation to the
        /// view, rather than creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Does nothing on leaving. The event subscriptions stay active, so updates keep changing
        /// the properties while the screen is away.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }


    }
}
