/*
 * Lists the chat rooms of the XMPP server for the first enabled profile and lets the user search
 * them, join a discovered or typed room, and open a joined one. Discovery and join requests go out
 * through the registration control. Results come back later as aggregator events, handled on the
 * UI thread. Those events fill a master list of discovered rooms and the joined list. The search
 * text filters the master list into the bound DiscoveredRooms collection, and it is also the input
 * for joining a custom room.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace welvorix.avalonia
{
    public class ChatRoomsViewModel : ViewModelBase
    {
        private readonly IRegistrationControl _registrationControl;
        private readonly ISettingsService _settingsService;
        private readonly IEventAggregator _ea;
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Master list of every discovered room, with no two sharing a JID; DiscoveredRooms holds
        /// only the rooms that match SearchText and is rebuilt from this list by FilterRooms.
        /// </summary>
        private ObservableCollection<XmppRoomDiscoveryInfo> _allDiscoveredRooms = new();
        private ObservableCollection<XmppRoomDiscoveryInfo> _discoveredRooms = new();
        public ObservableCollection<XmppRoomDiscoveryInfo> DiscoveredRooms
        {
            get => _discoveredRooms;
            set => SetProperty(ref _discoveredRooms, value);
        }

        private ObservableCollection<XmppRoomInfo> _joinedRooms = new();
        public ObservableCollection<XmppRoomInfo> JoinedRooms
        {
            get => _joinedRooms;
            set => SetProperty(ref _joinedRooms, value);
        }

        private string _searchText = string.Empty;
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Filtering reruns only when the value actually changes.
                if (SetProperty(ref _searchText, value))
                    FilterRooms();
            }
        }

        public DelegateCommand DiscoverRoomsCommand { get; }
        public DelegateCommand<XmppRoomDiscoveryInfo> JoinRoomCommand { get; }
        public DelegateCommand JoinCustomRoomCommand { get; }
        public DelegateCommand<XmppRoomInfo> OpenRoomDetailCommand { get; }
        public DelegateCommand BackCommand { get; }

        public ChatRoomsViewModel(
            IRegistrationControl registrationControl,
            ISettingsService settingsService,
            IEventAggregator ea,
            IRegionManager regionManager)
        {
            _registrationControl = registrationControl;
            _settingsService = settingsService;
            _ea = ea;
            _regionManager = regionManager;

            DiscoverRoomsCommand = new DelegateCommand(DiscoverRooms);
            JoinRoomCommand = new DelegateCommand<XmppRoomDiscoveryInfo>(JoinDiscoveredRoom);
            JoinCustomRoomCommand = new DelegateCommand(JoinCustomRoom);
            OpenRoomDetailCommand = new DelegateCommand<XmppRoomInfo>(OpenRoomDetail);
            BackCommand = new DelegateCommand(GoBack);

            // Handlers run on the UI thread because they change collections bound to the view;
            // these subscriptions are made once, for the life of the view model.
            ea.GetEvent<XmppRoomDiscoveredEvent>().Subscribe(OnRoomDiscovered, ThreadOption.UIThread);
            ea.GetEvent<XmppRoomJoinedEvent>().Subscribe(OnRoomJoined, ThreadOption.UIThread);
            ea.GetEvent<XmppRoomLeftEvent>().Subscribe(OnRoomLeft, ThreadOption.UIThread);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Each visit resets state; DiscoverRooms then clears both discovered lists before new
            // results arrive as events.
            SearchText = string.Empty;
            // The joined list is refilled by XmppRoomJoinedEvent replies to the query below; if no
            // profile is enabled, no query is sent and the list stays empty.
            JoinedRooms.Clear();
            DiscoverRooms();

            int profileId = GetActiveXmppProfileId();
            Console.WriteLine($"[ROOMS] OnNavigatedTo, profileId={profileId}");
            if (profileId >= 0)
                _registrationControl.XmppQueryJoinedRooms(profileId);
        }

        /// <summary>
        /// The active profile is the first one with AccountEnabled; -1 means there is none, which
        /// also covers a null XmppProfiles. The domain and nickname helpers pick the same profile.
        /// </summary>
        private int GetActiveXmppProfileId()
        {
            var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.AccountEnabled);
            return profile?.Id ?? -1;
        }

        private string GetXmppDomain()
        {
            var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.AccountEnabled);
            if (profile?.Jid != null && profile.Jid.Contains('@'))
                return profile.Jid[(profile.Jid.IndexOf('@') + 1)..];
            return string.Empty;
        }

        /// <summary>
        /// The nickname is the text before the first '@', e.g. "alice"; otherwise it is "user".
        /// </summary>
        private string GetNickname()
        {
            var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.AccountEnabled);
            if (profile?.Jid != null && profile.Jid.Contains('@'))
                return profile.Jid[..profile.Jid.IndexOf('@')];
            return "user";
        }

        private void DiscoverRooms()
        {
            int profileId = GetActiveXmppProfileId();
            if (profileId < 0) return;

            _allDiscoveredRooms.Clear();
            DiscoveredRooms.Clear();

            // Rooms are requested from the "conference." subdomain, e.g. "conference.example.org";
            // without a domain the lists stay cleared and nothing is requested.
            string domain = GetXmppDomain();
            if (!string.IsNullOrEmpty(domain))
                _registrationControl.XmppDiscoverRooms(profileId, "conference." + domain);
        }

        private void FilterRooms()
        {
            DiscoveredRooms.Clear();
            // Rooms match case-insensitively on name or JID; a filter that is empty after trimming
            // shows every room, in the order it was discovered.
            string filter = SearchText?.Trim() ?? string.Empty;

            foreach (var room in _allDiscoveredRooms)
            {
                if (string.IsNullOrEmpty(filter) ||
                    room.RoomName.Contains(filter, StringComparison.OrdinalIgnoreCase) ||
                    room.RoomJid.Contains(filter, StringComparison.OrdinalIgnoreCase))
                {
                    DiscoveredRooms.Add(room);
                }
            }
        }

        private void JoinDiscoveredRoom(XmppRoomDiscoveryInfo room)
        {
            if (room == null) return;

            int profileId = GetActiveXmppProfileId();
            if (profileId < 0) return;

            // This only sends the request; the room appears in JoinedRooms when
            // XmppRoomJoinedEvent arrives.
            _registrationControl.XmppJoinRoom(profileId, room.RoomJid, GetNickname());
        }

        private void JoinCustomRoom()
        {
            if (string.IsNullOrWhiteSpace(SearchText)) return;

            int profileId = GetActiveXmppProfileId();
            if (profileId < 0) return;

            string roomJid = SearchText.Trim();
            if (!roomJid.Contains('@'))
            {
                string domain = GetXmppDomain();
                if (!string.IsNullOrEmpty(domain))
                    roomJid = roomJid + "@conference." + domain;
            }

            _registrationControl.XmppJoinRoom(profileId, roomJid, GetNickname());
            // Clearing the text also restores the unfiltered discovered list through the
            // SearchText setter.
            SearchText = string.Empty;
        }

        private void OpenRoomDetail(XmppRoomInfo room)
        {
            if (room == null) return;

            int profileId = GetActiveXmppProfileId();
            if (profileId < 0) return;

            var parameters = new NavigationParameters
            {
                { "roomJid", room.RoomJid },
                { "profileId", profileId }
            };

            // Windows, macOS and Linux use the tablet layout; every other platform uses the phone
            // view.
            bool isDesktop = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
            string target = isDesktop ? "RoomDetailTablet" : "RoomDetail";

            _regionManager.RequestNavigate("MasterDetailView", target, parameters);
        }

        private void GoBack()
        {
            bool isDesktop = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
            _regionManager.RequestNavigate("MasterDetailView", isDesktop ? "MessagingTablet" : "Messaging");
        }

        private void OnRoomDiscovered(XmppRoomDiscoveryInfo info)
        {
            Console.WriteLine($"[ROOMS] Discovered: {info.RoomName} ({info.RoomJid})");
            // A repeated JID is ignored; a new room reruns the filter so it shows up at once if it
            // matches the current search.
            if (!_allDiscoveredRooms.Any(r => r.RoomJid == info.RoomJid))
            {
                _allDiscoveredRooms.Add(info);
                FilterRooms();
            }
        }

        private void OnRoomJoined(XmppRoomInfo info)
        {
            Console.WriteLine("[ROOMS] OnRoomJoined: " + info.RoomJid);
            if (!JoinedRooms.Any(r => r.RoomJid == info.RoomJid))
            {
                // When the room was discovered with a non-empty name, that name replaces the one
                // on the incoming info.
                var discovered = _allDiscoveredRooms.FirstOrDefault(r => r.RoomJid == info.RoomJid);
                if (discovered != null && !string.IsNullOrEmpty(discovered.RoomName))
                    info.RoomName = discovered.RoomName;

                JoinedRooms.Add(info);
                Console.WriteLine($"[ROOMS] Added to JoinedRooms: {info.RoomName} ({info.RoomJid})");
            }
        }

        private void OnRoomLeft(XmppRoomInfo info)
        {
            // Rooms are matched by JID, not by reference; leaving a room that is not listed does
            // nothing.
            var existing = JoinedRooms.FirstOrDefault(r => r.RoomJid == info.RoomJid);
            if (existing != null)
                JoinedRooms.Remove(existing);
        }
    }
}
