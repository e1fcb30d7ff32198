/*
 * Keeps a filtered, name-sorted view of the address book for the contacts screen and turns taps
 * and menu choices into region navigation, dialogs, call events and aggregator messages. Every
 * contact from the contacts service goes into a cache keyed by Guid. A DynamicData pipeline runs
 * each cached contact through GroupFilter, sorts the matches by full name and binds the result to
 * People. A change of search text or selected group calls Refresh, which runs the filter again.
 * Aggregator events for added, deleted or reloaded contacts, busy-lamp status and groups are
 * handled on the UI thread and edit that same cache. Desktop systems navigate inside the
 * ContactDetailView region with tablet views, while other systems replace the MasterDetailView
 * page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Threading;
using DynamicData;
using DynamicData.Binding;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Address book view model of ContactsScreen and ContactsScreenTablet: the contacts of the selected
/// group whose name matches the search text, the group options, and the call, message, edit,
/// delete, favourite and busy-lamp actions on a contact.
/// </summary>
public class ContactsScreenViewModel : ViewModelBase
{
    private readonly IContactsService _contactsService;
    private readonly IDialogService _dialogService;
    private readonly ISettingsService _settingsService;
    private readonly IEventAggregator _ea;
    private readonly IMakeCall _makecall;
    private readonly ICallControl _callControl;
    private readonly IBackgroundService _backgroundService;
    private readonly IRegionManager _regionManager;
    private readonly ReadOnlyObservableCollection<PersonModel> _people;
    /// <summary>
    /// Keyed by ContactIdentifier, so AddOrUpdate with a Guid already present replaces that entry
    /// instead of adding a second row, and RemoveKey finds a contact by Guid alone.
    /// </summary>
    private readonly SourceCache<PersonModel, Guid> _sourceCache = new SourceCache<PersonModel, Guid>(x => x.ContactIdentifier);
    private ObservableCollection<Group> _groups;
    /// <summary>
    /// Holds only the synthetic "All" entry, apart from Groups, so replacing Groups from the
    /// service never drops it.
    /// </summary>
    private ObservableCollection<Group> _nogroup = new ObservableCollection<Group>();
    private Group _selectedGroup;
    private string _filter = "";
    private Profile? _activeProfile;
    private CallModeDetails? _callModeDetails;
    /// <summary>
    /// Backs CallModeTrigger, which is flipped on every call mode change, so bindings get a change
    /// notice even when the new CallModeDetails compares equal to the old one and SetProperty stays
    /// silent.
    /// </summary>
    private bool _callmodetrigger;
    private bool _isPointerOverButtonPanel;
    private bool _progressValue;
    private IBrush? _progressRingColor;

    public DelegateCommand<object> ItemTapCommand { get; }
    public DelegateCommand<string> FilterChangedCommand { get; }
    public DelegateCommand<Group> GroupChangedCommand { get; }
    public DelegateCommand<string> GroupOptionCommand { get; }
    public DelegateCommand AddContactCommand { get; }
    public DelegateCommand<PersonModel> EditContactCommand { get; }
    public DelegateCommand<PersonModel> DeleteContactCommand { get; }
    public DelegateCommand<PersonModel> AddFavoritesCommand { get; }
    public DelegateCommand<PersonModel> AddBLFCommand { get; }
    public DelegateCommand<PersonModel> VoiceCallCommand { get; }
    public DelegateCommand<object> VoiceCallDetailCommand { get; }
    public DelegateCommand<PersonModel> VideoCallCommand { get; }
    public DelegateCommand<object> VideoCallDetailCommand { get; }
    public DelegateCommand<PersonModel> MessageCommand { get; }
    public DelegateCommand<PersonModel> TransferCallCommand { get; }
    public DelegateCommand<PersonModel> ForwardContactCommand { get; }

    public ContactsScreenViewModel(IContactsService contactsService, IDialogService dialogService, ISettingsService settingsService,
        IEventAggregator ea, IMakeCall makecall, ICallControl callControl, IBackgroundService backgroundService,
        IStringResource stringResource, IRegionManager regionManager)
    {
        _contactsService = contactsService;
        _dialogService = dialogService;
        _settingsService = settingsService;
        _ea = ea;
        _makecall = makecall;
        _callControl = callControl;
        _backgroundService = backgroundService;
        _regionManager = regionManager;

        ItemTapCommand = new DelegateCommand<object>(OnItemSelected);
        // Ignores its argument and re-runs GroupFilter over every cached contact with whatever
        // Filter currently holds.
        FilterChangedCommand = new DelegateCommand<string>(_ => _sourceCache.Refresh());
        GroupChangedCommand = new DelegateCommand<Group>(GroupChanged);
        GroupOptionCommand = new DelegateCommand<string>(GroupOption);
        AddContactCommand = new DelegateCommand(AddContact);
        EditContactCommand = new DelegateCommand<PersonModel>(EditContact);
        DeleteContactCommand = new DelegateCommand<PersonModel>(DeleteContact);
        AddFavoritesCommand = new DelegateCommand<PersonModel>(AddFavorite);
        AddBLFCommand = new DelegateCommand<PersonModel>(EnableBLF);
        // Voice calls from the list pass the contact's Guid to DialNumber, while video calls and
        // both per-number detail menus pass Guid.Empty.
        VoiceCallCommand = new DelegateCommand<PersonModel>(p => Dial(p, PrimaryNumber(p), p.ContactIdentifier, false));
        VoiceCallDetailCommand = new DelegateCommand<object>(info => DialDetail(info, false));
        VideoCallCommand = new DelegateCommand<PersonModel>(p => Dial(p, PrimaryNumber(p), Guid.Empty, true));
        VideoCallDetailCommand = new DelegateCommand<object>(info => DialDetail(info, true));
        MessageCommand = new DelegateCommand<PersonModel>(MessageContact);
        // The factory runs only after a primary number is found, so ActiveCallId is read at that
        // point; the event carries the first callId of the current call mode.
        TransferCallCommand = new DelegateCommand<PersonModel>(p => TransferOrForward(p, number => new TransferCall(number, ActiveCallId(), false, 0)));
        ForwardContactCommand = new DelegateCommand<PersonModel>(p => TransferOrForward(p, number => new ForwardCall(number, ActiveCallId())));

        // The synthetic "All" group, identified by PersonGroup.NoGroupGuid, is selected at first so
        // every contact shows.
        var all = new Group { Name = stringResource.GetString("All") ?? "All", GroupIdentifier = PersonGroup.NoGroupGuid, IsSelected = true };
        NoGroup.Add(all);
        // Assigned before the pipeline below is built, since GroupFilter reads SelectedGroup for
        // every contact it sees.
        _selectedGroup = all;
        Groups = _contactsService.Groups;
        CallModeDetails = _callControl.GetCallMode();
        ActiveProfile = _settingsService.ActiveProfile();

        // Nameless contacts sort first, because a null FullName is compared as "". For example,
        // null, "Anna" and "Bo" give the order null, Anna, Bo. Refresh on the cache pushes items
        // back through the filter and the sort, which is how search and group changes take effect.
        _sourceCache.Connect()
            .Filter(GroupFilter, true)
            .Sort(SortExpressionComparer<PersonModel>.Ascending(x => x.FullName ?? ""))
            .Bind(out _people).Subscribe();

        // AddFavorite and EnableBLF publish the contact they just changed, and AddOrUpdate
        // replaces the entry with the same Guid, so that row is filtered and sorted again.
        _ea.GetEvent<RefreshContactsAdd>().Subscribe(pm => _sourceCache.AddOrUpdate(pm), ThreadOption.UIThread);
        _ea.GetEvent<RefreshContactsDelete>().Subscribe(RemoveContact, ThreadOption.UIThread);
        _ea.GetEvent<RefreshContacts>().Subscribe(ReloadContacts, ThreadOption.UIThread);
        // Refresh with one contact re-evaluates only that entry, so a busy-lamp status change does
        // not rebuild the whole list.
        _ea.GetEvent<UpdateBLFStatus>().Subscribe(pm => _sourceCache.Refresh(pm), ThreadOption.UIThread);
        _ea.GetEvent<RefreshGroupsEvent>().Subscribe(ReloadGroups, ThreadOption.UIThread);
        _ea.GetEvent<CallModeNotification>().Subscribe(cmd => { CallModeDetails = cmd; CallModeTrigger = !CallModeTrigger; }, ThreadOption.UIThread);
        _ea.GetEvent<NavigateAddContact>().Subscribe(AddContact, ThreadOption.UIThread);
        // Opens the same new-group dialog as the group menu's "NewGroup" option.
        _ea.GetEvent<NewGroupCreateEvent>().Subscribe(() => GroupOption("NewGroup"), ThreadOption.UIThread);
        // Fills the cache once at construction; OnNavigatedTo fills it again on every visit.
        ReloadContacts();
    }

    public ReadOnlyObservableCollection<PersonModel> People => _people;
    public ObservableCollection<Group> NoGroup { get => _nogroup; set => SetProperty(ref _nogroup, value); }
    public ObservableCollection<Group> Groups { get => _groups; set => SetProperty(ref _groups, value); }
    public Group SelectedGroup { get => _selectedGroup; set => SetProperty(ref _selectedGroup, value); }
    public Profile? ActiveProfile { get => _activeProfile; set => SetProperty(ref _activeProfile, value); }
    public CallModeDetails? CallModeDetails { get => _callModeDetails; set => SetProperty(ref _callModeDetails, value); }
    public bool CallModeTrigger { get => _callmodetrigger; set => SetProperty(ref _callmodetrigger, value); }
    public bool IsPointerOverButtonPanel { get => _isPointerOverButtonPanel; set => SetProperty(ref _isPointerOverButtonPanel, value); }
    public bool ProgressValue { get => _progressValue; set => SetProperty(ref _progressValue, value); }
    public IBrush? ProgressRingColor { get => _progressRingColor; set => SetProperty(ref _progressRingColor, value); }

    /// <summary>The search text; the tablet view binds it as Filter, the phone view as SearchText.</summary>
    public string Filter
    {
        get => _filter;
        // A null value is stored as "", so GroupFilter's Contains calls never receive null; when
        // the value is unchanged, neither the store nor the Refresh runs.
        set { if (value != _filter) { SetProperty(ref _filter, value ?? ""); _sourceCache.Refresh(); } }
    }
    public string SearchText { get => Filter; set => Filter = value; }

    /// <summary>
    /// The delete confirmations only publish RefreshContactsDelete; the contact is removed from the
    /// store and the list here.
    /// </summary>
    private void RemoveContact(PersonModel pm)
    {
        _contactsService.RemoveContact(pm);
        // Removing by key drops the row even if the published object is a different instance
        // carrying the same Guid.
        _sourceCache.RemoveKey(pm.ContactIdentifier);
    }

    private void ReloadContacts()
    {
        // Edit batches the clear and the refill into one change set, so subscribers see a single
        // change rather than an empty list followed by a full one.
        _sourceCache.Edit(cache => { cache.Clear(); cache.AddOrUpdate(_contactsService.Contacts); });
    }

    private void ReloadGroups()
    {
        _contactsService.ClearGroupsCache();
        // SetProperty raises a change only when the service returns a different collection
        // instance.
        Groups = _contactsService.Groups;
        // A deleted group falls back to "All" so the list never filters on a group that is gone.
        if (SelectedGroup.GroupIdentifier != PersonGroup.NoGroupGuid && !Groups.Any(g => g.GroupIdentifier == SelectedGroup.GroupIdentifier))
            GroupChanged(NoGroup.First());
        else
            _sourceCache.Refresh();
    }

    /// <summary>
    /// A contact shows when it belongs to the selected group ("All" holds everyone) and its first,
    /// last or full name contains the search text, ignoring case.
    /// </summary>
    private bool GroupFilter(PersonModel person)
    {
        try
        {
            // With "All" selected every contact passes this test; otherwise any PersonGroup entry
            // carrying the selected Guid is enough. With an empty Filter, Contains("") is true, so
            // every contact in the group shows. With Filter "an", "Anna" and "Dan" both match,
            // because case is ignored.
            var inGroup = SelectedGroup.GroupIdentifier == PersonGroup.NoGroupGuid || person.Groups.Any(x => x.GroupIdentifier == SelectedGroup.GroupIdentifier);
            return inGroup && ((person.FirstName ?? "").Contains(Filter, StringComparison.CurrentCultureIgnoreCase) ||
                               (person.LastName ?? "").Contains(Filter, StringComparison.CurrentCultureIgnoreCase) ||
                               person.FullName.Contains(Filter, StringComparison.CurrentCultureIgnoreCase));
        }
        catch (Exception)
        {
            // Any exception, such as a null Groups list on the contact or a null FullName reached
            // after the first and last names fail to match, hides that contact instead of breaking
            // the pipeline.
            return false;
        }
    }

    private void GroupChanged(Group group)
    {
        // A null argument leaves the current selection and the filter unchanged.
        if (group == null) return;
        // The selection flag is set on exactly the entries whose Guid equals the chosen one,
        // across "All" and the real groups, and cleared on the rest. A null Groups is treated as
        // empty.
        foreach (var g in NoGroup.Concat(Groups ?? new ObservableCollection<Group>()))
            g.IsSelected = g.GroupIdentifier == group.GroupIdentifier;
        SelectedGroup = group;
        _sourceCache.Refresh();
    }

    /// <summary>
    /// "NewGroup" opens the dialog with a new group; "RenameGroup" and "DeleteGroup" with the
    /// selected group, which must be a real one.
    /// </summary>
    private void GroupOption(string option)
    {
        // When no entry in Groups has the selected Guid, group is null and the method returns
        // without opening a dialog.
        var group = option == "NewGroup" ? new Group() : Groups?.FirstOrDefault(x => x.GroupIdentifier == SelectedGroup.GroupIdentifier);
        if (group == null) return;
        // The option string is also the dialog name. Every close, whatever its result, reloads the
        // groups, which also re-checks that the selected group still exists.
        _dialogService.ShowDialog(option, new DialogParameters { { "group", group } }, r => ReloadGroups());
    }

    private void OnItemSelected(object person)
    {
        if (person == null) return;
        var parameters = new NavigationParameters { { "NewContact", false }, { "Contact", person } };
        // Desktop systems show the contact in the side pane region; any other system replaces the
        // master-detail page.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            _regionManager.RequestNavigate("ContactDetailView", "DisplayContactTablet", parameters);
        else
            _regionManager.RequestNavigate("MasterDetailView", "DisplayContact", parameters);
    }

    private void AddContact()
    {
        var parameters = new NavigationParameters { { "NewContact", true }, { "Contact", PersonModel.CreatePerson() } };
        // With an XMPP account the buddy type picker asks which account the new buddy goes to.
        var xmpp = _settingsService.XmppProfiles?.Where(p => p.AccountEnabled).ToList();
        if (xmpp?.Count > 0 && (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux()))
        {
            // The picker lists every SIP account, enabled or not, followed by each enabled XMPP
            // account, each tagged with its account type.
            var accounts = new ObservableCollection<BuddyAccountItem>(
                _settingsService.SIPAccounts.Select(p => new BuddyAccountItem { ProfileId = p.ProfileId, DisplayName = p.AccountName, AccountType = "SIP" })
                .Concat(xmpp.Select(p => new BuddyAccountItem { ProfileId = p.Id, DisplayName = p.DisplayLabel, AccountType = "XMPP" })));
            _regionManager.RequestNavigate("ContactDetailView", "BuddyTypePickerView", new NavigationParameters { { "Accounts", accounts } });
            // Returning here makes the picker the only view opened on this path.
            return;
        }
        // On other systems, or when no XMPP account is enabled, the editor opens with a freshly
        // created contact flagged as new.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            _regionManager.RequestNavigate("ContactDetailView", "EditContactTablet", parameters);
        else
            _regionManager.RequestNavigate("MasterDetailView", "EditContact", parameters);
    }

    private void EditContact(PersonModel person)
    {
        if (person == null) return;
        var parameters = new NavigationParameters { { "NewContact", false }, { "Contact", person } };
        // An XMPP buddy is edited in the buddy dialog, a plain contact in the contact editor.
        var view = string.IsNullOrEmpty(person.XmppJid) ? "EditContactTablet" : "AddXmppBuddyDialog";
        // The buddy dialog is chosen only on desktop; elsewhere every contact, XMPP buddy or not,
        // opens in EditContact.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            _regionManager.RequestNavigate("ContactDetailView", view, parameters);
        else
            _regionManager.RequestNavigate("MasterDetailView", "EditContact", parameters);
    }

    /// <summary>
    /// The delete dialog publishes RefreshContactsDelete, which removes the contact (RemoveContact);
    /// the detail pane then shows the empty state.
    /// </summary>
    private void DeleteContact(PersonModel person)
    {
        if (person == null) return;
        _dialogService.ShowDialog("DeleteContact", new DialogParameters { { "contact", person } }, r =>
        {
            // The pane switches only if the service's list no longer holds the contact when the
            // dialog closes. If it is still there, for example after a cancel, the detail view
            // stays.
            if (!_contactsService.Contacts.Contains(person))
                _regionManager.RequestNavigate("ContactDetailView", "ContactsDetailTablet");
        });
    }

    private void AddFavorite(PersonModel person)
    {
        if (person == null) return;
        // Favorite is only ever set here, never cleared, so tapping again on a favourite just
        // saves and publishes it once more.
        person.Favorite = true;
        _contactsService.UpdateContact(person);
        // Republishing puts the changed contact back through this list's cache;
        // FavoriteNotification carries no payload.
        _ea.GetEvent<RefreshContactsAdd>().Publish(person);
        _ea.GetEvent<FavoriteNotification>().Publish();
    }

    /// <summary>
    /// Toggles the busy lamp and subscribes or unsubscribes it on the primary detail, as the
    /// contact editor does.
    /// </summary>
    private void EnableBLF(PersonModel person)
    {
        if (person == null) return;
        // The subscribe event below carries this new value, so a contact that was on gets an
        // unsubscribe.
        person.BusyLamp = !person.BusyLamp;
        _contactsService.UpdateContact(person);
        _ea.GetEvent<RefreshContactsAdd>().Publish(person);
        var profile = _settingsService.ActiveProfile();
        // Falls back to the first detail of any type when none is marked primary; with no details,
        // nothing is sent.
        var primaryDetail = person.ContactDetails?.FirstOrDefault(d => d.PrimaryDetail) ?? person.ContactDetails?.FirstOrDefault();
        if (profile != null && primaryDetail != null)
            _backgroundService.SendConnectionEvent(new BusyLampSubscribeEvent(profile.ProfileId, primaryDetail.Detail, person.BusyLamp));
    }

    /// <summary>
    /// Prefers the primary phone number, then the first phone number of any kind. The result is
    /// null for a null contact or one without phone numbers, and Dial and TransferOrForward then do
    /// nothing.
    /// </summary>
    private static string PrimaryNumber(PersonModel person)
        => person?.ContactDetails.FirstOrDefault(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber)?.Detail
           ?? person?.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber)?.Detail;

    private void Dial(PersonModel person, string number, Guid contactId, bool video)
    {
        // The same number is passed both as the target and as the displayed number, with the
        // contact's FullName as the name.
        if (person != null && !string.IsNullOrEmpty(number))
            _makecall.DialNumber(number, person.FullName, contactId, number, false, video);
    }

    private void DialDetail(object info, bool video)
    {
        // Any other argument type is ignored. The detail chosen in the menu is dialled, not the
        // primary number.
        if (info is CallDetailMenuInfo cmi)
            Dial(cmi.Contact, cmi.ContactNumber?.Detail, Guid.Empty, video);
    }

    /// <summary>
    /// The first callId in the current call mode's info identifies the call that is transferred or
    /// forwarded.
    /// </summary>
    private int ActiveCallId() => _callControl.GetCallMode()!.Value.Info.callId.First();

    /// <summary>
    /// Transfers or forwards the active call to the contact's primary number, then shows the call
    /// full screen. Without an active call nothing is sent.
    /// </summary>
    private void TransferOrForward(PersonModel person, Func<string, WelvoRixEvent> makeEvent)
    {
        // Any exception, from reading the call id or from sending, ends the method quietly, before
        // the full-screen switch.
        try
        {
            var number = PrimaryNumber(person);
            if (string.IsNullOrEmpty(number)) return;
            _backgroundService.SendCallEvent(makeEvent(number));
            // After sending, both this view model and the call control are set to the same
            // full-screen mode, and the trigger flip makes the view notice it.
            var md = new CallModeDetails { Mode = CallMode.FULLSCREEN };
            CallModeDetails = md;
            CallModeTrigger = !CallModeTrigger;
            _callControl.SetCallMode(md);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Opens the contact's last conversation, or a new message to the contact when there is none.
    /// </summary>
    private void MessageContact(PersonModel contact)
    {
        if (contact == null) return;
        var number = PrimaryNumber(contact);
        // Summaries are matched only by their first recipient number against the primary number.
        // If several match, LastOrDefault takes the one latest in the settings list.
        var summary = _settingsService.MessageSummaries?.LastOrDefault(ms => ms.MessageNumbersList.Count > 0 && ms.MessageNumbersList.First().Number == number);
        var parameters = new NavigationParameters();
        string view;
        if (summary != null) { parameters.Add("summary", summary); view = "MessageDetail"; }
        else { parameters.Add("person", contact); view = "NewMessage"; }
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            // The view name gets "Tablet" appended, for example "NewMessageTablet" or
            // "MessageDetailTablet".
            parameters.Add("viewtype", view + "Tablet");
            _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
            // The MessageDetailView navigation is posted back to the UI thread about 100 ms after
            // MessagingTablet is requested, so it runs after the page navigation rather than in
            // the same step.
            Task.Run(async () =>
            {
                await Task.Delay(100);
                Dispatcher.UIThread.Post(() => _regionManager.RequestNavigate("MessageDetailView", view + "Tablet", parameters));
            });
        }
        else
        {
            parameters.Add("viewtype", view);
            _regionManager.RequestNavigate("MasterDetailView", view, parameters);
        }
        // Published on both paths, after the navigation requests.
        _ea.GetEvent<SetCheckedStateMessagingEvent>().Publish();
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Contacts changed elsewhere (an import, a remote phone book) show on each visit.
        ReloadContacts();
        ActiveProfile = _settingsService.ActiveProfile();
    }
}
