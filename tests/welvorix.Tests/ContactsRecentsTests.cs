/*
 * Drives the contact, group, favourite, recents and import view models against a real
 * ContactsService, whose SQLite database is created under a temporary HOME for each test instance.
 * Every first name a test creates ends with an eight-character random tag, and the Mine and Listed
 * filters use it so that assertions count only that test's rows. Services the view models take but
 * the jobs don't use come from EmptyProxy, whose optional callback records calls such as dials and
 * navigations. Two tests instead use the telephony harness or the remote phone book service and
 * pump the UI dispatcher by hand.
 */
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Dialogs;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.avalonia;
using welvorix.avalonia.Services;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services;
using welvorix.services.interfaces;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// Contacts, groups, favourites and the contact import, through the view models over the app's own
/// contact store (ContactsService on the SQLite MauiDbContextService). Services the job does not
/// reach are empty proxies; IMakeCall records what is dialled.
/// </summary>
[Collection("engine")]
public class ContactsRecentsTests : IDisposable
{
    /// <summary>
    /// HOME as it was before the test; Dispose puts it back.
    /// </summary>
    private readonly string _home = Environment.GetEnvironmentVariable("HOME");
    private readonly EventAggregator _ea = new();
    private readonly MauiDbContextService _db;
    private readonly IContactsService _contacts;
    /// <summary>
    /// Holds the arguments of each recorded IMakeCall or navigation call in order. The tests read
    /// the number at index 0 and the contact identifier at index 2.
    /// </summary>
    private readonly List<object?[]> _dialled = new();
    /// <summary>
    /// The first eight hex digits of a new Guid.
    /// </summary>
    private readonly string _tag = Guid.NewGuid().ToString("N")[..8];

