#pragma warning disable CA1416
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Material.Icons;
using Avalonia.Threading;
using DynamicData;
using DynamicData.Binding;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections.ObjectModel;
using static welvorix.core.Events;

namespace welvorix.avalonia
{
    /// <summary>
    /// View model behind the dial pad; besides its own state it forwards dialling to IMakeCall and
    /// transfer or forward requests to the background service.
    /// </summary>
    public class DialPadViewModel : ViewModelBase
    {

        private IMakeCall _makecall;
        private IEventAggregator _ea;
        private ISettingsService _settings;
        private IContactsService _contactsService;
        private ICallControl _callControl;
        private IPlatformNavigation _platformNavigation;
        private IBackgroundService _backgroundService;
        /// <summary>
        /// Timer and tick counter for the zero key; the count grows while the key is held and is
        /// read on release to choose between "0" and "+".
        /// </summary>
        private System.Threading.Timer _zerotimer;
        private int _zeroCnt = 0;

        /// <summary>
        /// Same press-and-hold mechanism for backspace, where a long hold clears the whole number
        /// instead of one character.
        /// </summary>
        private System.Threading.Timer _backspacetimer;
        private int _backspaceCnt = 0;

        /// <summary>
        /// Only the flip matters: each toggle raises a property change even when nothing else
        /// changed, and the bool itself carries no state.
        /// </summary>
        private bool _logotrigger = false;
        public bool LogoTrigger
        {
            get { return _logotrigger; }
            set { SetProperty(ref _logotrigger, value); }
        }

        public DelegateCommand<string> NavigateToVideoScreenCommand { get; }
        public DelegateCommand<string> NavigateToMultiInCallScreenCommand { get; }
        public DelegateCommand<string> NavigateToSignInScreenCommand { get; }
        public DelegateCommand<string> NavigateToInCallScreenCommand { get; }
        public DelegateCommand<string> NavigateToLoginScreenCommand { get; private set; }
        public DelegateCommand LoadMoreContactsCommand { get; private set; }
        public DelegateCommand<PersonModel> ContactSelectedCommand { get; private set; }
        public DelegateCommand HideShowRecentsListCommand { get; private set; }
        public DelegateCommand<string> ProcessDialCommand { get; private set; }
        public DelegateCommand<string> ZeroBtnPressedCommand { get; private set; }
        public DelegateCommand BackspaceCommand { get; private set; }
        public DelegateCommand BackspaceReleasedCommand { get; private set; }
        public DelegateCommand ZeroBtnReleasedCommand { get; private set; }
        public DelegateCommand<string> MakeCallCommand { get; private set; }
        public DelegateCommand TransferCallCommand { get; private set; }
        public DelegateCommand ForwardCallCommand { get; private set; }
        public DelegateCommand ShowContactsCommand { get; private set; }

        /// <summary>
        /// Assigned by the Bind call at the end of the constructor, which keeps it in step with the
        /// filtered and sorted cache.
        /// </summary>
        private readonly ReadOnlyObservableCollection<PersonModel> _people;
        public ReadOnlyObservableCollection<PersonModel> People =>  _people;
        
        private bool _videoEnabledTrigger = false;
        public bool VideoEnabledTrigger
        {
            get { return _videoEnabledTrigger; }
            set { SetProperty(ref _videoEnabledTrigger, value); }
        }

        /// <summary>
        /// Set while a delayed logo reload is scheduled so repeated navigations do not queue more
        /// than one.
        /// </summary>
        private bool _logoRetryPending;
        /// <summary>
        /// Looked up once from application resources; changing Color on these shared brushes
        /// recolours every control that uses them.
        /// </summary>
        private SolidColorBrush? _cachedBrandBrush;
        private SolidColorBrush? _cachedAccentBrush;

        private bool _callmodetrigger = false;
        public bool CallModeTrigger
        {
            get { return _callmodetrigger; }
            set { SetProperty(ref _callmodetrigger, value); }
        }

