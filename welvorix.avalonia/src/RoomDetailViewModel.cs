/*
 * Shows one group chat room's details and lets the user change them: members with presence, name,
 * description, topic, visibility, invites and kicks. OnNavigatedTo must run first, because it
 * stores the room JID, profile id and navigation source. Until then the commands that talk to the
 * server return early. Occupant and room-left events from the event aggregator keep Members and
 * the admin flag current, and the room-left handler navigates away. Room changes go to the server
 * through IRegistrationControl, while the settings service supplies the profile for the user's own
 * nick and stores the room's summary record.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;


namespace welvorix.avalonia
{
    /// <summary>
    /// One row of the member list, matched by Nick. IsSelf and CanRemove are set when the row is
    /// created, and the IsAdmin setter later rewrites CanRemove on every row.
    /// </summary>
    public class RoomMember
    {
        public string Nick { get; set; } = string.Empty;
        public string Status { get; set; } = "Online";
        public bool IsSelf { get; set; }
        public bool CanRemove { get; set; }
    }

    public class RoomDetailViewModel : ViewModelBase
    {
        readonly IRegistrationControl _registrationControl;
        readonly ISettingsService _settingsService;
        readonly IContactsService _contactsService;
        readonly IEventAggregator _ea;
        readonly IRegionManager _regionManager;

        /// <summary>
        /// Full JID of the room shown. It stays empty until OnNavigatedTo receives a non-empty
        /// roomJid, and while it is empty or _profileId is not positive the server commands do
        /// nothing.
        /// </summary>
        private string _roomJid = string.Empty;
        private int _profileId;
        /// <summary>
        /// Navigation source. The value "chat" makes GoBack return to the room's conversation
        /// instead of the room list.
        /// </summary>
        private string _source = string.Empty;
        private bool _isAdmin;
        /// <summary>
        /// Local part of the profile JID, used to recognise the user's own occupant entry and to
        /// look up its affiliation. It keeps its previous value when no profile with a JID matches.
        /// </summary>
        private string _myNick = string.Empty;

        public bool IsAdmin
        {
            get => _isAdmin;
            set
            {
                // Rows are rewritten only when the value actually changes. Each row gets CanRemove
                // true only when the user is admin and the row is not the user's own, so the user
                // is never offered a kick of themselves.
                if (SetProperty(ref _isAdmin, value))
                {
                    foreach (var member in Members)
                        member.CanRemove = value && !member.IsSelf;
                }
            }
        }

        private string _roomName = string.Empty;
        public string RoomName
        {
            get => _roomName;
            set => SetProperty(ref _roomName, value);
        }

        private string _roomJidDisplay = string.Empty;
        public string RoomJidDisplay
        {
            get => _roomJidDisplay;
            set => SetProperty(ref _roomJidDisplay, value);
        }

        private ObservableCollection<RoomMember> _members = new();
        public ObservableCollection<RoomMember> Members
        {
            get => _members;
            set => SetProperty(ref _members, value);
        }

        private string _description = string.Empty;
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        private string _topic = string.Empty;
        public string Topic
        {
            get => _topic;
            set => SetProperty(ref _topic, value);
        }

        private bool _isPublic = true;
        public bool IsPublic
        {
            get => _isPublic;
            set => SetProperty(ref _isPublic, value);
        }

        private bool _showInvitePanel;
        public bool ShowInvitePanel
        {
            get => _showInvitePanel;
            set => SetProperty(ref _showInvitePanel, value);
        }

        private ObservableCollection<SelectableContact> _availableContacts = new();
        public ObservableCollection<SelectableContact> AvailableContacts
        {
            get => _availableContacts;
            set => SetProperty(ref _availableContacts, value);
        }

        public DelegateCommand LeaveCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand ToggleInvitePanelCommand { get; }
        public DelegateCommand SendInvitesCommand { get; }
        public DelegateCommand SaveSettingsCommand { get; }
        public DelegateCommand<object> RemoveMemberCommand { get; }

        public RoomDetailViewModel(
            IRegistrationControl registrationControl,
            ISettingsService settingsService,
            IContactsService contactsService,
            IEventAggregator ea,
            IRegionManager regionManager)
        {
            _registrationControl = registrationControl;
            _settingsService = settingsService;
            _contactsService = contactsService;
            _ea = ea;
            _regionManager = regionManager;

            LeaveCommand = new DelegateCommand(LeaveRoom);
            DeleteCommand = new DelegateCommand(DeleteRoom);
            BackCommand = new DelegateCommand(GoBack);
            ToggleInvitePanelCommand = new DelegateCommand(ToggleInvitePanel);
            SendInvitesCommand = new DelegateCommand(SendInvites);
            SaveSettingsCommand = new DelegateCommand(SaveSettings);
            // The parameter is cast with as, so anything that is not a RoomMember arrives as null
            // and RemoveMember returns without acting.
            RemoveMemberCommand = new DelegateCommand<object>((o) => RemoveMember(o as RoomMember));

            // Both handlers run on the UI thread because they change the bound Members collection
            // and trigger navigation.
            _ea.GetEvent<XmppRoomOccupantEvent>().Subscribe(OnOccupantUpdate, ThreadOption.UIThread);
            _ea.GetEvent<XmppRoomLeftEvent>().Subscribe(OnRoomLeft, ThreadOption.UIThread);
            Log("[ROOM-DETAIL] ViewModel constructed, commands wired");
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            var roomJid = navigationContext.Parameters.GetValue<string>("roomJid");
            var profileId = navigationContext.Parameters.GetValue<int>("profileId");
            // Source is read before the roomJid check, so it is replaced on every navigation, even
            // one without a room.
            _source = navigationContext.Parameters.GetValue<string>("source") ?? string.Empty;

            // With no room JID the rest is skipped, and the previous room's data stays in place.
            if (!string.IsNullOrEmpty(roomJid))
            {
                _roomJid = roomJid;
                _profileId = profileId;

                RoomJidDisplay = roomJid;
                // Provisional name from the JID local part, for example "room@host" becomes
                // "room"; a JID without '@' is used whole. A stored summary name replaces it
                // below.
                RoomName = roomJid.Contains('@') ? roomJid[..roomJid.IndexOf('@')] : roomJid;
                // Cleared before reloading so that returning to the view does not duplicate rows.
                Members.Clear();

                // Resolve own nickname from XMPP profile
                var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.Id == profileId);
                if (profile != null && !string.IsNullOrEmpty(profile.Jid))
                {
                    _myNick = profile.Jid.Contains('@')
                        ? profile.Jid[..profile.Jid.IndexOf('@')]
                        : profile.Jid;
                }

                // Check if current user is admin
                var aff = _registrationControl.GetRoomAffiliation(roomJid, _myNick);
                IsAdmin = aff >= 2; // owner (3) or admin (2)
                Log($"[ROOM-DETAIL] myNick={_myNick}, affiliation={aff}, isAdmin={IsAdmin}");

                // Load existing occupants
                var occupants = _registrationControl.GetRoomOccupants(roomJid);
                // The affiliation is resolved above before this loop because each row's CanRemove
                // is computed from IsAdmin at the moment it is added. Each occupant pairs a nick
                // with a show code.
                foreach (var occ in occupants)
                {
                    // The self match ignores case, so "Me" and "me" count as the same nick.
                    var isSelf = string.Equals(occ.Key, _myNick, StringComparison.OrdinalIgnoreCase);
                    Members.Add(new RoomMember
                    {
                        Nick = occ.Key,
                        Status = GetStatusText(occ.Value),
                        IsSelf = isSelf,
                        CanRemove = IsAdmin && !isSelf
                    });
                }

                // Load room settings from database
                var summary = _settingsService.MessageSummaries?.FirstOrDefault(
                    s => s.IsGroupChat && s.Jid == roomJid);
                // Without a summary the name stays the JID local part, and description, topic and
                // visibility keep their earlier values.
                if (summary != null)
                {
                    // Name always comes from XMPP/database (server-authoritative)
                    if (!string.IsNullOrEmpty(summary.Name))
                        RoomName = summary.Name;
                    // Null summary fields become empty strings, so the bound text is never null.
                    Description = summary.RoomDescription ?? string.Empty;
                    Topic = summary.RoomTopic ?? string.Empty;
                    IsPublic = summary.IsPublicRoom;
                }
            }
        }

        void OnOccupantUpdate(XmppRoomOccupantInfo info)
        {
            Log($"[ROOM-DETAIL] OnOccupantUpdate: room={info.RoomJid} nick={info.Nick} show={info.Show} affiliation={info.Affiliation}");
            // The subscription is not filtered, so events for other rooms reach this handler and
            // are dropped here.
            if (info.RoomJid != _roomJid) return;

            // Update admin status if this is our own occupant info
            if (string.Equals(info.Nick, _myNick, StringComparison.OrdinalIgnoreCase))
            {
                // This is done before the member list changes, so a row added below already uses
                // the updated admin flag.
                IsAdmin = info.Affiliation >= 2; // 2=admin, 3=owner
            }

            // Update or add/remove from members list
            var existing = Members.FirstOrDefault(m => m.Nick == info.Nick);
            if (info.Show == 5) // unavailable
            {
                // An unavailable presence for a nick that is not in the list is ignored.
                if (existing != null)
                    Members.Remove(existing);
            }
            else
            {
                // Any other show code adds a new row or updates the status of the existing one.
                // IsSelf on an existing row is left as it was.
                if (existing == null)
                {
                    var isSelf = string.Equals(info.Nick, _myNick, StringComparison.OrdinalIgnoreCase);
                    Members.Add(new RoomMember
                    {
                        Nick = info.Nick,
                        Status = GetStatusText(info.Show),
                        IsSelf = isSelf,
                        CanRemove = IsAdmin && !isSelf
                    });
                }
                else
                {
                    existing.Status = GetStatusText(info.Show);
                }
            }
        }

        /// <summary>
        /// Maps show codes to text: 0 Online, 1 Away, 2 Do Not Disturb, 3 Extended Away, and any
        /// other code, 4 included, gives Online. OnOccupantUpdate removes the row on code 5 before
        /// reaching this.
        /// </summary>
        static string GetStatusText(int show) => show switch
        {
            0 => "Online",
            1 => "Away",
            2 => "Do Not Disturb",
            3 => "Extended Away",
            _ => "Online"
        };

        /// <summary>
        /// Leaving the room, by request or by the server, closes this view. It goes back to the room
        /// list even when opened from the conversation, since opening the conversation joins again.
        /// </summary>
        void OnRoomLeft(XmppRoomInfo info)
        {
            if (info.RoomJid == _roomJid)
            {
                // Clearing _source steers GoBack into its room-list branch. It stays empty for
                // later Back presses until the next navigation sets it again.
                _source = string.Empty;
                GoBack();
            }
        }

        void RemoveMember(RoomMember member)
        {
            // Returns silently when there is no member, no positive profile id or no room.
            if (member == null || _profileId <= 0 || string.IsNullOrEmpty(_roomJid)) return;
            Log($"[ROOM-DETAIL] RemoveMember: nick={member.Nick} from room={_roomJid} profileId={_profileId}");
            try
            {
                // The row is removed locally as soon as the kick call returns, without waiting for
                // the server's unavailable presence. If the call throws, the row stays and the
                // exception is only logged.
                _registrationControl.XmppKickFromRoom(_profileId, _roomJid, member.Nick, "Removed by room admin");
                Members.Remove(member);
                Log("[ROOM-DETAIL] XmppKickFromRoom sent, removed from local list");
            }
            catch (Exception ex) { Log("[ROOM-DETAIL] XmppKickFromRoom EXCEPTION: " + ex.Message); }
        }

        void LeaveRoom()
        {
            // This only sends the leave request. The view closes only through OnRoomLeft, when a
            // room-left event for this room arrives.
            if (_profileId > 0 && !string.IsNullOrEmpty(_roomJid))
                _registrationControl.XmppLeaveRoom(_profileId, _roomJid);
        }

        void DeleteRoom()
        {
            // Same guard as LeaveRoom. The view stays open unless a room-left event for this room
            // follows.
            if (_profileId > 0 && !string.IsNullOrEmpty(_roomJid))
                _registrationControl.XmppDestroyRoom(_profileId, _roomJid, "Room deleted by owner");
        }

        void ToggleInvitePanel()
        {
            // The contact list is rebuilt on every opening so it reflects the current members.
            // Closing the panel leaves the old entries in place.
            ShowInvitePanel = !ShowInvitePanel;
            if (ShowInvitePanel)
                LoadXmppContacts();
        }

        void LoadXmppContacts()
        {
            AvailableContacts.Clear();

            var allContacts = _contactsService.Contacts;
            // A logged count of -1 marks a null contact collection.
            System.Console.WriteLine($"[INVITE] LoadXmppContacts: contacts={allContacts?.Count ?? -1}, profileId={_profileId}, roomJid={_roomJid}");

            if (allContacts == null)
                return;

            // Case-insensitive set of current nicks. A contact is hidden when either its JID local
            // part or its full JID equals an occupant nick, for example JID "x@host" is hidden by
            // an occupant named "X".
            var occupantNicks = Members.Select(m => m.Nick).ToHashSet(StringComparer.OrdinalIgnoreCase);
            System.Console.WriteLine($"[INVITE] Member nicks to exclude: {string.Join(", ", occupantNicks)}");

            // The loop runs over a ToList copy, so changes to the service's collection during the
            // loop cannot break the enumeration.
            foreach (var contact in allContacts.ToList())
            {
                System.Console.WriteLine($"[INVITE] Contact: {contact.FirstName} {contact.LastName}, XmppJid={contact.XmppJid ?? "null"}");
                if (string.IsNullOrEmpty(contact.XmppJid))
                    continue;

                // Only show XMPP-capable contacts not already in the room
                var contactNick = contact.XmppJid.Contains('@')
                    ? contact.XmppJid[..contact.XmppJid.IndexOf('@')]
                    : contact.XmppJid;

                if (occupantNicks.Contains(contactNick) || occupantNicks.Contains(contact.XmppJid))
                    continue;

                // The display name is first and last name joined by a space. Either one is used
                // alone when the other is empty, and the JID is used when both are empty.
                var displayName = contact.FirstName ?? "";
                if (!string.IsNullOrEmpty(contact.LastName))
                    displayName = string.IsNullOrEmpty(displayName) ? contact.LastName : $"{displayName} {contact.LastName}";
                if (string.IsNullOrEmpty(displayName))
                    displayName = contact.XmppJid;

                // Every entry starts unselected; SendInvites later collects the ones the user
                // ticks.
                AvailableContacts.Add(new SelectableContact
                {
                    DisplayName = displayName,
                    Jid = contact.XmppJid,
                    IsSelected = false
                });
            }
        }

        static void Log(string msg)
        {
            System.Console.WriteLine(msg);
        }

        void SaveSettings()
        {
            Log($"[ROOM-SETTINGS] SaveSettings: profileId={_profileId}, roomJid={_roomJid}, name={RoomName}, desc={Description}, public={IsPublic}");
            if (_profileId <= 0 || string.IsNullOrEmpty(_roomJid))
                return;

            // Pushes the trimmed name and description and the visibility to the server. The two
            // flags after the constant true are IsPublic and its inverse, so they always differ.
            _registrationControl.XmppConfigureRoom(
                _profileId,
                _roomJid,
                RoomName.Trim(),
                Description.Trim(),
                true,
                IsPublic,
                !IsPublic);
            Log("[ROOM-SETTINGS] XmppConfigureRoom called");

            // The subject is sent only when the topic has text, so an emptied topic is not sent to
            // the server, though the empty value is still stored locally below.
            if (!string.IsNullOrWhiteSpace(Topic))
                _registrationControl.XmppSetRoomSubject(_profileId, _roomJid, Topic.Trim());

            // Update local database summary
            var summary = _settingsService.MessageSummaries?.FirstOrDefault(
                s => s.IsGroupChat && s.Jid == _roomJid);
            if (summary != null)
            {
                summary.Name = RoomName.Trim();
                summary.RoomDescription = Description.Trim();
                summary.RoomTopic = Topic.Trim();
                summary.IsPublicRoom = IsPublic;
                _settingsService.UpdateMessageSummary(summary);
                Log($"[ROOM-SETTINGS] Saved to database: id={summary.Id}");
            }
            else
            {
                Log("[ROOM-SETTINGS] No MessageSummary found for " + _roomJid);
            }
        }

        void SendInvites()
        {
            Log($"[INVITE] SendInvites: profileId={_profileId}, roomJid={_roomJid}");
            if (_profileId <= 0 || string.IsNullOrEmpty(_roomJid))
                return;

            // Snapshot of the ticked contacts. Each one gets its own invite carrying the room's
            // display name, for example "You're invited to join team".
            var selected = AvailableContacts.Where(c => c.IsSelected).ToList();
            Log($"[INVITE] Selected contacts: {selected.Count}");
            foreach (var contact in selected)
            {
                Log($"[INVITE] Inviting: {contact.Jid} to {_roomJid} (profile={_profileId})");
                _registrationControl.XmppInviteToRoom(
                    _profileId,
                    _roomJid,
                    contact.Jid,
                    $"You're invited to join {RoomName}");
            }

            // The panel closes and the list empties even when nothing was selected. Reopening the
            // panel reloads every entry unselected.
            ShowInvitePanel = false;
            AvailableContacts.Clear();
        }

        /// <summary>
        /// With source "chat" and a stored summary, the conversation is reopened with that summary
        /// as its "summary" parameter. On tablet layouts the messaging list goes into
        /// MasterDetailView and the conversation into MessageDetailView; otherwise the conversation
        /// fills MasterDetailView. Without a summary it falls back to the messaging list, and any
        /// other source goes to the room list.
        /// </summary>
        void GoBack()
        {
            var isTablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();

            if (_source == "chat")
            {
                var summary = _settingsService.MessageSummaries?.FirstOrDefault(
                    s => s.IsGroupChat && s.Jid == _roomJid);
                if (summary != null)
                {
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
                    _regionManager.RequestNavigate("MasterDetailView",
                        isTablet ? "MessagingTablet" : "Messaging");
                }
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView",
                    isTablet ? "ChatRoomsTablet" : "ChatRooms");
            }
        }
    }
}
