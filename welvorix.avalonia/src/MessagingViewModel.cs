using DynamicData;
using DynamicData.Alias;
using DynamicData.Aggregation;
using DynamicData.Binding;
using Material.Icons;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Serilog;
using welvorix.business;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace welvorix.avalonia
{
    public class MessagingViewModel : ViewModelBase
    {
        private readonly SourceCache<MessageSummary, int> _sourceCache = new(x => x.Id);

        private readonly ReadOnlyObservableCollection<MessageSummary> _messages;
        public ReadOnlyObservableCollection<MessageSummary> Messages => _messages;

        public DelegateCommand NewMessageCommand { get; private set; }
        public DelegateCommand ChatRoomsCommand { get; private set; }
        public DelegateCommand NewSmsCommand { get; private set; }
        public DelegateCommand NewImCommand { get; private set; }
        public DelegateCommand NewRoomCommand { get; private set; }

        public ObservableCollection<MessageModeOption> MessageModes { get; } = new ObservableCollection<MessageModeOption>();

        private MessageModeOption _selectedMessageMode;
        public MessageModeOption SelectedMessageMode
        {
            get => _selectedMessageMode;
            set
            {
                if (SetProperty(ref _selectedMessageMode, value))
                {
                    _sourceCache.Refresh();
                }
            }
        }

        public DelegateCommand<MessageModeOption> MessageModeChangedCommand { get; private set; }
        public DelegateCommand<MessageSummary> SelectedItemChangedCommand { get; private set; }
        public DelegateCommand<string> SendCommand { get; private set; }
        public DelegateCommand<MessageSummary> DeleteMessageCommand { get; private set; }
        public DelegateCommand<string> SendTextGotFocusCommand { get; private set; }
        public DelegateCommand<string> SendMessageTextChangedCommand { get; private set; }
        public DelegateCommand<string> EnterButtonPressedCommand { get; private set; }
        public DelegateCommand<string> FilterChangedCommand { get; private set; }
        public DelegateCommand<MessageSummary> VoiceCallCommand { get; private set; }
        public DelegateCommand<MessageSummary> VideoCallCommand { get; private set; }
        public DelegateCommand<MessageSummary> EditContactCommand { get; private set; }

        private readonly ISettingsService _settingsService;

        private readonly IContactsService _contactsService;
        private readonly IMessageUtility _msgUtility;
        private readonly IMakeCall _makeCall;
        private readonly ILookupContact _lookupContact;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        private readonly ICallControl _callControl;

        private PersonModel _contact;
        public PersonModel Contact
        {
            get => _contact;
            set { SetProperty(ref _contact, value); }
        }
        private bool _sendEnabled;
        public bool SendEnabled
        {
            get => _sendEnabled;
            set
            {
                SetProperty(ref _sendEnabled, value);
            }
        }
        private bool _showMessageDetail;
        public bool ShowMessageDetail
        {
            get => _showMessageDetail;
            set
            {
                SetProperty(ref _showMessageDetail, value);
            }
        }

        private MessageSummary _selectedMessage;
        public MessageSummary SelectedMessage
        {
            get => _selectedMessage;
            set
            {
                SetProperty(ref _selectedMessage, value);
            }
        }

        private string _pendingMessageText = "";
        public string PendingMessageText
        {
            get { return _pendingMessageText; }
            set { SetProperty(ref _pendingMessageText, value); }
        }
        private Config _config;
        public Config Config
        {
            get => _config;
            set { SetProperty(ref _config, value); }
        }
        private bool _isSmsEnabled;
        public bool IsSmsEnabled
        {
            get => _isSmsEnabled;
            set { SetProperty(ref _isSmsEnabled, value); }
        }
        private string _filter = "";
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
        public Preferences UserPreferences { get; set; }

        public MessagingViewModel(ISettingsService settingsService, IContactsService contactsService, ICallControl callControl, IEventAggregator ea,
            IMakeCall makecall, ILookupContact lookupContact, IMessageUtility msgUtility, IStringResource stringResource, IRegionManager regionManager)
        {
            this._settingsService = settingsService;
            this._contactsService = contactsService;
            this._msgUtility = msgUtility;
            this._makeCall = makecall;
            this._lookupContact = lookupContact;
            this._regionManager = regionManager;
            this._ea = ea;
            this._callControl = callControl;

            NewMessageCommand = new DelegateCommand(AddNewMessage);
            ChatRoomsCommand = new DelegateCommand(ShowChatRooms);
            NewSmsCommand = new DelegateCommand(AddNewSms);
            NewImCommand = new DelegateCommand(AddNewIm);
            NewRoomCommand = new DelegateCommand(AddNewRoom);
            MessageModeChangedCommand = new DelegateCommand<MessageModeOption>(MessageModeChanged);
            SelectedItemChangedCommand = new DelegateCommand<MessageSummary>(MessageSelected);
            SendCommand = new DelegateCommand<string>(SendMessage);
            DeleteMessageCommand = new DelegateCommand<MessageSummary>(DeleteMessage);
            VoiceCallCommand = new DelegateCommand<MessageSummary>(VoiceCall);
            VideoCallCommand = new DelegateCommand<MessageSummary>(VideoCall);
            EditContactCommand = new DelegateCommand<MessageSummary>((m) => { EditContact(m); });
            SendTextGotFocusCommand = new DelegateCommand<string>(SendTextGotFocus);
            SendMessageTextChangedCommand = new DelegateCommand<string>(SendMessageTextChanged);
            EnterButtonPressedCommand = new DelegateCommand<string>(EnterButtonPressed);
            FilterChangedCommand = new DelegateCommand<string>(FilterChanged);

            _sourceCache.Connect()
                .Filter(x => PersonFilter(x))
                .Sort(SortExpressionComparer<MessageSummary>.Descending(x => x.Date), resetThreshold: 100)
                .Bind(out _messages, resetThreshold: 25)
                .Subscribe();

            _sourceCache.Clear();
            var summaries = _settingsService.MessageSummaries;
            if (summaries != null)
            {
                _sourceCache.AddOrUpdate(summaries);
                foreach (var summary in summaries)
                {
                    foreach (var message in summary.MessageList)
                    {
                        if (!string.IsNullOrEmpty(message.EncryptionKey) && !string.IsNullOrEmpty(message.ImageUrl))
                        {
                            Services.EncryptionKeyStore.Register(
                                message.ImageUrl,
                                message.EncryptionKey,
                                message.PlaintextHash);
                        }
                    }
                }
            }

            Config = settingsService.Config.FirstOrDefault();
            MessageModes.Add(new MessageModeOption("All", MessageMode.All));
            if ((Config?.xmppEnabled ?? false) || (Config?.imPresenceEnabled ?? false))
                MessageModes.Add(new MessageModeOption("IM", MessageMode.IM));
            IsSmsEnabled = Config?.useSMS ?? false;
            if (IsSmsEnabled)
            {
                MessageModes.Add(new MessageModeOption("SMS", MessageMode.SMS));
            }
            if (Config?.xmppEnabled ?? false)
            {
                MessageModes.Add(new MessageModeOption("Rooms", MessageMode.Rooms));
            }
            MessageModes.First().IsSelected = true;
            SelectedMessageMode = MessageModes.First();

            UserPreferences = settingsService.UserPreferences.FirstOrDefault();

            Title = stringResource.GetString("Messaging") ?? "Messaging";

            if (Messages.Count > 0 && SelectedMessage == null)
            {
                ShowMessageDetail = true;
                SelectedMessage = Messages.First();
                SendEnabled = true;

                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    var parms = new NavigationParameters();
                    parms.Add("summary", SelectedMessage);
                    _regionManager.RequestNavigate("MessageDetailView", "MessageDetailTablet", parms);
                }
            }
            else
            {
                ShowMessageDetail = false;
                SendEnabled = false;
            }

            _ea.GetEvent<SetSelectedMessageEvent>().Subscribe(SetSelectedMessage, ThreadOption.UIThread);
            _ea.GetEvent<RefreshMessagesEvent>().Subscribe(RefreshMessages, ThreadOption.UIThread);
            _ea.GetEvent<RewriteSummaryNamesEvent>().Subscribe(RewriteSummaryNames, ThreadOption.BackgroundThread);
            _ea.GetEvent<UpdateMessageSummary>().Subscribe(UpdateMessageSummaries, ThreadOption.UIThread);
        }

        private void UpdateMessageSummaries(MessageSummary summary)
        {
            _sourceCache.AddOrUpdate(summary);
        }

        private void FilterChanged(string filter)
        {
            _sourceCache.Refresh();
        }

        public bool PersonFilter(object item)
        {
            MessageSummary person = item as MessageSummary;
            if (person == null)
            {
                return false;
            }

            if (!person.Name.Contains(Filter, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            return SelectedMessageMode?.Mode switch
            {
                MessageMode.IM => person.IsXmpp && !person.IsGroupChat,
                MessageMode.SMS => !person.IsXmpp,
                MessageMode.Rooms => person.IsGroupChat,
                _ => true
            };


        }
        private void MessageModeChanged(MessageModeOption option)
        {
            foreach (var item in MessageModes)
            {
                item.IsSelected = false;
            }
            option.IsSelected = true;
            SelectedMessageMode = option;
        }

        private void SetSelectedMessage(MessageSummary message)
        {
            SelectedMessage = message;
        }

        private void EditContact(MessageSummary message)
        {
            var number = message.MessageNumbersList.First().Number;
            var people = _lookupContact.MatchPhoneNumber(number, "")?.ToList();
            if (people != null && people.Count == 1)
            {
                var person = people.First();
            }
        }
        private void VoiceCall(MessageSummary ms)
        {
            try
            {
                var dialledNumber = ms.MessageNumbersList.First().Number;
                var name = ms.MessageNumbersList.First().Name;
                if (dialledNumber?.Length > 0)
                {
                    _makeCall.DialNumber(dialledNumber, name, System.Guid.Empty, dialledNumber, false, false, null, null);
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception)
            {
            }
        }
        private void VideoCall(MessageSummary ms)
        {
            try
            {
                var name = ms.MessageNumbersList.First().Name;
                var dialledNumber = ms.MessageNumbersList.First().Number;
                if (dialledNumber?.Length > 0)
                {
                    _makeCall.DialNumber(dialledNumber, name, System.Guid.Empty, dialledNumber, false, true, null, null);
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        public void EnterButtonPressed(string message)
        {
            if (UserPreferences.EnterSendMessage)
            {
                SendMessage(message);
            }
        }
        public void DeleteMessage(MessageSummary summary)
        {
            _sourceCache.Remove(summary);
            _settingsService.RemoveMessageSummary(summary);
            if (Messages.Count > 0)
            {
                ShowMessageDetail = true;
                SelectedMessage = Messages.First();
                SendEnabled = true;
            }
            else
            {
                ShowMessageDetail = false;
                SendEnabled = false;
            }
            RefreshMessages();
        }
        public void MessageSelected(MessageSummary summary)
        {
            _callControl.ClearMissedMessageCount();

            SelectedMessage = summary;
            var parms = new NavigationParameters();
            parms.Add("summary", SelectedMessage);

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("MessageDetailView", "MessageDetailTablet", parms);
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "MessageDetail", parms);
            }
        }

        public void AddNewMessage()
        {
            try
            {
                var tablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();

                if (SelectedMessageMode?.Mode == MessageMode.Rooms)
                {
                    if (tablet)
                    {
                        _regionManager.RequestNavigate("MasterDetailView", "RoomActionPickerTablet");
                    }
                    else
                    {
                        _regionManager.RequestNavigate("MasterDetailView", "RoomActionPicker");
                    }
                }
                else
                {
                    var parms = new NavigationParameters();
                    if (SelectedMessageMode?.Mode == MessageMode.IM)
                    {
                        parms.Add("buddiesOnly", true);
                    }
                    if (tablet)
                    {
                        _regionManager.RequestNavigate("MessageDetailView", "NewMessageTablet", parms);
                    }
                    else
                    {
                        _regionManager.RequestNavigate("MasterDetailView", "NewMessage", parms);
                    }
                }
            }
            catch (Exception se)
            {
                Console.WriteLine(se.StackTrace);
            }
        }

        private void AddNewSms()
        {
            var tablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
            var parms = new NavigationParameters();
            if (tablet)
            {
                _regionManager.RequestNavigate("MessageDetailView", "NewMessageTablet", parms);
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "NewMessage", parms);
            }
        }
        private void AddNewIm()
        {
            var tablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
            var parms = new NavigationParameters();
            parms.Add("buddiesOnly", true);
            if (tablet)
            {
                _regionManager.RequestNavigate("MessageDetailView", "NewMessageTablet", parms);
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "NewMessage", parms);
            }
        }
        private void AddNewRoom()
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                _regionManager.RequestNavigate("MasterDetailView", "RoomActionPickerTablet");
            else
                _regionManager.RequestNavigate("MasterDetailView", "RoomActionPicker");
        }

        private void ShowChatRooms()
        {
            try
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    _regionManager.RequestNavigate("MasterDetailView", "ChatRoomsTablet");
                }
                else
                {
                    _regionManager.RequestNavigate("MasterDetailView", "ChatRooms");
                }
            }
            catch (Exception se)
            {
                Console.WriteLine(se.StackTrace);
            }
        }

        private string _title;

        public string Title
        {
            get => _title;
            set { SetProperty(ref _title, value); }
        }
        private void SaveEdits()
        {
        }

        private void DeleteContact()
        {
        }
        private void SendTextGotFocus(string message)
        {
        }

        private void SendMessageTextChanged(string contact)
        {
            if (PendingMessageText == "" || SelectedMessage.MessageNumbersList.Count() == 0)
            {
                SendEnabled = false;
            }
            else
            {
                SendEnabled = true;
            }
        }

        private void SendMessage(string message)
        {
            if (SelectedMessage != null)
            {
                var summary = SelectedMessage;
                _msgUtility.SendMessage(message, ref summary);
            }
            PendingMessageText = "";
        }

        private void RefreshMessages()
        {
            _sourceCache.Clear();
            var summaries = _settingsService.MessageSummaries;
            if (summaries != null)
            {
                _sourceCache.AddOrUpdate(summaries);
                foreach (var summary in summaries)
                {
                    foreach (var message in summary.MessageList)
                    {
                        if (!string.IsNullOrEmpty(message.EncryptionKey) && !string.IsNullOrEmpty(message.ImageUrl))
                        {
                            Services.EncryptionKeyStore.Register(
                                message.ImageUrl,
                                message.EncryptionKey,
                                message.PlaintextHash);
                        }
                    }
                }
            }
        }

        private void RewriteSummaryNames(string name)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(name))
                    return;

                var summaries = _settingsService.MessageSummaries;
                if (summaries == null)
                    return;

                foreach (var summary in summaries)
                {
                    if (name.Equals(summary.Name))
                    {
                        var number = summary.MessageNumbersList?.FirstOrDefault()?.Number;
                        if (!string.IsNullOrWhiteSpace(number))
                        {
                            summary.Name = number; // Change summary display name to be the phone number
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            _callControl.ClearMissedMessageCount();
            RefreshMessages();
        }
    }
}