        private Config _config = null;
        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }
        }

        private bool _contactsVisible;
        public bool ContactsVisible
        {
            get { return _contactsVisible; }
            set
            {
                // SetProperty returns true only when the value really changed, so the dependent
                // IsDialerLogoVisible notification is raised only then.
                if(SetProperty(ref _contactsVisible, value)) {
                    RaisePropertyChanged(nameof(IsDialerLogoVisible));
                }
            }
        }

        private bool _isMobile;
        public bool IsMobile
        {
            get {  return _isMobile; }
            set
            {
                if (SetProperty(ref _isMobile, value))
                {
                    RaisePropertyChanged(nameof(IsDialerLogoVisible));
                }
            }
        }

        /// <summary>
        /// True only on mobile while the contact list is hidden; for example IsMobile true and
        /// ContactsVisible false gives true, and showing contacts hides the logo.
        /// </summary>
        public bool IsDialerLogoVisible => IsMobile && !ContactsVisible;

        private CallModeDetails? _callModeDetails;
        public CallModeDetails? CallModeDetails
        {
            get { return _callModeDetails; }
            set { SetProperty(ref _callModeDetails, value); }
        }

        private List<string> _recentsList;
        public List<string> RecentsList
        {
            get { return _recentsList; }
            set { SetProperty(ref _recentsList, value); }
        }

        /// <summary>
        /// Keyed by ContactIdentifier, so adding a person whose Guid is already present replaces
        /// that entry rather than duplicating it.
        /// </summary>
        private SourceCache<PersonModel, Guid> _sourceCache =
            new SourceCache<PersonModel, Guid>(x => x.ContactIdentifier);

        public DialPadViewModel(IBackgroundService backgroundService, IContactsService contactsService, IEventAggregator ea,
            ISettingsService settings, IMakeCall makecall, ICallControl callControl, IPlatformNavigation platformNavigation)
        {
            _contactsService = contactsService;
            _makecall = makecall;
            _settings = settings;
            _ea = ea;
            _backgroundService = backgroundService;
            _callControl = callControl;
            _platformNavigation = platformNavigation;

            MakeCallCommand = new DelegateCommand<string>(MakeCall);
            TransferCallCommand = new DelegateCommand(TransferCall);
            ForwardCallCommand = new DelegateCommand(ForwardCall);

            // Fills the cache before the pipeline is connected further down, so the connection
            // receives these contacts as its initial set.
            InitContacts();
            // Any OS other than the three desktop ones counts as mobile.
            IsMobile = !OperatingSystem.IsWindows() && !OperatingSystem.IsMacOS() && !OperatingSystem.IsLinux();
            ContactsVisible = false;

            // Take(5) runs before sorting, so the five kept are the first five in stored order,
            // which are then ordered newest first; null numbers become empty strings.
            SortableObservableCollection<CallSummary> calls = new SortableObservableCollection<CallSummary>(settings.CallSummaries.Take(5));
            calls.Sort(x => x.Date, ListSortDirection.Descending);
            RecentsList = calls.Select(x => x.Number ?? "").ToList();

            HideShowRecentsListCommand = new DelegateCommand(HideShowRecentsList);
            ProcessDialCommand = new DelegateCommand<string>(NumberTapped);
            ZeroBtnPressedCommand = new DelegateCommand<string>(ZeroBtnPressed);
            ContactSelectedCommand = new DelegateCommand<PersonModel>(ContactSelected);
            ShowContactsCommand = new DelegateCommand(ShowContacts);
            BackspaceCommand = new DelegateCommand(DeleteChar);
            BackspaceReleasedCommand = new DelegateCommand(BackspaceReleased);
            ZeroBtnReleasedCommand = new DelegateCommand(ZeroBtnReleased);
            // The first stored Config, or null when there is none.
            Config = settings.Config.FirstOrDefault();

            _zeroCnt = 0;
            _backspaceCnt = 0;

            // UIThread delivery makes these handlers set bound properties on the UI thread.
            _ea.GetEvent<SaveProfilesEvent>().Subscribe(SaveProfilesEvent, ThreadOption.UIThread);
            _ea.GetEvent<CallModeNotification>().Subscribe(UpdateCallMode, ThreadOption.UIThread);
            _ea.GetEvent<UpdateLogoNotification>().Subscribe(OnLogoUrlReceived, ThreadOption.UIThread);

            CallModeDetails = _callControl.GetCallMode();

            // Sorting by first name is done after filtering. A batch larger than 25 changes
            // reaches the bound collection as a single reset.
            _sourceCache.Connect() 
                .Filter(x => PersonFilter(x))
                .Sort(SortExpressionComparer<PersonModel>.Ascending(x => x.FirstName ?? ""), SortOptimisations.None, 100)
                .Bind(out _people, adaptor: null, resetThreshold: 25)
                .Subscribe();
        }

        private string? _dialnum = "";
        public string? DialNum
        {
            get { return _dialnum; }
            set { SetProperty(ref _dialnum, value); }
        }

        /// <summary>
        /// Stores the new call mode and flips CallModeTrigger so listeners are notified even when
        /// the details compare equal.
        /// </summary>
        private void UpdateCallMode(CallModeDetails cmd)
        {
            CallModeDetails = cmd;
            CallModeTrigger = !CallModeTrigger;
        }

        /// <summary>
        /// The first timer tick fires after 1 ms and then every 200 ms, so a quick tap gives a
        /// count of 1 and holding for about 450 ms gives 3 (ticks near 1, 201 and 401 ms); 2 or
        /// more clears the pad, otherwise "123" becomes "12".
        /// </summary>
        private void BackspaceReleased()
        {
            StopBackspaceTimer();

            if (_backspaceCnt >= 2)
            {
                DialNum = "";
            }
            else
            {
                if (DialNum != null)
                {
                    if (DialNum?.Length > 0)
                    {
                        DialNum = DialNum?.Remove(DialNum.Length - 1);
                    }
                }
            }

            // Hides the contact list once the number has been emptied, then re-runs the filter for
            // the new text.
            if(String.IsNullOrWhiteSpace(DialNum) && ContactsVisible)
            {
                ContactsVisible = false;
            }

            FilterChanged();
        }

        /// <summary>
        /// Uses the same tick counting as backspace: a hold of roughly 200 ms or more appends "+",
        /// a short tap appends "0".
        /// </summary>
        private void ZeroBtnReleased()
        {
            StopZeroTimer();

            if (_zeroCnt >= 2)
            {
                DialNum = DialNum + "+";
            }
            else
            {
                DialNum = DialNum + "0";
            }
            
        }

        /// <summary>
        /// Timer callbacks run on thread-pool threads and only increment the counter; the release
        /// handler reads it.
        /// </summary>
        private void ZeroTimerCallback(object? state)
        {
            _zeroCnt++;
            return;
        }

        private void BackspaceTimerCallback(object? state)
        {
            _backspaceCnt++;
            return;
        }

        /// <summary>
        /// Uses a non-blocking TryEnter on this instance; when another thread holds that lock the
        /// method returns without disposing the timer.
        /// </summary>
        public void StopZeroTimer()
        {
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _zerotimer?.Dispose();
                    _zerotimer = null;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        public void StopBackspaceTimer()
        {
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _backspacetimer?.Dispose();
                    _backspacetimer = null;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Resets the count and starts the tick timer; nothing is appended until ZeroBtnReleased.
        /// </summary>
        private void ZeroBtnPressed(string ch)
        {
            _zeroCnt = 0;
            _zerotimer = new System.Threading.Timer(ZeroTimerCallback, null, TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// Appends the tapped character, opens the contact list once the text is non-blank and
        /// refreshes the filter against the new text.
        /// </summary>
        private void NumberTapped(string ch)
        {
            DialNum = DialNum + ch;

            if(!String.IsNullOrWhiteSpace(DialNum) && !ContactsVisible)
            {
                ContactsVisible = true;
            }

            FilterChanged();
        }

        /// <summary>
        /// Press half of backspace: only starts counting, and the deletion happens in
        /// BackspaceReleased.
        /// </summary>
        private void DeleteChar()
        {
            _backspaceCnt = 0;
            _backspacetimer = new System.Threading.Timer(BackspaceTimerCallback, null, TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// Flips VideoEnabledTrigger each time profiles are saved, giving bound listeners a change
        /// notification.
        /// </summary>
        private void SaveProfilesEvent()
        {
            VideoEnabledTrigger = !VideoEnabledTrigger;
        }

        /// <summary>
        /// Forwards the call identified by the first callId of the current call mode to the number
        /// in the pad, sent through the background service.
        /// </summary>
        private void ForwardCall()
        {
            var callMode = _callControl.GetCallMode();
            var info = callMode.HasValue ? callMode.Value.Info : null;
            ForwardCall fcall = new ForwardCall(DialNum ?? string.Empty, info.callId.First());
            _backgroundService.SendCallEvent(fcall);

            // After 500 ms the pad is cleared on the UI thread; the call-list check then runs on
            // the pool thread and publishes HideCallBarButtonEvent when no calls remain.
            Task.Run(async () => {
                await Task.Delay(500);
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    DialNum = "";
                    FilterChanged();
                });

                if (_callControl.CallDisplayList.Count == 0)
                {
                    _ea.GetEvent<HideCallBarButtonEvent>().Publish();
                }
            });

            // Returns the screen to plain CALL mode both locally and in call control, flipping the
            // trigger so listeners react.
            var callModeDetails = new CallModeDetails
            {
                Mode = CallMode.CALL
            };
            CallModeDetails = callModeDetails;
            CallModeTrigger = !CallModeTrigger;
            _callControl.SetCallMode(callModeDetails);
        }

        /// <summary>
        /// Unattended transfer of the first call in the current call mode to the number in the pad.
        /// </summary>
        private void TransferCall()
        {
            var callMode = _callControl.GetCallMode();
            var info = callMode.HasValue ? callMode.Value.Info : null;
            TransferCall tcall = new TransferCall(DialNum ?? string.Empty, info.callId.First(), attended: false, 0);
            _backgroundService.SendCallEvent(tcall);

            // Same delayed pad clear as the forward path, but without the call-bar check.
            Task.Run(async () => {
                await Task.Delay(500);
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    DialNum = "";
                    FilterChanged();
                });
            });

            // Resets to CALL mode in the same way as ForwardCall.
            var callModeDetails = new CallModeDetails
            {
                Mode = CallMode.CALL
            };
            CallModeDetails = callModeDetails;
            CallModeTrigger = !CallModeTrigger;
            _callControl.SetCallMode(callModeDetails);
        }

        private void MakeCall(string video)
        {
            Console.WriteLine($"DialPad.MakeCall called: video={video}, DialNum={DialNum}, CallDisplayList.Count={_callControl.CallDisplayList.Count}");
            // Only the exact string "Video" selects video; any other parameter places an audio
            // call.
            bool b_video = video == "Video" ? true : false;
            if (DialNum?.Length > 0)
            {
                // While calls are already shown, the current CallModeDetails call is passed as an
                // extra argument to DialNumber.
                if (_callControl.CallDisplayList.Count > 0)
                {
                    var d = CallModeDetails?.Call;
                    _makecall.DialNumber(DialNum, null, Guid.Empty, DialNum, false, b_video, d);
                }
                else
                {
                    _makecall.DialNumber(DialNum, null, Guid.Empty, DialNum, false, b_video);
                }

                // The pad is cleared half a second later on the UI thread, not right away.
                Task.Run(async () => {
                    await Task.Delay(500);
                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        DialNum = "";
                        FilterChanged();
                    });
                });
            }
            else
            {
                // With an empty pad this places no call; it fills the pad with the most recent
                // outgoing number so a second press dials it.
                if (_settings.CallSummaries.Count > 0)
                {
                    SortableObservableCollection<CallSummary> calls = new SortableObservableCollection<CallSummary>(_settings.CallSummaries);
                    calls.Sort(x => x.Date, ListSortDirection.Descending);

                    // Summaries are walked newest first: an OUTGOING summary gives its Number,
                    // otherwise its details are walked in reverse order and the first outgoing
                    // detail's number is taken; for example, an incoming newest summary whose last
                    // outgoing detail is "555" fills the pad with "555".
                    foreach (CallSummary c in calls)
                    {
                        if (c.Type == CallType.OUTGOING)
                        {
                            DialNum = c.Number;
                            return;
                        }
                        else
                        {
                            foreach (CallDetail d in (c.CallDetailList as ObservableCollection<CallDetail>).FastReverse())
                            {
                                if (d.callType == CallType.OUTGOING)
                                {
                                    DialNum = d.number;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles contact-list visibility through ShowContacts, then dials the person's primary
        /// phone number with their full name as display name.
        /// </summary>
        private void ContactSelected(PersonModel person)
        {
            ShowContacts();

            try
            {
                string dialledNumber = "";
                // SingleOrDefault throws when a person has two primary phone details and Detail
                // throws when there is none; the empty catch below swallows both, so nothing is
                // dialled.
                dialledNumber = person.ContactDetails.SingleOrDefault(x => x.PrimaryDetail == true && x.DetailType == PersonDetailType.PhoneNumber).Detail;

                if(dialledNumber != null  && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, person.FullName, Guid.Empty, dialledNumber, false, false);                  

                    Task.Run(async () => {
                        await Task.Delay(500);
                        dialledNumber = "";
                    });
                }
                    
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Clears before adding, so calling this again replaces the cached contacts instead of
        /// merging into them.
        /// </summary>
        private void InitContacts()
        {
            var contacts = _contactsService.Contacts;
            _sourceCache.Clear();
            _sourceCache.AddOrUpdate(contacts);
         }

        /// <summary>
        /// A "fromSipLogin" parameter skips the redirect checks; the config, logo and theme refresh
        /// below runs on every arrival.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            Console.WriteLine("DialPad OnNavigatedTo");

            if (navigationContext.Parameters.ContainsKey("fromSipLogin"))
            {
                Console.WriteLine("DialPad OnNavigatedTo: fromSipLogin, staying on DialPad");
            }
            else
            {
                bool sessioncloud = _settings.AppConfig().SessionCloud();
                var userConfig = _settings.Config.FirstOrDefault();
                var sessioncloud2 = _settings.AppConfig().SessionCloudType();
                var qrcode = _settings.AppConfig().QRCode();
                var externalprov = _settings.AppConfig().ExternalProvisioning();

                // Redirects happen only for these two cloud types and only when no SIP account
                // exists: session cloud off goes to SIP detail with a new Profile, a stored
                // operator code goes to SIP login, external provisioning or QR goes to the login
                // screen, and anything else goes to SIP login.
                if (sessioncloud2 == "Whitelabel" || sessioncloud2 == "SessionCloud")
                {
                    Console.WriteLine($"DialPad OnNavigatedTo: SIPAccounts.Count={_settings.SIPAccounts.Count}");

                    if (_settings.SIPAccounts.Count == 0)
                    {
                        if (!sessioncloud)
                        {
                            Console.WriteLine("DialPad OnNavigatedTo SIPDetail (standalone)");
                            _platformNavigation.NavigateToSIPDetail(new Profile());
                        }
                        else if (!string.IsNullOrEmpty(userConfig?.operatorcode))
                        {
                            Console.WriteLine("DialPad OnNavigatedTo SIPLogin (has credentials)");
                            _platformNavigation.NavigateToSipLogin();
                        }
                        else if (externalprov || qrcode)
                        {
                            Console.WriteLine("DialPad OnNavigatedTo LoginScreen");
                            _platformNavigation.NavigateToLoginScreen();
                        }
                        else
                        {
                            Console.WriteLine("DialPad OnNavigatedTo SIPLogin");
                            _platformNavigation.NavigateToSipLogin();
                        }
                    }
                }
            }

            Config = _settings.Config.FirstOrDefault();
            bool sessionCloudEnabled = _settings.AppConfig().SessionCloud();
            LogoTrigger = !LogoTrigger;

            // With no logo yet, one reload is scheduled five seconds later; the finally block
            // clears the flag even if the reload throws, so a later arrival can retry.
            if (!_logoRetryPending && (Config?.LogoImage == null || Config.LogoImage.Length == 0))
            {
                _logoRetryPending = true;
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await Task.Delay(5000);
                        await Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            Config = _settings.Config.FirstOrDefault();
                            LogoTrigger = !LogoTrigger;
                        });
                    }
                    finally
                    {
                        _logoRetryPending = false;
                    }
                });
            }

            // Brush changes run on the UI thread; with session cloud on both brushes take the
            // config's ThemeColor when it is set, and with it off they are set to fixed colours.
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (_cachedBrandBrush == null)
                    _cachedBrandBrush = (SolidColorBrush)Application.Current.FindResource("BrandColour")!;
                if (_cachedAccentBrush == null)
                    _cachedAccentBrush = (SolidColorBrush)Application.Current.FindResource("AccentColour")!;
                if (sessionCloudEnabled) {
                    if (_config?.ThemeColor != null)
                    {
                        _cachedBrandBrush.Color = Color.Parse(_config.ThemeColor);
                        _cachedAccentBrush.Color = Color.Parse(_config.ThemeColor);
                    }
                }
                else
                {
                    _cachedBrandBrush.Color = Color.Parse("#1470A3");
                    _cachedAccentBrush.Color = Color.Parse("#1580B4");
                }
            });
            
            
            // Re-reads the call mode so the pad reflects calls that changed while it was off
            // screen.
            CallModeDetails = _callControl.GetCallMode();
        }

        /// <summary>
        /// Waits five seconds and then flips LogoTrigger on the UI thread so bound logo views are
        /// notified.
        /// </summary>
        private void OnLogoUrlReceived(string logourl)
        {
            Task.Run(async () =>
            {
                await Task.Delay(5000);
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    LogoTrigger = !LogoTrigger;
                });
            });
        }


        private void HideShowRecentsList()
        {
        }

        /// <summary>
        /// Shows the list when the pad has text and the list is hidden, refreshing the filter
        /// first; hides it when the pad is blank; other combinations leave it unchanged.
        /// </summary>
        private void ShowContacts()
        {
            if(!String.IsNullOrWhiteSpace(DialNum) && !ContactsVisible)
            {
                FilterChanged();
                ContactsVisible = true;
            }
            else
            {
                if(String.IsNullOrWhiteSpace(DialNum) && ContactsVisible)
                {
                    ContactsVisible = false;
                }
            }
        }

        /// <summary>
        /// Cache filter: a blank DialNum, or a person without a full name or a primary phone
        /// number, is never shown; otherwise the name matches case-insensitively in the current
        /// culture and the number by ordinal containment, so "07" matches a primary number "01207".
        /// </summary>
        public bool PersonFilter(object item)
        {
            bool displayPerson = false;

            if (item is PersonModel person)
            {
                if(!String.IsNullOrWhiteSpace(DialNum) && !String.IsNullOrWhiteSpace(person.FullName))
                {
                    string? primaryDetailItem = person.ContactDetails?.SingleOrDefault(x => x.PrimaryDetail == true && x.DetailType == PersonDetailType.PhoneNumber)?.Detail;
                    if(!string.IsNullOrEmpty(primaryDetailItem))
                    {
                        displayPerson = (person.FullName.Contains(DialNum, StringComparison.CurrentCultureIgnoreCase) || primaryDetailItem.Contains(DialNum));
                    }
                }
            }
            return displayPerson;
        }

        /// <summary>
        /// The filter reads DialNum, which the cache cannot observe, so Refresh makes it
        /// re-evaluate filter and sort for every cached person.
        /// </summary>
        private void FilterChanged()
        {
            _sourceCache.Refresh();
        }

    }
}
#pragma warning restore CA1416
