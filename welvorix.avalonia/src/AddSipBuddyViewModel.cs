/*
 * Adds or edits one SIP buddy through a form that is cleared on every navigation. OnNavigatedTo
 * resets all fields and, given a "Contact" parameter, fills them from it and sets _editingContact,
 * which decides whether SaveBuddy creates a new contact or renames the held one. SaveBuddy stores
 * the contact and publishes RefreshContactsAdd, and DeleteBuddy removes it and publishes
 * RefreshContactsDelete. Both then call NavigateBack, which picks the contacts list for the
 * platform.
 */
using System;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// Adds or edits a SIP buddy: a contact with presence enabled and one SIP address
    /// (AddSipBuddyDialog on desktop, AddSipBuddyView elsewhere).
    /// </summary>
    public class AddSipBuddyViewModel : ViewModelBase
    {
        private readonly IRegionManager _regionManager;
        private readonly IContactsService _contactsService;
        private readonly IEventAggregator _ea;
        private string _sipAddress = string.Empty;
        private string _displayName = string.Empty;
        /// <summary>
        /// Null means the form adds a new buddy. Only OnNavigatedTo sets it, from a "Contact"
        /// parameter, and DeleteBuddy clears it.
        /// </summary>
        private PersonModel? _editingContact;
        private bool _isEditMode;
        private string _presenceStatus = string.Empty;

        public string SipAddress
        {
            get => _sipAddress;
            set => SetProperty(ref _sipAddress, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public bool IsEditMode
        {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }

        public string PresenceStatus
        {
            get => _presenceStatus;
            set => SetProperty(ref _presenceStatus, value);
        }

        /// <summary>
        /// Computed from IsEditMode, so it raises no change of its own; OnNavigatedTo raises it
        /// once IsEditMode is settled.
        /// </summary>
        public string EditDescription => IsEditMode ? "Edit Buddy" : "Add SIP Buddy";

        public DelegateCommand AddCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand DeleteBuddyCommand { get; }
        /// <summary>
        /// These three are the same command instances as the ones above, so a view binding either
        /// name runs the same action.
        /// </summary>
        public DelegateCommand SaveCommand => AddCommand;
        public DelegateCommand GoBackCommand => CancelCommand;
        public DelegateCommand DeleteCommand => DeleteBuddyCommand;

        public AddSipBuddyViewModel(IRegionManager regionManager, IContactsService contactsService, IEventAggregator ea)
        {
            _regionManager = regionManager;
            _contactsService = contactsService;
            _ea = ea;
            AddCommand = new DelegateCommand(SaveBuddy);
            CancelCommand = new DelegateCommand(NavigateBack);
            DeleteBuddyCommand = new DelegateCommand(DeleteBuddy);
        }

        private void SaveBuddy()
        {
            // A blank or whitespace address returns without saving or navigating, so the form
            // stays open.
            if (string.IsNullOrWhiteSpace(SipAddress))
                return;

            var address = SipAddress.Trim();
            // The name falls back to the trimmed address: " sip:100@host " with an empty name
            // gives the first name "sip:100@host".
            var name = string.IsNullOrWhiteSpace(DisplayName) ? address : DisplayName.Trim();
            var contact = _editingContact;
            // Only a new contact gets presence enabled and a SIP address detail and is added to
            // the service's Contacts; for a held contact only the names below are set.
            if (contact == null)
            {
                contact = PersonModel.CreatePerson();
                contact.PresenceEnabled = true;
                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Softphone, address, PersonDetailType.SipAddress));
                _contactsService.Contacts.Add(contact);
            }
            // The whole display name goes into FirstName and LastName is emptied, so no split into
            // first and last name happens here.
            contact.FirstName = name;
            contact.LastName = "";
            _contactsService.UpdateContact(contact);
            _ea.GetEvent<RefreshContactsAdd>().Publish(contact);
            NavigateBack();
        }

        private void DeleteBuddy()
        {
            // On the add form there is nothing to delete, so the form stays open.
            if (_editingContact == null)
                return;
            var contact = _editingContact;
            // Cleared before removal so the form no longer refers to the removed contact.
            _editingContact = null;
            _contactsService.RemoveContact(contact);
            _ea.GetEvent<RefreshContactsDelete>().Publish(contact);
            NavigateBack();
        }

        private void NavigateBack()
        {
            // Windows, macOS and Linux return to the tablet contacts list; any other platform goes
            // to ContactsScreen.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreenTablet");
            else
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreen");
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Every field is reset first, so values from an earlier visit never carry into a new,
            // empty form.
            _editingContact = null;
            IsEditMode = false;
            PresenceStatus = string.Empty;
            SipAddress = string.Empty;
            DisplayName = string.Empty;

            if (navigationContext.Parameters.ContainsKey("Contact"))
            {
                var contact = navigationContext.Parameters.GetValue<PersonModel>("Contact");
                if (contact != null)
                {
                    _editingContact = contact;
                    IsEditMode = true;
                    DisplayName = contact.FullName ?? string.Empty;
                    // The first SipAddress-type detail is used and phone numbers are ignored; with
                    // none the field is empty.
                    SipAddress = contact.ContactDetails?.FirstOrDefault(d => d.DetailType == PersonDetailType.SipAddress)?.Detail ?? string.Empty;
                    // Presence is shown only for presence-enabled contacts: an Online first entry
                    // gives Available, and any other state or no entry gives Offline.
                    if (contact.PresenceEnabled)
                        PresenceStatus = contact.PresenceInfoList?.FirstOrDefault()?.State == PresenceState.Online ? AppResources.Available : AppResources.Offline;
                }
            }
            RaisePropertyChanged(nameof(EditDescription));
        }
    }
}
