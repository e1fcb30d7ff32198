/*
 * Runs a room-creation form. It checks the entered name, builds a room address from the first
 * enabled XMPP profile, asks the registration control to join that room, and then waits for two
 * events delivered on the UI thread. A joined event for the pending address ends the wait, adds a
 * chat summary if none exists, clears the form and opens the room's chat. A created event for the
 * pending or last-joined address applies the captured description, topic, visibility and
 * invitations. A one-shot five-second timer reports failure if no join arrives, and OnNavigatedTo
 * resets the pending state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Avalonia.Threading;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Row in the member picker. IsSelected raises change notification so a bound check box updates it,
/// and CreateRoom reads IsSelected and Jid to build the invite list.
/// </summary>
public class SelectableContact : BindableBase
{
    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public string DisplayName { get; set; } = string.Empty;
    public string Jid { get; set; } = string.Empty;
}

public class CreateRoomViewModel : ViewModelBase
{
    private readonly IRegistrationControl _registrationControl;
    private readonly ISettingsService _settingsService;
    private readonly IRegionManager _regionManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly IContactsService _contactsService;

    private string _roomName = string.Empty;
    private string _description = string.Empty;
    private string _topic = string.Empty;
    private bool _isPublic = true;
    private ObservableCollection<SelectableContact> _availableContacts = new();
    private string _statusMessage = string.Empty;
    private bool _isBusy;

    // Pending room state
    private string? _pendingRoomJid;
    /// <summary>
    /// Profile used for the join. OnRoomCreated reuses it for configure and invite calls, and it is
    /// not cleared when _pendingRoomJid is.
    /// </summary>
    private int _pendingProfileId;
    /// <summary>
    /// One-shot timer for the current attempt; disposed on join, on a new attempt, or when the view
    /// is navigated to.
    /// </summary>
    private Timer? _pendingTimeout;

    // Deferred config/invite captured at create time and applied once the room confirms creation
    private string _pendingRoomName = string.Empty;
    private string _pendingDescription = string.Empty;
    private string _pendingTopic = string.Empty;
    private bool _pendingIsPublic = true;
    /// <summary>
    /// Stays empty for public rooms, so no invitations are sent.
    /// </summary>
    private string[] _pendingInvitees = Array.Empty<string>();

    /// <summary>
    /// Set by OnRoomJoined; the timeout checks it so a join that arrived in time suppresses the
    /// failure message.
    /// </summary>
    private bool _navigatedForPending;
    /// <summary>
    /// Keeps the address after OnRoomJoined clears _pendingRoomJid, so a created event that arrives
    /// after the join still matches and the room still gets configured.
    /// </summary>
    private string? _lastCreatedRoomJid;

    // --- Properties ---

    public string RoomName
    {
        get => _roomName;
        set => SetProperty(ref _roomName, value);
    }

    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }

    public string Topic
    {
        get => _topic;
        set => SetProperty(ref _topic, value);
    }

    public bool IsPublic
    {
        get => _isPublic;
        set
        {
            // Acts only on a real change. Switching to private reloads contacts, and
            // LoadXmppContacts clears the list first, so earlier selections are lost.
            if (SetProperty(ref _isPublic, value))
            {
                RaisePropertyChanged(nameof(ShowMemberPicker));
                if (!value)
                    LoadXmppContacts();
            }
        }
    }

    public bool ShowMemberPicker => !IsPublic;

    public ObservableCollection<SelectableContact> AvailableContacts
    {
        get => _availableContacts;
        set => SetProperty(ref _availableContacts, value);
    }

    public string StatusMessage
    {
        get => _statusMessage;
        set => SetProperty(ref _statusMessage, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        // IsNotBusy is computed from IsBusy, so its change has to be raised by hand for bindings
        // to refresh.
        set { if (SetProperty(ref _isBusy, value)) RaisePropertyChanged(nameof(IsNotBusy)); }
    }

    public bool IsNotBusy => !IsBusy;

    // --- Commands ---

    public DelegateCommand CreateCommand { get; }
    public DelegateCommand BackCommand { get; }

    // --- Constructor ---

    public CreateRoomViewModel(
        IRegistrationControl registrationControl,
        ISettingsService settingsService,
        IRegionManager regionManager,
        IEventAggregator eventAggregator,
        IContactsService contactsService)
    {
        _registrationControl = registrationControl;
        _settingsService = settingsService;
        _regionManager = regionManager;
        _eventAggregator = eventAggregator;
        _contactsService = contactsService;

        // ObservesProperty re-evaluates CanExecute whenever IsBusy changes, so the create button
        // is disabled while an attempt is waiting.
        CreateCommand = new DelegateCommand(CreateRoom, () => !IsBusy)
            .ObservesProperty(() => IsBusy);
        BackCommand = new DelegateCommand(GoBack);

        // UIThread delivery lets both handlers set bound properties and navigate directly.
        _eventAggregator.GetEvent<XmppRoomJoinedEvent>().Subscribe(OnRoomJoined, ThreadOption.UIThread);
        _eventAggregator.GetEvent<XmppRoomCreatedEvent>().Subscribe(OnRoomCreated, ThreadOption.UIThread);
    }

    // --- Room creation ---

    private void CreateRoom()
    {
        Console.WriteLine($"[CREATE-ROOM] CreateRoom called: RoomName='{RoomName}'");

        if (string.IsNullOrWhiteSpace(RoomName))
        {
            StatusMessage = "Enter a room name";
            return;
        }

        // A null XmppProfiles list also gives a null profile and ends in the message below.
        var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.AccountEnabled);
        Console.WriteLine($"[CREATE-ROOM] XMPP profile: {(profile != null ? $"Id={profile.Id}, Jid={profile.Jid}" : "null")}");

        if (profile == null)
        {
            StatusMessage = "No active XMPP account — connect XMPP first";
            return;
        }

        var domain = !string.IsNullOrEmpty(profile.Domain) ? profile.Domain
            : profile.Jid.Contains('@') ? profile.Jid.Substring(profile.Jid.IndexOf('@') + 1)
            : string.Empty;

        Console.WriteLine($"[CREATE-ROOM] domain={domain}");

        if (string.IsNullOrEmpty(domain))
        {
            StatusMessage = "Could not determine XMPP domain from JID";
            return;
        }

        var nick = profile.Jid.Contains('@') ? profile.Jid.Substring(0, profile.Jid.IndexOf('@')) : "user";
        var roomJid = $"{RoomName.Trim().Replace(" ", "-").ToLowerInvariant()}@conference.{domain}";

        Console.WriteLine($"[CREATE-ROOM] roomJid={roomJid}, nick={nick}, profileId={profile.Id}");

        _pendingRoomJid = roomJid;
        _pendingProfileId = profile.Id;

        // Capture deferred config/invite values — applied only once the room confirms creation
        _pendingRoomName = RoomName.Trim();
        _pendingDescription = Description.Trim();
        _pendingTopic = Topic.Trim();
        _pendingIsPublic = IsPublic;
        // Only selected contacts with a non-blank Jid are invited, each trimmed; these values are
        // captured because ClearFields empties the form on join, which can happen before the
        // created event.
        _pendingInvitees = IsPublic
            ? Array.Empty<string>()
            : AvailableContacts.Where(c => c.IsSelected && !string.IsNullOrWhiteSpace(c.Jid))
                               .Select(c => c.Jid.Trim())
                               .ToArray();

        // Reset for this attempt, so a flag left from an earlier join cannot suppress this
        // attempt's timeout.
        _navigatedForPending = false;
        StatusMessage = "Creating room...";
        IsBusy = true;

        // Only sends the request; the outcome arrives through the joined and created events
        // subscribed in the constructor.
        _registrationControl.XmppJoinRoom(profile.Id, roomJid, nick);
        Console.WriteLine($"[CREATE-ROOM] XmppJoinRoom called, waiting for room joined/created event...");

        // Dispose any earlier timer so its callback cannot act on this attempt's shared fields.
        _pendingTimeout?.Dispose();
        // Runs once on a thread-pool thread after 5000 ms (period Timeout.Infinite). Clearing
        // _pendingRoomJid makes a later join event be ignored, and the UI properties are changed
        // through the dispatcher.
        _pendingTimeout = new Timer(_ =>
        {
            Console.WriteLine($"[CREATE-ROOM] Timeout fired, pendingRoomJid={_pendingRoomJid}, navigated={_navigatedForPending}");
            if (_pendingRoomJid != null && !_navigatedForPending)
            {
                _pendingRoomJid = null;
                Dispatcher.UIThread.Post(() =>
                {
                    StatusMessage = "Could not create room — server did not respond";
                    IsBusy = false;
                });
            }
        }, null, 5000, Timeout.Infinite);
    }

    /// <summary>
    /// Rebuilds the picker from the contacts service, skipping people without an XMPP address; a
    /// null contact list leaves it empty.
    /// </summary>
    private void LoadXmppContacts()
    {
        AvailableContacts.Clear();
        var contacts = _contactsService.Contacts;
        if (contacts == null) return;

        foreach (var person in contacts)
        {
            if (string.IsNullOrEmpty(person.XmppJid)) continue;

            // Name is first and last name joined by a space, or whichever one is present, and
            // falls back to the XMPP address when both are empty.
            var name = person.FirstName ?? "";
            if (!string.IsNullOrEmpty(person.LastName))
                name = string.IsNullOrEmpty(name) ? person.LastName : name + " " + person.LastName;
            if (string.IsNullOrEmpty(name))
                name = person.XmppJid;

            AvailableContacts.Add(new SelectableContact
            {
                DisplayName = name,
                Jid = person.XmppJid,
                IsSelected = false
            });
        }
    }

    // --- Room created/joined event handlers ---

    private void OnRoomCreated(XmppRoomInfo info)
    {
        Console.WriteLine($"[CREATE-ROOM] OnRoomCreated: RoomJid={info.RoomJid}, pending={_pendingRoomJid ?? "(navigated)"}");
        var roomJid = info.RoomJid;

        // Case-insensitive match against the pending or last-joined address; created events for
        // any other room are ignored.
        if (!string.Equals(roomJid, _pendingRoomJid, StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(roomJid, _lastCreatedRoomJid, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Pending values survive OnRoomJoined, which clears only _pendingRoomJid, so they are
        // still the ones captured by CreateRoom.
        var profileId = _pendingProfileId;
        var roomName = _pendingRoomName;

        // Apply deferred room configuration now that the server confirmed room creation
        _registrationControl.XmppConfigureRoom(profileId, roomJid, roomName, _pendingDescription,
            true, _pendingIsPublic, !_pendingIsPublic);

        // The subject is sent only when a topic was entered.
        if (!string.IsNullOrWhiteSpace(_pendingTopic))
            _registrationControl.XmppSetRoomSubject(profileId, roomJid, _pendingTopic);

        // The room's summary (made when it was joined) keeps what was applied, as the room's
        // settings screen saves it, so the list and the room's details show them.
        var summary = _settingsService.MessageSummaries?
            .FirstOrDefault(s => s.IsGroupChat && string.Equals(s.Jid, roomJid, StringComparison.OrdinalIgnoreCase));
        // The summary normally exists because OnRoomJoined calls EnsureRoomSummary; if creation is
        // reported first, none is found and these fields are not stored. Saving and then
        // publishing lets other views refresh.
        if (summary != null)
        {
            summary.Name = roomName;
            summary.RoomDescription = _pendingDescription;
            summary.RoomTopic = _pendingTopic;
            summary.IsPublicRoom = _pendingIsPublic;
            _settingsService.UpdateMessageSummary(summary);
            _eventAggregator.GetEvent<UpdateMessageSummary>().Publish(summary);
        }

        // Private rooms only: one invite call per captured invitee, each with the same message
        // naming the room.
        if (!_pendingIsPublic)
        {
            int invited = 0;
            foreach (var invitee in _pendingInvitees)
            {
                Console.WriteLine($"[CREATE-ROOM] Inviting {invitee} to {roomJid}");
                _registrationControl.XmppInviteToRoom(profileId, roomJid, invitee, $"You're invited to join {roomName}");
                invited++;
            }
            Console.WriteLine($"[CREATE-ROOM] {invited} invite(s) sent for {roomJid}");
        }
    }

    private void OnRoomJoined(XmppRoomInfo info)
    {
        Console.WriteLine($"[CREATE-ROOM] OnRoomJoined: RoomJid={info.RoomJid}, pending={_pendingRoomJid}");
        // Ignores joins when no attempt is pending (including after the timeout cleared it) or
        // when the address differs, e.g. joins of other rooms.
        if (_pendingRoomJid == null || !string.Equals(info.RoomJid, _pendingRoomJid, StringComparison.OrdinalIgnoreCase))
            return;

        // Moving the address to _lastCreatedRoomJid before clearing the pending one keeps a later
        // created event matching, and the flag turns the timer callback into a no-op.
        var roomJid = _pendingRoomJid;
        _lastCreatedRoomJid = roomJid;
        _pendingRoomJid = null;
        _navigatedForPending = true;

        _pendingTimeout?.Dispose();
        _pendingTimeout = null;

        // Runs before navigation because NavigateToRoomChat looks the summary up and falls back to
        // the messaging list without it.
        EnsureRoomSummary(info.ProfileId, roomJid);
        ClearFields();
        IsBusy = false;
        StatusMessage = string.Empty;

        NavigateToRoomChat(roomJid);
    }

    // --- Helpers ---

    private void EnsureRoomSummary(int profileId, string roomJid)
    {
        // Adds a summary only when no group-chat summary with this address exists. The new one
        // holds one local "created" message and one number entry for the room, then is saved and
        // published.
        var existing = _settingsService.MessageSummaries?
            .FirstOrDefault(s => s.IsGroupChat && string.Equals(s.Jid, roomJid, StringComparison.OrdinalIgnoreCase));

        if (existing != null) return;

        var roomName = ResolveRoomName(roomJid);
        var textMsg = new TextMessage
        {
            Text = $"Room \"{roomName}\" created",
            RemoteUser = roomJid,
            Date = DateTime.Now,
            Incoming = false
        };

        var summary = new MessageSummary
        {
            IsXmpp = true,
            IsGroupChat = true,
            XmppProfileId = profileId,
            Jid = roomJid,
            Name = roomName,
            Text = textMsg.Text,
            Date = DateTime.Now,
            newMsgCnt = 0
        };

        summary.MessageList.Add(textMsg);
        summary.MessageNumbersList.Add(new TextMessageNumberDetail
        {
            Name = roomName,
            Number = roomJid,
            sipAddress = roomJid,
            ProfileId = profileId
        });

        _settingsService.UpdateMessageSummary(summary);
        _eventAggregator.GetEvent<UpdateMessageSummary>().Publish(summary);
    }

    private static string ResolveRoomName(string roomJid)
    {
        var atIndex = roomJid.IndexOf('@');
        if (atIndex <= 0) return roomJid;
        return roomJid.Substring(0, atIndex);
    }

    private void ClearFields()
    {
        RoomName = string.Empty;
        Description = string.Empty;
        Topic = string.Empty;
        AvailableContacts.Clear();
        IsPublic = true;
    }

    private void NavigateToRoomChat(string roomJid)
    {
        Console.WriteLine($"[CREATE-ROOM] NavigateToRoomChat: {roomJid}");
        // Desktop systems use the split layout: the list goes into MasterDetailView and the chat
        // with its summary into MessageDetailView. Other systems show only the chat in
        // MasterDetailView.
        var isTablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();

        var summary = _settingsService.MessageSummaries?
            .FirstOrDefault(s => s.IsGroupChat && string.Equals(s.Jid, roomJid, StringComparison.OrdinalIgnoreCase));

        if (summary != null)
        {
            Console.WriteLine($"[CREATE-ROOM] Found summary id={summary.Id}, navigating to chat");
            var navParams = new NavigationParameters { { "summary", summary } };

            if (isTablet)
            {
                _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
                _regionManager.RequestNavigate("MessageDetailView", "MessageDetailTablet", navParams);
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "MessageDetail", navParams);
            }
        }
        else
        {
            Console.WriteLine($"[CREATE-ROOM] No summary found for {roomJid}, navigating to messaging list");
            // With no summary, the messaging list is shown instead of a chat.
            GoBack();
        }
    }

    private void GoBack()
    {
        var isTablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
        _regionManager.RequestNavigate("MasterDetailView", isTablet ? "MessagingTablet" : "Messaging");
    }

    // --- Lifecycle ---

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Each arrival resets the form and pending state. Nulling both addresses makes later
        // created events from an earlier attempt stop matching, and disposing the timer keeps an
        // old timeout from overwriting the status.
        ClearFields();
        StatusMessage = string.Empty;
        IsBusy = false;
        _pendingRoomJid = null;
        _lastCreatedRoomJid = null;
        _pendingTimeout?.Dispose();
        _pendingTimeout = null;
    }
}
