/*
 * Backs the recent-calls screen. Call summaries from the settings service are loaded into a keyed
 * source cache. A DynamicData pipeline filters them by call type, date range and search text,
 * sorts them newest first and binds them to the read-only CallSummaries collection. Each filter
 * change, deletion or reload ends with a cache refresh or reload, so the shared CallsFilter
 * predicate runs again over the loaded entries. Commands route user actions to dialing, messaging,
 * recording-file handling and detail navigation, and event-aggregator subscriptions reload the
 * list when calls are logged or settings change.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class RecentsScreenViewModel : ViewModelBase
    {
        private IFilePickerService _filePickerService;
        /// <summary>
        /// Filled by Bind in the constructor and not assigned anywhere else; it mirrors the
        /// filtered, sorted view of _sourceCache.
        /// </summary>
        private readonly ReadOnlyObservableCollection<CallSummary> _callSummaries;
        private ISettingsService _settings;
        private IPlatformNavigation _platformNavigation;
        private IContactsService _contactsService;
        private IEventAggregator _ea;
        private IStringResource _stringResource;
        private ILogger<RecentsScreenViewModel> _log;
        private IMakeCall _makecall;
        private IAudioDetector _audioDetector;
        private IRegionManager _regionManager;
        private ICallControl _callControl;
        private IRegistrationControl _regControl;

        public ReadOnlyObservableCollection<CallSummary> CallSummaries => _callSummaries;

        /// <summary>
        /// Reassigned from the settings service's message summaries on each messaging lookup; the
        /// auto-property raises no change notification.
        /// </summary>
        public ObservableCollection<MessageSummary> Messages { get; set; }

        public ObservableCollection<DisplayRecentsOptions> RecentsCallOptions
        {
            get => _recentsCallOptions;
            set => SetProperty(ref _recentsCallOptions, value);
        }

        /// <summary>
        /// Read by CallsFilter on every evaluation; its Option picks which call-type branch
        /// applies.
        /// </summary>
        private DisplayRecentsOptions _selectedCallType;
        public DisplayRecentsOptions SelectedCallType
        {
            get => _selectedCallType;
            set
            {
                SetProperty(ref _selectedCallType, value);
            }
        }
        public DelegateCommand CallCommand { get; private set; }
        public DelegateCommand PositionCommand { get; private set; }
        public DelegateCommand<CallSummary> VideoCallCommand { get; private set; }
        public DelegateCommand<CallSummary> AddToContactsCommand { get; private set; }
        public DelegateCommand<CallSummary> MessageCommand { get; private set; }
        public DelegateCommand<CallSummary> VoiceCallCommand { get; private set; }
        public DelegateCommand<CallSummary> DeleteCallSummaryCommand { get; private set; }
        public DelegateCommand DeleteAllSummariesCommand { get; private set; }
        public DelegateCommand<String> AllCallsCommand { get; private set; }
        public DelegateCommand MissedCallsCommand { get; private set; }
        public DelegateCommand DockOrNotCommand { get; private set; }
        public DelegateCommand<DisplayRecentsOptions> CallTypeChangedCommand { get; private set; }
        public DelegateCommand<string> SetDatePresetCommand { get; private set; }
        public DelegateCommand OpenCustomRangeCommand { get; private set; }
        public DelegateCommand ClearDateFilterCommand { get; private set; }
        public DelegateCommand<CallDetail> DeleteRecordFileCommand { get; private set; }
        public DelegateCommand<CallDetail> LaunchRecordFileCommand { get; private set; }
        public DelegateCommand<CallDetail> PlayRecordFileCommand { get; private set; }
        public DelegateCommand<CallDetail> SetSliderPositionCommand { get; private set; }
        public DelegateCommand<CallSummary> ItemTapCommand { get; private set; }
        public DelegateCommand<String> FilterChangedCommand { get; private set; }

        /// <summary>
        /// Keyed by CallSummary.Id, so adding a summary whose Id is already present replaces that
        /// entry instead of duplicating it.
        /// </summary>
        private SourceCache<CallSummary, int> _sourceCache = new(x => x.Id);
        /// <summary>
        /// Search text matched against name and number; the empty default matches every summary,
        /// because Contains with an empty string is true.
        /// </summary>
        private string _filter = "";
        private ObservableCollection<DisplayRecentsOptions> _recentsCallOptions = new();
        private string _title = string.Empty;
        private string _selectedcallList = string.Empty;
        


        public RecentsScreenViewModel(ISettingsService settings,
                                    IRegistrationControl regControl,
                                    ICallControl callControl,
                                    IEventAggregator ea,
                                    IContactsService contactsService,
                                    IStringResource stringResource,
                                    IMakeCall makecall, 
                                    IAudioDetector audioDetector,
                                    IFilePickerService filePickerService,
                                    IPlatformNavigation platformNavigation,
                                    IRegionManager regionManager, 
                                    ILogger<RecentsScreenViewModel> log)
        {
            _settings = settings;
            _contactsService = contactsService;
            _platformNavigation = platformNavigation;
            _filePickerService = filePickerService;
            _ea = ea;
            _stringResource = stringResource;
                        
            _log = log;
            _makecall = makecall;
            _audioDetector = audioDetector;
            _regionManager = regionManager;
            _callControl = callControl;
            _regControl = regControl;


            VideoCallCommand = new DelegateCommand<CallSummary>(VideoCall);
            AllCallsCommand = new DelegateCommand<string>(AllCallsSelected);
            VoiceCallCommand = new DelegateCommand<CallSummary>(VoiceCall);
            AddToContactsCommand = new DelegateCommand<CallSummary>(AddToContacts);
            DeleteCallSummaryCommand = new DelegateCommand<CallSummary>(DeleteCallSummary);
            DeleteAllSummariesCommand = new DelegateCommand(DeleteAllSummaries);
            DeleteRecordFileCommand = new DelegateCommand<CallDetail>(DeleteRecordedFile);
            PositionCommand = new DelegateCommand(PositionChanged);
            LaunchRecordFileCommand = new DelegateCommand<CallDetail>(LaunchRecordedFile);
            MessageCommand = new DelegateCommand<CallSummary>(MessageNumber);
            ItemTapCommand = new DelegateCommand<CallSummary>(OnItemSelected);
            FilterChangedCommand = new DelegateCommand<string>(FilterChanged);
            CallTypeChangedCommand = new DelegateCommand<DisplayRecentsOptions>(CallTypeChanged);
            SetDatePresetCommand = new DelegateCommand<string>(SetDatePreset);
            OpenCustomRangeCommand = new DelegateCommand(OpenCustomRange);
            ClearDateFilterCommand = new DelegateCommand(ClearDateFilter);

            // FirstOrDefault leaves Config null when the settings hold no configuration entries.
            Config = settings.Config.FirstOrDefault();
            Title = stringResource.GetString("Recents") ?? "Recents";
            ActiveProfile = _settings.ActiveProfile();

            // The options are added in the order All, Missed, Recorded; each label falls back to
            // the enum name when the string resource returns null.
            RecentsCallOptions.Add(new DisplayRecentsOptions(_stringResource.GetString(RecentsCallOption.All.ToString()) ?? RecentsCallOption.All.ToString(), RecentsCallOption.All));
            RecentsCallOptions.Add(new DisplayRecentsOptions(_stringResource.GetString(RecentsCallOption.Missed.ToString()) ?? RecentsCallOption.Missed.ToString(), RecentsCallOption.Missed));
            RecentsCallOptions.Add(new DisplayRecentsOptions(_stringResource.GetString(RecentsCallOption.Recorded.ToString()) ?? RecentsCallOption.Recorded.ToString(), RecentsCallOption.Recorded));
            // Selecting All must happen before the pipeline is connected below: CallsFilter
            // dereferences SelectedCallType, and the initial AddOrUpdate evaluates it for every
            // summary.
            RecentsCallOptions.First().IsSelected = true;
            SelectedCallType = RecentsCallOptions.First();

            // EventsInitalised is static, so only the first instance constructed in the process
            // subscribes; a later instance receives none of these events.
            if (!EventsInitalised)
            {
                // Diagnostic: verify this instance subscribes to CallLogNotification.
                try { Prism.Ioc.ContainerLocator.Container.Resolve<INativeLogger>()?.LogInfo("[CALLLOG] RecentsScreenViewModel ctor: subscribing CallLogNotification"); }
                catch { /* logger may not be ready at very early startup */ }
                // UIThread delivery keeps cache changes, and the bound-collection updates they
                // trigger, on the UI thread; only the name rewrite below is delivered on a
                // background thread.
                _ea.GetEvent<CallLogNotification>().Subscribe(AddToCallLog, ThreadOption.UIThread);
                _ea.GetEvent<RefreshRecents>().Subscribe(SettingsChanged, ThreadOption.UIThread);
                _ea.GetEvent<DeletedRecentsFileEvent>().Subscribe(CheckRecentsRecordingFile, ThreadOption.UIThread);
                _ea.GetEvent<DeleteCallSummaryEvent>().Subscribe(DeleteCallSummary, ThreadOption.UIThread);
                _ea.GetEvent<RewriteSummaryNamesEvent>().Subscribe(RewriteSummaryNames, ThreadOption.BackgroundThread);
                EventsInitalised = true;
            }
            SelectedCallList = "All";

            // Filter runs CallsFilter per item and runs it again whenever the cache is refreshed.
            // Sort orders by Date descending and does a full resort above 100 changes in one
            // batch. Bind applies changes to _callSummaries item by item unless a batch exceeds 25
            // changes, in which case the collection is reset.
            _sourceCache.Connect()
                .Filter(x => CallsFilter(x))
                .Sort(SortExpressionComparer<CallSummary>.Descending(x => x.Date), resetThreshold: 100)
                .Bind(out _callSummaries, resetThreshold: 25)
                .Subscribe();

            // Clearing before loading drops stale entries, so the cache holds exactly the
            // summaries currently in settings.
            _sourceCache.Clear();
            _sourceCache.AddOrUpdate(Settings.CallSummaries);
            // IsEmpty counts the bound, filtered collection rather than the cache, so it reports
            // whether anything is visible under the current filters.
            IsEmpty = CallSummaries.Count == 0;
        }

        private bool _recentsContactTrigger = false;
        /// <summary>
        /// Only the flipping matters: each toggle changes the value, so a property-change
        /// notification is raised every time.
        /// </summary>
        public bool RecentsContactTrigger
        {
            get => _recentsContactTrigger;
            set => SetProperty(ref _recentsContactTrigger, value);
        }
        private bool _isEmpty;

        public bool IsEmpty
        {
            get => _isEmpty;
            set => SetProperty(ref _isEmpty, value);
        }

        /// <summary>
        /// Setting Filter alone does not re-filter the list; FilterChangedCommand has to run
        /// afterwards to refresh the cache.
        /// </summary>
        public string Filter
        {
            get => _filter;
            set
            {
                if (value != _filter)
                {
                    SetProperty(ref _filter, value);
                }
            }
        }
        private Config _config;
        public Config Config
        {
            get => _config;
            set => SetProperty(ref _config, value);
        }

        private Profile _activeProfile;

        public Profile ActiveProfile
        {
            get => _activeProfile;
            set => SetProperty(ref _activeProfile, value);
        }

        /// <summary>
        /// The parameter is ignored. Refresh makes the pipeline re-evaluate CallsFilter, which
        /// reads the current Filter property.
        /// </summary>
        private void FilterChanged(string filter)
        {
            _sourceCache.Refresh();
        }

        /// <summary>
        /// Clears IsSelected on every option and sets it on the chosen one, so one option is
        /// flagged afterwards; the refresh then re-filters with the new SelectedCallType.
        /// </summary>
        private void CallTypeChanged(DisplayRecentsOptions option)
        {
            foreach (var displayOption in RecentsCallOptions)
            {
                displayOption.IsSelected = false;
            }
            option.IsSelected = true;
            SelectedCallType = option;
            _sourceCache.Refresh();
        }

        // --- Date range filter state ---

        private DateFilterPreset _selectedDatePreset = DateFilterPreset.None;
        /// <summary>
        /// Only an actual change raises notifications for the derived DateFilterLabel and
        /// IsDateFilterActive; setting the same preset again raises none.
        /// </summary>
        public DateFilterPreset SelectedDatePreset
        {
            get => _selectedDatePreset;
            set
            {
                if (SetProperty(ref _selectedDatePreset, value))
                {
                    RaisePropertyChanged(nameof(DateFilterLabel));
                    RaisePropertyChanged(nameof(IsDateFilterActive));
                }
            }
        }

        private DateTime? _customDateFrom;
        /// <summary>
        /// Inclusive lower bound used by CallsFilter while a preset is active; if it is null while
        /// a preset is active, every summary fails the filter.
        /// </summary>
        public DateTime? CustomDateFrom
        {
            get => _customDateFrom;
            set
            {
                if (SetProperty(ref _customDateFrom, value))
                    RaisePropertyChanged(nameof(DateFilterLabel));
            }
        }

        private DateTime? _customDateTo;
        /// <summary>
        /// Inclusive upper bound; presets set it to the last tick of a day, 23:59:59.9999999, so
        /// calls at any time on that day pass.
        /// </summary>
        public DateTime? CustomDateTo
        {
            get => _customDateTo;
            set
            {
                if (SetProperty(ref _customDateTo, value))
                    RaisePropertyChanged(nameof(DateFilterLabel));
            }
        }

        public bool IsDateFilterActive => SelectedDatePreset != DateFilterPreset.None;

        /// <summary>
        /// Custom shows both bounds as day/month only when both are set; otherwise it falls back to
        /// the generic custom-range text, and None shows the bare date caption.
        /// </summary>
        public string DateFilterLabel
        {
            get
            {
                return SelectedDatePreset switch
                {
                    DateFilterPreset.Today => $"{AppResources.RecentsDate}: {AppResources.RecentsToday}",
                    DateFilterPreset.Yesterday => $"{AppResources.RecentsDate}: {AppResources.RecentsYesterday}",
                    DateFilterPreset.ThisWeek => $"{AppResources.RecentsDate}: {AppResources.RecentsThisWeek}",
                    DateFilterPreset.ThisMonth => $"{AppResources.RecentsDate}: {AppResources.RecentsThisMonth}",
                    DateFilterPreset.Last7Days => $"{AppResources.RecentsDate}: {AppResources.RecentsLast7Days}",
                    DateFilterPreset.Last30Days => $"{AppResources.RecentsDate}: {AppResources.RecentsLast30Days}",
                    DateFilterPreset.Custom when CustomDateFrom.HasValue && CustomDateTo.HasValue =>
                        $"{AppResources.RecentsDate}: {CustomDateFrom.Value:dd/MM} – {CustomDateTo.Value:dd/MM}",
                    DateFilterPreset.Custom => $"{AppResources.RecentsDate}: {AppResources.RecentsCustomRange}",
                    _ => AppResources.RecentsDate,
                };
            }
        }

        /// <summary>
        /// Maps a preset name to a concrete from/to range, then stores the preset and re-filters;
        /// names that fail to parse, and Custom or None, return without changing anything.
        /// </summary>
        private void SetDatePreset(string presetName)
        {
            // An unknown name returns here; a numeric string parses even when it matches no named
            // value, then reaches the default branch and returns.
            if (!Enum.TryParse<DateFilterPreset>(presetName, out var preset)) return;

            var now = DateTime.Now;
            var todayStart = now.Date;
            // One tick before tomorrow's midnight, which makes todayEnd the last instant of today.
            var todayEnd = todayStart.AddDays(1).AddTicks(-1);

            switch (preset)
            {
                case DateFilterPreset.Today:
                    CustomDateFrom = todayStart;
                    CustomDateTo = todayEnd;
                    break;
                case DateFilterPreset.Yesterday:
                    CustomDateFrom = todayStart.AddDays(-1);
                    // Yesterday ends one tick before today's midnight, so the range covers exactly
                    // one calendar day.
                    CustomDateTo = todayStart.AddTicks(-1);
                    break;
                case DateFilterPreset.ThisWeek:
                    var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    // Days since the culture's first weekday, kept in 0–6 by adding 7 before the
                    // modulo. On a Wednesday (3) with Monday (1) first, (3 - 1 + 7) % 7 = 2, so
                    // the range starts Monday at midnight; on a Sunday (0) with Monday first, (0 -
                    // 1 + 7) % 7 = 6.
                    var daysSinceFirstDay = ((int)now.DayOfWeek - (int)firstDayOfWeek + 7) % 7;
                    CustomDateFrom = todayStart.AddDays(-daysSinceFirstDay);
                    CustomDateTo = todayEnd;
                    break;
                case DateFilterPreset.ThisMonth:
                    // Midnight on the first of the current month; the constructor leaves the time
                    // part at zero.
                    CustomDateFrom = new DateTime(now.Year, now.Month, 1);
                    CustomDateTo = todayEnd;
                    break;
                case DateFilterPreset.Last7Days:
                    // Six days back plus today gives seven calendar days: on the 10th, the range
                    // starts on the 4th at midnight.
                    CustomDateFrom = todayStart.AddDays(-6);
                    CustomDateTo = todayEnd;
                    break;
                case DateFilterPreset.Last30Days:
                    // Twenty-nine days back plus today gives 30 calendar days.
                    CustomDateFrom = todayStart.AddDays(-29);
                    CustomDateTo = todayEnd;
                    break;
                default:
                    return;
            }

            // The preset is stored after the bounds, so both bounds are in place when the label
            // and filter see the preset become active.
            SelectedDatePreset = preset;
            _sourceCache.Refresh();
        }

        /// <summary>
        /// Async void command handler: dialog exceptions are caught and logged here because no
        /// caller can observe them.
        /// </summary>
        private async void OpenCustomRange()
        {
            try
            {
                // The dialog needs an owner window, so nothing happens outside a classic desktop
                // lifetime or when there is no main window.
                if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime life &&
                    life.MainWindow is Avalonia.Controls.Window mainWindow)
                {
                    // Without stored bounds, the dialog opens on the last seven days ending today.
                    var from = CustomDateFrom ?? DateTime.Today.AddDays(-7);
                    var to = CustomDateTo ?? DateTime.Today;

                    var result = await new CustomDateRangeDialog(from, to).ShowDialog<(DateTime from, DateTime to)?>(mainWindow);
                    // A null result means the dialog closed without a range, and the current
                    // filter stays as it is.
                    if (result.HasValue)
                    {
                        CustomDateFrom = result.Value.from.Date;
                        // The start is cut to midnight and the end is widened to its last tick, so
                        // calls on the chosen final day are included.
                        CustomDateTo = result.Value.to.Date.AddDays(1).AddTicks(-1);
                        SelectedDatePreset = DateFilterPreset.Custom;
                        // Raised explicitly because the preset setter stays silent when the preset
                        // was already Custom.
                        RaisePropertyChanged(nameof(DateFilterLabel));
                        _sourceCache.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.LogError(ex, "OpenCustomRange failed");
            }
        }

        /// <summary>
        /// With the preset back at None, IsDateFilterActive is false and CallsFilter skips the date
        /// checks; the bounds are nulled, so the next custom dialog opens on its defaults.
        /// </summary>
        private void ClearDateFilter()
        {
            CustomDateFrom = null;
            CustomDateTo = null;
            SelectedDatePreset = DateFilterPreset.None;
            _sourceCache.Refresh();
        }

        /// <summary>
        /// Clears the recording flag and name on a detail whose file is gone; File.Exists is false
        /// for a null or empty name. A detail that still has its file, or was never flagged as
        /// recorded, is left as it is.
        /// </summary>
        public void CheckRecentsRecordingFile(CallDetail detail)
        {
            if (!File.Exists(detail.recordFileName))
            {
                if (detail.recordFile)
                {
                    //No file so lets strip this one out of the record.
                    detail.recordFile = false;
                    detail.recordFileName = "";
                }
            }
        }

        

        private void PositionChanged()
        {
        }

        /// <summary>
        /// Opens the latest matching conversation for a summary, or starts a new message when none
        /// matches; a summary with a linked contact is matched through the contact's phone number
        /// instead.
        /// </summary>
        private void MessageNumber(CallSummary summary)
        {
            if (summary.Contact != null)
            {
                MessageContact(summary.Contact);
                return;
            }

            ObservableCollection<MessageSummary> messages = new ObservableCollection<MessageSummary>();
            Messages = _settings.MessageSummaries;
            foreach (MessageSummary message in Messages)
            {
                if (message.MessageNumbersList.Count == 0) continue;
                // Only the first number of each message summary is compared, by exact string
                // equality with the summary's number.
                if (message.MessageNumbersList.First().Number == summary.Number)
                {
                    messages.Add(message);
                }
            }
            if (messages.Count == 0)
            {
                _ea.GetEvent<LaunchRecentsNewMessage>().Publish(summary);
                return;
            }
            // When several summaries match, the one that comes last in the settings order is
            // opened.
            var MessageSummary = messages.Last();
            _ea.GetEvent<LaunchMessaging>().Publish(MessageSummary);
        }

        /// <summary>
        /// Same search as MessageNumber, keyed by the contact's first phone-number detail; with no
        /// match it publishes the contact itself to start a new message.
        /// </summary>
        private void MessageContact(PersonModel contact)
        {
            ObservableCollection<MessageSummary> messages = new ObservableCollection<MessageSummary>();
            Messages = _settings.MessageSummaries;
            foreach (MessageSummary message in Messages)
            {
                if (message.MessageNumbersList.Count == 0) continue;
                // A contact with no Telephone detail matches no message summary.
                // Only the first number of each message summary is compared.
                if (message.MessageNumbersList.First().Number == contact.ContactDetails.FirstOrDefault(x=> x.DetailType == PersonDetailType.PhoneNumber)?.Detail)
                {
                    messages.Add(message);
                }
            }
            if (messages.Count == 0)
            {
                _ea.GetEvent<LaunchNewMessage>().Publish(contact);
                return;
            }
            var MessageSummary = messages.Last();
            _ea.GetEvent<LaunchMessaging>().Publish(MessageSummary);
        }

        /// <summary>
        /// Copies the recording into the recordings folder under its own file name; an existing
        /// file with that name is not overwritten, and a missing source does nothing.
        /// </summary>
        private void LaunchRecordedFile(CallDetail detail)
        {
            if (File.Exists(detail.recordFileName)) 
            {
                string sourceFile = detail.recordFileName;
                string destinationFolder = EnvironmentUtils.GetFolderPath(recordings: true);
                string destinationFile = Path.Combine(destinationFolder, Path.GetFileName(detail.recordFileName));

                if (!File.Exists(destinationFile))
                    File.Copy(sourceFile, destinationFile);
            }
        }

        /// <summary>
        /// Deletes the recording from disk and clears the detail's flag and name; if the file is
        /// already gone, this method leaves the detail unchanged.
        /// </summary>
        private void DeleteRecordedFile(CallDetail detail)
        {
            if (File.Exists(detail.recordFileName)) 
            {
                File.Delete(detail.recordFileName);
                detail.recordFile = false;
                detail.recordFileName = "";
            }
        }


        private bool _docked;
        public bool Docked
        {
            get => _docked;
            set => SetProperty(ref _docked, value);
        }

        private static bool EventsInitalised = false;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Reloads the whole list from settings: clearing first removes summaries deleted
        /// elsewhere, and the refresh applies the current filters to the reloaded set.
        /// </summary>
        private void SettingsChanged()
        {
            _sourceCache.Clear();
              _sourceCache.AddOrUpdate(Settings.CallSummaries);
             _sourceCache.Refresh();
            IsEmpty = CallSummaries.Count == 0;
        }


        public string SelectedCallList
        {
            get => _selectedcallList;
            set => SetProperty(ref _selectedcallList, value);
        }
       
        private CallSummary _selectedItem;
        /// <summary>
        /// The setter assigns the field without raising a change notification.
        /// </summary>
        public CallSummary SelectedItem
        {
           get => _selectedItem;
           set
            {
                _selectedItem = value;
            }
        }

        /// <summary>
        /// The constructor and every reload read CallSummaries from this service.
        /// </summary>
        public ISettingsService Settings   // View needs access
        {
            get => _settings;
        }

        /// <summary>
        /// Toggles RecentsContactTrigger on every tap, then navigates to the detail screen only for
        /// a non-null summary.
        /// </summary>
        private void OnItemSelected(CallSummary? context)
        {
            try
            {
                RecentsContactTrigger = !RecentsContactTrigger;
                CallSummary contact = context;
                if (contact != null)
                    _platformNavigation.NavigateToRecentsDetail(contact);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Dials the summary's number with its name as the recipient; a null or empty number dials
        /// nothing. VideoCall differs only in passing true as the sixth DialNumber argument.
        /// </summary>
        private void VoiceCall(CallSummary cs)
        {
            try
            {
                var dialledNumber = cs.Number;
                var recipient = cs.Name;

                if ((dialledNumber != null) && (dialledNumber.Length > 0))
                {
                    _makecall.DialNumber(dialledNumber, recipient, Guid.Empty, dialledNumber, false, false, null, null);

                    Task.Run(async () =>
                    {
                        await Task.Delay(500);  // to complete call event
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void VideoCall(CallSummary cs)
        {
            try
            {
                var recipient = cs.Name;
                var dialledNumber = cs.Number;

                if ((dialledNumber != null) && (dialledNumber.Length > 0))
                {
                    _makecall.DialNumber(dialledNumber, recipient, Guid.Empty, dialledNumber, false, true, null, null);

                    Task.Run(async () =>
                    {
                        await Task.Delay(500);  // to complete call event
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void AddToContacts(CallSummary cs)
        {
            PersonModel newPerson = PersonModel.CreatePerson();
            PersonDetail tel = new PersonDetail(ContactDetail.Telephone, cs.Number ?? string.Empty, PersonDetailType.PhoneNumber);
            tel.PrimaryDetail = true;
            newPerson.ContactDetails.Add(tel);
        }

        /// <summary>
        /// Removes the entry by the summary's Id from the cache first, so the visible list updates,
        /// then from the settings store; IsEmpty is recomputed from the filtered collection.
        /// </summary>
        private void DeleteCallSummary(CallSummary cs)
        {
            _sourceCache.Remove(cs);
            Settings.RemoveCallSummary(cs);
            _sourceCache.Refresh();
            IsEmpty = CallSummaries.Count == 0;
        }

        /// <summary>
        /// Empties both the cache and the stored summaries; IsEmpty is set directly because no
        /// summary can remain.
        /// </summary>
        private void DeleteAllSummaries()
        {
            try
            {
                _sourceCache.Clear();
                Settings.RemoveCallSummaries();
                _sourceCache.Refresh();
                IsEmpty = true;
            }
            catch (Exception ex)
            {

            }
        }

        private void AllCallsSelected(string filter)
        {
        }

        /// <summary>
        /// Shared pipeline predicate that checks the date range first, then the call type, then the
        /// search text. With Missed selected and Filter "55", a summary with a MISSED detail and
        /// number "0155" passes. A summary with no MISSED detail fails whatever its text.
        /// </summary>
        public bool CallsFilter(object item)
        {
            CallSummary cs = item as CallSummary;

            if (IsDateFilterActive)
            {
                // An active preset without both bounds rejects every summary rather than treating
                // a missing bound as open.
                if (!CustomDateFrom.HasValue || !CustomDateTo.HasValue)
                    return false;
                // Both bounds are inclusive, so a call exactly at CustomDateTo still passes.
                if (cs.Date < CustomDateFrom.Value || cs.Date > CustomDateTo.Value)
                    return false;
            }

            // Text matching is case-insensitive under the current culture and accepts a hit in
            // either the name or the number; a null number counts as empty.
            if (SelectedCallType.Option == RecentsCallOption.All)
            {
                return cs.Name.Contains(Filter, StringComparison.CurrentCultureIgnoreCase) ||
                    (cs.Number ?? string.Empty).Contains(Filter, StringComparison.CurrentCultureIgnoreCase);
            }
            else if (SelectedCallType.Option == RecentsCallOption.Missed)
            {
                if (cs.CallDetailList.Any(x => x.callType == CallType.MISSED))
                {
                    return cs.Name.Contains(Filter, StringComparison.CurrentCultureIgnoreCase) ||
                    (cs.Number ?? string.Empty).Contains(Filter, StringComparison.CurrentCultureIgnoreCase);
                }
                return false;
            }
            else if (SelectedCallType.Option == RecentsCallOption.Recorded)
            {
                // Recorded keeps summaries with at least one detail flagged as recorded, whether
                // or not its file still exists on disk.
                if (cs.CallDetailList.Any(x => x.recordFile == true))
                {
                    return cs.Name.Contains(Filter, StringComparison.CurrentCultureIgnoreCase) ||
                    (cs.Number ?? string.Empty).Contains(Filter, StringComparison.CurrentCultureIgnoreCase);
                }
                return false;
            }
            // Reached only for an option value other than All, Missed and Recorded; it applies the
            // text match alone.
            return cs.Name.Contains(Filter, StringComparison.CurrentCultureIgnoreCase) ||
                    (cs.Number ?? string.Empty).Contains(Filter, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The incoming info is only logged; the list is rebuilt from the settings summaries, so a
        /// new call appears only once it has been stored there.
        /// </summary>
        public void AddToCallLog(CallDisplayInfo info)
        {
            try
            {
                var rslog = Prism.Ioc.ContainerLocator.Container.Resolve<INativeLogger>();
                rslog?.LogInfo($"[CALLLOG] RecentsScreen.AddToCallLog UI-refresh direction={info?.callDirection} remote='{info?.remoteUser}'");
            }
            catch { /* logger may not be ready yet */ }
            try
            {
                _sourceCache.Clear();
                _sourceCache.AddOrUpdate(_settings.CallSummaries);
                _sourceCache.Refresh();
                IsEmpty = CallSummaries.Count == 0;
            }
            catch (Exception ex)
            {
                _log.LogDebug(ex.StackTrace);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Each visit toggles RecentsContactTrigger and resets the missed-call count; on Windows,
        /// macOS or Linux it also publishes an overlay icon update.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            RecentsContactTrigger = !RecentsContactTrigger;
            _callControl.ClearMissedCallCount();
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                _ea.GetEvent<UpdateOverlayIconNotification>().Publish();
        }

        /// <summary>
        /// Runs on a background thread. Each summary whose Name equals the given name exactly
        /// (ordinal, case-sensitive) takes its Number as the new name, so a summary named "Front
        /// Desk" with number "2001" becomes "2001". A summary with a blank number keeps its name.
        /// Only the settings objects change here; the cache is not refreshed.
        /// </summary>
        private void RewriteSummaryNames(string name)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(name))
                    return;
                if (_settings.CallSummaries == null)
                    return;
                foreach (CallSummary summary in _settings.CallSummaries)
                {
                    if (name.Equals(summary.Name))
                    {
                        if (!string.IsNullOrWhiteSpace(summary.Number))
                            summary.Name = summary.Number;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
