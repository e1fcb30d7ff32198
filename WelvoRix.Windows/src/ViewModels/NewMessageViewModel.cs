/*
 * Backs a Prism dialog for composing a text message to one or more recipients, each held as a chip
 * in PeopleChips. Recipients come from a filtered, name-sorted view of the shared contact list,
 * from raw text typed into the filter box, or from a person or call summary passed when the dialog
 * opens. Filter drives both the contact view and whether the contact list is shown, while
 * SendEnabled tracks whether there is at least one chip and some message text. The Enter event
 * subscription made in the constructor is removed in OnDialogClosed. Sending copies the chips into
 * a MessageSummary, hands it to the message utility, clears the text and closes the dialog with
 * OK.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace WelvoRix.Windows.ViewModels
{
    internal class NewMessageViewModel : BindableBase, IDialogAware
    {
        private IContactsService _contactsService;
        private readonly ISettingsService _settingsService;
        private readonly IMessageUtility _msgUtility;
        private IEventAggregator _ea;
        private IErrorMessageResource _errorResource;

        /// <summary>
        /// The contacts service's own collection, so contacts added or removed there show up in
        /// this dialog's list.
        /// </summary>
        public ObservableCollection<PersonModel> People { get; set; }
        /// <summary>
        /// A view created per instance over People, so the filter and sort below leave other views
        /// of the same contacts untouched.
        /// </summary>
        public ICollectionView PeopleView => _peopleView;

        private bool _sendEnabled;
        public bool SendEnabled
        {
            get => _sendEnabled;
            set => SetProperty(ref _sendEnabled, value);
        }

        private bool _contactsHidden;
        public bool ContactsHidden
        {
            get => _contactsHidden;
            set => SetProperty(ref _contactsHidden, value);
        }

        private string _pendingMessageText = "";
        public string PendingMessageText
        {
            get => _pendingMessageText;
            set => SetProperty(ref _pendingMessageText, value);
        }

        private string _filter = "";
        public string Filter
        {
            get => _filter;
            set
            {
                // Refresh re-runs PersonFilter over every contact, so it is skipped when the text
                // has not actually changed.
                if (value != _filter)
                {
                    SetProperty(ref _filter, value);
                    _peopleView.Refresh();
                }
            }
        }

        /// <summary>
        /// Read by EnterButtonPressed to decide whether an Enter event sends the message.
        /// </summary>
        public Preferences UserPreferences { get; set; }

        private ICollectionView _peopleView;
        private ICollectionView _chipsView;

        public DelegateCommand<string> SendCommand { get; private set; }
        public DelegateCommand<string> TextChangedCommand { get; private set; }
        public DelegateCommand<string> SendTextGotFocusCommand { get; private set; }
        public DelegateCommand<string> SendMessageTextChangedCommand { get; private set; }
        public DelegateCommand<string> GotFocusCommand { get; private set; }

        public DelegateCommand KeyDownEnterCommand { get; private set; }
        public DelegateCommand ShowContactsCommand { get; private set; }
        public DelegateCommand<TextMessageNumberDetail> DeletedChipCommand { get; private set; }

        public DelegateCommand<PersonModel> ContactSelectedCommand { get; private set; }
        public DelegateCommand<TextMessageNumberDetail> ChipSelectedCommand { get; private set; }

        public ObservableCollection<TextMessageNumberDetail> PeopleChips { get; set; }

        private string _title = "New Message";
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Case-insensitive substring test on the first name, with a null first name treated as
        /// empty; an empty Filter matches everyone, and "an" matches a first name of "Dana".
        /// </summary>
        public bool PersonFilter(object item)
        {
            return ((item as PersonModel).FirstName ?? "").Contains(Filter, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// True only when the contact has a primary detail whose text is neither null nor empty;
        /// the first primary detail is the one tested.
        /// </summary>
        public bool NumberFilter(object item)
        {
            string number = "";
            var c = item as PersonModel;
            
            if (c.ContactDetails.Any(x=>x.PrimaryDetail))
            {
                number = c.ContactDetails.FirstOrDefault(x => x.PrimaryDetail).Detail;
            }

            if (number != "" && number != null)
            {
                return true;
            }

            return false;
        }

        public ISettingsService Settings => _settingsService;

        public NewMessageViewModel(IContactsService contactsService, 
            ISettingsService settingsService,
            IMessageUtility msgUtility,
            IEventAggregator ea,
            IErrorMessageResource errorResource)
        {
            _contactsService = contactsService;
            _settingsService = settingsService;
            _msgUtility = msgUtility;
            _errorResource = errorResource;

            People = _contactsService.Contacts;
            // Each window gets its own view of People, so the filter and sort set here apply to
            // its own list only.
            _peopleView = new ListCollectionView(People);
            _ea = ea;

            if (_peopleView != null)
            {
                _peopleView.Filter = PersonFilter;
                // Orders contacts by their FullName property, A to Z.
                _peopleView.SortDescriptions.Add(new System.ComponentModel.SortDescription("FullName", System.ComponentModel.ListSortDirection.Ascending));
            }

            PeopleChips = new ObservableCollection<TextMessageNumberDetail>();
            // Used only to count chips when deciding whether sending is allowed.
            _chipsView = CollectionViewSource.GetDefaultView(PeopleChips);

            ChipSelectedCommand = new DelegateCommand<TextMessageNumberDetail>(SelectedChip);
            ContactSelectedCommand = new DelegateCommand<PersonModel>(SelectedContact);
            DeletedChipCommand = new DelegateCommand<TextMessageNumberDetail>(DeletedChip);
            ShowContactsCommand = new DelegateCommand(ShowContacts);
            KeyDownEnterCommand = new DelegateCommand(KeyDownEnter);
            GotFocusCommand = new DelegateCommand<string>(GotFocus);
            SendTextGotFocusCommand = new DelegateCommand<string>(SendTextGotFocus);
            SendMessageTextChangedCommand = new DelegateCommand<string>(SendMessageTextChanged);
            TextChangedCommand = new DelegateCommand<string>(TextChanged);
            SendCommand = new DelegateCommand<string>(SendMessage);

            // The dialog starts with the contact list hidden and sending disabled until a
            // recipient and text both exist.
            ContactsHidden = true;
            SendEnabled = false;

            UserPreferences = settingsService.UserPreferences.FirstOrDefault();
            // Delivered on the UI thread because the handler changes bound properties;
            // OnDialogClosed removes this subscription.
            _ea.GetEvent<EnterSendMessage>().Subscribe(EnterButtonPressed, ThreadOption.UIThread);
        }

        /// <summary>
        /// Set from the dialog parameters in OnDialogOpened and turned into chips there.
        /// </summary>
        CallSummary RecentNumber;
        PersonModel MessagePerson;

        /// <summary>
        /// The contact id is copied only when the call summary carries a non-empty one, so numbers
        /// not linked to a contact keep the chip's default id.
        /// </summary>
        void MessageRecents()
        {
            if (RecentNumber != null)
            {
                // Create chip from resent number and add to chips collection.
                var num = new TextMessageNumberDetail();
                num.Name = RecentNumber.Name;
                num.Number = RecentNumber.Number;
                if (RecentNumber.ContactIdentifier != Guid.Empty)
                {
                    num.ContactId = RecentNumber.ContactIdentifier;
                }

                PeopleChips.Add(num);
            }
        }

        void MessageContacts()
        {
            if (MessagePerson != null)
            {
                var num = new TextMessageNumberDetail();
                num.Name = MessagePerson.FullName;
                // Takes the first primary detail, or leaves no number when there is none; unlike
                // SelectedContact no error is shown here.
                num.Number = MessagePerson.ContactDetails.FirstOrDefault(x => x.PrimaryDetail)?.Detail;

                if(MessagePerson.ContactIdentifier != Guid.Empty)
                {
                    num.ContactId = MessagePerson.ContactIdentifier;
                }

                PeopleChips.Add(num);
            }
        }

        /// <summary>
        /// Shows the contact list only while something is typed in the filter; the argument is not
        /// used.
        /// </summary>
        void TextChanged(string contact)
        {
            if (Filter == "")
            {
                ContactsHidden = true;
            }
            else
            {
                ContactsHidden = false;
            }
        }

        /// <summary>
        /// The argument is ignored; sending needs both PendingMessageText and at least one chip, so
        /// clearing either disables it.
        /// </summary>
        void SendMessageTextChanged(string message)
        {
            if (PendingMessageText == "" || _chipsView.Cast<object>().Count() == 0)
            {
                SendEnabled = false;
            }
            else
            {
                SendEnabled = true;
            }
        }

        void GotFocus(string contact)
        {
            if (Filter == "")
            {
                ContactsHidden = true;
            }
            else
            {
                ContactsHidden = false;
            }
        }

        /// <summary>
        /// When focus moves to the message box with no chips yet, the typed filter text becomes a
        /// chip whose name and number are both that text; typing 5551234 gives Name = Number =
        /// "5551234". If chips already exist the typed text is dropped when Filter is cleared.
        /// </summary>
        void SendTextGotFocus(string message)
        {
            if(_chipsView.Cast<object>().Count() == 0 && Filter != "")
            {
                var num = new TextMessageNumberDetail();
                num.Name = Filter;
                num.Number = Filter;

                PeopleChips.Add(num);
                ContactsHidden = true;
            }

            // Going through the setter also refreshes the contact view back to the full list.
            Filter = "";

            // Sending is only switched on here, never off; SendMessageTextChanged and DeletedChip
            // handle disabling.
            if (_chipsView.Cast<object>().Count() != 0 && PendingMessageText != "")
            {
                SendEnabled = true;
            }
        }

        /// <summary>
        /// Unlike SendTextGotFocus, this adds the typed text as a chip even when chips already
        /// exist, so pressing Enter after each entry collects several raw numbers.
        /// </summary>
        void KeyDownEnter()
        {
            if (Filter != "")
            {
                var num = new TextMessageNumberDetail();
                num.Name = Filter;
                num.Number = Filter;

                PeopleChips.Add(num);
                ContactsHidden = true;
            }

            Filter = "";
        }

        /// <summary>
        /// Enter sends only when the user's preference for it is on; otherwise the event is
        /// ignored.
        /// </summary>
        void EnterButtonPressed(string message)
        {
            if (UserPreferences.EnterSendMessage)
            {
                SendMessage(message);
            }
        }

        void DeletedChip(TextMessageNumberDetail td)
        {
            PeopleChips.Remove(td);

            // Removing one of several chips leaves SendEnabled unchanged; only emptying the list
            // turns it off.
            if (PeopleChips.Count() == 0)
            {
                SendEnabled = false;
            }
        }

        void SelectedChip(TextMessageNumberDetail td)
        {
            
        }

        void ShowContacts()
        {
            ContactsHidden = false;
        }

        /// <summary>
        /// Picking a contact without a primary detail adds nothing and instead publishes the
        /// localized NoNumberError text for display; otherwise the chip is added, the list is
        /// hidden and the filter cleared.
        /// </summary>
        void SelectedContact(PersonModel pm)
        {
            try
            {
                var num = new TextMessageNumberDetail();
                num.Name = pm.FullName;
                if (pm.ContactDetails.Any(x => x.PrimaryDetail))
                {
                    num.Number = pm.ContactDetails.Single(x => x.PrimaryDetail).Detail;
                }
                else
                {
                    var errorMsg = _errorResource.GetString("NoNumberError");
                    _ea.GetEvent<ShowErrorMessageEvent>().Publish(errorMsg);
                    return;
                }

                if (pm.ContactIdentifier != Guid.Empty)
                {
                    num.ContactId = pm.ContactIdentifier;
                }

                PeopleChips.Add(num);

                ContactsHidden = true;
                Filter = "";
            }
            catch(Exception e)
            {

            }
        }

        #region DialogAware methods

        #region Closing
        public event Action<IDialogResult> RequestClose;

        private void CancelEditDialog()
        {
            CloseDialog("false");
        }

        private void SaveEdits()
        {

        }

        private void DeleteContact()
        {
            
        }

        /// <summary>
        /// Maps "OK" and "Cancel" to their button results; any other string closes with
        /// ButtonResult.None.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            if (parameter == "OK")
                result = ButtonResult.OK;
            else if (parameter == "Cancel")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
            // Without this, a closed dialog would keep responding to Enter events through the
            // aggregator.
            _ea.GetEvent<EnterSendMessage>().Unsubscribe(EnterButtonPressed);
        }
        #endregion

        /// <summary>
        /// Both parameters are optional and independent; when both are given, two chips are added,
        /// the person's first.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters.GetValue<PersonModel>("person") != null)
            {
                MessagePerson = parameters.GetValue<PersonModel>("person");
                MessageContacts();
            }

            if(parameters.GetValue<CallSummary>("summary") != null)
            {
                RecentNumber = parameters.GetValue<CallSummary>("summary");
                MessageRecents();
            }
        }

        #endregion

        /// <summary>
        /// The message argument is the text the command or event supplies, not necessarily
        /// PendingMessageText, which is cleared afterwards.
        /// </summary>
        private void SendMessage(string message)
        {
            var summary = new MessageSummary();

            foreach(var chip in PeopleChips)
            {
                summary.MessageNumbersList.Add(chip);
            }

            // The summary is passed by reference, so the utility can replace it.
            _msgUtility.SendMessage(message, ref summary);

            PendingMessageText = "";

            CloseDialog("OK");
        }
    }
}
