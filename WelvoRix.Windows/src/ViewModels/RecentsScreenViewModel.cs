/*
 * Backs the recent-calls screen. It keeps a newest-first list of call summaries taken from the
 * settings service and filters it through a WPF collection view by search text and by call list.
 * It also records finished calls as they are announced through the event aggregator. Each finished
 * call becomes a CallDetail that is put at the front of the summary whose first detail has the
 * same number, or of a new summary. A delayed SaveSettingsEvent then makes SettingsChanged rebuild
 * the list. The same view model serves as a Prism dialog, so the screen can be undocked into its
 * own window and closed again.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Implements IDialogAware so Prism can show it in a separate window; Docked is false only
    /// while an instance is open as that dialog.
    /// </summary>
    public class RecentsScreenViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Sorted copy of the settings' call summaries; SettingsChanged replaces it wholesale
        /// rather than editing it in place.
        /// </summary>
        private SortableObservableCollection<CallSummary> _callsummaries;
        /// <summary>
        /// Default view over CallSummaries carrying the CallsFilter predicate; it must be fetched
        /// again whenever CallSummaries is replaced, since a default view belongs to one collection
        /// instance.
        /// </summary>
        private ICollectionView _summariesView;

        private ISettingsService _settings;
        private IContactsService _contactsService;
        private IEventAggregator _ea;
        private IStringResource _stringResource;
        private ILogger<RecentsScreenViewModel> _log;
        private IMakeCall _makecall;
        private IDialogService _dialogService;
        private IAudioDetector _audioDetector;
        private bool _docked;
        /// <summary>
        /// Shared by every instance: only the first view model constructed subscribes to the
        /// call-log, save-settings and deleted-recording events, so later instances such as the
        /// undocked window get no subscriptions of their own.
        /// </summary>
        private static bool EventsInitalised;

        private Config _config;
        private Profile _activeProfile;
        private string _title;

        public SortableObservableCollection<CallSummary> CallSummaries
        {
            get => _callsummaries;
            set => SetProperty(ref _callsummaries, value);
        }

        public ObservableCollection<MessageSummary> Messages { get; set; }

        public DelegateCommand CallCommand { get; private set; }

        public DelegateCommand PositionCommand { get; private set; }

        public DelegateCommand<CallSummary> VideoCallCommand { get; private set; }

        public DelegateCommand<CallSummary> AddToContactsCommand { get; private set; }

        public DelegateCommand<CallSummary> MessageCommand { get; private set; }

        public DelegateCommand<CallSummary> VoiceCallCommand { get; private set; }

        public DelegateCommand<CallSummary> DeleteCallSummaryCommand { get; private set; }

        public DelegateCommand DeleteAllSummariesCommand { get; private set; }

        public DelegateCommand<string> AllCallsCommand { get; private set; }

        public DelegateCommand MissedCallsCommand { get; private set; }

        public DelegateCommand DockOrNotCommand { get; private set; }

        public DelegateCommand<CallDetail> DeleteRecordFileCommand { get; private set; }

        public DelegateCommand<CallDetail> LaunchRecordFileCommand { get; private set; }

        public DelegateCommand<CallDetail> PlayRecordFileCommand { get; private set; }

        public DelegateCommand<CallDetail> SetSliderPositionCommand { get; private set; }

        /// <summary>
        /// Search text matched against name and number; the empty default matches every summary
        /// because IndexOf of an empty string returns 0.
        /// </summary>
        private string _filter = "";


        public RecentsScreenViewModel(ISettingsService settings, IEventAggregator ea,
            IContactsService contactsService, IStringResource stringResource, IMakeCall makecall, IDialogService dialogService, IAudioDetector audioDetector, ILogger<RecentsScreenViewModel> log)
        {
            _settings = settings;
            _contactsService = contactsService;
            _ea = ea;
            _stringResource = stringResource;
            _log = log;
            _makecall = makecall;
            _dialogService = dialogService;
            _audioDetector = audioDetector;

            VideoCallCommand = new DelegateCommand<CallSummary>(VideoCall);
            AllCallsCommand = new DelegateCommand<string>(AllCallsSelected);
            VoiceCallCommand = new DelegateCommand<CallSummary>(VoiceCall);
            AddToContactsCommand = new DelegateCommand<CallSummary>(AddToContacts);
            DeleteCallSummaryCommand = new DelegateCommand<CallSummary>(DeleteCallSummary);
            DeleteAllSummariesCommand = new DelegateCommand(DeleteAllSummaries);
            DeleteRecordFileCommand = new DelegateCommand<CallDetail>(DeleteRecordedFile);
            PlayRecordFileCommand = new DelegateCommand<CallDetail>(PlayRecordedFile);
            PositionCommand = new DelegateCommand(PositionChanged);
            SetSliderPositionCommand = new DelegateCommand<CallDetail>(SliderSetPosition);
            LaunchRecordFileCommand = new DelegateCommand<CallDetail>(LaunchRecordedFile);
            MessageCommand = new DelegateCommand<CallSummary>(MessageNumber);
            // Only the first configuration entry is exposed, or null when there is none.
            Config = settings.Config.FirstOrDefault();
            DockOrNotCommand = new DelegateCommand(DockOrNot);
            Docked = true;

            Title = stringResource.GetString("Recents");
            ActiveProfile = _settings.ActiveProfile();
            // The list is built, sorted by Date descending, and then CallsFilter is attached to
            // its default view; the filter must be set on the view of this exact collection, and
            // the refresh makes it run over the sorted items.
            CallSummaries = new SortableObservableCollection<CallSummary>(settings.CallSummaries);
            CallSummaries.Sort(x => x.Date, ListSortDirection.Descending);
            _summariesView = CollectionViewSource.GetDefaultView(CallSummaries);
            if (_summariesView != null) _summariesView.Filter = CallsFilter;
            CollectionViewSource.GetDefaultView(_summariesView).Refresh();
            // Subscribers use ThreadOption.UIThread so handlers that touch the bound collections
            // run on the UI thread, even when the event is published from a background task as
            // AddToCallLog does.
            if (!EventsInitalised)
            {
                _ea.GetEvent<CallLogNotification>().Subscribe(AddToCallLog, ThreadOption.UIThread);
                _ea.GetEvent<SaveSettingsEvent>().Subscribe(SettingsChanged, ThreadOption.UIThread);
                _ea.GetEvent<DeletedRecentsFileEvent>().Subscribe(CheckRecentsRecordingFile, ThreadOption.UIThread);

                EventsInitalised = true;
            }
        }

        public string Filter
        {
            get => _filter;
            set
            {
                // Returning early on an unchanged value avoids filtering again; a new value
                // refreshes the view so the search is applied as the user types.
                if (value == _filter) return;
                SetProperty(ref _filter, value);
                _summariesView.Refresh();
            }
        }

        public Config Config
        {
            get => _config;
            set => SetProperty(ref _config, value);
        }

        public Profile ActiveProfile
        {
            get => _activeProfile;
            set => SetProperty(ref _activeProfile, value);
        }

        /// <summary>
        /// Reacts to DeletedRecentsFileEvent: when a detail still claims a recording but the file
        /// is gone, the flag and name are cleared and the settings saved; a detail with no
        /// recording, or whose file exists, is left untouched.
        /// </summary>
        public void CheckRecentsRecordingFile(CallDetail detail)
        {
            if (!File.Exists(detail.recordFileName) && detail.recordFile)
            {
                detail.recordFile = false;
                detail.recordFileName = "";
                _settings.SaveChanges();
            }
        }

        private void PositionChanged()
        {

        }

        /// <summary>
        /// A summary with a contact goes through MessageContact. Otherwise conversations whose
        /// first number equals the summary's number are collected and the last one found is opened,
        /// or a new message is started for the summary when none match. Conversations with no
        /// numbers are skipped.
        /// </summary>
        private void MessageNumber(CallSummary summary)
        {

            if (summary.Contact != null)
            {
                PersonModel contact = summary.Contact;
                MessageContact(contact);
                return;
            }

            var msgs = new ObservableCollection<MessageSummary>();
            Messages = _settings.MessageSummaries;
            foreach (var messages in Messages)
            {
                if (messages.MessageNumbersList.Count == 0) continue;
                if (messages.MessageNumbersList.First().Number == summary.Number)
                {
                    msgs.Add(messages);
                }
            }

            if (msgs.Count == 0)
            {
                _ea.GetEvent<LaunchRecentsNewMessage>().Publish(summary);
            }
            else
            {
                var message = msgs.Last();
                _ea.GetEvent<LaunchMessaging>().Publish(message);

            }
        }

        /// <summary>
        /// Same search as MessageNumber but keyed on the contact, publishing LaunchNewMessage with
        /// the contact when no conversation matches.
        /// </summary>
        private void MessageContact(PersonModel contact)
        {

            var msgs = new ObservableCollection<MessageSummary>();
            Messages = _settings.MessageSummaries;
            foreach (var messages in Messages)
            {
                if (messages.MessageNumbersList.Count == 0) continue;
                // The contact's first phone detail is the number compared; a contact with none
                // matches no conversation and starts a new message.
                if (messages.MessageNumbersList.First().Number == contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber)?.Detail)
                {
                    msgs.Add(messages);
                }
            }

            if (msgs.Count == 0)
            {
                _ea.GetEvent<LaunchNewMessage>().Publish(contact);
            }
            else
            {
                var message = msgs.Last();
                _ea.GetEvent<LaunchMessaging>().Publish(message);

            }

        }

        /// <summary>
        /// Offers a Save dialog that starts in a WelvoRix folder under ApplicationData, then copies
        /// the recording to the chosen path; nothing happens when the source is missing, and the
        /// copy is made only when no file already exists at the chosen path.
        /// </summary>
        private void LaunchRecordedFile(CallDetail detail)
        {
            if (!File.Exists(detail.recordFileName)) return;
            var sfd = new SaveFileDialog();
            var source = detail.recordFileName;
            sfd.InitialDirectory = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData) ?? "", "WelvoRix");
            sfd.Filter = "WAV files (*.wav)|*.wav";
            sfd.FileName = detail.recordFileName;
            sfd.ShowDialog();
            var destination = sfd.FileName;
            if (!File.Exists(sfd.FileName))
            {
                File.Copy(source, destination);
            }
        }

        /// <summary>
        /// Deletes the recording only if it exists, then clears the detail's recording flag and
        /// name and persists settings; a missing file leaves the detail unchanged.
        /// </summary>
        private void DeleteRecordedFile(CallDetail detail)
        {
            if (File.Exists(detail.recordFileName))
            {
                File.Delete(detail.recordFileName);
                detail.recordFile = false;
                detail.recordFileName = "";
                _settings.SaveChanges();
            }

        }
        /// <summary>
        /// Seeks to the slider value in detail.Position, creating a player and opening the
        /// recording when the detail has none yet; for example a Position of 75 seeks to 1:15.
        /// </summary>
        private void SliderSetPosition(CallDetail detail)
        {
            if (detail.MediaPlayer == null)
            {
                detail.MediaPlayer = new MediaPlayer();
                if (((MediaPlayer)detail.MediaPlayer).Source == null)
                {
                    ((MediaPlayer)detail.MediaPlayer).Open(new Uri(detail.recordFileName));
                }
            }

            ((MediaPlayer)detail.MediaPlayer).Position = ConvertIntToTimeSpan((int)detail.Position);
        }
        /// <summary>
        /// Toggles playback. A player is created when missing and the file is opened if the player
        /// has no source. The player is moved to detail.Position when it differs, so playback
        /// starts where the slider is. It then plays and starts the detail's timer if not playing,
        /// otherwise pauses and stops the timer.
        /// </summary>
        private void PlayRecordedFile(CallDetail detail)
        {
            if (detail.MediaPlayer == null)
            {
                detail.MediaPlayer = new MediaPlayer();

            }

            ((MediaPlayer)detail.MediaPlayer).MediaEnded += (sender, eventArgs) =>
            {
                detail.MediaTimerStop();
                detail.filePlaying = false;
                detail.MediaPlayer = null;
                detail.Position = (int)detail.Duration.TotalSeconds;
            };
            ((MediaPlayer)detail.MediaPlayer).MediaFailed += (sender, eventArgs) =>
            {
                detail.MediaTimerStop();
                detail.filePlaying = false;
                detail.MediaPlayer = null;
            };
            ((MediaPlayer)detail.MediaPlayer).MediaOpened += (sender, eventArgs) =>
            {

            };

            if (((MediaPlayer)detail.MediaPlayer).Source == null)
            {
                ((MediaPlayer)detail.MediaPlayer).Open(new Uri(detail.recordFileName));
            }

            var newposition = ConvertIntToTimeSpan((int)detail.Position);
            if (newposition != ((MediaPlayer)detail.MediaPlayer).Position)
            {
                ((MediaPlayer)detail.MediaPlayer).Position = newposition;
            }

            if (detail.filePlaying == false)
            {
                detail.MediaTimerStart();
                ((MediaPlayer)detail.MediaPlayer).Play();
                detail.filePlaying = true;
            }
            else
            {
                detail.MediaTimerStop();
                ((MediaPlayer)detail.MediaPlayer).Pause();
                detail.filePlaying = false;
            }
        }

        /// <summary>
        /// Whole seconds to TimeSpan, e.g. 90 becomes 1 minute 30 seconds.
        /// </summary>
        public TimeSpan ConvertIntToTimeSpan(int position)
        {
            return TimeSpan.FromSeconds(position);
        }

        /// <summary>
        /// In the docked instance this opens another instance in a DockableWindow and announces
        /// true; in the undocked dialog instance it closes that window with OK and announces false.
        /// </summary>
        public void DockOrNot()
        {
            if (Docked)
            {
                UnDock();
                _ea.GetEvent<RecentsDockNotification>().Publish(true);
            }
            else
            {
                Cancel();
                _ea.GetEvent<RecentsDockNotification>().Publish(false);
            }

        }

        public bool Docked
        {
            get { return _docked; }
            set { SetProperty(ref _docked, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private void UnDock()
        {
            var p = new DialogParameters();
            // Show is non-modal, so the docked screen stays usable while the undocked window is
            // open; the result callback does nothing.
            _dialogService.Show("RecentsScreen", p, r =>
            {

            }, "DockableWindow");
        }

        public void Cancel()
        {
            CloseDialog("true");
        }

        /// <summary>
        /// Maps the parameter case-insensitively: "true" gives OK, "false" gives Cancel, and
        /// anything else or null gives None; Cancel passes "true", so the window closes with OK.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            if (parameter?.ToLower() == "true")

                result = ButtonResult.OK;

            else if (parameter?.ToLower() == "false")

                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));

        }

        /// <summary>
        /// Prism subscribes to this when the instance is shown as a dialog; raising it closes that
        /// window, and with no subscriber RaiseRequestClose does nothing.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// Closing is never refused.
        /// </summary>
        public virtual bool CanCloseDialog() => true;



        private void SettingsChanged()
        {
            // The list is rebuilt from the settings and re-sorted newest first, and the view is
            // fetched again for the new collection, with the search and call-type filter on it.
            CallSummaries = new SortableObservableCollection<CallSummary>(_settings.CallSummaries);
            CallSummaries.Sort(x => x.Date, ListSortDirection.Descending);
            _summariesView = CollectionViewSource.GetDefaultView(CallSummaries);
            _summariesView.Filter = CallsFilter;
            CollectionViewSource.GetDefaultView(_summariesView).Refresh();
        }


        private string _selectedcallList;
        public string SelectedCallList
        {
            get => _selectedcallList;
            set => SetProperty(ref _selectedcallList, value);
        }

        private CallSummary _selectedItem;
        public CallSummary SelectedItem
        {
            get => _selectedItem;
            set => _selectedItem = value;
        }
        public ISettingsService Settings => _settings;
        /// <summary>
        /// Dials the summary's number as a voice call, with the summary's name and an empty contact
        /// identifier; a null or empty number dials nothing, and any exception from dialling is
        /// discarded.
        /// </summary>
        private void VoiceCall(CallSummary cs)
        {
            try
            {
                var dialledNumber = cs.Number;
                var contactName = cs.Name;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, contactName, Guid.Empty, dialledNumber, false, false);

                    _ = Task.Run(async () =>
                      {
                          await Task.Delay(500);
                          dialledNumber = "";
                      }
                    );
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Same as VoiceCall except that the last DialNumber argument is true.
        /// </summary>
        private void VideoCall(CallSummary cs)
        {
            try
            {
                var contactName = cs.Name;
                var dialledNumber = cs.Number;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, contactName, Guid.Empty, dialledNumber, false, true);

                    _ = Task.Run(async () =>
                        {
                            await Task.Delay(500);
                            dialledNumber = "";
                        }
                    );
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Prefills a new contact with the call's number as its single primary phone detail,
        /// labelled with ContactDetail.CompanyFullName, and opens the EditContact dialog modally in
        /// a NoLogoWindow; the dialog result is not used here.
        /// </summary>
        private void AddToContacts(CallSummary cs)
        {
            var p = PersonModel.CreatePerson();
            var pd = new PersonDetail(ContactDetail.CompanyFullName, cs.Number, PersonDetailType.PhoneNumber) { PrimaryDetail = true };
            p.ContactDetails.Add(pd);
            var dialogParameters = new DialogParameters { { "person", p } };
            _dialogService.ShowDialog("EditContact", dialogParameters, r =>
            {

            }, "NoLogoWindow");
        }

        /// <summary>
        /// Removes the summary through the settings service, then publishes SaveSettingsEvent,
        /// whose subscriber SettingsChanged rebuilds the displayed list from the settings.
        /// </summary>
        private void DeleteCallSummary(CallSummary cs)
        {
            Settings.RemoveCallSummary(cs);
            _ea.GetEvent<SaveSettingsEvent>().Publish();
        }

        /// <summary>
        /// Clears the stored list directly and relies on the same SaveSettingsEvent refresh; any
        /// exception is discarded.
        /// </summary>
        private void DeleteAllSummaries()
        {
            try
            {
                Settings.CallSummaries.Clear();
                _ea.GetEvent<SaveSettingsEvent>().Publish();
            }
            catch (Exception)
            {

            }


        }

        /// <summary>
        /// Reassigning the predicate makes the view run it again, so a new SelectedCallList value
        /// is applied.
        /// </summary>
        private void AllCallsSelected(string filter)
        {
            _summariesView.Filter = CallsFilter;

        }
        /// <summary>
        /// Every list requires the search text in the name or the number, case-insensitively in the
        /// current culture. "Missed" also requires at least one MISSED detail, and "Recording" at
        /// least one SECOND_INCOMING_RECORD or SECOND_OUTGOING_RECORD detail. Any other list value,
        /// null included, behaves like "All". For example Filter "ann" keeps a summary named
        /// "Joanne", since the match starts at index 2.
        /// </summary>
        public bool CallsFilter(object item)
        {
            var summary = item as CallSummary;
            if (SelectedCallList == "All")
            {
                return summary.Name.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0
                       || summary.Number.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }

            if (SelectedCallList == "Missed")
            {
                return summary.CallDetailList.Any(x => x.callType == CallType.MISSED) &&
                       (summary.Name.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0
                        || summary.Number.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0);
            }

            if (SelectedCallList == "Recording")
            {
                return summary.CallDetailList.Any(x => x.callType == CallType.SECOND_INCOMING_RECORD || x.callType == CallType.SECOND_OUTGOING_RECORD) &&
                       (summary.Name.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0
                        || summary.Number.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0);
            }


            return summary.Name.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0
                   || summary.Number.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Handles CallLogNotification by turning the finished call into a CallDetail, attaching it
        /// to a stored summary and scheduling a save. The incoming info object is changed as well:
        /// its dialled number may be shortened and its end date set to now.
        /// </summary>
        public void AddToCallLog(CallDisplayInfo info)
        {
            var cl = new CallDetail();
            var profile = Settings.GetProfile(info.profileId);
            if (profile is {stripDomain: true})
            {
                //we need to strip @domain from the string,
                //calledPartyString is in sip: @domain format which will still be in the dialled number
                // phone number field may not contains @domain so just adding as name here
                var index = info.dialledNumber.IndexOf("@");
                // Only an @ after the first character cuts, e.g. "1001@host" becomes "1001"; a
                // leading @, or none, leaves the number as it is.
                if (index > 0)
                {
                    info.dialledNumber = info.dialledNumber.Substring(0, index);
                }

            }

            // The detail's name prefers the called-party string and falls back to the dialled
            // number when that is null or empty.
            if (info.calledPartyString != null && info.calledPartyString != "")
            {
                cl.name = info.calledPartyString;
            }
            else
            {
                cl.name = info.dialledNumber;
            }
            cl.number = info.dialledNumber;

            cl.phonetype = info.phonelabel;
            cl.sipAccount = info.accountName;
            info.endDate = DateTime.Now;
            cl.endDate = info.endDate;
            cl.endCallState = info.endCallState;
            cl.callType = info.callDirection;
            cl.startdate = info.startDate;
            cl.ContactIdentifier = info.contactId;
            cl.profileId = info.profileId;
            cl.remoteUser = info.remoteUser;
            cl.sipAddress = info.sipAddress;
            // Only the first call id is kept, or the default value when the list is empty.
            cl.callId = info.callId.FirstOrDefault();
            cl.recordFile = info.mp3File;
            cl.recordFileName = info.mp3FileName;
            cl.Position = 0;
            cl.forwarded = info.forwarded;
            cl.forwardNumber = info.forwardNumber;

            // Direct-voicemail directions are stored as plain outgoing or incoming, so the
            // recording step below can promote them.
            if (cl.callType == CallType.DirectVoicemailOut)
                cl.callType = CallType.OUTGOING;
            if (cl.callType == CallType.DirectVoicemailIn)
                cl.callType = CallType.INCOMING;

            // A detail with the recording flag and a non-empty file name gets its duration read
            // from the WAV file and its slider maximum set in whole seconds. An outgoing or
            // incoming type becomes the matching record type, which is what the "Recording" filter
            // looks for.
            if (cl.recordFile && cl.recordFileName != "")
            {
                cl.Duration = _audioDetector.GetWavDuration(cl.recordFileName);
                cl.maxVal = (int)cl.Duration.TotalSeconds;
                if (cl.callType == CallType.OUTGOING)
                    cl.callType = CallType.SECOND_OUTGOING_RECORD;
                if (cl.callType == CallType.INCOMING)
                    cl.callType = CallType.SECOND_INCOMING_RECORD;
            }

            try
            {


                bool callLogUpdated = false;

                // The search runs over a copy sorted newest first, so when several summaries share
                // the number, the most recent one receives the call.
                var callSummaries = new SortableObservableCollection<CallSummary>(_settings.CallSummaries);
                callSummaries.Sort(x => x.Date, ListSortDirection.Descending);
                foreach (var summary in callSummaries)
                {
                    var firstcalldetail = summary.CallDetailList.FirstOrDefault();
                    // A summary matches when its first detail has the same number. The new detail
                    // goes to the front, and the summary takes its date and type. When the call
                    // carries a contact identifier, the summary also takes that contact from the
                    // contacts service, or null if none is found.
                    if (firstcalldetail.number != null && firstcalldetail.number.Equals(cl.number))
                    {
                        if (summary.CallDetailList is ObservableCollection<CallDetail> ocs) ocs.Insert(0, cl);
                        summary.Date = cl.startdate;
                        summary.Type = cl.callType;
                        if (cl.ContactIdentifier != Guid.Empty)
                        {
                            summary.ContactIdentifier = cl.ContactIdentifier;
                            var person = _contactsService.Contacts.FirstOrDefault(c => c.ContactIdentifier == summary.ContactIdentifier);
                            summary.Contact = person;
                        }
                        Settings.UpdateCallSummary(summary);

                        callLogUpdated = true;
                        break;
                    }
                }

                // No match creates a summary named and dated from this call, with it as the only
                // detail.
                if (!callLogUpdated)
                {
                    var newSummary = new CallSummary
                    {
                        Name = cl.name,
                        Number = cl.number,
                        Date = cl.startdate,
                        Type = cl.callType,
                    };

                    if (cl.ContactIdentifier != Guid.Empty)
                    {
                        newSummary.ContactIdentifier = cl.ContactIdentifier;
                        var person = _contactsService.Contacts.FirstOrDefault(c => c.ContactIdentifier == newSummary.ContactIdentifier);
                        newSummary.Contact = person;

                    }

                    //yet another assumption on Collection type
                    if (newSummary.CallDetailList is ObservableCollection<CallDetail> ocs) ocs.Insert(0, cl);

                    Settings.UpdateCallSummary(newSummary);
                }

                // The save is published after a one-second delay on a background task; the
                // UI-thread subscription makes SettingsChanged rebuild the list on the UI thread.
                _ = Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        _ea.GetEvent<SaveSettingsEvent>().Publish();
                    }
                );


            }
            catch (Exception e)
            {

                // A failure while updating summaries is only logged at debug level, with its stack
                // trace.
                _log.LogDebug(e.StackTrace);
            }


        }

        /// <summary>
        /// The dialog instance returns to the docked state when its window closes.
        /// </summary>
        public virtual void OnDialogClosed()
        {
            Docked = true;
        }

        /// <summary>
        /// Marks this instance as the undocked one, which makes DockOrNot close it instead of
        /// opening a window, and refreshes the filtered view.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Docked = false;
            _summariesView = CollectionViewSource.GetDefaultView(CallSummaries);
            _summariesView.Refresh();
        }
    }
}
