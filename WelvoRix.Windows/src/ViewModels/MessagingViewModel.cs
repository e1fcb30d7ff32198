/*
 * Drives a messaging dialog. It shows the message summaries from the settings service as a list
 * sorted newest first and tracks which conversation is selected. User commands become sends,
 * deletions, voice or video calls, and edit-contact or new-message dialogs. The selection,
 * SendEnabled and ShowMessageDetail are set together in the constructor and again after each
 * deletion, so the detail pane and send button depend on whether any summary remains. Aggregator
 * events can change the selection or re-sort the list from outside, and the dialog service closes
 * the dialog through RequestClose.
 */
using System;
using Prism.Mvvm;
using Prism.Commands;
using WelvoRix.Core;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Data;
using WelvoRix.Services.Interfaces;
using Prism.Services.Dialogs;
using Prism.Events;

namespace WelvoRix.Windows.ViewModels
{
    public class MessagingViewModel : BindableBase, IDialogAware
    {
        private IContactsService _contactsService;
        private IDialogService _dialogService;
        private ISettingsService _settingsService;
        private IMessageUtility _msgUtility;
        private IMakeCall _makeCall;
        private ILookupContact _lookupContact;
        private PersonModel _contact = null;
        private bool _sendEnabled;
        private bool _showMessageDetail;
        private MessageSummary _selectedMessage;
        private Config _config;
        private string _pendingMessageText = "";
        private ICollectionView _messagesView;
        private string _title;
        public ObservableCollection<MessageSummary> Messages { get; set; }
        public DelegateCommand NewMessageCommand { get; private set; }
        public DelegateCommand<MessageSummary> SelectedItemChangedCommand { get; private set; }
        public DelegateCommand<string> SendCommand { get; private set; }
        public DelegateCommand<MessageSummary> DeleteMessageCommand { get; private set; }
        public DelegateCommand<string> SendTextGotFocusCommand { get; private set; }
        public DelegateCommand<string> SendMessageTextChangedCommand { get; private set; }
        public DelegateCommand<string> EnterButtonPressedCommand { get; private set; }
        public DelegateCommand<MessageSummary> VoiceCallCommand { get; private set; }
        public DelegateCommand<MessageSummary> VideoCallCommand { get; private set; }
        public DelegateCommand<MessageSummary> EditContactCommand { get; private set; }

        public PersonModel Contact { get => _contact; set => SetProperty(ref _contact, value); }
        public bool SendEnabled { get => _sendEnabled; set => SetProperty(ref _sendEnabled, value); }
        public bool ShowMessageDetail { get => _showMessageDetail; set => SetProperty(ref _showMessageDetail, value); }

        public MessageSummary SelectedMessage
        {
            get => _selectedMessage;
            set => SetProperty(ref _selectedMessage, value);
        }

        public string PendingMessageText
        {
            get => _pendingMessageText;
            set => SetProperty(ref _pendingMessageText, value);
        }
        public Config Config { get => _config; set => SetProperty(ref _config, value); }

        public Preferences UserPreferences { get; set; }


        public MessagingViewModel(IDialogService dialogService, ISettingsService settingsService, IContactsService contactsService, IEventAggregator ea, IMakeCall makecall, ILookupContact lookupContact, IMessageUtility msgUtility, IStringResource stringResource)
        {
            _dialogService = dialogService;
            _settingsService = settingsService;
            _contactsService = contactsService;
            _msgUtility = msgUtility;
            _makeCall = makecall;
            _lookupContact = lookupContact;

            NewMessageCommand = new DelegateCommand(AddNewMessage);
            SelectedItemChangedCommand = new DelegateCommand<MessageSummary>(MessageSelected);
            SendCommand = new DelegateCommand<string>(SendMessage);
            DeleteMessageCommand = new DelegateCommand<MessageSummary>(DeleteMessage);
            VoiceCallCommand = new DelegateCommand<MessageSummary>(VoiceCall);
            VideoCallCommand = new DelegateCommand<MessageSummary>(VideoCall);
            EditContactCommand = new DelegateCommand<MessageSummary>(EditContact);
            SendTextGotFocusCommand = new DelegateCommand<string>(SendTextGotFocus);
            SendMessageTextChangedCommand = new DelegateCommand<string>(SendMessageTextChanged);
            EnterButtonPressedCommand = new DelegateCommand<string>(EnterButtonPressed);
            Messages = _settingsService.MessageSummaries;
            // Only the first stored Config and Preferences entries are used. FirstOrDefault gives
            // null when the service holds none.
            Config = _settingsService.Config.FirstOrDefault();
            UserPreferences = _settingsService.UserPreferences.FirstOrDefault();
            // The default view wraps Messages, so sorting happens in the view and the collection
            // keeps its own order. With the Date descending sort, a summary dated later appears
            // above an earlier one.
            _messagesView = CollectionViewSource.GetDefaultView(Messages);
            _messagesView.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Descending));
            CollectionViewSource.GetDefaultView(_messagesView).Refresh();
            Title = stringResource.GetString("Messaging");