    /// <summary>A home folder of its own gives the test a new database (DbConstants), as in DatabaseServicesTests.</summary>
    public ContactsRecentsTests()
    {
        // Set before the database service is created, so the service opens a database under the
        // new folder.
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("welvorix-contacts").FullName);
        _db = new MauiDbContextService(_ea, new welvoRix.services.AppConfiguration(), new DummyLogger(), NullLogger<IDbContextService>.Instance);
        _contacts = new ContactsService(_db);
    }

    public void Dispose()
    {
        // Microsoft.Data.Sqlite pools connections after they are closed, and clearing the pools
        // releases the database file before HOME is restored.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        Environment.SetEnvironmentVariable("HOME", _home);
    }

    /// <summary>
    /// Every IMakeCall call made by the screen is recorded in _dialled, and the other services
    /// return defaults.
    /// </summary>
    private ContactsScreenViewModel Screen() => new(_contacts, Empty<IDialogService>(), Empty<ISettingsService>(), _ea,
        Empty<IMakeCall>((m, a) => _dialled.Add(a)), Empty<ICallControl>(), Empty<IBackgroundService>(), new StringResource(), Empty<IRegionManager>());

    private PersonModel Add(string first, string number)
    {
        var person = PersonModel.CreatePerson();
        person.FirstName = first + _tag;
        person.LastName = "Test";
        // The single mobile number is marked primary, and dialling a contact uses the primary
        // number.
        person.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, number, PersonDetailType.PhoneNumber) { PrimaryDetail = true });
        _contacts.UpdateContact(person);
        return person;
    }

    /// <summary>
    /// Keeps only the people whose first name ends with this test's tag.
    /// </summary>
    private IEnumerable<PersonModel> Mine(IEnumerable<PersonModel> people) => people.Where(p => p.FirstName.EndsWith(_tag));

    [AvaloniaFact]
    public void ContactsAreListedAndSearchedByName()
    {
        Add("Ann", "1001");
        Add("Bob", "1002");
        var screen = Screen();
        Assert.Equal(2, Mine(screen.People).Count());

        // With the tag in the filter, only this test's Bob matches.
        screen.Filter = "Bob" + _tag;
        Assert.Equal("Bob" + _tag, Assert.Single(screen.People).FirstName);
    }

    /// <summary>
    /// Contact is set by the initializer, after the constructor has run.
    /// </summary>
    private EditContactViewModel Editor(PersonModel contact) => new(Empty<IBackgroundService>(), Empty<ICallControl>(), _contacts, Empty<IRegionManager>(), _ea,
        Empty<IFilePickerService>(), new StringResource(), Empty<IMakeCall>(), Empty<IAudioService>(), Empty<ISettingsService>()) { Contact = contact };

    /// <summary>
    /// Finds the contact by ContactIdentifier in the screen's own list, so the test works on the
    /// object the screen shows.
    /// </summary>
    private PersonModel Listed(ContactsScreenViewModel screen, PersonModel person) => screen.People.Single(p => p.ContactIdentifier == person.ContactIdentifier);

    [AvaloniaFact]
    public void AContactIsEditedAndDeleted()
    {
        var ann = Add("Ann", "1001");
        var screen = Screen();
        var edit = Editor(Listed(screen, ann));
        edit.Contact.LastName = "Lee";
        edit.SaveEditsCommand.Execute();
        // The saved change shows in the screen that is already open, without rebuilding it.
        Assert.Equal("Lee", Listed(screen, ann).LastName);

        var delete = new DeleteContactViewModel(_contacts, _ea, new StringResource());
        // The dialog takes the contact from its parameters when it opens. The command then removes
        // it from both the screen and the store.
        delete.OnDialogOpened(new DialogParameters { { "contact", Listed(screen, ann) } });
        delete.DeleteContactCommand.Execute();

        Assert.DoesNotContain(screen.People, p => p.ContactIdentifier == ann.ContactIdentifier);
        Assert.DoesNotContain(_contacts.Contacts, p => p.ContactIdentifier == ann.ContactIdentifier);
    }

    [AvaloniaFact]
    public void AGroupIsCreatedRenamedFiltersItsContactsAndIsDeleted()
    {
        var ann = Add("Ann", "1001");
        Add("Bob", "1002");
        var screen = Screen();
        var newGroup = new NewGroupViewModel(_contacts, _ea, new StringResource());
        newGroup.OnDialogOpened(new DialogParameters { { "group", new Group { Name = "Team" + _tag } } });
        // SaveGroup is called directly, and the new group must appear in the open screen's Groups.
        newGroup.SaveGroup();
        var group = Assert.Single(screen.Groups, g => g.Name == "Team" + _tag);

        var edit = Editor(Listed(screen, ann));
        edit.AddGroupCommand.Execute(group);
        edit.SaveEditsCommand.Execute();
        // Selecting the group narrows People to its members, which is only Ann.
        screen.GroupChangedCommand.Execute(group);
        Assert.Equal(ann.ContactIdentifier, Assert.Single(Mine(screen.People)).ContactIdentifier);

        var rename = new RenameGroupViewModel(_contacts, _ea, new StringResource());
        rename.OnDialogOpened(new DialogParameters { { "group", group } });
        // RenamedGroup is edited in place before saving.
        rename.RenamedGroup.Name = "Crew" + _tag;
        rename.SaveGroupCommand.Execute();
        Assert.Contains(screen.Groups, g => g.Name == "Crew" + _tag);

        var delete = new DeleteGroupViewModel(_contacts, _ea, new StringResource());
        delete.OnDialogOpened(new DialogParameters { { "group", screen.Groups.First(g => g.Name == "Crew" + _tag) } });
        delete.DeleteGroupCommand.Execute();
        Assert.DoesNotContain(screen.Groups, g => g.Name == "Crew" + _tag);
        // Once the selected group is deleted, the screen falls back to the no-group entry.
        Assert.Equal(PersonGroup.NoGroupGuid, screen.SelectedGroup.GroupIdentifier);
    }

    /// <summary>A group is not renamed to the name another group already has.</summary>
    [AvaloniaFact]
    public void AGroupIsNotRenamedToATakenName()
    {
        _contacts.UpdateGroup(new Group { Name = "Team" + _tag });
        _contacts.UpdateGroup(new Group { Name = "Crew" + _tag });
        var team = _contacts.Groups.Single(g => g.Name == "Team" + _tag);

        var rename = new RenameGroupViewModel(_contacts, _ea, new StringResource());
        rename.OnDialogOpened(new DialogParameters { { "group", team } });
        rename.RenamedGroup.Name = "Crew" + _tag;
        rename.SaveGroupCommand.Execute();

        // GetGroups reads the database directly; a single Crew means the rename onto a taken name
        // did not go through.
        Assert.Single(_db.GetGroups(), g => g.Name == "Crew" + _tag);
    }

    /// <summary>A contact taken out of a group, and a deleted group, leave no membership row behind.</summary>
    [AvaloniaFact]
    public void GroupMembershipsEndWhenTheContactIsTakenOutOrTheGroupDeleted()
    {
        var ann = Add("Ann", "1001");
        var screen = Screen();
        var team = new Group { Name = "Team" + _tag };
        var crew = new Group { Name = "Crew" + _tag };
        _contacts.UpdateGroup(team);
        // Both groups are stored before the editor adds the contact to them.
        _contacts.UpdateGroup(crew);
        var edit = Editor(Listed(screen, ann));
        edit.AddGroupCommand.Execute(team);
        edit.AddGroupCommand.Execute(crew);
        edit.SaveEditsCommand.Execute();

        edit.RemoveGroupCommand.Execute(team);
        // The removal is saved on its own, after the two memberships were saved together.
        edit.SaveEditsCommand.Execute();
        var delete = new DeleteGroupViewModel(_contacts, _ea, new StringResource());
        delete.OnDialogOpened(new DialogParameters { { "group", crew } });
        delete.DeleteGroupCommand.Execute();

        // A new data context reads the membership rows straight from the database named by the
        // account name.
        using var db = new MauiDataContext(new welvoRix.services.AppConfiguration().AccountName());
        Assert.Empty(db.Set<PersonGroup>().Where(g => g.GroupPersonModelId == ann.Id));
    }

    /// <summary>The edit screen's group list ticks the groups the contact is in (its binding reaches up to the screen's view model).</summary>
    [AvaloniaFact]
    public void TheEditScreenTicksTheContactsGroups()
    {
        var ann = Add("Ann", "1001");
        var screen = Screen();
        var newGroup = new NewGroupViewModel(_contacts, _ea, new StringResource());
        newGroup.OnDialogOpened(new DialogParameters { { "group", new Group { Name = "Team" + _tag } } });
        newGroup.SaveGroup();
        var edit = Editor(Listed(screen, ann));
        edit.AddGroupCommand.Execute(screen.Groups.Single(g => g.Name == "Team" + _tag));
        var view = new EditContactTablet { DataContext = edit };
        // Showing the view in a window lets its bindings reach the screen's view model. Opening
        // the drop-down and running UI jobs then realizes the item containers.
        new Window { Content = view }.Show();

        var combo = view.FindControl<ComboBox>("GroupsCombo")!;
        combo.IsDropDownOpen = true;
        Dispatcher.UIThread.RunJobs();

        var item = combo.GetRealizedContainers().Single(c => c.DataContext is Group g && g.Name == "Team" + _tag);
        Assert.True(item.GetVisualDescendants().OfType<CheckBox>().Single().IsChecked);
    }

    [AvaloniaFact]
    public void CallingAContactDialsItsPrimaryNumber()
    {
        var ann = Add("Ann", "1001");
        var screen = Screen();
        screen.VoiceCallCommand.Execute(Listed(screen, ann));

        var args = Assert.Single(_dialled);
        // The primary number is dialled, and the contact's identifier is passed at index 2.
        Assert.Equal("1001", args![0]);
        Assert.Equal(ann.ContactIdentifier, args[2]);
    }

    [AvaloniaFact]
    public void AFavouriteIsAddedAndRemoved()
    {
        var ann = Add("Ann", "1001");
        // Built before the favourite is added, so FavouritePeople must follow the change rather
        // than only load it.
        var favourites = new FavoritesScreenViewModel(Empty<IBackgroundService>(), _contacts, Empty<ILookupContact>(), Empty<ISettingsService>(),
            _ea, Empty<ICallControl>(), Empty<IMakeCall>(), new StringResource(), Empty<IRegionManager>());

        var screen = Screen();
        screen.AddFavoritesCommand.Execute(Listed(screen, ann));
        var favourite = Assert.Single(favourites.FavouritePeople, p => p.ContactIdentifier == ann.ContactIdentifier);

        favourites.DeleteFavouriteCommand.Execute(favourite);
        Assert.DoesNotContain(favourites.FavouritePeople, p => p.ContactIdentifier == ann.ContactIdentifier);
        // Removing the favourite also clears Favorite on the stored contact.
        Assert.False(_contacts.Contacts.First(p => p.ContactIdentifier == ann.ContactIdentifier).Favorite);
    }

    /// <summary>The add view is kept between visits: a "+" after editing a favourite adds a new one, the edited one stays.</summary>
    [AvaloniaFact]
    public void AFavouriteAddedAfterEditingAnotherIsANewOne()
    {
        var ann = Add("Ann", "1001");
        var add = new AddFavoriteViewModel(_contacts, Empty<IRegionManager>(), _ea, Empty<IFilePickerService>(), new StringResource());
        // The first visit edits Ann. The second visit, with no Contact parameter, must start a new
        // favourite even though the view model is the same instance.
        add.OnNavigatedTo(new NavigationContext(null, new Uri("AddFavoriteView", UriKind.Relative), new NavigationParameters { { "Contact", ann } }));
        add.OnNavigatedTo(new NavigationContext(null, new Uri("AddFavoriteView", UriKind.Relative), new NavigationParameters()));

        add.SipAddress = "1002";
        add.DisplayName = "Bob" + _tag;
        add.SaveCommand.Execute();

        // Ann's only detail still holds 1001, so the save did not write over her.
        Assert.Equal("1001", ann.ContactDetails.Single().Detail);
        Assert.True(Mine(_contacts.Contacts).Single(p => p.FirstName == "Bob" + _tag).Favorite);
    }

    [AvaloniaFact]
    public void RecentsAreFilteredByTypeAndDateCalledBackAndDeleted()
    {
        var settings = new SettingsService(_db, null, new welvoRix.services.AppConfiguration(), Empty<IInitialCredentialsProvider>(),
            new StringResource(), NullLogger<ISettingsService>.Instance, new DummyLogger());
        void Summary(string name, CallType type, DateTime date)
        {
            // Number is "10" followed by the call type's numeric value, which gives each summary
            // its own number.
            var summary = new CallSummary { Name = name + _tag, Number = "10" + (int)type, Date = date, Type = type };
            summary.CallDetailList.Add(new CallDetail { callType = type, startdate = date, endDate = date });
            settings.UpdateCallSummary(summary);
        }
        Summary("Missed", CallType.MISSED, DateTime.Now);
        Summary("In", CallType.INCOMING, DateTime.Now);
        // Dated 40 days ago, so the Last30Days preset must hide it.
        Summary("Out", CallType.OUTGOING, DateTime.Now.AddDays(-40));
        var dialler = Empty<IMakeCall>((m, a) => _dialled.Add(a));
        var recents = new RecentsScreenViewModel(settings, Empty<IRegistrationControl>(), Empty<ICallControl>(), _ea, _contacts, new StringResource(), dialler,
            Empty<IAudioDetector>(), Empty<IFilePickerService>(), Empty<IPlatformNavigation>(), Empty<IRegionManager>(), NullLogger<RecentsScreenViewModel>.Instance);
        IEnumerable<CallSummary> Listed() => recents.CallSummaries.Where(c => c.Name.EndsWith(_tag));
        Assert.Equal(3, Listed().Count());

        recents.CallTypeChangedCommand.Execute(recents.RecentsCallOptions.First(o => o.Option == RecentsCallOption.Missed));
        var missed = Assert.Single(Listed());
        // All brings back all three summaries before the date filter is tried.
        recents.CallTypeChangedCommand.Execute(recents.RecentsCallOptions.First(o => o.Option == RecentsCallOption.All));
        recents.SetDatePresetCommand.Execute("Last30Days");
        Assert.DoesNotContain(Listed(), c => c.Name == "Out" + _tag);
        recents.ClearDateFilterCommand.Execute();

        var detail = new RecentsDetailViewModel(Empty<IBackgroundService>(), settings, Empty<ICallControl>(), _contacts, Empty<IRegionManager>(), Empty<IAudioService>(),
            Empty<IRecordAudioService>(), new StringResource(), new ErrorMessageResource(), dialler, _ea);
        // The detail view receives the summary through its navigation parameters, as it does when
        // opened from the list.
        detail.OnNavigatedTo(new NavigationContext(null, new Uri("RecentsDetailTablet", UriKind.Relative), new NavigationParameters { { "CallSummary", missed } }));
        detail.VoiceCallCommand.Execute(detail.Summary);
        // Nothing has been dialled before this call, so calling back must have dialled exactly the
        // summary's number.
        Assert.Equal(missed.Number, Assert.Single(_dialled)![0]);

        detail.DeleteCallSummaryCommand.Execute();
        Assert.DoesNotContain(Listed(), c => c.Name == "Missed" + _tag);

        // Messaging a recent call from a saved contact opens one new message, to the contact.
        var opened = new List<object>();
        // Both message events go into one list, so the later checks also show which event fired
        // and how often.
        _ea.GetEvent<LaunchNewMessage>().Subscribe(opened.Add, true);
        _ea.GetEvent<LaunchRecentsNewMessage>().Subscribe(opened.Add, true);
        var ann = Add("Ann", "1001");
        recents.MessageCommand.Execute(new CallSummary { Name = ann.FullName, Number = "1001", Contact = ann });
        Assert.Same(ann, Assert.Single(opened));

        // A saved contact with only a SIP address is messaged from the list and the detail while a conversation exists.
        var chat = new MessageSummary { Name = "Bob", Text = "hi", Date = DateTime.Now };
        // The conversation, with number 1002, exists before the SIP-only contact is messaged.
        chat.MessageNumbersList.Add(new TextMessageNumberDetail { Name = "Bob", Number = "1002" });
        settings.MessageSummaries.Add(chat);
        var sip = PersonModel.CreatePerson();
        sip.FirstName = "Sip" + _tag;
        // The contact's only detail is a SIP address, and the contact is never saved to the store.
        sip.ContactDetails.Add(new PersonDetail(ContactDetail.Sip, "sip:1003@acme.test", PersonDetailType.SipAddress));
        recents.MessageCommand.Execute(new CallSummary { Name = sip.FullName, Number = "1003", Contact = sip });
        detail.MessageCommand.Execute(new CallSummary { Name = sip.FullName, Number = "1003", Contact = sip });
        // Ann once, then the SIP contact from the list and again from the detail, in that order.
        Assert.Equal(new object[] { ann, sip, sip }, opened);
        var navigated = new List<string>();
        // The favourites screen navigates instead; the two recorded region arguments are joined by
        // a slash.
        new FavoritesScreenViewModel(Empty<IBackgroundService>(), _contacts, Empty<ILookupContact>(), settings, _ea, Empty<ICallControl>(), Empty<IMakeCall>(),
            new StringResource(), Empty<IRegionManager>((m, a) => navigated.Add(a![0] + "/" + a[1]))).MessageCommand.Execute(sip);
        Assert.Contains("MasterDetailView/MessagingTablet", navigated);
    }

    /// <summary>A call that rings and is hung up by the far end before it is answered is a missed call.</summary>
    [AvaloniaFact]
    public void AnUnansweredIncomingCallIsMissed()
    {
        using var h = new BusinessHarness();
        var missed = new List<MissedCallInfo>();
        // Subscribed before registration, so no missed-call event can come before the listener
        // exists.
        h.Ea.GetEvent<MissedCallNotification>().Subscribe(missed.Add, true);
        h.StartRegistered();
        h.Far("incoming 1002 Bob");
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 1, "incoming call listed");
        // The far end hangs up before anything answers, which must yield one missed call from the
        // caller's user 1002.
        h.Far("hangup");
        h.WaitFor(() => missed.Count == 1, "missed call");
        Assert.Equal("1002", missed[0].remoteuser);
    }

    private BrowseContacts Importer(List<string> errors)
    {
        // Importer errors arrive as ShowBasicErrorMessageEvent strings and are collected in
        // errors.
        _ea.GetEvent<ShowBasicErrorMessageEvent>().Subscribe(errors.Add);
        return new BrowseContacts(Empty<IFilePickerService>(), _contacts, new CSVStringResource(), new ErrorMessageResource(), _ea);
    }

    private static string File(string extension, string text)
    {
        // Each call writes a new file under the temp folder.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        System.IO.File.WriteAllText(path, text);
        return path;
    }

    [AvaloniaFact]
    public void CsvImportMapsHeadersAndSkipsABadRow()
    {
        var errors = new List<string>();
        // The headers map to first name, last name, e-mail and phone. The row "Bad,Row" must be
        // skipped without any error, and Bob's e-mail is empty.
        var csv = File(".csv", $"First Name,Last Name,E-mail,Phone\nAnn{_tag},Lee,ann@x.org,1001\nBad{_tag},Row\nBob{_tag},Day,,1002\n");

        Importer(errors).ImportContacts(csv, null, AppendContactsOption.Append);

        var imported = Mine(_contacts.Contacts).OrderBy(p => p.FirstName).ToList();
        Assert.Equal(new[] { "Ann" + _tag, "Bob" + _tag }, imported.Select(p => p.FirstName));
        Assert.Equal("Lee", imported[0].LastName);
        Assert.Contains(imported[0].ContactDetails, d => d.DetailType == PersonDetailType.Email && d.Detail == "ann@x.org");
        // The imported phone number becomes primary, and imported contacts join a group named CSV.
        Assert.True(imported[1].ContactDetails.Single(d => d.DetailType == PersonDetailType.PhoneNumber).PrimaryDetail);
        Assert.Contains(_contacts.Groups, g => g.Name == "CSV" && imported[0].Groups.Any(pg => pg.GroupIdentifier == g.GroupIdentifier));
        Assert.Empty(errors);
    }

    [AvaloniaFact]
    public void VCardImportReadsNamesAndNumbers()
    {
        // The given and family names stand; a card with a formatted name alone takes its last word as the last name.
        var vcf = File(".vcf", $"BEGIN:VCARD\r\nVERSION:3.0\r\nN:Lee;Ann{_tag};Marie;;\r\nFN:Ann{_tag} Marie Lee\r\nTEL;TYPE=CELL:1001\r\nEND:VCARD\r\n"
            + $"BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Bob{_tag} Ray Day\r\nTEL;TYPE=CELL:1002\r\nEND:VCARD\r\n");

        // Nothing is reported here, because the error list is never read.
        Importer(new List<string>()).ImportContacts(vcf, null, AppendContactsOption.Append);

        var imported = Mine(_contacts.Contacts).OrderBy(p => p.FirstName).ToList();
        // Ann's N field gives first name Ann and last name Lee. Bob has only FN "Bob Ray Day", so
        // Day, its last word, becomes his last name.
        Assert.Equal(new[] { ("Ann" + _tag, "Lee"), ("Bob" + _tag, "Day") }, imported.Select(p => (p.FirstName, p.LastName)));
        Assert.Equal("1001", imported[0].ContactDetails.Single(d => d.PrimaryDetail).Detail);
    }

    [AvaloniaFact]
    public void AnEmptyCsvFileImportsNothingAndReportsTheError()
    {
        var errors = new List<string>();
        var before = _contacts.Contacts.Count;

        Importer(errors).ImportContacts(File(".csv", ""), null, AppendContactsOption.Append);

        Assert.Equal(before, _contacts.Contacts.Count);
        // An empty file adds no contact and reports exactly one error.
        Assert.Single(errors);
    }

    /// <summary>
    /// The remote phone book of each SIP account goes into one group: a contact that one account's
    /// directory holds stays when another account imports, and one that leaves every directory is
    /// removed, also while an account has no phone book at all.
    /// </summary>
    [AvaloniaFact]
    public void RemotePhoneBookKeepsEachAccountsContactsAndDropsRemovedOnes()
    {
        // Directories by SIP username: 1001 holds a1 and a2, and 1002 holds b1.
        var books = new Dictionary<string, string[]> { ["1001"] = new[] { "a1", "a2" }, ["1002"] = new[] { "b1" } };
        var accounts = new System.Collections.ObjectModel.ObservableCollection<Profile>(
            new[] { "1001", "1002", "1003" }.Select(u => new Profile { Username = u, Domain = "127.0.0.1" }));
        var config = new Config { remotePhoneBookEnabled = true, remotePhoneBookDisplayName = "Directory" + _tag, operatorcode = "op" };
        // The parse fake picks the directory by the request's sipusername, and every Id carries
        // the tag so that Listed finds it.
        var settings = Fake.Of<ISettingsService>(new()
        {
            ["SIPAccounts"] = _ => accounts,
            ["Config"] = _ => new System.Collections.ObjectModel.ObservableCollection<Config> { config },
            ["AppConfig"] = _ => Fake.Of<IAppConfiguration>(new() { ["SessionCloudType"] = _ => "SessionCloud" }),
        });
        // 1003 has no phone book: the server refuses it.
        var parse = Fake.Of<IParseService>(new()
        {
            ["ParseRemotePhoneBook"] = a => books.TryGetValue((string)((IDictionary<string, object>)a[0])["sipusername"], out var ids)
                ? Task.FromResult<object>(ids.Select(id => (object)new Dictionary<string, object>
                    { ["Id"] = id + _tag, ["Checksum"] = "1", ["FirstName"] = id + _tag, ["LastName"] = "Remote", ["MobileNumber"] = new List<object> { "2001" } }).ToList())
                : Task.FromException<object>(new Exception("Invalid username or password.")),
        });
        // The directory's group is kept from an earlier start.
        _contacts.UpdateGroup(new Group { Name = config.remotePhoneBookDisplayName });
        // The import and pruning run through this service, with settings, parse and the contact
        // store all shown above.
        var phoneBook = new RemotePhoneBookService(settings, parse, _contacts, _ea, NullLogger<RemotePhoneBookService>.Instance);
        // Returns the first two characters of each of this test's remote ids, sorted, so "a1" plus
        // the tag gives "a1".
        string[] Listed() => _contacts.Contacts.Where(p => p.RemoteContactId?.EndsWith(_tag) == true).Select(p => p.RemoteContactId[..2]).OrderBy(x => x).ToArray();
        void Fetch(string user, string[] expected)
        {
            // Only the user argument changes between fetches, and it selects the account whose
            // directory is read.
            phoneBook.RequestRemotePhoneBook("op", "", user, "", "127.0.0.1");
            var end = DateTime.UtcNow.AddSeconds(10);
            // The import and its pruning are queued to the UI thread from the fetch's continuation;
            // the list is read again a little later so that a pruning after the import is seen.
            do { Thread.Sleep(100); Dispatcher.UIThread.RunJobs(); }
            while (!Listed().SequenceEqual(expected) && DateTime.UtcNow < end);
            // The extra wait and job run catch a pruning that lands after the expected list first
            // appeared.
            Thread.Sleep(300);
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(expected, Listed());
        }

        // Trace: 1001 imports a1 and a2; 1002 adds b1 while a1 and a2 stay; 1003's refused fetch
        // removes nothing; then 1001 shrinks to a2, so a1 goes because no account holds it any
        // more.
        Fetch("1001", new[] { "a1", "a2" });
        Fetch("1002", new[] { "a1", "a2", "b1" });
        Fetch("1003", new[] { "a1", "a2", "b1" });
        books["1001"] = new[] { "a2" };
        Fetch("1001", new[] { "a2", "b1" });
    }

    /// <summary>An interface whose members do nothing and return defaults; onCall sees each call.</summary>
    private static T Empty<T>(Action<MethodInfo, object?[]?>? onCall = null) where T : class
    {
        // DispatchProxy.Create constructs the instance itself, so the callback is set afterwards
        // through a cast.
        var proxy = DispatchProxy.Create<T, EmptyProxy>();
        ((EmptyProxy)(object)proxy).OnCall = onCall;
        return proxy;
    }

    public class EmptyProxy : DispatchProxy
    {
        public Action<MethodInfo, object?[]?>? OnCall;

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            // The callback sees each call, property getters included, before the default is
            // returned.
            OnCall?.Invoke(method!, args);
            var type = method!.ReturnType;
            // Value types give their default, such as 0 or false; void, reference types and Task
            // give null.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
