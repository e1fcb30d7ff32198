/*
 * Drives the messaging, chat, room, presence and voicemail view models against one
 * MessagingHarness per test, then checks the result in three places. The first is the Summaries
 * collection that the settings store answers. The second is the Calls log kept by the Spy wrapped
 * around RegistrationControl. The third is what the far end reports through Far("list"). Work that
 * finishes on background threads is awaited with WaitFor, or run with Pump, so assertions never
 * depend on fixed delays. UploadServer answers a single upload on a free loopback port. Spy<T>
 * records each ordinary interface call before forwarding it.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Dialogs;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Xunit;
using welvorix.avalonia;
using welvorix.avalonia.Services;
using welvorix.business;
using welvorix.core;
using welvorix.services.interfaces;
using static welvorix.core.Events;

namespace welvorix.Tests;

/// <summary>
/// Messaging, chat, rooms, presence and voicemail through the view models, joined as App joins them to
/// MessageUtility / XmppMessageUtility and the real RegistrationControl on the engine stand-in, whose far
/// end is driven through its control channel. The stored settings are answered in memory.
/// </summary>
[Collection("engine")]
public class MessagingTests
{
    /// <summary>
    /// Checks both outcomes of a new SMS. The first send gives one summary with one outgoing
    /// message, and the far end lists it. After the far end is told to fail sends with 488, a
    /// second send to another number gives a second summary whose only message carries that code as
    /// its single error.
    /// </summary>
    [AvaloniaFact]
    public void NewSmsIsSentAndAFailureIsRecorded()
    {
        // Disposing at the end resets the far end's SMS failure mode and sends shutdown, so a
        // failure mode set here does not carry into the next test of the collection.
        using var m = new MessagingHarness();
        var screen = m.NewMessage();

        // A chip is what makes the number a recipient; SendCommand takes the message text as its
        // parameter.
        screen.PeopleChips.Add(new TextMessageNumberDetail { Number = "1002", Name = "Bob" });
        screen.SendCommand.Execute("hello");

        // The two Single() calls assert exactly one summary holding exactly one message; the send
        // stores the new summary through UpdateMessageSummary, which the harness answers with
        // Store.
        var sent = m.Summaries.Single().MessageList.Single();
        Assert.False(sent.Incoming);
        // The far end shows the recipient as a SIP URI built from the chip number and the
        // profile's domain.
        Assert.Contains("sent sip:1002@127.0.0.1: hello", m.Far("list"));

        // From here on the far end rejects SMS sends with this code; Dispose sets it back with 0.
        m.Far("smsfail 488");
        // A different number makes the send open a new summary, which is why Summaries.Last()
        // finds it.
        var again = m.NewMessage();
        again.PeopleChips.Add(new TextMessageNumberDetail { Number = "1003", Name = "Cy" });
        again.SendCommand.Execute("again");
        var error = m.Summaries.Last().MessageList.Single().MessageErrors.Single();
        // The error entry exists right after the send, but its Code is filled in only when the
        // failure comes back, so it is polled rather than asserted at once.
        m.WaitFor(() => error.Code == 488, "failure echo");
    }

    /// <summary>
    /// A SIP buddy has no primary detail and can still be messaged: picked from the list, or opening
    /// the new-message screen for it, its SIP address becomes the recipient.
    /// </summary>
    [AvaloniaFact]
    public void AContactWithoutAPrimaryDetailIsTakenAsARecipient()
    {
        using var m = new MessagingHarness();
        var cy = PersonModel.CreatePerson();
        cy.FirstName = "Cy";
        // Only a SIP address detail is given, with no primary one; the asserted recipient is that
        // address unchanged, with no profile domain added.
        cy.ContactDetails.Add(new PersonDetail(ContactDetail.Softphone, "1003@127.0.0.1", PersonDetailType.SipAddress));

        var picked = m.NewMessage();
        // First path: the contact is picked from the list.
        picked.ContactSelectedCommand.Execute(cy);
        Assert.Equal("1003@127.0.0.1", Assert.Single(picked.PeopleChips).Number);

        var opened = m.NewMessage();
        // Second path: the screen is navigated to with a "person" parameter, as when it is opened
        // for that contact.
        opened.OnNavigatedTo(new NavigationContext(null, new Uri("NewMessageTablet", UriKind.Relative), new NavigationParameters { { "person", cy } }));
        Assert.Equal("1003@127.0.0.1", Assert.Single(opened.PeopleChips).Number);
    }

    /// <summary>
    /// Three incoming messages from two numbers must give two summaries grouped by sender number,
    /// keep the order of arrival, and count each unread message.
    /// </summary>
    [AvaloniaFact]
    public void IncomingSmsIsGroupedByConversationAndListed()
    {
        using var m = new MessagingHarness();

        m.Far("sms 1002 hi");
        // Waiting for the first summary before sending more means the second message from the same
        // number finds that summary already stored.
        m.WaitFor(() => m.Summaries.Count == 1, "conversation started");
        m.Far("sms 1002 there");
        m.Far("sms 1003 other");
        // Summing over all summaries waits for all three messages, whichever summary each lands
        // in.
        m.WaitFor(() => m.Summaries.Sum(s => s.MessageList.Count) == 3, "all received");

        var bob = m.Summaries.Single(s => s.MessageNumbersList.Single().Number == "1002");
        Assert.Equal(new[] { "hi", "there" }, bob.MessageList.Select(t => t.Text));
        Assert.All(bob.MessageList, t => Assert.True(t.Incoming));
        Assert.Equal(2, bob.newMsgCnt);
        // A MessagingViewModel built afterwards reads the same Summaries and shows one entry per
        // conversation, two here.
        Assert.Equal(2, m.Messaging().Messages.Count);
    }

    [AvaloniaFact]
    public void ReplyInTheConversationIsSentAndAnEmptyOneRefused()
    {
        using var m = new MessagingHarness();
        m.Far("sms 1002 hi");
        m.WaitFor(() => m.Summaries.Count == 1, "conversation started");
        var detail = m.Detail();
        // Selecting the summary gives the detail screen its conversation; replies go to that
        // conversation's number.
        detail.SelectedMessage = m.Summaries.Single();

        detail.PendingMessageText = "  ";
        detail.SendKeyDownEnterCommand.Execute("  ");
        // Whitespace-only text is refused: the conversation still holds only the incoming message.
        Assert.Single(m.Summaries.Single().MessageList);

        detail.PendingMessageText = "reply";
        detail.SendKeyDownEnterCommand.Execute("reply");
        Assert.Equal("reply", m.Summaries.Single().MessageList.Last().Text);
        Assert.Contains("sent sip:1002@127.0.0.1: reply", m.Far("list"));
        // A successful send empties the pending text.
        Assert.Equal("", detail.PendingMessageText);
    }

    [AvaloniaFact]
    public void DeletingAConversationRemovesIt()
    {
        using var m = new MessagingHarness();
        m.Far("sms 1002 hi");
        m.WaitFor(() => m.Summaries.Count == 1, "conversation started");
        var list = m.Messaging();

        // Deleting through the list calls RemoveMessageSummary, which the harness answers by
        // removing the summary from Summaries, and the list drops its own entry as well.
        list.DeleteMessageCommand.Execute(list.Messages.Single());

        Assert.Empty(m.Summaries);
        Assert.Empty(list.Messages);
    }

    [AvaloniaFact]
    public void ChatWithABuddy()
    {
        using var m = new MessagingHarness();
        // The XMPP account must be connected before the far end can deliver a chat to it.
        m.ConnectXmpp();

        m.Far("chat bob@127.0.0.1 hi");
        m.WaitFor(() => m.Summaries.Count == 1, "chat started");
        var chat = m.Summaries.Single();
        // A chat is kept as an XMPP summary keyed by the sender's JID rather than by a phone
        // number.
        Assert.True(chat.IsXmpp);
        Assert.Equal("bob@127.0.0.1", chat.Jid);

        var detail = m.Detail();
        detail.SelectedMessage = chat;
        detail.PendingMessageText = "hello back";
        detail.SendKeyDownEnterCommand.Execute("hello back");
        // A reply in an XMPP conversation goes to the bare JID, not to a SIP URI.
        Assert.Contains("sent bob@127.0.0.1: hello back", m.Far("list"));
        Assert.Equal(new[] { "hi", "hello back" }, chat.MessageList.Select(t => t.Text));
    }

    [AvaloniaFact]
    public void FileIsUploadedToTheLocalServerAndOfferedInTheConversation()
    {
        // Created before the harness, so WELVORIX_UPLOAD_URL already names this listener when the
        // upload runs.
        using var server = new UploadServer();
        using var m = new MessagingHarness();
        m.Far("sms 1002 hi");
        m.WaitFor(() => m.Summaries.Count == 1, "conversation started");
        // Unlike the other tests, this detail gets the real FileUploadService, so the file is
        // actually posted.
        var detail = m.Detail(new welvorix.avalonia.utils.FileUploadService());
        detail.SelectedMessage = m.Summaries.Single();
        var file = Path.Combine(Path.GetTempPath(), "welvorix-messaging-test.png");
        // The file's four bytes only have to exist; the extension marks it as an image.
        File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });

        detail.PendingImagePath = file;
        // With an image pending, an empty text still sends: the file is posted, and the getUrl
        // from the server's answer is offered in the conversation.
        detail.SendKeyDownEnterCommand.Execute("");

        m.WaitFor(() => m.Far("list").Contains("http://127.0.0.1/f1"), "file offer sent");
        // The posted body is a form that carries a field named sender.
        Assert.Contains("name=sender", server.Body);
        // The pending image is cleared once it has been sent.
        Assert.Null(detail.PendingImagePath);
    }

    [AvaloniaFact]
    public void XmppBuddyIsAddedWithTheProfileDomainAndARequestAccepted()
    {
        using var m = new MessagingHarness();
        // With an XMPP account, adding in the contacts screen opens the buddy type picker.
        var navigations = new List<string>();
        // RequestNavigate is answered by recording "region target", so the test can see where
        // AddContactCommand navigated.
        var regions = Fake.Of<IRegionManager>(new() { ["RequestNavigate"] = a => { navigations.Add(a[0] + " " + a[1]); return null; } });
        m.XmppAccounts[0].AccountEnabled = true;
        new ContactsScreenViewModel(m.Contacts, Fake.Of<IDialogService>(new()), m.Settings, m.Ea, m.Dial, Fake.Of<ICallControl>(new()),
            m.Bs, Fake.Of<IStringResource>(new()), regions).AddContactCommand.Execute();
        Assert.Contains("ContactDetailView BuddyTypePickerView", navigations);

        // The add view gets the spy, so its calls to the registration control show in Calls.
        var add = new AddXmppBuddyViewModel(m.Reg, m.Settings, Fake.Of<IRegionManager>(new()), m.Contacts, m.Ea);

        add.Username = "bob";
        add.DisplayName = "Bob";
        add.AddCommand.Execute();
        // Only the user part was entered, and the XMPP profile's domain is appended to form the
        // JID. The trailing space is a fourth argument that was null or empty, which Spy logs as
        // empty text.
        Assert.Contains("XmppAddContact 1 bob@127.0.0.1 Bob ", m.Calls);

        var request = new BuddyRequestDialogViewModel(m.Reg) { ProfileId = 1, FromJid = "cy@127.0.0.1" };
        request.AcceptCommand.Execute();
        // Accepting answers the subscription of the request's profile and sender with true.
        Assert.Contains("XmppRespondSubscription 1 cy@127.0.0.1 True", m.Calls);
    }

    [AvaloniaFact]
    public void MyPresenceIsSetAndABuddysShown()
    {
        using var m = new MessagingHarness();
        var set = new List<string>();
        // Collects every status the screen publishes, to see what reaches subscribers.
        m.Ea.GetEvent<SetPresenceEvent>().Subscribe(p => set.Add(p.Status));
        var screen = new PresenceStatusViewModel(m.Ea, Fake.Of<IRegionManager>(new()), m.Settings);

        // Selecting by name both sets the screen's own state and publishes the status text.
        screen.SelectStatusCommand.Execute("Away");
        Assert.Equal(PresenceState.Away, screen.SelectedStatus);
        Assert.Equal(new[] { "Away" }, set);

        var buddy = PersonModel.CreatePerson();
        buddy.FirstName = "Bob";
        buddy.XmppJid = "bob@127.0.0.1";
        buddy.PresenceEnabled = true;
        // The first presence entry holds the state that the edit view shows.
        buddy.PresenceInfoList.First().State = PresenceState.Busy;
        var view = new AddXmppBuddyViewModel(m.Reg, m.Settings, Fake.Of<IRegionManager>(new()), m.Contacts, m.Ea);
        // Passing an existing contact opens the view in edit mode, with only the part of the JID
        // before '@' in Username.
        view.OnNavigatedTo(new NavigationContext(null, new Uri("AddXmppBuddyDialog", UriKind.Relative),
            new NavigationParameters { { "Contact", buddy } }));
        Assert.True(view.IsEditMode);
        Assert.Equal("bob", view.Username);
        // The state is shown as its localised resource string, not as the enum name.
        Assert.Equal(welvorix.avalonia.Resources.Languages.AppResources.Busy, view.PresenceStatus);
    }

    /// <summary>Only the part before '@' is shown for editing; the buddy's own server stays in its address.</summary>
    [AvaloniaFact]
    public void AnEditedBuddyKeepsItsOwnServer()
    {
        using var m = new MessagingHarness();
        m.XmppAccounts[0].AccountEnabled = true;
        var buddy = PersonModel.CreatePerson();
        buddy.FirstName = "Bob";
        // The buddy's server differs from the XMPP profile's domain, which the view would
        // otherwise append.
        buddy.XmppJid = "bob@jabber.example";
        var view = new AddXmppBuddyViewModel(m.Reg, m.Settings, Fake.Of<IRegionManager>(new()), m.Contacts, m.Ea);
        view.OnNavigatedTo(new NavigationContext(null, new Uri("AddXmppBuddyDialog", UriKind.Relative),
            new NavigationParameters { { "Contact", buddy } }));

        view.DisplayName = "Bobby";
        // Saving in edit mode changes the name but leaves the stored JID, server included, as it
        // was.
        view.AddCommand.Execute();

        Assert.Equal("bob@jabber.example", buddy.XmppJid);
        Assert.Equal("Bobby", buddy.FullName);
    }

    [AvaloniaFact]
    public void RoomIsCreatedInvitedToAndLeft()
    {
        using var m = new MessagingHarness();
        m.ConnectXmpp();
        // The room name is set in the initializer, before CreateCommand reads it.
        var create = new CreateRoomViewModel(m.Reg, m.Settings, Fake.Of<IRegionManager>(new()), m.Ea, m.Contacts) { RoomName = "Team Room" };

        create.CreateCommand.Execute();
        m.WaitFor(() => m.Summaries.Any(s => s.IsGroupChat), "room joined");
        var room = m.Summaries.Single(s => s.IsGroupChat);
        // The JID is the name lower-cased with the space turned into a hyphen, on the conference
        // subdomain of the XMPP domain.
        Assert.Equal("team-room@conference.127.0.0.1", room.Jid);

        var buddy = PersonModel.CreatePerson();
        buddy.FirstName = "Cy";
        buddy.XmppJid = "cy@127.0.0.1";
        // Adding the buddy to the contacts list makes it the only contact offered for invitation.
        m.People.Add(buddy);
        var detail = new RoomDetailViewModel(m.Reg, m.Settings, m.Contacts, m.Ea, Fake.Of<IRegionManager>(new()));
        // The room detail finds its room through the roomJid and profileId parameters.
        detail.OnNavigatedTo(new NavigationContext(null, new Uri("RoomDetailTablet", UriKind.Relative),
            new NavigationParameters { { "roomJid", room.Jid }, { "profileId", 1 } }));
        detail.ToggleInvitePanelCommand.Execute();
        // Single() also checks that exactly one contact is offered.
        detail.AvailableContacts.Single().IsSelected = true;
        detail.SendInvitesCommand.Execute();
        // StartsWith, because the logged invite has further arguments after the invitee.
        Assert.Contains(m.Calls, c => c.StartsWith("XmppInviteToRoom 1 team-room@conference.127.0.0.1 cy@127.0.0.1"));

        detail.LeaveCommand.Execute();
        // Leaving completes asynchronously and ends the room's conversation with a closing notice.
        m.WaitFor(() => room.MessageList.Last().Text == "This room has been closed", "room left");
    }

    [AvaloniaFact]
    public void ARoomsSettingsAreAppliedWhenCreatedAndALeftRoomIsRejoinedWhenOpened()
    {
        using var m = new MessagingHarness();
        m.ConnectXmpp();
        var create = new CreateRoomViewModel(m.Reg, m.Settings, Fake.Of<IRegionManager>(new()), m.Ea, m.Contacts)
            { RoomName = "Design", Description = "Mockups", Topic = "Icons" };

        create.CreateCommand.Execute();
        // The topic is applied by a separate subject call after the room exists, so the wait is on
        // the topic and not merely on the room.
        m.WaitFor(() => m.Summaries.Any(s => s.IsGroupChat && s.RoomTopic == "Icons"), "room created");
        var room = m.Summaries.Single(s => s.IsGroupChat);
        Assert.Equal(("Design", "Mockups"), (room.Name, room.RoomDescription));
        Assert.Contains("XmppSetRoomSubject 1 design@conference.127.0.0.1 Icons", m.Calls);

        // Left from the conversation's room settings: back to the room list, not into the conversation.
        var navigations = new List<string>();
        var detail = new RoomDetailViewModel(m.Reg, m.Settings, m.Contacts, m.Ea,
            Fake.Of<IRegionManager>(new() { ["RequestNavigate"] = a => { navigations.Add(a[0] + " " + a[1]); return null; } }));
        detail.OnNavigatedTo(new NavigationContext(null, new Uri("RoomDetailTablet", UriKind.Relative),
            new NavigationParameters { { "roomJid", room.Jid }, { "profileId", 1 }, { "source", "chat" } }));
        detail.LeaveCommand.Execute();
        m.WaitFor(() => navigations.Count > 0, "room left");
        Assert.Equal(new[] { "MasterDetailView ChatRoomsTablet" }, navigations);

        // Opening the conversation again joins the room, and the room list finds it joined.
        m.Detail().OnNavigatedTo(new NavigationContext(null, new Uri("MessageDetailTablet", UriKind.Relative),
            new NavigationParameters { { "summary", room } }));
        // The rejoin shows in the real RegistrationControl's occupant list, as the entry "me"
        // taken from the user part of the profile's JID.
        m.WaitFor(() => m.RealReg.GetRoomOccupants(room.Jid).ContainsKey("me"), "room rejoined");
        // A room list built afterwards reads the joined rooms when it is navigated to.
        var rooms = new ChatRoomsViewModel(m.Reg, m.Settings, m.Ea, Fake.Of<IRegionManager>(new()));
        rooms.OnNavigatedTo(new NavigationContext(null, new Uri("ChatRoomsTablet", UriKind.Relative)));
        m.WaitFor(() => rooms.JoinedRooms.Any(r => r.RoomJid == room.Jid), "joined room listed");
    }

    [AvaloniaFact]
    public void RoomJoinedByNameOpensFromTheJoinedList()
    {
        using var m = new MessagingHarness();
        m.ConnectXmpp();
        var navigations = new List<string>();
        var regions = Fake.Of<IRegionManager>(new() { ["RequestNavigate"] = a => { navigations.Add(a[0] + " " + a[1]); return null; } });
        // The search text also serves as the name of the room to join.
        var rooms = new ChatRoomsViewModel(m.Reg, m.Settings, m.Ea, regions) { SearchText = "sales" };
        var view = new ChatRoomsTablet { DataContext = rooms };
        // The view is shown in a window so that its templates build the buttons searched below.
        new Avalonia.Controls.Window { Content = view }.Show();

        rooms.JoinCustomRoomCommand.Execute();
        m.WaitFor(() => rooms.JoinedRooms.Count == 1, "room joined");
        // Pump lets the view create the item for the newly joined room before its buttons are
        // searched.
        m.Pump();
        // The open button is the only one whose parameter is the room info.
        var open = view.GetVisualDescendants().OfType<Avalonia.Controls.Button>().Single(b => b.CommandParameter is XmppRoomInfo);
        open.Command!.Execute(open.CommandParameter);

        Assert.Contains("MasterDetailView RoomDetailTablet", navigations);
    }

    [AvaloniaFact]
    public void VoicemailCountIsShownAndVoicemailCalled()
    {
        using var m = new MessagingHarness();
        // VoicemailCommand dials the voicemail number set on the SIP profile.
        m.Accounts[0].VoicemailNo = "1500";
        // The screen and the bar are both built before the notification, so each of them receives
        // it.
        var screen = new VoiceMessagesViewModel(m.Settings, Fake.Of<IRegionManager>(new()), m.Reg, m.Dial, m.Ea,
            Fake.Of<IStringResource>(new()), Fake.Of<IPlatformNavigation>(new()));
        var bar = new InfoBarViewModel(m.Bs, Fake.Of<ITabScreenCommands>(new()), m.Settings, m.Reg, Fake.Of<ICallControl>(new()),
            m.Dial, Fake.Of<IAppConfiguration>(new()), m.Ea, Fake.Of<IRegionManager>(new()), Fake.Of<IErrorMessageResource>(new()),
            Fake.Of<IPlatformNavigation>(new()), Fake.Of<IDialogService>(new()), Fake.Of<IBalanceChecker>(new()),
            NullLogger<InfoBarViewModel>.Instance);
        var view = new InfoBar { DataContext = bar };
        new Avalonia.Controls.Window { Content = view }.Show();
        // The engine's message-waiting callback, as the native engine calls it.
        m.RealReg.IncomingNotify(true, Utf8("2"), Utf8("5"), Utf8("sip:vm@127.0.0.1"), 1);
        // Pump runs the handlers that the notification queued, before the checks.
        m.Pump();
        Assert.Equal("2", screen.NewMessages);
        Assert.Equal("5", screen.OldMessages);
        Assert.Equal(2, bar.NewVoiceMessages);
        // The info bar's badge draws the count.
        Assert.Contains(view.GetVisualDescendants().OfType<Badge>().Single().GetVisualDescendants(),
            v => v is Avalonia.Controls.TextBlock { Text: "2" });

        screen.VoicemailCommand.Execute();
        // The dial shows at the far end as an outgoing call to the voicemail number on the
        // profile's domain.
        m.WaitFor(() => m.Far("list").Contains("out sip:1500@127.0.0.1"), "voicemail dialled");
    }

    [AvaloniaFact]
    public void MessagingTabShowsOnceProvisioningSignsIn()
    {
        using var m = new MessagingHarness();
        var account = m.Accounts[0];
        // With no account present when the shell is built, messaging starts disabled.
        m.Accounts.Clear();
        var main = new MainViewModel(Fake.Of<IRegionManager>(new()), m.Ea, m.Settings, Fake.Of<ICallControl>(new()));
        Assert.False(main.MessagingEnabled);
        // Provisioning saves the account after the shell is built, then signals the sign-in.
        m.Accounts.Add(account);
        // The shell reacts to the sign-in result; Pump runs its handler before the check.
        m.Ea.GetEvent<SignInResultEvent>().Publish(true);
        m.Pump();
        Assert.True(main.MessagingEnabled);
    }

    /// <summary>
    /// Copies the text into unmanaged memory as UTF-8, the form in which the native callback
    /// receives its strings.
    /// </summary>
    static IntPtr Utf8(string s) => System.Runtime.InteropServices.Marshal.StringToCoTaskMemUTF8(s);
}

/// <summary>
/// The business part as BusinessHarness builds it (RegistrationControl, MakeCall on the engine stand-in),
/// with an XMPP profile, the message utilities the app registers, and a store whose UpdateMessageSummary
/// keeps new conversations as the database does. Reg records each call the view models make and passes it
/// on to the real RegistrationControl.
/// </summary>
sealed class MessagingHarness : IDisposable
{
    /// <summary>
    /// Ea and Bs are shared by everything the harness builds, so events and connection work pass
    /// between the view models, the message utilities and RegistrationControl.
    /// </summary>
    public readonly EventAggregator Ea = new();
    public readonly QueueBackgroundService Bs = new();
    /// <summary>
    /// These collections are returned directly by the settings and contacts services, so a test
    /// changes what the app sees by changing them.
    /// </summary>
    public readonly ObservableCollection<Profile> Accounts = new();
    public readonly ObservableCollection<XmppProfile> XmppAccounts = new();
    public readonly ObservableCollection<MessageSummary> Summaries = new();
    public readonly ObservableCollection<PersonModel> People = new();
    public readonly Preferences Prefs = new();
    public readonly Config Config = new() { useSMS = true, xmppEnabled = true };
    public readonly SipControl Sip = new();
    /// <summary>
    /// RealReg is used for calls the tests make themselves, such as IncomingNotify and
    /// GetRoomOccupants; Reg is the logging wrapper handed to the view models.
    /// </summary>
    public readonly RegistrationControl RealReg;
    public readonly IRegistrationControl Reg;
    public readonly MakeCall Dial;
    public readonly ISettingsService Settings;
    public readonly IContactsService Contacts;
    public readonly MessageUtility Sms;
    public readonly XmppMessageUtility Xmpp;
    public readonly List<string> Calls = new();

    public MessagingHarness()
    {
        EngineControl.Init();
        // Push discovery is pointed at a loopback URL, and resolvedpush is preset on the
        // preferences.
        Environment.SetEnvironmentVariable("WELVORIX_PUSH_DISCOVERY_URL", "http://127.0.0.1:9/");
        Prefs.resolvedpush = "127.0.0.1";
        // Profile 1 is the SIP account every test uses. Its domain is the loopback host, which is
        // why far-end lines name loopback URIs.
        Accounts.Add(new Profile
        {
            ProfileId = 1, AccountName = "Test", Username = "1001", Password = "secret",
            Domain = "127.0.0.1", Subdomain = "", Transport = "UDP", AccountEnabled = true, IncomingCalls = true,
        });
        // The XMPP profile also has id 1; ConnectXmpp or the test itself sets its AccountEnabled.
        XmppAccounts.Add(new XmppProfile { Id = 1, Jid = "me@127.0.0.1", Domain = "127.0.0.1", Password = "secret" });

        var appConfig = Fake.Of<IAppConfiguration>(new());
        // Each key names a settings member, and its lambda receives the call's arguments. Every
        // lambda returns the harness's own objects, so the view models and RegistrationControl
        // read and write the same collections the tests assert on.
        Settings = Fake.Of<ISettingsService>(new()
        {
            ["SIPAccounts"] = _ => Accounts,
            ["XmppProfiles"] = _ => XmppAccounts,
            ["PushProfileList"] = _ => new Dictionary<int, List<int>>(),
            ["UserPreferences"] = _ => new ObservableCollection<Preferences> { Prefs },
            ["Config"] = _ => new ObservableCollection<Config> { Config },
            ["MessageSummaries"] = _ => Summaries,
            ["GetProfile"] = a => Accounts.FirstOrDefault(p => p.ProfileId == (int)a[0]),
            ["ActiveProfile"] = _ => Accounts.FirstOrDefault(),
            ["AppConfig"] = _ => appConfig,
            ["UpdateMessageSummary"] = a => Store((MessageSummary)a[0]),
            ["RemoveMessageSummary"] = a => Summaries.Remove((MessageSummary)a[0]),
        });
        Contacts = Fake.Of<IContactsService>(new() { ["Contacts"] = _ => People });
        // Number helpers return numbers unchanged and count any letter as alpha, so recipients
        // reach the far end as typed.
        var numbers = Fake.Of<IPhoneNumberUtils>(new()
        {
            ["StripNumber"] = a => a[0],
            ["StripNumberDiallableCharsOnly"] = a => a[0],
            ["containsAlpha"] = a => ((string)a[0]).Any(char.IsLetter),
        });
        var lookup = Fake.Of<ILookupContact>(new());
        var logger = Fake.Of<INativeLogger>(new());
        var errors = Fake.Of<IErrorMessageResource>(new());
        var strings = Fake.Of<IStringResource>(new());

        RealReg = new RegistrationControl(Bs, Fake.Of<IPushService>(new()), lookup, Settings,
            Fake.Of<INetworkConnectivity>(new() { ["IsNetworkAvailable"] = _ => true }), Sip, Ea, numbers,
            appConfig, logger, errors, Contacts, NullLogger<RegistrationControl>.Instance);
        // Each call through Reg is logged into Calls and then made on RealReg, so the behaviour
        // stays that of the real control.
        Reg = Spy<IRegistrationControl>.On(RealReg, Calls);
        // MakeCall is given RealReg rather than the wrapper, so its calls do not show in Calls.
        Dial = new MakeCall(Settings, Bs, Ea, errors, RealReg, logger, numbers, strings, Fake.Of<ICallKit>(new()));
        var calls = new CallControl(Settings, Bs, Sip, RealReg, Ea, strings, Fake.Of<ICallKit>(new()),
            Fake.Of<IAudioService>(new()), Fake.Of<IAudioDetector>(new()), lookup, Fake.Of<IParseService>(new()),
            appConfig, Dial, logger, NullLogger<CallControl>.Instance);
        // Both message utilities get Reg, so their sends show in Calls.
        Sms = new MessageUtility(Settings, numbers, Reg, lookup, Fake.Of<IAudioService>(new()), Ea, NullLogger<MessageUtility>.Instance);
        Xmpp = new XmppMessageUtility(Settings, Reg, calls, lookup, Fake.Of<IAudioService>(new()), Ea, NullLogger<XmppMessageUtility>.Instance);

        // AppStart begins registration. The constructor then blocks until profile 1 is registered,
        // so each test starts signed in or fails after the default ten seconds.
        Bs.SendConnectionEvent(new AppStart());
        WaitFor(() => RealReg.DisplayState.Any(a => a.profileId == 1 && a.state == RegistrationDisplayState.REGISTERED), "profile 1 registered");
    }

    /// <summary>Keeps a conversation as the database does: a new one gets the next id and joins the list.</summary>
    object Store(MessageSummary summary)
    {
        // A summary already in the list is left as it is, so repeated updates never add it twice.
        if (!Summaries.Contains(summary))
        {
            // The next id is one above the highest. With none stored, DefaultIfEmpty gives 0 and
            // the first id is 1; with ids 1 and 3 stored, the next is 4.
            summary.Id = Summaries.Select(s => s.Id).DefaultIfEmpty().Max() + 1;
            Summaries.Add(summary);
        }
        return null;
    }

    public void ConnectXmpp()
    {
        XmppAccounts[0].AccountEnabled = true;
        RealReg.CreateXmppConnection();
        WaitFor(() => Far("list").Contains("xmpp 1 me@127.0.0.1 connected"), "xmpp connected");
    }

    /// <summary>
    /// Each factory builds a fresh view model on the shared harness services; collaborators that
    /// the tests do not check are empty Fake.Of instances.
    /// </summary>
    public NewMessageViewModel NewMessage() => new(Contacts, Settings, Fake.Of<IStringResource>(new()), Sms, Xmpp, Ea,
        Fake.Of<IErrorMessageResource>(new()), Fake.Of<IRegionManager>(new()), Fake.Of<IFilePickerService>(new()));

    public MessagingViewModel Messaging() => new(Settings, Contacts, Fake.Of<ICallControl>(new()), Ea, Dial,
        Fake.Of<ILookupContact>(new()), Sms, Fake.Of<IStringResource>(new()), Fake.Of<IRegionManager>(new()));

    /// <summary>
    /// Without an upload service, the detail gets an empty Fake.Of instance; it always receives the
    /// logging Reg.
    /// </summary>
    public MessageDetailViewModel Detail(IFileUploadService upload = null) => new(Settings, Contacts, Ea, Dial, Fake.Of<ILookupContact>(new()), Sms, Xmpp,
        Fake.Of<IStringResource>(new()), Fake.Of<IRegionManager>(new()), upload ?? Fake.Of<IFileUploadService>(new()),
        Fake.Of<IFilePickerService>(new()), Reg);

    /// <summary>
    /// Waiting, pumping and far-end commands are all handed to the background service.
    /// </summary>
    public void WaitFor(Func<bool> cond, string what, int seconds = 10) => Bs.WaitFor(cond, what, seconds);
    public void Pump() => Bs.Pump();
    public string Far(string command) => Bs.Far(command);

    public void Dispose()
    {
        Far("smsfail 0");
        Bs.SendConnectionEvent(new ShutdownEvent());
        try { Pump(); } catch { }
    }
}

/// <summary>
/// The upload server on this machine (WELVORIX_UPLOAD_URL): keeps the posted body and answers with the
/// file's id and address.
/// </summary>
sealed class UploadServer : IDisposable
{
    readonly System.Net.HttpListener _listener = new();
    public string Body = "";

    public UploadServer()
    {
        // A TcpListener on port 0 is given a free loopback port and is closed again, so that
        // HttpListener can take that port.
        int port;
        using (var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0))
        {
            probe.Start();
            port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        }
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        // The upload address is /api/upload under the listener's prefix and is published through
        // the environment.
        Environment.SetEnvironmentVariable("WELVORIX_UPLOAD_URL", $"http://127.0.0.1:{port}/api/upload");
        // Serves a single request: the posted body is kept for the test, and a fixed JSON answer
        // gives file id f1 and its download URL.
        Task.Run(async () =>
        {
            var ctx = await _listener.GetContextAsync();
            using (var reader = new StreamReader(ctx.Request.InputStream)) Body = reader.ReadToEnd();
            var answer = System.Text.Encoding.UTF8.GetBytes("{\"fileId\":\"f1\",\"getUrl\":\"http://127.0.0.1/f1\"}");
            ctx.Response.ContentType = "application/json";
            await ctx.Response.OutputStream.WriteAsync(answer);
            ctx.Response.Close();
        });
    }

    public void Dispose() => _listener.Close();
}

/// <summary>Passes every call on to the target and notes it as "Name arg arg ...".</summary>
class Spy<T> : DispatchProxy where T : class
{
    /// <summary>
    /// Set by On right after the proxy is created, because DispatchProxy.Create gives no way to
    /// pass them in.
    /// </summary>
    T _target;
    List<string> _calls;

    public static T On(T target, List<string> calls)
    {
        // The proxy implements T; casting it to Spy<T> reaches the instance that handles its
        // calls.
        var proxy = Create<T, Spy<T>>();
        var spy = (Spy<T>)(object)proxy;
        spy._target = target;
        spy._calls = calls;
        return proxy;
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        // Property and event accessors are special-name methods and are not logged. Every other
        // call is logged as its name and arguments, with null written as empty text, under a lock
        // because calls may come from several threads.
        if (!method.IsSpecialName)
            lock (_calls) _calls.Add(string.Join(" ", new[] { method.Name }.Concat(args.Select(a => a?.ToString() ?? ""))));
        try { return method.Invoke(_target, args); }
        catch (TargetInvocationException e) { throw e.InnerException!; }
    }
}
