/*
 * These integration tests run the settings, contacts, background-loop and data-context services
 * against a real SQLite file. Each test gets a new temporary HOME from its constructor, so the
 * database path resolves to a fresh file. Dispose clears the connection pool and restores HOME.
 * Some saves finish later on the Avalonia UI thread, so tests poll with Eventually, which pumps
 * dispatcher jobs. Reads go through new service instances so the data is seen from the database
 * and not from an earlier instance's memory.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using welvorix.avalonia;
using welvorix.avalonia.Services;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services;
using welvorix.services.interfaces;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// Each test runs alone with a home folder of its own, so DbConstants gives it a new database file
/// (~/Documents/sqlite.db on Linux) that MauiDataContext migrates at first use.
/// </summary>
[CollectionDefinition(nameof(DatabaseServicesTests), DisableParallelization = true)]
public class DatabaseServicesCollection;

/// <summary>
/// HOME is process-wide, so this collection runs with parallelization disabled and no other test
/// can swap HOME in the middle of a run.
/// </summary>
[Collection(nameof(DatabaseServicesTests))]
public class DatabaseServicesTests : IDisposable
{
    /// <summary>
    /// This is read before the constructor replaces HOME, so Dispose can put the original value
    /// back.
    /// </summary>
    private readonly string _home = Environment.GetEnvironmentVariable("HOME");
    private readonly EventAggregator _ea = new();
    private readonly welvoRix.services.AppConfiguration _appConfig = new();

    public DatabaseServicesTests()
    {
        // xUnit creates one instance per test, so every test starts with an empty database folder.
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("welvorix-db").FullName);
    }

    public void Dispose()
    {
        // Pooled SQLite connections keep the database file open; they are cleared before HOME is
        // switched back.
        SqliteConnection.ClearAllPools();
        Environment.SetEnvironmentVariable("HOME", _home);
    }

    // As App joins them: one MauiDbContextService under the settings and contacts services.
    private MauiDbContextService Db() => new(_ea, _appConfig, new DummyLogger(), NullLogger<IDbContextService>.Instance);

    /// <summary>
    /// Each call builds a new SettingsService over a new MauiDbContextService, so its lists are
    /// loaded from the database.
    /// </summary>
    private SettingsService Settings() => new(Db(), null, _appConfig, null, new StringResource(), NullLogger<ISettingsService>.Instance, new DummyLogger());

    /// <summary>The async void saves finish on the UI thread; run its jobs until the condition holds.</summary>
    private static bool Eventually(Func<bool> condition)
    {
        // The loop runs at most 200 rounds of 20 ms, about 4 seconds; after that, the final check
        // decides the result.
        for (var i = 0; i < 200 && !condition(); i++)
        {
            // Running the queued dispatcher jobs lets saves posted to the UI thread complete.
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(20);
        }
        return condition();
    }

    [AvaloniaFact]
    public void SettingsAndASipAccountAreReadBackAfterReopeningTheDatabase()
    {
        var settings = Settings();
        // A new database has no Config rows.
        Assert.Empty(settings.Config);
        settings.UpdateConfig(new Config { accountName = "acme" });
        settings.UpdatePreferences(new Preferences(new StringResource()) { language = "de" });
        var profile = new Profile { Username = "alice", Domain = "acme.test", Password = "secret" };
        profile.DialRules.Add(new DialRule { Name = "intl", MatchPattern = "00", PrefixAdd = "+", PrefixRemove = "00" });
        settings.UpdateSIPAccount(profile);

        // The preferences save completes later, so it is polled; once it shows up, the config and
        // account are read from another new instance.
        Assert.True(Eventually(() => Settings().UserPreferences.Any(p => p.language == "de")));
        var reopened = Settings();
        Assert.Equal("acme", Assert.Single(reopened.Config).accountName);
        var account = Assert.Single(reopened.SIPAccounts);
        Assert.Equal("alice", account.Username);
        // The dial rule is stored with its account and comes back as that account's only rule.
        Assert.Equal("+", Assert.Single(account.DialRules).PrefixAdd);
    }

    [AvaloniaFact]
    public void ADialRuleAddedAndDeletedInOneSessionStaysDeleted()
    {
        var settings = Settings();
        settings.UpdateSIPAccount(new Profile { Username = "alice", Domain = "acme.test", Password = "secret", EncryptAudio = "Disabled" });
        var profile = settings.SIPAccounts.Single();
        var saveProfiles = new SaveAllProfilesCommands();
        // With UpdateSIPAccount registered on the composite save command, saves from the view
        // models write the profile to the database.
        saveProfiles.SaveProfilesCommand.RegisterCommand(new Prism.Commands.DelegateCommand<Profile>(settings.UpdateSIPAccount));
        var saveRules = new SaveAllRulesCommands();
        var regions = Fake.Of<Prism.Navigation.Regions.IRegionManager>(new());
        var detail = new SIPDetailViewModel(regions, saveProfiles, new StringResource(), _ea, saveRules, new DeleteRuleCommands(), settings, new DummyLogger());
        var editor = new EditRuleViewModel(regions, saveProfiles, _ea, saveRules, new StringResource());
        var to = new Prism.Navigation.NavigationParameters { { "profile", profile } };
        // Both view models receive the same profile through their navigation parameters, so the
        // rule the editor saves is the one the detail page lists and deletes.
        detail.OnNavigatedTo(new(null, new Uri("DialPlanTablet", UriKind.Relative), to));
        editor.OnNavigatedTo(new(null, new Uri("EditRuleTablet", UriKind.Relative), to));
        editor.DialPlanRule.Name = "intl";
        editor.SaveEditedRuleCommand.Execute();

        // The add and the delete both happen before any reload, and a new SettingsService then
        // confirms that the delete reached the database.
        detail.DeleteDialRuleCommand.Execute(detail.DialRules.Single());

        Assert.Empty(Settings().SIPAccounts.Single().DialRules);
    }

    [AvaloniaFact]
    public void AContactWithAGroupIsFoundByNumberOrSipAddressAndRemoved()
    {
        var contacts = new ContactsService(Db());
        var group = new Group { Name = "Friends" };
        contacts.UpdateGroup(group);
        var bob = PersonModel.CreatePerson();
        bob.FirstName = "Bob";
        // The number is stored with spaces, but the lookup below passes it without spaces and
        // still expects a match.
        bob.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, "+44 20 7946 0000", PersonDetailType.PhoneNumber));
        bob.ContactDetails.Add(new PersonDetail(ContactDetail.Sip, "sip:bob@acme.test", PersonDetailType.SipAddress));
        bob.Groups.Add(new PersonGroup(group.GroupIdentifier));
        contacts.UpdateContact(bob);

        // A second service reads what the first one wrote.
        var stored = new ContactsService(Db());
        var lookup = new LookupContact(stored, new PhoneNumberUtils());
        Assert.Equal("Bob", Assert.Single(lookup.MatchPhoneNumber("+442079460000", "")).FirstName);
        // When the number has no match, the SIP address still finds Bob; a different address finds
        // no one.
        Assert.Single(lookup.MatchPhoneNumber("999", "sip:bob@acme.test"));
        Assert.Empty(lookup.MatchPhoneNumber("999", "sip:eve@acme.test"));
        Assert.Equal(group.GroupIdentifier, Assert.Single(Assert.Single(stored.Contacts).Groups).GroupIdentifier);

        // Removing the contact leaves its group in place, as the two fresh reads below show.
        stored.RemoveContact(stored.Contacts.Single());
        Assert.Empty(new ContactsService(Db()).Contacts);
        Assert.Single(new ContactsService(Db()).Groups);
    }

    [AvaloniaFact]
    public void CallHistoryAndMessagesAreStoredAndListed()
    {
        var settings = Settings();
        var call = new CallSummary { Name = "Bob", Number = "1002", Date = DateTime.Now, Type = CallType.OUTGOING };
        call.CallDetailList.Add(new CallDetail { number = "1002", startdate = DateTime.Now, endDate = DateTime.Now });
        settings.UpdateCallSummary(call);
        var chat = new MessageSummary { Name = "Bob", Text = "hello", Date = DateTime.Now };
        chat.MessageList.Add(new TextMessage { Text = "hello", RemoteUser = "1002", Date = DateTime.Now });
        settings.UpdateMessageSummary(chat);

        // Each summary is checked together with its child list, to show that detail rows and
        // messages are stored with their parent.
        Assert.True(Eventually(() => Settings().CallSummaries.Any(c => c.Number == "1002" && c.CallDetailList.Count == 1)));
        Assert.True(Eventually(() => Settings().MessageSummaries.Any(m => m.MessageList.Single().Text == "hello")));
    }

    [AvaloniaFact]
    public void AHelpLinkRemovedWhenTheDatabaseCannotBeOpenedFailsQuietly()
    {
        var settings = Settings();
        settings.UpdateConfig(new Config { accountName = "acme" });
        var link = new HelpLink { ConfigId = settings.Config.Single().Id, Title = "Help", Link = "https://help.test" };
        settings.AddHelpLink(link);
        // The database file is gone and a folder stands in its place.
        SqliteConnection.ClearAllPools();
        var path = DbConstants.DatabasePath(_appConfig.AccountName());
        File.Delete(path);
        Directory.CreateDirectory(path);

        // No assert follows; the test passes if neither RemoveHelpLink nor the dispatcher jobs it
        // queues throw.
        settings.RemoveHelpLink(link);
        Dispatcher.UIThread.RunJobs();
    }

    [Fact]
    public void ANewDatabaseGetsEveryMigrationAndTheTablesOfTheModel()
    {
        // Constructing the context with the account name brings the new file up to date, as
        // checked below.
        using var db = new MauiDataContext(_appConfig.AccountName());

        // Every migration has been applied, and the model has no changes that are missing from the
        // migrations.
        Assert.Equal(db.Database.GetMigrations(), db.Database.GetAppliedMigrations());
        Assert.False(db.Database.HasPendingModelChanges());
        // Tables and columns the model reads that came from no migration before.
        Assert.Empty(db.Set<BLFInfo>().ToList());
        Assert.Empty(db.MessageReactions.ToList());
        Assert.Empty(db.Set<TextMessage>().Where(t => t.FileUrl != null).ToList());
    }

    [AvaloniaFact]
    public void ADatabaseMadeByAnEarlierMigrationIsUpgradedAndKeepsItsRows()
    {
        using (var early = new MauiDataContext { ProductName = _appConfig.AccountName() })
        {
            // The database is migrated only up to the named migration and given a contact row in
            // that schema; ExecuteSql sends the interpolated values as parameters.
            early.GetService<IMigrator>().Migrate("20231225162748_shortcutkey");
            early.Database.ExecuteSql($"INSERT INTO PersonModels (ContactIdentifier, BusyLamp, Favorite, FirstName, LastName) VALUES ({Guid.NewGuid()}, {false}, {true}, {"Ann"}, {"Old"})");
        }

        // Opening with the account name applies the remaining migrations, and the old row must
        // survive.
        using (var db = new MauiDataContext(_appConfig.AccountName()))
            Assert.Equal(db.Database.GetMigrations(), db.Database.GetAppliedMigrations());
        Assert.Equal("Ann", Assert.Single(new ContactsService(Db()).Contacts).FirstName);
    }

    [Fact]
    public void TheMessageLoopHandsEachQueuedEventAndTheSipTimerToItsHandler()
    {
        var seen = new System.Collections.Concurrent.ConcurrentQueue<ConcurrentMessage.MessageId>();
        // The handler records the ID of each delivered message in order, in a concurrent queue
        // because the loop calls it from its own thread.
        var handler = new Handler(m => seen.Enqueue(m.MessageIdentifier));
        var loop = new BackgroundService(Settings(), new StringResource(), NullLogger<BackgroundService>.Instance, new DummyLogger());
        // Only Call and SipTimer are registered, so the control event sent below must not reach
        // this handler.
        loop.RegisterMessageHandler(new[] { ConcurrentMessage.MessageId.Call, ConcurrentMessage.MessageId.SipTimer }, handler);

        loop.SendControlEvent(new DummyEvent());
        loop.SendCallEvent(new DummyEvent());
        // Each wait lasts at most 2 seconds; on a timeout, the asserts below fail instead.
        SpinWait.SpinUntil(() => seen.Contains(ConcurrentMessage.MessageId.Call), 2000);
        loop.StartResipTimer();
        SpinWait.SpinUntil(() => seen.Contains(ConcurrentMessage.MessageId.SipTimer), 2000);
        loop.StopResipTimer();
        loop.StopThread();

        // The call event comes first because the timer starts only after that event has been seen.
        Assert.Equal(ConcurrentMessage.MessageId.Call, seen.First());
        Assert.Contains(ConcurrentMessage.MessageId.SipTimer, seen);
        Assert.DoesNotContain(ConcurrentMessage.MessageId.Control, seen);
    }

    [Fact]
    public async Task TheBalanceStandInAnswersNoBalanceWhenAwaited()
    {
        // Awaiting GetBalance returns null.
        Assert.Null(await new DummyBalanceChecker().GetBalance("", null));
    }

    private sealed class Handler(Action<ConcurrentMessage> onMessage) : IConcurrentMessageHandler
    {
        public void ProcessEventHandler(ConcurrentMessage msg) => onMessage(msg);
    }
}