            // SelectedMessage is still null at this point, so in practice this checks only whether
            // any summary exists. Messages.First() is the first item in the collection's own
            // order, not necessarily the newest in the sorted view.
            if (Messages.Count > 0 && SelectedMessage == null)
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
            // UIThread makes both handlers run on the dispatcher thread, so changes to
            // SortDescriptions and SelectedMessage happen there even when the event is published
            // elsewhere.
            ea.GetEvent<SaveSettingsEvent>().Subscribe(SettingsChanged, ThreadOption.UIThread);
            ea.GetEvent<SetSelectedMessageEvent>().Subscribe(SetSelectedMessage, ThreadOption.UIThread);
        }

        private void SetSelectedMessage(MessageSummary message)
        {
            SelectedMessage = message;
        }

        private void EditContact(MessageSummary message)
        {
            // Uses only the first number of the conversation and an empty second argument. The
            // edit dialog opens only when exactly one contact matches that number; zero or several
            // matches do nothing.
            var number = message.MessageNumbersList.First().Number;
            var contacts = _lookupContact.MatchPhoneNumber(number, "").ToList();
            if (contacts != null && contacts.Count == 1)
            {
                var contact = contacts.First();
                if (contact != null)
                {
                    var param = new DialogParameters
                    {
                        { "person", contact }
                    };
                    // Every dialog result falls through to a break, so closing the edit dialog
                    // leaves this view model unchanged.
                    _dialogService.ShowDialog("EditContact", param, r =>
                    {
                        switch (r.Result)
                        {
                            case ButtonResult.Yes:
                            case ButtonResult.OK:
                                break;
                            case ButtonResult.Abort:
                                break;
                            case ButtonResult.Cancel:
                                break;
                            default:
                                break;
                        }
                    }, WindowNames.NoLogoWindow);
                }
            }
        }

        private void VoiceCall(MessageSummary ms)
        {
            // Any exception, including First() on an empty MessageNumbersList, is caught and
            // ignored, so the command fails silently. The number must be non-null and non-empty
            // before anything is dialled.
            try
            {
                var dialledNumber = ms.MessageNumbersList.First().Number;
                var name = ms.MessageNumbersList.First().Name;
                if (dialledNumber != null)
                {
                    if (dialledNumber.Length > 0)
                    {
                        _makeCall.DialNumber(dialledNumber, name, Guid.Empty, dialledNumber, false, false);
                        Task.Run(async () =>
                        {
                            await Task.Delay(500);
                            dialledNumber = "";
                        });
                    }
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
                if (dialledNumber != null)
                {
                    if (dialledNumber.Length > 0)
                    {
                        // Same path as VoiceCall; the only difference in the DialNumber call is
                        // the last argument, which is true here.
                        _makeCall.DialNumber(dialledNumber, name, Guid.Empty, dialledNumber, false, true);
                        Task.Run(async () =>
                        {
                            await Task.Delay(500);
                            dialledNumber = "";
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enter sends only when the user preference allows it; MessageDetail's Enter reaches this
        /// method through EnterButtonPressedCommand. EnterSendMessage is NewMessage's own Enter, for
        /// its new conversation, so it is not taken here too.
        /// </summary>
        public void EnterButtonPressed(string message)
        {
            if (UserPreferences.EnterSendMessage)
                SendMessage(message);
        }

        private void SettingsChanged()
        {
            // Each save-settings event adds another Date descending sort description and
            // refreshes, so the view re-sorts after settings change.
            _messagesView.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Descending));
            CollectionViewSource.GetDefaultView(_messagesView).Refresh();
        }

        public void DeleteMessage(MessageSummary summary)
        {
            // After removal, the selection falls back to the first remaining summary, the same
            // rule the constructor applies. When none remain, the detail pane is hidden and
            // sending is disabled.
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
        }

        public void MessageSelected(MessageSummary summary)
        {
            // The argument is ignored; this only reveals the detail pane, and SelectedMessage
            // itself is not changed here.
            ShowMessageDetail = true;
        }

        public void AddNewMessage()
        {
            var param = new DialogParameters
            {
            };
            // Opens the NewMessage dialog with no parameters; every result is ignored.
            _dialogService.ShowDialog("NewMessage", param, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.Yes:
                    case ButtonResult.OK:
                        break;
                    case ButtonResult.Abort:
                        break;
                    case ButtonResult.Cancel:
                        break;
                    default:
                        break;
                }
            }, WindowNames.NoLogoWindow);
        }

        public string Title 
        { 
            get => _title; 
            set => SetProperty(ref _title, value);
        }

        public event Action<IDialogResult> RequestClose;

        private void CancelEditDialog()
        {
            // Passing "false" makes CloseDialog report ButtonResult.Cancel.
            CloseDialog("false");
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
            // If the user hasn't typed a message yet, disable the send button
            if (PendingMessageText == "" || SelectedMessage.MessageNumbersList.Count() == 0)
            {
                SendEnabled = false;
            } else
            {
                SendEnabled = true;
            }
        }

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // Matching is case-insensitive: "TRUE" gives OK, "false" gives Cancel, and null or any
            // other text gives None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            // With no subscriber attached, raising the event does nothing.
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog() => true;

        public virtual void OnDialogClosed()
        {
            
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // Prism's GetValue returns default when the key is absent, so without a "message"
            // parameter the current selection is kept.
            if (parameters.GetValue<MessageSummary>("message") != null)
            {
                SelectedMessage = parameters.GetValue<MessageSummary>("message");
            }
        }

        private void SendMessage(string message)
        {
            if (SelectedMessage != null)
            {
                // The summary is copied into a local because a property cannot be passed by ref.
                // Any replacement the utility writes back stays in the local and is not assigned
                // to SelectedMessage.
                var summary = SelectedMessage;
                _msgUtility.SendMessage(message, ref summary);
            }
            // The input box is cleared even when nothing was sent because no conversation is
            // selected.
            PendingMessageText = "";
        }
    }
}
