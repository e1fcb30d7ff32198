/*
 * Backs a new-message screen made of a recipient chip list, a filterable contact list and a
 * message text box. Contacts from the contacts service go into a DynamicData cache, which filters
 * them with PersonFilter, sorts them by first name and binds them to People. Contact add and
 * delete events keep the cache current. Recipients reach PeopleChips from navigation parameters,
 * from a picked contact, or from typed filter text when Enter is pressed or focus moves to the
 * message box. SendMessage picks the XMPP or the general message utility by looking at the first
 * chip, then clears the text and navigates to a message detail view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DynamicData;
using DynamicData.Binding;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class NewMessageViewModel : ViewModelBase 
    {
		private IContactsService _contactsService;
		private ISettingsService _settingsService;
		private IMessageUtility _msgUtility;
		private IXmppMessageUtility _xmppMsgUtility;
		private IEventAggregator _ea;
		private IRegionManager _regionManager;
		private IErrorMessageResource _errorResource;
		private IStringResource _stringResource;
		private IFilePickerService _filePickerService;

		/// <summary>
		/// Assigned through Bind's out parameter in the constructor and kept current by the
		/// DynamicData pipeline.
		/// </summary>
		readonly ReadOnlyObservableCollection<PersonModel> _people;
		public ReadOnlyObservableCollection<PersonModel> People { get { return _people; } }
		public Preferences UserPreferences { get; set; }

		private bool _sendEnabled = false;
		private bool _contactsVisible = false;
		private bool _fromRecents = false;

		/// <summary>
		/// Set on each navigation; when true, PersonFilter drops people that have neither presence
		/// enabled nor an XMPP JID.
		/// </summary>
		private bool _buddiesOnly = false;

		/// <summary>
		/// Set from the "summary" and "person" navigation parameters, then turned into chips.
		/// </summary>
		private CallSummary RecentNumber = null;
		private PersonModel MessagePerson = null;

		/// <summary>
		/// Keyed by Id, so AddOrUpdate with an existing Id replaces that entry instead of adding a
		/// second one.
		/// </summary>
		private DynamicData.SourceCache<PersonModel, int> _sourceCache =
		 new DynamicData.SourceCache<PersonModel, int>(x => x.Id);

		public DelegateCommand<string> SendCommand {get; private set;}
		public DelegateCommand<string> TextChangedCommand {get; private set;}
		public DelegateCommand<string> SendTextGotFocusCommand {get; private set;}
		public DelegateCommand<string> SendMessageTextChangedCommand {get; private set;}
		public DelegateCommand NavigateBackToMasterCommand {get; private set;}
		public DelegateCommand<string> GotFocusCommand {get; private set;}
		public DelegateCommand KeyDownEnterCommand {get; private set;}
		public DelegateCommand<string> SendKeyDownEnterCommand {get; private set;}
		public DelegateCommand ShowContactsCommand {get; private set;}
		public DelegateCommand<TextMessageNumberDetail> DeletedChipCommand {get; private set;}
		public DelegateCommand<PersonModel> ContactSelectedCommand {get; private set;}
		public DelegateCommand<TextMessageNumberDetail> ChipSelectedCommand {get; private set;}
		public DelegateCommand AttachImageCommand {get; private set;}
		public DelegateCommand<string> InsertEmojiCommand {get; private set;}

		public bool SendEnabled { 
			get { return _sendEnabled;}
			set {
				SetProperty(ref _sendEnabled, value);
			}
		}

		public bool ContactsVisible { 
			get { return _contactsVisible;}
			set {
				SetProperty(ref _contactsVisible, value);
			}
		}

		/// <summary>
		/// The recipients. The constructor assigns a fresh collection over this initializer.
		/// </summary>
		public ObservableCollection<TextMessageNumberDetail> PeopleChips { get; set; } = new ObservableCollection<TextMessageNumberDetail>();

		private string _pendingMessageText = "";
		public string PendingMessageText {
			get { return _pendingMessageText; }
			set {
                SetProperty(ref _pendingMessageText, value);
			}
		}

		public bool PersonFilter(object item)
        {
            if(!(item is PersonModel person))
            {
                return false;
            }
            if (_buddiesOnly)
            {
                if (!person.PresenceEnabled && string.IsNullOrEmpty(person.XmppJid))
                {
                    return false;
                }
            }
            string text = (string.IsNullOrWhiteSpace(person.FullName) ? (person.ContactDetails?.Select((PersonDetail d) => d.Detail).FirstOrDefault((string d) => !string.IsNullOrWhiteSpace(d))?.Trim() ?? string.Empty) : person.FullName.Trim());
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(Filter))
            {
                return true;
            }
            if (!text.Contains(Filter, StringComparison.CurrentCultureIgnoreCase))
            {
                return person.ContactDetails?.Any((PersonDetail d) => !string.IsNullOrWhiteSpace(d.Detail) && d.Detail.Contains(Filter, StringComparison.CurrentCultureIgnoreCase)) ?? false;
            }
            return true;
        }
		private string _filter = "";
		/// <summary>
		/// Raises a change only when the value differs. It does not refresh the cache; TextChanged
		/// does.
		/// </summary>
		public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                if (value != _filter)
                {
                    SetProperty(ref _filter, value, "Filter");
                }
            }
        }
		private string _title = string.Empty;
		public string Title { 
			get { return _title;}
			set 
			{ 
				SetProperty(ref _title, value);
			}
		}
		/// <summary>
		/// True only when the person has a primary detail whose text is non-empty. ContactDetails
		/// is read without a null check here, unlike in PersonFilter.
		/// </summary>
		public bool NumberFilter(object item)
        {
            string text = "";
            if(!(item is PersonModel person))
            {
                return false;
            }
            if (person.ContactDetails.Any((PersonDetail x) => x.PrimaryDetail))
            {
                text = person.ContactDetails.FirstOrDefault((PersonDetail x) => x.PrimaryDetail)?.Detail ?? "";
            }
            if (text != "" && text != null)
            {
                return true;
            }
            return false;
        }
        public ISettingsService Settings
        {
            get
            {
                return this._settingsService;
            }
        }
		/// <summary>
		/// The commands and services are set up before the pipeline is connected. The pipeline is
		/// bound before the contacts are loaded, so the initial load passes through the filter and
		/// sort. With resetThreshold 25, a change set larger than 25 items resets the bound
		/// collection instead of applying each change.
		/// </summary>
		public NewMessageViewModel(IContactsService contactsService, 
									ISettingsService settingsService,
									IStringResource stringResource, 
									IMessageUtility msgUtility,
									IXmppMessageUtility xmppMsgUtility,
									IEventAggregator ea,
									IErrorMessageResource errorResource,
									IRegionManager regionManager,
									IFilePickerService filePickerService)
		{
			_contactsService = contactsService;
			_settingsService = settingsService;
			_msgUtility = msgUtility;
			_xmppMsgUtility = xmppMsgUtility;
			_errorResource = errorResource;
			_stringResource = stringResource;
			_filePickerService = filePickerService;
			Title = _stringResource.GetString("NewMessage") ?? "New Message";

			_ea = ea;
			_regionManager = regionManager;
			PeopleChips = new ObservableCollection<TextMessageNumberDetail>();
			ChipSelectedCommand = new DelegateCommand<TextMessageNumberDetail>(SelectedChip);
			ContactSelectedCommand = new DelegateCommand<PersonModel>(SelectedContact);
			DeletedChipCommand = new DelegateCommand<TextMessageNumberDetail>(DeletedChip);
			ShowContactsCommand = new DelegateCommand(ShowContacts);
			KeyDownEnterCommand = new DelegateCommand(KeyDownEnter);
			SendKeyDownEnterCommand = new DelegateCommand<string>(SendKeyDownEnter);
			GotFocusCommand = new DelegateCommand<string>(GotFocus);
			SendTextGotFocusCommand = new DelegateCommand<string>(SendTextGotFocus);
			SendMessageTextChangedCommand = new DelegateCommand<string>(SendMessageTextChanged);
			TextChangedCommand = new DelegateCommand<string>(TextChanged);
			SendCommand = new DelegateCommand<string>(SendMessage);
			NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
			AttachImageCommand = new DelegateCommand(AttachImage);
			InsertEmojiCommand = new DelegateCommand<string>(InsertEmoji);

			ContactsVisible = false;
			SendEnabled = false;

			// Holds the first preferences entry, or null when there is none. EnterButtonPressed
			// reads it.
			UserPreferences = settingsService.UserPreferences.FirstOrDefault();

			// DynamicData observable collection with filtering.
			_sourceCache.Connect()
						.Filter(x => PersonFilter(x))
						.Sort(SortExpressionComparer<PersonModel>.Ascending(x => x.FirstName ?? ""))
						.Bind(out _people, resetThreshold: 25)
						.Subscribe();

			// Initial load. Later changes arrive only through the add and delete events below.
			_sourceCache.AddOrUpdate(_contactsService.Contacts);

			// The handlers run on the UI thread because they change collections bound to the view.
			_ea.GetEvent<EnterSendMessage>().Subscribe(EnterButtonPressed, ThreadOption.UIThread);
			
			_ea.GetEvent<RefreshContactsDelete>().Subscribe(DeleteContactEvent, ThreadOption.UIThread);
			_ea.GetEvent<RefreshContactsAdd>().Subscribe(AddContactEvent, ThreadOption.UIThread);
		}

		/// <summary>
		/// A null person is ignored.
		/// </summary>
		private void DeleteContactEvent(PersonModel person)
        {
			if (person is null) return;
			
			// Resolve to the exact cached instance so Remove matches reference identity.
			// Falls back gracefully if _contactsService.Contacts is stale.
			PersonModel toRemove = _contactsService.Contacts
				.FirstOrDefault(x => x.ContactIdentifier == person.ContactIdentifier) ?? person;
			_sourceCache.Remove(toRemove);
        }

		private void AddContactEvent(PersonModel person)
        {
            // Any exception here is written to the console and swallowed, so a failed add leaves
            // the cache unchanged.
            try
            {
				if (person is null) return;
				// Use the exact instance from _contactsService.Contacts so the
				// add/remove cycle on the next RefreshContactsDelete is consistent.
				PersonModel toAdd = _contactsService.Contacts
					.FirstOrDefault(x => x.ContactIdentifier == person.ContactIdentifier) ?? person;
				_sourceCache.AddOrUpdate(toAdd);
            }
            catch (Exception e)
            {
				Console.WriteLine(e.StackTrace);
            }
        }
		
		/// <summary>
		/// Builds a chip from a call summary. ContactId stays at its default when the summary
		/// carries no contact identifier.
		/// </summary>
		private void MessageRecents()
		{
			if (RecentNumber != null) {
				TextMessageNumberDetail tm = new TextMessageNumberDetail();
				tm.Name = RecentNumber.Name;
				tm.Number = RecentNumber.Number;
				if (RecentNumber.ContactIdentifier != Guid.Empty) {
					tm.ContactId = RecentNumber.ContactIdentifier;
				}
				PeopleChips.Add(tm);
			}
		}


		/// <summary>
		/// Builds a chip for the person passed on navigation, using the same ContactId rule as
		/// MessageRecents.
		/// </summary>
		private void MessageContacts()
		{
			if (MessagePerson != null) {
				TextMessageNumberDetail tm = new TextMessageNumberDetail();
				tm.Name = MessagePerson.FullName;
				// Takes the first primary detail, or else the first SIP address detail (a SIP buddy has
				// no primary detail). Number stays null when there is neither.
				tm.Number = (MessagePerson.ContactDetails.FirstOrDefault(x => x.PrimaryDetail) ?? MessagePerson.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.SipAddress))?.Detail;
				if (MessagePerson.ContactIdentifier != System.Guid.Empty) {
					tm.ContactId = MessagePerson.ContactIdentifier;
				}
				PeopleChips.Add(tm);
			}
		}

		/// <summary>
		/// The argument is ignored; the current Filter property is what PersonFilter reads.
		/// </summary>
		private void TextChanged(string contact)
		{
			_sourceCache.Refresh(); // force re-filter when Filter text changes
		}

		/// <summary>
		/// Ignores its argument and reads PendingMessageText. Sending is enabled only with
		/// non-empty text and at least one chip, so text "hi" with no chips disables it.
		/// </summary>
		private void SendMessageTextChanged(string message)
		{
			if (PendingMessageText == "" || PeopleChips.Cast<object>().Count() == 0) {
				SendEnabled = false;
				return;
			}
			
			SendEnabled = true;
		}
		/// <summary>
		/// The contact list is shown only while filter text is present.
		/// </summary>
		private void GotFocus(string contact)
		{
			if (Filter == "") {
				ContactsVisible = false;
				return;
			} else {
				ContactsVisible = true;
			}
		}

		/// <summary>
		/// When focus moves to the message box with typed filter text and no chips, that text
		/// becomes a raw recipient whose name and number are both the text. The filter is then
		/// cleared in every case. This only turns sending on and never off.
		/// </summary>
		private void SendTextGotFocus(string message)
		{
			if (PeopleChips.Cast<object>().Count() == 0 && Filter != "") {
				TextMessageNumberDetail tm = new TextMessageNumberDetail();
				tm.Name = Filter;
				tm.Number = Filter;
				PeopleChips.Add(tm);
				ContactsVisible = false;
			}
			Filter = "";

			if (PeopleChips.Cast<object>().Count() != 0 && PendingMessageText != "") {
				SendEnabled = true;
			}
		}
		/// <summary>
		/// Typed text becomes a chip only while the contact list is hidden; with the list visible
		/// it is discarded. In both cases the filter is cleared. Unlike SendTextGotFocus, this adds
		/// a chip even when chips already exist.
		/// </summary>
		private void KeyDownEnter()
		{
			if (Filter != "" && ContactsVisible == false)	{
				TextMessageNumberDetail tm = new TextMessageNumberDetail();
				tm.Name = Filter;
				tm.Number = Filter;
				PeopleChips.Add(tm);
			}
			Filter = "";
		}

		/// <summary>
		/// Skips blank text. The chip count is not checked here.
		/// </summary>
		private void SendKeyDownEnter(string message)
		{
			if (!string.IsNullOrWhiteSpace(PendingMessageText))
				SendMessage(message);
		}

		
		/// <summary>
		/// Acts only when the user's Enter-sends preference is true.
		/// </summary>
		private void EnterButtonPressed(string message)
        {
            if (this.UserPreferences.EnterSendMessage == true)
            {
				if (!string.IsNullOrWhiteSpace(PendingMessageText))
					SendMessage(message);
            }
        }

		/// <summary>
		/// Disabling the send button when the last chip goes matches the rule in
		/// SendMessageTextChanged. This never re-enables sending.
		/// </summary>
		private void DeletedChip(TextMessageNumberDetail td)
		{
			PeopleChips.Remove(td);
			if (PeopleChips.Count() == 0)
				SendEnabled = false;
		}
		private void SelectedChip(TextMessageNumberDetail td)
		{
		}

		private void ShowContacts()
		{
			ContactsVisible = !ContactsVisible;
		}

		private void SelectedContact(PersonModel pm)
		{
			try
			{
				TextMessageNumberDetail tm = new TextMessageNumberDetail();
				tm.Name = pm.FullName;

				if (!string.IsNullOrEmpty(pm.XmppJid)) {
					tm.Number    = pm.XmppJid;
					tm.sipAddress = pm.XmppJid;
				} else if (pm.ContactDetails.Any(x => x.PrimaryDetail || x.DetailType == PersonDetailType.SipAddress)) {
					// The first primary detail is used, or else the first SIP address detail.
					tm.Number = (pm.ContactDetails.FirstOrDefault(x => x.PrimaryDetail) ?? pm.ContactDetails.First(x => x.DetailType == PersonDetailType.SipAddress)).Detail;
				} else {
					string msg = _errorResource.GetString("NoNumberError");
					_ea.GetEvent<ShowBasicErrorMessageEvent>().Publish(msg);
					return;
				}

				if (pm.ContactIdentifier != System.Guid.Empty) {
					tm.ContactId = pm.ContactIdentifier;
				}
				PeopleChips.Add(tm);
				ContactsVisible = false;
				Filter = "";
			}
			catch (Exception) { }
		}

		private void SaveEdits()
		{}
		private void DeleteContact()
		{}

		/// <summary>
		/// Closing is never refused.
		/// </summary>
		public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        /// <summary>
        /// Hides the contact list so it is not left open when the user returns.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
			ContactsVisible = false;
		}

		/// <summary>
		/// The buddies-only flag is set before Refresh so the filter sees the new value. Chips are
		/// cleared before the person and summary parameters are applied, so passing both yields two
		/// chips. FromRecents changes only when present, so it otherwise keeps its earlier value.
		/// Filter and PendingMessageText are not reset.
		/// </summary>
		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			if (navigationContext.Parameters.ContainsKey("buddiesOnly"))
				_buddiesOnly = navigationContext.Parameters.GetValue<bool>("buddiesOnly");
			else
				_buddiesOnly = false;
			PeopleChips.Clear();
			_sourceCache.Refresh(); // trigger re-filter after _buddiesOnly is set
			if (navigationContext.Parameters.ContainsKey("person")) {
				MessagePerson = navigationContext.Parameters.GetValue<PersonModel>("person");
				MessageContacts();
			}
			if (navigationContext.Parameters.ContainsKey("summary")) {
				RecentNumber = navigationContext.Parameters.GetValue<CallSummary>("summary");
				MessageRecents();
			}
			if (navigationContext.Parameters.ContainsKey("FromRecents")) {
				_fromRecents = navigationContext.Parameters.GetValue<bool>("FromRecents");
			}
        }

        private bool IsXmppJid(string value)
            => !string.IsNullOrEmpty(value) && value.Contains('@') && value.Contains('.');

        // ==================== Emoji & structured messaging ====================

        private void InsertEmoji(string emoji)
        {
            // Appends to the end of the text, not at a caret position.
            if (!string.IsNullOrEmpty(emoji))
                PendingMessageText = PendingMessageText + emoji;
        }

        /// <summary>
        /// An async void handler, so all exceptions are caught and logged here. On success only the
        /// file name goes into the message text, for example "C:\pics\a.png" gives "a.png", and
        /// sending is enabled even when there are no chips.
        /// </summary>
        private async void AttachImage()
        {
            try
            {
                var types = new List<string> { ".jpg", ".jpeg", ".png", ".gif", ".webp" };
                var filename = await _filePickerService.PickFileAsync("Select Image", types);
                if (!string.IsNullOrEmpty(filename))
                {
                    // PickFileAsync with AllowMultiple may return a space-joined list.
                    // Take the first path only, unless the whole string is one existing path.
                    var firstPath = System.IO.File.Exists(filename.Trim()) ? filename.Trim() : filename.Split(' ')[0].Trim();
                    if (!string.IsNullOrEmpty(firstPath) && System.IO.File.Exists(firstPath))
                    {
                        // Preview only — do not write to disk.
                        PendingMessageText = System.IO.Path.GetFileName(firstPath);
                        SendEnabled        = true;
                    }
                }
            }
            catch (Exception e) { System.Console.WriteLine("AttachImage: " + e.Message); }
        }

        /// <summary>
        /// Every chip is copied into the summary, but the route depends only on the first chip. The
        /// message argument, not PendingMessageText, is what gets sent. Passing summary by ref lets
        /// the utility replace it before it becomes the navigation parameter. When no XMPP account
        /// is enabled, the method returns before clearing the text or navigating.
        /// </summary>
        private void SendMessage(string message)
        {         
			MessageSummary summary = new MessageSummary();

			foreach (TextMessageNumberDetail td in PeopleChips) {
				summary.MessageNumbersList.Add(td);
			}

			var firstChip = PeopleChips.FirstOrDefault();
			if (firstChip != null && IsXmppJid(firstChip.Number))
			{
				// XMPP/JMI — don't mix into SIP or SMS paths
				var activeProfile = _settingsService.XmppProfiles.FirstOrDefault(p => p.AccountEnabled);
				if (activeProfile != null)
				{
					summary.IsXmpp        = true;
					summary.Jid           = firstChip.Number;
					summary.XmppProfileId = activeProfile.Id;
					summary.Name          = firstChip.Name;
					_xmppMsgUtility.SendMessage(message, ref summary);
				}
				else
				{
					_ea.GetEvent<ShowBasicErrorMessageEvent>().Publish("No active XMPP account configured");
					return;
				}
			}
			else
			{
				// SMS / existing SIP/TSS path
				_msgUtility.SendMessage(message, ref summary);
			}
			// Cleared only after a send on one of the two paths.
			PendingMessageText = "";

			// Desktop systems go to a tablet detail view, placed in a region that depends on
			// whether the screen was opened from recents. Other systems go to MessageDetail in
			// MasterDetailView. The refresh event is published after the navigation request.
			var p = new NavigationParameters();
			p.Add("summary", summary);
			if (_fromRecents) {
				if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
					_regionManager.RequestNavigate("RecentsDetailView", "MessageDetailTablet", p);
				else
					_regionManager.RequestNavigate("MasterDetailView", "MessageDetail", p);
			} else {
				if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
					_regionManager.RequestNavigate("MessageDetailView", "MessageDetailTablet", p);
				else
					_regionManager.RequestNavigate("MasterDetailView", "MessageDetail", p);
			}

			_ea.GetEvent<RefreshMessagesEvent>().Publish();
		}	

		/// <summary>
		/// Picks the target view from the recents flag and the operating system, and passes its
		/// name as "viewtype".
		/// </summary>
		private void NavigateBackToMaster()
		{
			NavigationParameters p = new NavigationParameters();

			if (_fromRecents) {
				if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux()) {
					p.Add("viewtype", "RecentsDetailEmpty");
					_regionManager.RequestNavigate("RecentsDetailView", "RecentsDetailEmpty", p);
				} else {
					p.Add("viewtype", "RecentsDetail");
					_regionManager.RequestNavigate("MasterDetailView", "RecentsDetail",p);
				}
			} else {
				if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux()) {
					p.Add("viewtype", "MessagingTablet");
					_regionManager.RequestNavigate("MasterDetailView", "MessagingTablet",p);
				} else {
					p.Add("viewtype", "Messaging");
					_regionManager.RequestNavigate("MasterDetailView", "Messaging",p);
				}
			}
		}
    }
}
