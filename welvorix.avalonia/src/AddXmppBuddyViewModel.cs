/*
 * Drives a form that adds a new XMPP contact or edits an existing one. OnNavigatedTo sets the
 * mode: a "Contact" navigation parameter turns on edit mode and fills the username (the part of
 * the JID before the '@'), the display name and a localized presence label; without that parameter
 * the fields are cleared. SaveBuddy builds a full JID. In edit mode it updates the contact through
 * the contacts service and publishes RefreshContactsAdd; otherwise it asks the registration
 * control to add the contact under the first enabled XMPP profile. DeleteBuddy removes the edited
 * contact and publishes RefreshContactsDelete. Both return to the contacts screen, which is the
 * tablet layout on Windows, macOS and Linux.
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
    public class AddXmppBuddyViewModel : ViewModelBase
    {
        private readonly IRegistrationControl _registrationControl;
        private readonly ISettingsService _settingsService;
        private readonly IRegionManager _regionManager;
        private readonly IContactsService _contactsService;
        private readonly IEventAggregator _ea;
        private string _username = string.Empty;
        private string _displayName = string.Empty;
        /// <summary>
        /// The contact being edited, or null in add mode. OnNavigatedTo sets it, and DeleteBuddy
        /// clears it before removing the contact, so a second delete returns early.
        /// </summary>
        private PersonModel? _editingContact;
        private bool _isEditMode;
        private string _presenceStatus = string.Empty;

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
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

        public DelegateCommand AddCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand DeleteBuddyCommand { get; }

        public AddXmppBuddyViewModel(
            IRegistrationControl registrationControl,
            ISettingsService settingsService,
            IRegionManager regionManager,
            IContactsService contactsService,
            IEventAggregator ea)
        {
            _registrationControl = registrationControl;
            _settingsService = settingsService;
            _regionManager = regionManager;
            _contactsService = contactsService;
            _ea = ea;
            AddCommand = new DelegateCommand(SaveBuddy);
            CancelCommand = new DelegateCommand(NavigateBack);
            DeleteBuddyCommand = new DelegateCommand(DeleteBuddy);
        }

        private void SaveBuddy()
        {
            // A blank username leaves the form open and does nothing else.
            if (string.IsNullOrWhiteSpace(Username))
                return;

            // Use the first enabled XMPP profile
            var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.AccountEnabled);
            // With no enabled XMPP profile the save is dropped silently, in edit mode as well.
            if (profile == null)
                return;

            // Build full JID: if user typed just a username, append @domain from the edited contact's JID, else from the profile
            var jid = Username.Trim();
            if (!jid.Contains('@'))
            {
                var domain = IsEditMode && _editingContact?.XmppJid?.Contains('@') == true
                    ? _editingContact.XmppJid.Split('@', 2)[1]
                    : profile.Domain;
                // Fall back to extracting domain from the profile's own JID
                if (string.IsNullOrEmpty(domain) && !string.IsNullOrEmpty(profile.Jid) && profile.Jid.Contains('@'))
                    domain = profile.Jid.Split('@', 2)[1];

                // If no domain can be found at all, the bare typed username is kept as the JID.
                if (!string.IsNullOrEmpty(domain))
                    jid = jid + "@" + domain;
            }

            // If no display name is given, the full JID is used as the name.
            var name = string.IsNullOrWhiteSpace(DisplayName) ? jid : DisplayName.Trim();

            if (IsEditMode && _editingContact != null)
            {
                // Update existing contact
                _editingContact.FirstName = name;
                // The whole display name goes into FirstName and LastName is blanked.
                _editingContact.LastName = "";
                _editingContact.XmppJid = jid;

                // The local record is updated only in edit mode. The roster is not contacted on
                // this path.
                _contactsService.UpdateContact(_editingContact);

                _ea.GetEvent<RefreshContactsAdd>().Publish(_editingContact);

                Console.WriteLine($"[EditXmppBuddy] Updated: jid={jid}, name={name}");
            }
            else
            {
                Console.WriteLine($"[AddXmppBuddy] XmppAddContact: profileId={profile.Id}, jid={jid}, name={name}");
                // In add mode the contact goes only through the registration control. No
                // contacts-service call or refresh event happens here.
                _registrationControl.XmppAddContact(profile.Id, jid, name, "");
            }

            // This is reached after either save path, but not after the early returns above.
            NavigateBack();
        }

        private void DeleteBuddy()
        {
            try
            {
                if (_editingContact == null)
                    return;

                var contact = _editingContact;
                // Cleared before the service calls, so a repeated or failing delete cannot act on
                // the same contact twice.
                _editingContact = null;

                // Remove via XMPP roster
                var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.AccountEnabled);
                // Roster removal is skipped when there is no enabled profile or the contact has no
                // JID. The local removal below still happens.
                if (profile != null && !string.IsNullOrEmpty(contact.XmppJid))
                {
                    _registrationControl.XmppRemoveContact(profile.Id, contact.XmppJid);
                    Console.WriteLine($"[DeleteXmppBuddy] Removed: jid={contact.XmppJid}");
                }

                _contactsService.RemoveContact(contact);

                _ea.GetEvent<RefreshContactsDelete>().Publish(contact);

                NavigateBack();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. Because NavigateBack is inside the try, a
                // failure leaves the form on screen.
                Console.WriteLine($"[DeleteXmppBuddy] Error: {ex.Message}\n{ex.StackTrace}");
            }
        }

        private void NavigateBack()
        {
            // Desktop operating systems use the tablet contacts layout, and every other platform
            // uses the single-pane screen.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreenTablet");
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreen");
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Reset on every navigation so that an earlier edit session cannot leak into add mode.
            _editingContact = null;
            IsEditMode = false;
            PresenceStatus = string.Empty;

            if (navigationContext.Parameters.ContainsKey("Contact"))
            {
                var contact = navigationContext.Parameters.GetValue<PersonModel>("Contact");
                if (contact != null)
                {
                    _editingContact = contact;
                    IsEditMode = true;
                    DisplayName = contact.FullName ?? string.Empty;

                    // Strip @domain for display
                    var jid = contact.XmppJid ?? string.Empty;
                    // Only the part before the first '@' is shown; on save the domain comes from
                    // this contact's old JID.
                    Username = jid.Contains('@') ? jid.Split('@')[0] : jid;

                    // Map presence state
                    var presences = contact.PresenceInfoList;
                    // Only the first presence entry is shown.
                    var presence = presences?.FirstOrDefault();
                    if (presence != null)
                    {
                        // Any state not listed, including Offline itself, is shown as Offline.
                        PresenceStatus = presence.State switch
                        {
                            PresenceState.Online => AppResources.Available,
                            PresenceState.Away => AppResources.Away,
                            PresenceState.Busy => AppResources.Busy,
                            PresenceState.OnThePhone => AppResources.OnThePhone,
                            PresenceState.DoNotDisturb => AppResources.DoNotDisturb,
                            PresenceState.Idle => AppResources.Idle,
                            PresenceState.Offline => AppResources.Offline,
                            _ => AppResources.Offline
                        };
                    }
                    else if (contact.PresenceEnabled)
                    {
                        // With no presence entries, the contact shows Offline only if presence is
                        // enabled for it; otherwise the status stays empty.
                        PresenceStatus = AppResources.Offline;
                    }
                }
            }
            else
            {
                // In add mode the fields are cleared. PresenceStatus was already reset above.
                Username = string.Empty;
                DisplayName = string.Empty;
            }
        }
    }
}
