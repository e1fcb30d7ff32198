/*
 * View model for the detail screen of one recents entry. It receives a CallSummary through Prism
 * navigation and sorts its call details newest first. Its commands dial, transfer, forward or
 * message the summary's number, delete the summary, and export, play or delete the recording of
 * each call. Call-mode changes arrive on the UI thread through CallModeNotification and are
 * mirrored into CallModeDetails. Recording playback runs through IRecordAudioService, which calls
 * back into this object, while a static one-second timer advances Count. Windows, macOS and Linux
 * get tablet views and a save dialog; other platforms get phone views and the service's own send
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Prism.Events;
using Prism.Commands;
using Prism.Navigation.Regions;
using Prism.Navigation;
using Avalonia.Threading;
using welvorix.core;
using welvorix.services.interfaces;
using System.Collections.ObjectModel;
using Prism.Ioc;
using Avalonia.Platform.Storage;
using Avalonia.Controls.ApplicationLifetimes;
using System.IO;

namespace welvorix.avalonia
{
    /// <summary>
    /// Implements the three recording callback interfaces so PlayPause can hand this one object to
    /// IRecordAudioService as the stopped, start and position handler.
    /// </summary>
    public class RecentsDetailViewModel : ViewModelBase, IRecordPlayStoppedCallBack, IRecordPlayStartCallBack, IRecordGetPositionCallBack
    {
        IStringResource _stringResource;

        private IContactsService _contactsService;
        private IRegionManager _regionManager;
        private IMakeCall _makecall;
        private ISettingsService _settings;
        private IBackgroundService _backgroundService;
        private ICallControl _callControl;
        private IEventAggregator _ea;
        private IRecordAudioService _recordAudioService;

        private IAudioService _audioService;
        private IErrorMessageResource _errorResource;

        private CallSummary _summary;
        private SortableObservableCollection<CallDetail> _recentCalls;
        /// <summary>
        /// Slider count for the recording being played: reset to 0 on start, stop and delete, and
        /// replaced on each timer tick with the value computed by IRecordAudioService.
        /// </summary>
        private double _count;
        /// <summary>
        /// Toggled rather than set, so SetProperty sees a different value on every update and
        /// raises a change notification even when the mode itself is unchanged.
        /// </summary>
        private bool _callmodetrigger;
        private CallModeDetails? _callModeDetails;
        /// <summary>
        /// Static, so one timer is shared by every instance of this class; OnRecordPlayStart
        /// creates it only while it is null, and OnRecordPlayStopped disposes it and sets it back
        /// to null.
        /// </summary>
        private static System.Threading.Timer SliderTimer;
        /// <summary>
        /// Detail last passed to PlayPause; each timer tick reads its AudioFile, so a null here
        /// gives the service a null audio file.
        /// </summary>
        private CallDetail _playingDetail = null;
        /// <summary>
        /// Holds the detail between RequestDeleteRecording and the confirm or cancel command; null
        /// means no delete is waiting.
        /// </summary>
        private CallDetail _pendingDeleteDetail = null;
        private bool _deleteRecordingConfirmVisible = false;

        public DelegateCommand<CallSummary> MessageCommand { get; private set; }
        public DelegateCommand<CallSummary> VoiceCallCommand { get; private set; }
        public DelegateCommand<CallSummary> TransferCallCommand { get; private set; }
        public DelegateCommand<CallSummary> ForwardCallCommand { get; private set; }
        public DelegateCommand<CallSummary> VideoCallCommand { get; private set; }
        public DelegateCommand NavigateBackToMasterCommand { get; private set; }
        public DelegateCommand<CallDetail> DeleteFileCommand { get; private set; }
        public DelegateCommand<CallDetail> LaunchRecordFileCommand { get; private set; }
        public DelegateCommand<CallDetail> PlayPauseFileCommand { get; private set; }
        public DelegateCommand ConfirmDeleteRecordingCommand { get; private set; }
        public DelegateCommand CancelDeleteRecordingCommand { get; private set; }
        public DelegateCommand DeleteCallSummaryCommand { get; private set; }
        /// <summary>
        /// Bound with an object array whose first element is a CallDetail and whose second is a
        /// boxed double; see UpdateSliderPosition.
        /// </summary>
        public DelegateCommand<object[]> SetSliderPositionCommand { get; private set; }
        public DelegateCommand PositionCommand { get; private set; }

        /// <summary>
        /// Replaced as a whole object; OnNavigatedTo and DeleteRecordedFile both sort the detail
        /// list before assigning it here, so bindings only ever see it newest first.
        /// </summary>
        public CallSummary Summary { get { return _summary; } set { SetProperty(ref _summary, value); } }
        public SortableObservableCollection<CallDetail> RecentCalls { get { return _recentCalls; } set { SetProperty(ref _recentCalls, value); } }
        public double Count { get { return _count; } set { SetProperty(ref _count, value); } }
        public bool CallModeTrigger { get { return _callmodetrigger; } set { SetProperty(ref _callmodetrigger, value); } }
        public CallModeDetails? CallModeDetails { get { return _callModeDetails; } set { SetProperty(ref _callModeDetails, value); } }
        public bool DeleteRecordingConfirmVisible { get { return _deleteRecordingConfirmVisible; } set { SetProperty(ref _deleteRecordingConfirmVisible, value); } }
        
        private string _title = String.Empty;
        private string _noneText = String.Empty;
        private bool _recentsContactTrigger = false;
        private PersonDetail _primaryDetail;
        private ContactDetail _detailSelection;
        private string _entry = "";
        private Profile _activeProfile;


        /// <summary>
        /// Reassigned to the settings' message summaries at the start of each message lookup; being
        /// an auto-property, the reassignment raises no change notification.
        /// </summary>
        public ObservableCollection<MessageSummary> Messages { get; set; } = new ObservableCollection<MessageSummary>();
        public RecentsDetailViewModel(IBackgroundService backgroundService, ISettingsService settings, ICallControl callControl, IContactsService contactsservice,
                                IRegionManager regionManager, IAudioService audioService, IRecordAudioService recordAudioService, IStringResource stringResource, IErrorMessageResource errorResource,
                                    IMakeCall makecall, IEventAggregator ea)
        {
            _backgroundService = backgroundService;
            _callControl = callControl;
            _contactsService = contactsservice;
            _errorResource = errorResource;
            _stringResource = stringResource;
            _recordAudioService = recordAudioService;
            _regionManager = regionManager;
            _audioService = audioService;
            _makecall = makecall;
            _settings = settings;
            _ea = ea;

            // Read once at construction; later profile changes are not picked up by this view
            // model.
            ActiveProfile = _settings.ActiveProfile();

            VoiceCallCommand = new DelegateCommand<CallSummary>(VoiceCall);
            TransferCallCommand = new DelegateCommand<CallSummary>(TransferCall);
            ForwardCallCommand = new DelegateCommand<CallSummary>(ForwardCall);
            VideoCallCommand = new DelegateCommand<CallSummary>(VideoCall);
            MessageCommand = new DelegateCommand<CallSummary>(MessageNumber);
            DeleteFileCommand = new DelegateCommand<CallDetail>(RequestDeleteRecording);
            ConfirmDeleteRecordingCommand = new DelegateCommand(ConfirmDeleteRecording);
            CancelDeleteRecordingCommand = new DelegateCommand(CancelDeleteRecording);
            PlayPauseFileCommand = new DelegateCommand<CallDetail>(PlayPause);
            DeleteCallSummaryCommand = new DelegateCommand(DeleteCallSummary);
            LaunchRecordFileCommand = new DelegateCommand<CallDetail>(LaunchRecordedFileAsync);
            NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
            SetSliderPositionCommand = new DelegateCommand<object[]>(UpdateSliderPosition);

            // The literal fallbacks apply when the string resource returns null for the key.
            NoneText = _stringResource.GetString("None") ?? "None";
            Title = _stringResource.GetString("Call") ?? "Call";
            // An empty summary gives bindings a non-null object before the first navigation
            // supplies the real one.
            Summary = new CallSummary();
            Count = 0;
            // Subscribed on the UI thread because UpdateCallMode writes bound properties.
            _ea.GetEvent<CallModeNotification>().Subscribe(UpdateCallMode, ThreadOption.UIThread);
            CallModeDetails = _callControl.GetCallMode();
        }
        
        public ISettingsService Settings
        {
            get { return _settings; }
        }

        public bool RecentsContactTrigger { get { return _recentsContactTrigger; } set { SetProperty(ref _recentsContactTrigger, value); } }
        public string Title { get => _title; set { SetProperty(ref _title, value); } }
        public string NoneText { get => _noneText; set { SetProperty(ref _noneText, value); } }
        public PersonDetail SelectedPrimaryDetail { get => _primaryDetail; set { SetProperty(ref _primaryDetail, value); } }
        public string DetailEntry { get { return _entry; } set { SetProperty(ref _entry, value); } }
        public ContactDetail ContactDetailSelection { get { return _detailSelection; } set { SetProperty(ref _detailSelection, value); } }
        public Profile ActiveProfile { get { return _activeProfile; } set { SetProperty(ref _activeProfile, value); } }

        private void CallContact(PersonDetail pd)
        {

        }
                
        /// <summary>
        /// Handler for CallModeNotification: stores the new mode and flips CallModeTrigger so views
        /// re-read it.
        /// </summary>
        private void UpdateCallMode(CallModeDetails cmd)
        {
            CallModeDetails = cmd;
            CallModeTrigger = !CallModeTrigger;
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Flipped on every arrival so bound views react even when the same summary is shown
            // again.
            RecentsContactTrigger = !RecentsContactTrigger;
            // Without a CallSummary parameter the previously shown Summary stays in place.
            if (navigationContext.Parameters.ContainsKey("CallSummary"))
            {
                var item = navigationContext.Parameters.GetValue<CallSummary>("CallSummary");
                // Sorts by endDate descending, e.g. details ending at 10:00, 12:00 and 11:00
                // become 12:00, 11:00, 10:00; the sorted list replaces the list on the received
                // summary before it is assigned.
                ObservableCollection<CallDetail> OrderedCollection = new ObservableCollection<CallDetail>(item.CallDetailList.OrderByDescending(i => i.endDate));
                item.CallDetailList = new ObservableCollection<CallDetail>(OrderedCollection);
                Summary = item;

            }
            // The call mode is re-read on each arrival, since it may have changed while this view
            // was not shown.
            CallModeDetails = _callControl.GetCallMode();
        }
               

        /// <summary>
        /// Removal is left to subscribers of DeleteCallSummaryEvent; this method only publishes the
        /// summary and returns to the recents list.
        /// </summary>
        private void DeleteCallSummary()
        {
            _ea.GetEvent<DeleteCallSummaryEvent>().Publish(Summary);
            NavigateBackToMaster();
        }

        //#############################################################################
        //#################### Calls
        //#############################################################################
        private void TransferCall(CallSummary cs)
        {
            // Any exception ends the transfer silently; if it is thrown before the mode update,
            // the call mode is left unchanged.
            try
            {
                string dialledNumber = cs.Number;
                var name = cs.Name;
                // A null or empty number makes the command do nothing.
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    // The transfer targets the first call id of the current call's info from
                    // ICallControl.
                    var callmode = _callControl.GetCallMode();
                    var call = callmode.HasValue ? callmode.GetValueOrDefault().Info : null;
                    welvorix.core.Events.TransferCall tec = new welvorix.core.Events.TransferCall(dialledNumber, call.callId.First(), false, 0);
                    _backgroundService.SendCallEvent(tec);
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(500);
                        dialledNumber = "";
                    });
                    // After the event is sent, the mode is set to CALL both here and in
                    // ICallControl, and the trigger is flipped so bound views update.
                    CallModeDetails cmd = new CallModeDetails();
                    cmd.Mode = CallMode.CALL;
                    CallModeDetails = cmd;
                    CallModeTrigger = !CallModeTrigger;
                    _callControl.SetCallMode(cmd);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Same flow as TransferCall but sends a ForwardCall event for the first call id of the
        /// current call.
        /// </summary>
        private void ForwardCall(CallSummary cs)
        {
            try
            {
                string dialledNumber = cs.Number;
                string name = cs.Name;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    var callmode = _callControl.GetCallMode();
                    var call = callmode.HasValue ? callmode.GetValueOrDefault().Info : null;
                    welvorix.core.Events.ForwardCall tec = new welvorix.core.Events.ForwardCall(dialledNumber, call.callId.First());

                    _backgroundService.SendCallEvent(tec);
                    // One second after sending, on a pool thread, HideCallBarButtonEvent is
                    // published if ICallControl no longer lists any displayed calls.
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(1000);
                        dialledNumber = "";
                        if (_callControl.CallDisplayList.Count == 0)
                        {
                            _ea.GetEvent<HideCallBarButtonEvent>().Publish();
                        }
                    });
                    CallModeDetails cmd = new CallModeDetails();
                    cmd.Mode = CallMode.CALL;
                    CallModeDetails = cmd;
                    CallModeTrigger = !CallModeTrigger;
                    _callControl.SetCallMode(cmd);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Dials through IMakeCall with Guid.Empty and the number passed both as the number to dial
        /// and as a later argument; VideoCall differs only by passing true as the sixth argument.
        /// </summary>
        private void VoiceCall(CallSummary cs)
        {
            try
            {
                string dialledNumber = cs.Number;
                string name = cs.Name;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, name, Guid.Empty, dialledNumber, false, false, null, null);
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(500);
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Same as VoiceCall except for the sixth DialNumber argument, which is true here.
        /// </summary>
        private void VideoCall(CallSummary cs)
        {
            try
            {
                string name = cs.Name;
                string dialledNumber = cs.Number;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, name, Guid.Empty, dialledNumber, false, true, null, null);
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(500);
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception e)
            {
            }
        }

        //#############################################################################
        //#################### Message
        //#############################################################################
        private void MessageNumber(CallSummary summary)
        {
            // With a linked contact, MessageContact publishes a launch event, and this method
            // still goes on to navigate by number as well.
            if (summary.Contact != null)
            {
                var contact = summary.Contact;
                MessageContact(contact);  
            }
            // Collects conversations whose first number equals the summary's number by exact
            // string comparison, so numbers written in a different format do not match.
            ObservableCollection<MessageSummary> OrderedCollection = new ObservableCollection<MessageSummary>();
            Messages = _settings.MessageSummaries;
            foreach (var m in Messages)
            {
                if (m.MessageNumbersList.Count > 0)
                {
                    if (m.MessageNumbersList.First().Number == summary.Number)
                    {
                        OrderedCollection.Add(m);
                    }
                }
            }
            // No matching conversation opens a new-message view with the summary; otherwise the
            // last match in settings order opens its conversation.
            if (OrderedCollection.Count == 0)
            {
                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("summary", summary);
                navigationParameters.Add("FromRecents", true);
                // On desktop platforms the tablet view opens inside the RecentsDetailView region;
                // elsewhere the phone view replaces the MasterDetailView region.
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    navigationParameters.Add("viewtype", "NewMessageTablet");
                    _regionManager.RequestNavigate("RecentsDetailView", "NewMessageTablet", navigationParameters);
                }
                else
                {
                    navigationParameters.Add("viewtype", "NewMessage");
                    _regionManager.RequestNavigate("MasterDetailView", "NewMessage", navigationParameters);
                }
            }
            else
            {
                var m = OrderedCollection.Last();
                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("summary", m);
                navigationParameters.Add("FromRecents", true);
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    navigationParameters.Add("viewtype", "MessageDetailTablet");
                    _regionManager.RequestNavigate("RecentsDetailView", "MessageDetailTablet", navigationParameters);
                }
                else
                {
                    navigationParameters.Add("viewtype", "MessageDetail");
                    _regionManager.RequestNavigate("MasterDetailView", "MessageDetail", navigationParameters);
                }
            }
        }

        /// <summary>
        /// Same matching as MessageNumber but keyed on the contact, with the result published as
        /// LaunchNewMessage or LaunchMessaging events instead of region navigation.
        /// </summary>
        private void MessageContact(PersonModel contact)
        {
            ObservableCollection<MessageSummary> OrderedCollection = new ObservableCollection<MessageSummary>();
            Messages = _settings.MessageSummaries;
            foreach (var m in Messages)
            {
                if (m.MessageNumbersList.Count > 0)
                {
                    // Compares against the contact's first Phone detail; a contact with no phone
                    // detail matches no conversation.
                    if (m.MessageNumbersList.First().Number == contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber)?.Detail)
                    {
                        OrderedCollection.Add(m);
                    }
                }
            }
            if (OrderedCollection.Count == 0)
            {
                _ea.GetEvent<LaunchNewMessage>().Publish(contact);
            }
            else
            {
                // When several conversations match, the last one in settings order is opened.
                var m = OrderedCollection.Last();
                _ea.GetEvent<LaunchMessaging>().Publish(m);
            }
        }


        //#############################################################################
        //#################### Recorded Messages
        //#############################################################################
        private void NavigateBackToMaster()
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                navigationParameters.Add("viewtype", "RecentsScreenTablet");
                _regionManager.RequestNavigate("MasterDetailView", "RecentsScreenTablet", navigationParameters);
            }
            else
            {
                navigationParameters.Add("viewtype", "RecentsScreen");
                _regionManager.RequestNavigate("MasterDetailView", "RecentsScreen", navigationParameters);
            }
        }

        /// <summary>
        /// Clears the recording flag and file name when the file is no longer on disk; File.Exists
        /// returns false for a null or empty name, so such a detail is cleared too if it is flagged
        /// as recorded.
        /// </summary>
        public void CheckRecentsRecordingFile(CallDetail detail)
        {
            if (!File.Exists(detail.recordFileName))
            {
                if (detail.recordFile)
                {
                    detail.recordFile = false;
                    detail.recordFileName = "";
                }
            }
        }

        /// <summary>
        /// async void command handler; exceptions after an await are still caught by the try block
        /// here, so a failed export is silently ignored.
        /// </summary>
        private async void LaunchRecordedFileAsync(CallDetail detail)
        {
            try
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    if (File.Exists(detail.recordFileName))
                    {
                        // The source path is captured before awaiting the picker, and the copy
                        // uses this captured value.
                        var oldlocation = detail.recordFileName;
                        var _appConfiguration = ContainerLocator.Container.Resolve<IAppConfiguration>();
                        string foldername = _appConfiguration.AccountName();
                        // The save dialog starts in a folder named after the account, under the
                        // folder that EnvironmentUtils returns.
                        string path1 = Path.Combine(EnvironmentUtils.GetFolderPath(false) ?? "", foldername);
                        string filename = Path.GetFileName(detail.recordFileName);
                        // Only a classic desktop lifetime has a main window to host the picker;
                        // under any other lifetime nothing happens.
                        if (Avalonia.Application.Current.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                        {
                            var topLevel = Avalonia.Controls.TopLevel.GetTopLevel(desktop.MainWindow);
                            var suggestedStartLocation = await topLevel.StorageProvider.TryGetFolderFromPathAsync(new Uri(path1));
                            var result = await topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
                            {
                                SuggestedFileName = filename,
                                SuggestedStartLocation = suggestedStartLocation,
                            });
                            // A cancelled picker yields null and nothing is copied.
                            string path = result?.TryGetLocalPath();
                            if (path != null)
                            {
                                // An existing file at the chosen path is left as it is, and no
                                // copy is made.
                                if (!File.Exists(path)) {
                                    System.IO.File.Copy(oldlocation, path);
                                }
                            }
                        }
                    }

                }
                else
                {
                    // On other platforms the export is handed to the record audio service.
                    _recordAudioService.SendRecordedFile(detail);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// First step of the two-step delete: stores the detail and shows the confirmation; a null
        /// detail is ignored.
        /// </summary>
        private void RequestDeleteRecording(CallDetail detail)
        {
            if (detail == null) return;
            _pendingDeleteDetail = detail;
            DeleteRecordingConfirmVisible = true;
        }

        /// <summary>
        /// Drops the pending detail and hides the confirmation without touching the file.
        /// </summary>
        private void CancelDeleteRecording()
        {
            _pendingDeleteDetail = null;
            DeleteRecordingConfirmVisible = false;
        }

        private void ConfirmDeleteRecording()
        {
            // The detail is taken into a local and the field cleared before deleting, so the
            // dialog closes and no stale request remains even though the delete itself runs
            // afterwards.
            var detail = _pendingDeleteDetail;
            DeleteRecordingConfirmVisible = false;
            _pendingDeleteDetail = null;
            if (detail != null) DeleteRecordedFile(detail);
        }

        /// <summary>
        /// Both platform branches run the same steps: stop playback, reset Count, dispose the audio
        /// object, then delete and persist.
        /// </summary>
        private void DeleteRecordedFile(CallDetail detail)
        {
            try
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    // Playback is stopped and the audio object disposed before the file is
                    // deleted, so the player no longer refers to the file when it is removed.
                    _recordAudioService.StopAudioPlayer(detail);
                    detail.filePlaying = false;
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        Count = 0;
                    });
                    _recordAudioService.DisposeAudioFile(detail);
                    detail.AudioFile = null;
                    // The stored name is resolved to a full path first; if no file exists there,
                    // the detail keeps its recording flag and nothing is persisted.
                    string fullpath = RecordingPathResolver.Resolve(detail.recordFileName);

                    if (System.IO.File.Exists(fullpath))
                    {
                        File.Delete(fullpath);
                        detail.recordFile = false;
                        detail.recordFileName = "";
                        // The detail and summary are saved, then the summary is fetched again by
                        // Id from settings and re-sorted newest first so the view shows the stored
                        // state.
                        Settings.UpdateCallDetail(detail);
                        Settings.UpdateCallSummary(Summary);
                        // If no stored summary has this Id, the null result throws and the catch
                        // below shows the generic error.
                        CallSummary ncs = Settings.CallSummaries.FirstOrDefault(x => x.Id == Summary.Id);
                        ObservableCollection<CallDetail> OrderedCollection = new ObservableCollection<CallDetail>(ncs.CallDetailList.OrderByDescending(i => i.endDate));
                        ncs.CallDetailList = new ObservableCollection<CallDetail>(OrderedCollection);
                        Summary = ncs;
                        // RefreshRecents lets the recents list reload so the recording marker
                        // disappears there too.
                        _ea.GetEvent<RefreshRecents>().Publish();
                    }
                }
                else
                {
                    _recordAudioService.StopAudioPlayer(detail);
                    detail.filePlaying = false;
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        Count = 0;
                    });
                    _recordAudioService.DisposeAudioFile(detail);
                    detail.AudioFile = null;
                    string fullpath = RecordingPathResolver.Resolve(detail.recordFileName);

                    if (System.IO.File.Exists(fullpath))
                    {
                        File.Delete(fullpath);
                        detail.recordFile = false;
                        detail.recordFileName = "";
                        Settings.UpdateCallDetail(detail);
                        Settings.UpdateCallSummary(Summary);
                        CallSummary ncs = Settings.CallSummaries.FirstOrDefault(x => x.Id == Summary.Id);
                        ObservableCollection<CallDetail> OrderedCollection = new ObservableCollection<CallDetail>(ncs.CallDetailList.OrderByDescending(i => i.endDate));
                        ncs.CallDetailList = new ObservableCollection<CallDetail>(OrderedCollection);
                        Summary = ncs;
                        _ea.GetEvent<RefreshRecents>().Publish();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure during delete is reported to the user through the generic error
                // message event.
                var errorMsg = _errorResource.GetString("GenericError");
                _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish(errorMsg);
            }
        }

        /// <summary>
        /// The detail is stored before playback starts so timer ticks know which audio file to
        /// read.
        /// </summary>
        private void PlayPause(CallDetail detail)
        {
            _playingDetail = detail;
            _recordAudioService.PlayPauseAudio(detail, this, this, this);
        }

        public double GetSliderPosition(CallDetail detail)
        {
            return _recordAudioService.GetSliderPosition(detail);
        }

        /// <summary>
        /// Runs when playback ends: stops the shared timer and, on the UI thread, resets the
        /// detail's Position and the Count.
        /// </summary>
        public void OnRecordPlayStopped(CallDetail detail)
        {
            SliderTimer?.Dispose();
            SliderTimer = null;
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                detail.Position = 0;
                Count = 0;
            });
        }

        /// <summary>
        /// A timer that already exists is kept as it is; a new one first ticks after one second and
        /// then every second.
        /// </summary>
        public void OnRecordPlayStart()
        {
            if (SliderTimer == null)
            {
                Count = 0;
                SliderTimer = new System.Threading.Timer(UpdateSliderCount, null, 1000, 1000);
            }
        }

        /// <summary>
        /// Runs on a timer pool thread; the next count is computed here from the current Count and
        /// posted to the UI thread, because Count is bound.
        /// </summary>
        private void UpdateSliderCount(object state)
        {
            object audioFile = _playingDetail?.AudioFile;
            double next = _recordAudioService.UpdateSliderCount(audioFile, Count);
            Dispatcher.UIThread.Post(() => { Count = next; });
        }

        /// <summary>
        /// A null first element is ignored; the second element must be a boxed double, since
        /// unboxing a boxed int to double throws InvalidCastException.
        /// </summary>
        private void UpdateSliderPosition(object[] arr)
        {
            if (arr[0] != null)
            {
                CallDetail detail = (CallDetail)arr[0];
                detail.Count = (double)arr[1];
                // The new count is stored on the detail, and the service is asked to move playback
                // to it, with this object as the position callback.
                _recordAudioService.UpdateSliderPosition(detail, (double)arr[1], this);
            }
        }

        /// <summary>
        /// Treats the value as whole seconds, e.g. 125 becomes 00:02:05.
        /// </summary>
        public TimeSpan ConvertIntToTimeSpan(int position)
        {
            return TimeSpan.FromSeconds(position);
        }

        /// <summary>
        /// Same conversion for long values, so binding code can pass either an int or a long.
        /// </summary>
        public TimeSpan ConvertIntToTimeSpan(long position)
        {
            return TimeSpan.FromSeconds(position);
        }
    }
}
