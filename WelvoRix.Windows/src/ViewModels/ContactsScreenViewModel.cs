/*
 * Drives the contacts list. The list can sit docked in the main window, or a second copy of it can
 * be opened as a non-modal dialog. People and Groups come from the contacts service. Each instance
 * builds its own ListCollectionView over People, which filters by the selected group and the name
 * filter and sorts by full name. Commands open Prism dialogs for contacts and groups, dial through
 * the call service, or publish event-aggregator events for favourites, messaging and docking. Most
 * edit dialogs refresh the view when they return OK. Docked marks which copy is which: it is true
 * after construction and false once a copy is opened as a dialog.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace WelvoRix.Windows.ViewModels
{
    public class ContactsScreenViewModel : BindableBase, IDialogAware
    {

        private Profile _activeProfile;
        private ObservableCollection<Group> _groups;
        private IContactsService _contactsService;
        private IDialogService _dialogService;
        private IMakeCall _makecall;
        private IEventAggregator _ea;
        private IStringResource _stringResource;
        private ISettingsService _settingsService;
        private ILookupContact _lookupContact;
        private ICollectionView _peopleView;
        private ICollectionView _groupsView;

        /// <summary>
        /// Filled from the contacts service in the constructor. PeopleView is built over this
        /// collection, so the constructor must set it first.
        /// </summary>
        public ObservableCollection<PersonModel> People { get; set; }
        public ICollectionView PeopleView => _peopleView;
        /// <summary>
        /// Replaced with the settings service's summaries each time MessageContact runs.
        /// </summary>
        public ObservableCollection<MessageSummary> Messages { get; set; }
        
        /// <summary>
        /// Holds only the "All" entry made in the constructor. Its identifier is
        /// PersonGroup.NoGroupGuid, which no entry in Groups has.
        /// </summary>
        public ObservableCollection<Group> NoGroup
        {
            get { return _nogroup; }
            set { SetProperty(ref _nogroup, value); }
        }

        public bool Docked
        {
            get
            {
                return _docked;
            }
            set
            {
                SetProperty(ref _docked, value);
            }
        }

        public Profile ActiveProfile
        {
            get
            {
                return _activeProfile;
            }

            set
            {
                SetProperty(ref _activeProfile, value);
            }
        }
        public ObservableCollection<Group> Groups
        {
            get
            {
                return _groups;
            }

            set
            {
                SetProperty(ref _groups, value);
            }
        }

        public DelegateCommand FriendsListCommand { get; private set; }
        public DelegateCommand<string> ContactsCommand { get; private set; }
        public DelegateCommand<PersonModel> VoiceCallCommand { get; private set; }
        public DelegateCommand<PersonModel> MessageCommand { get; private set; }
        public DelegateCommand<CallDetailMenuInfo> VoiceCallDetailCommand { get; private set; }
        public DelegateCommand<PersonModel> VideoCallCommand { get; private set; }
        public DelegateCommand<CallDetailMenuInfo> VideoCallDetailCommand { get; private set; }
        public DelegateCommand<PersonModel> SelectedCommand { get; private set; }
        public DelegateCommand<PersonModel> EditContactCommand { get; private set; }
        public DelegateCommand<PersonModel> AddFavoritesCommand { get; private set; }
        public DelegateCommand GroupChangedCommand { get; private set; }
        public DelegateCommand AddContactCommand { get; private set; }
        public DelegateCommand<PersonModel> DeleteContactCommand { get; private set; }
        public DelegateCommand NewGroupCommand { get; private set; }
        public DelegateCommand DeleteGroupCommand { get; private set; }
        public DelegateCommand RenameGroupCommand { get; private set; }
        public DelegateCommand DockOrNotCommand { get; private set; }

        private ObservableCollection<Group> _nogroup = new ObservableCollection<Group>();
        private string _filter = "";

        public ContactsScreenViewModel(IContactsService contactsService, IDialogService dialogService, ISettingsService settingsService, ILookupContact lookupContact,
                                       IEventAggregator ea, IMakeCall makecall, IStringResource stringResource)
        {
            _dialogService = dialogService;
            _makecall = makecall;
            _ea = ea;
            _stringResource = stringResource;
            _settingsService = settingsService;
            _lookupContact = lookupContact;
            AddFavoritesCommand = new DelegateCommand<PersonModel>(AddFavorite);
            EditContactCommand = new DelegateCommand<PersonModel>(EditContact);
            AddContactCommand = new DelegateCommand(AddContact);
            DeleteContactCommand = new DelegateCommand<PersonModel>(DeleteContact);
            GroupChangedCommand = new DelegateCommand(GroupChanged);
            NewGroupCommand = new DelegateCommand(CreateNewGroup);
            DeleteGroupCommand = new DelegateCommand(DeleteGroup);
            RenameGroupCommand = new DelegateCommand(RenameGroup);
            VoiceCallCommand = new DelegateCommand<PersonModel>(VoiceCall);
            VoiceCallDetailCommand = new DelegateCommand<CallDetailMenuInfo>(VoiceCallDetail);
            VideoCallCommand = new DelegateCommand<PersonModel>(VideoCall);
            VideoCallDetailCommand = new DelegateCommand<CallDetailMenuInfo>(VideoCallDetail);
            MessageCommand = new DelegateCommand<PersonModel>(MessageContact);
            DockOrNotCommand = new DelegateCommand(DockOrNot);
            // Every new instance starts docked. OnDialogOpened clears the flag on the copy opened
            // as a dialog.
            Docked = true;
            SelectedCommand = new DelegateCommand<PersonModel>(OnItemSelected);
            _contactsService = contactsService;
            People = _contactsService.Contacts;
            Groups = _contactsService.Groups;
            Title = stringResource.GetString("Contacts");
            // _nogroup is created fresh for each instance, so this block always runs. Each
            // instance starts with its own "All" entry selected, so the filter shows every
            // contact.
            if (NoGroup.Count == 0)
            {
                var all  = new Group ();
                all.Name = _stringResource.GetString("All");
                all.GroupIdentifier = PersonGroup.NoGroupGuid;
                NoGroup.Add (all);
                SelectedGroup = all.GroupIdentifier;
            }
            // Each copy, docked or undocked, gets its own view of People, so its filter and sort
            // apply to its own list only.
            _peopleView = new ListCollectionView(People);
            // Groups, unlike People, uses the collection's shared default view. Sorting or
            // filtering on it therefore affects every binding to that same collection.
            _groupsView = CollectionViewSource.GetDefaultView(Groups);
            if (_peopleView != null)
            {
                _peopleView.Filter = GroupFilter;
                // The sort uses FullName, while the filter matches on FirstName.
                _peopleView.SortDescriptions.Add(new SortDescription("FullName", ListSortDirection.Ascending));
            }
            // Refresh applies the filter and sort just installed, so the first display is already
            // filtered and ordered.
            _peopleView.Refresh ();
            _groupsView.Refresh ();
            ActiveProfile = settingsService.ActiveProfile();
        }
        /// <summary>
        /// Only a changed value refreshes the view, and each refresh runs GroupFilter again for
        /// every person.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                if (value != _filter)
                {
                    SetProperty(ref _filter, value);
                    _peopleView.Refresh();
                }
            }
        }

        private string _title;
        private Guid _selectedGroup;
        private bool _docked;

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                SetProperty(ref _title, value);
            }
        }

        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// Setting this does not refresh the view by itself. GroupChanged or a later refresh makes
        /// the new group take effect.
        /// </summary>
        public Guid SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }

            set
            {
                SetProperty(ref _selectedGroup, value);
            }
        }

        /// <summary>
        /// Collects every stored message summary whose first number equals the contact's first
        /// phone-number detail. With no match, LaunchNewMessage is published with the contact.
        /// Otherwise the last match is published with LaunchMessaging. For example, if summaries 2
        /// and 5 both match, summary 5 is opened.
        /// </summary>
        private void MessageContact(PersonModel contact)
        {
            var msums = new ObservableCollection<MessageSummary>();
            Messages = _settingsService.MessageSummaries;
            foreach (var msum in Messages)
            {
                // Summaries with no numbers are skipped, because First would throw on an empty
                // list.
                if (msum.MessageNumbersList.Count > 0)
                {
                    // Compares the first number of each summary with the contact's first number
                    // detail; a contact with no number matches none and starts a new message.
                    if (msum.MessageNumbersList.First().Number == contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber)?.Detail)
                    {
                        msums.Add(msum);
                    }
                }
            }
            
            if (msums.Count  == 0)
            {
                _ea.GetEvent<LaunchNewMessage>().Publish(contact);
                return;
            }
            else
            {
                var msum = msums.Last();
                _ea.GetEvent<LaunchMessaging>().Publish(msum);
            }
        }

        /// <summary>
        /// On the docked instance, this opens an undocked copy and publishes true. On the dialog
        /// copy, where Docked is false, it closes that copy with OK and publishes false.
        /// </summary>
        public void DockOrNot()
        {
            if (Docked == true)
            {
                UnDock();
                _ea.GetEvent<ContactsDockNotification>().Publish (true);
            }
            else
            {
                Cancel();
                _ea.GetEvent<ContactsDockNotification>().Publish (false);
            }
        }

        private void UnDock()
        {
            DialogParameters temp = new DialogParameters();
            // Show is non-modal and uses the "DockableWindow" window. The callback runs when the
            // copy closes. An OK result, which Cancel sends, refreshes this instance's view so it
            // shows changes made in the copy.
            _dialogService.Show("ContactsScreen", temp, (r) =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    _peopleView.Refresh();
                }
            }, "DockableWindow");
        }

        /// <summary>
        /// Closes with OK rather than Cancel, because "true" maps to OK in CloseDialog.
        /// </summary>
        public void Cancel()
        {
            CloseDialog("true");
        }

        /// <summary>
        /// "true" gives OK, "false" gives Cancel, and null or other text gives None. The comparison
        /// ignores case.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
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

        /// <summary>
        /// Passes a new, empty Group under "group". The result is ignored, and the people view is
        /// not refreshed.
        /// </summary>
        private void CreateNewGroup()
        {
            Group record = new Group();
            DialogParameters parameters = new DialogParameters { { "group", record } };
            _dialogService.ShowDialog("NewGroup", parameters, r =>
            {
            }, "NoLogoWindow");
        }

        private void DeleteGroup()
        {
            // Nothing is offered when the "All" group is selected, since its identifier is not in
            // Groups.
            Group record = _contactsService.Groups.FirstOrDefault (x => x.GroupIdentifier == SelectedGroup);
            if (record == null) return;
            DialogParameters parameters = new DialogParameters { { "group", record } };
            _dialogService.ShowDialog("DeleteGroup", parameters, r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    // The deleted group's identifier would match no one, so the selection falls
                    // back to "All" before the view is refreshed.
                    SelectedGroup = PersonGroup.NoGroupGuid;
                    _peopleView.Refresh();
                }
            }, "NoLogoWindow");
        }

        /// <summary>
        /// As in DeleteGroup, nothing opens when "All" is selected, because FirstOrDefault finds no
        /// group with that identifier.
        /// </summary>
        private void RenameGroup()
        {
            Group record = _contactsService.Groups.FirstOrDefault(x => x.GroupIdentifier == SelectedGroup);
            if (record == null) return;
            DialogParameters parameters = new DialogParameters { { "group", record } };
            _dialogService.ShowDialog("RenameGroup", parameters, r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    _peopleView.Refresh();
                }
            }, "NoLogoWindow");
        }

        public bool PersonFilter(object item)
        {
            return (item as PersonModel).FirstName.Contains(Filter, StringComparison.CurrentCultureIgnoreCase);

        }

        /// <summary>
        /// Assigning the filter again makes the view rerun it. This is what applies a newly
        /// selected group, since the SelectedGroup setter does not refresh.
        /// </summary>
        private void GroupChanged()
        {
            _peopleView.Filter = GroupFilter;
        }

        /// <summary>
        /// When "All" is selected, a person passes if their first name contains Filter, ignoring
        /// case. Otherwise the person must also belong to the selected group. A null FirstName
        /// counts as empty, so it passes only when Filter is empty. For example, Filter "an" keeps
        /// both "Dana" and "ANNE". Any exception, such as one from a person whose Groups is null,
        /// hides that item instead of breaking the refresh.
        /// </summary>
        private bool GroupFilter(object item)
        {
            try
            {
                PersonModel person = item as PersonModel;
                if (SelectedGroup == PersonGroup.NoGroupGuid)
                {
                    return (person.FirstName ?? "").Contains(Filter, StringComparison.CurrentCultureIgnoreCase);
                }
                else
                {
                    return (person.Groups.Any(x => x.GroupIdentifier == SelectedGroup) &&
                            (person.FirstName ?? "").Contains(Filter, StringComparison.CurrentCultureIgnoreCase));
                }
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// The contact is updated and saved before FavoriteNotification is published, so listeners
        /// that reload favourites see the change.
        /// </summary>
        private void AddFavorite(PersonModel person)
        {
            if (person != null)
            {
                person.Favorite = true;
                _contactsService.UpdateContact(person);
                _contactsService.SaveChanges();
                _ea.GetEvent<FavoriteNotification>().Publish();
            }
        }

        /// <summary>
        /// Passes the existing person under "person". Only an OK result refreshes the view, so it
        /// reflects the edits.
        /// </summary>
        private void EditContact(PersonModel person)
        {
            if (person != null)
            {
                DialogParameters parameters = new DialogParameters { { "person", person } };
                _dialogService.ShowDialog("EditContact", parameters, r =>
                {
                    if (r.Result == ButtonResult.OK)
                    {
                        _peopleView.Refresh();
                    }
                }, "NoLogoWindow");
            }
        }

        /// <summary>
        /// CreatePerson supplies a new person, which goes through the same EditContact dialog as an
        /// edit. Any exception is swallowed and nothing opens.
        /// </summary>
        private void AddContact()
        {
            try
            {
                var person = PersonModel.CreatePerson();
                DialogParameters parameters = new DialogParameters { { "person", person } };
                _dialogService.ShowDialog("EditContact", parameters, r =>
                {
                    if (r.Result == ButtonResult.OK)
                    {
                        _peopleView.Refresh();
                    }
                }, "NoLogoWindow");
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// The key "contact" is the one DeleteContactViewModel reads in OnDialogOpened. The view
        /// refreshes only when that dialog returns OK.
        /// </summary>
        private void DeleteContact(PersonModel person)
        {
            DialogParameters temp = new DialogParameters { { "contact", person } };
            _dialogService.ShowDialog("DeleteContact", temp, r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    _peopleView.Refresh();
                }
            }, "NoLogoWindow");
        }
        /// <summary>
        /// Dials the number picked from the contact's detail menu and names the call with the
        /// contact's full name. The last flag is false here and true in VideoCallDetail; that flag
        /// is the only argument that differs between them.
        /// </summary>
        private void VoiceCallDetail(CallDetailMenuInfo info)
        {
            try
            {
                string dialledNumber = info.ContactNumber.Detail;
                string callingParty = info.Contact.FullName;
                // A null or empty number dials nothing.
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, callingParty, Guid.Empty, dialledNumber, false, false);
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception )
            {
            }
        }
        private void VideoCallDetail(CallDetailMenuInfo info)
        {
            try
            {
                string dialledNumber = info.ContactNumber.Detail;
                string callingParty = info.Contact.FullName;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, callingParty, Guid.Empty, dialledNumber, false, true);
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Single needs exactly one primary phone-number detail. With none or several it throws,
        /// and the catch drops the call without any message.
        /// </summary>
        private void VideoCall(PersonModel person)
        {
            try
            {
                string dialledNumber = "";
                dialledNumber = person.ContactDetails.Single(x => x.PrimaryDetail == true && x.DetailType == PersonDetailType.PhoneNumber).Detail;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, person.FullName, Guid.Empty, dialledNumber, false, true);
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Follows VideoCall, but the last dial flag is false.
        /// </summary>
        private void VoiceCall(PersonModel person)
        {
            try
            {
                string dialledNumber = "";
                dialledNumber = person.ContactDetails.Single(x => x.PrimaryDetail == true && x.DetailType == PersonDetailType.PhoneNumber).Detail;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makecall.DialNumber(dialledNumber, person.FullName, Guid.Empty, dialledNumber, false, false);
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        dialledNumber = "";
                    });
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Opens the same EditContact dialog as EditContact, but ignores the result and does not
        /// refresh the view.
        /// </summary>
        private void OnItemSelected(PersonModel person)
        {
            try
            {
                if (person != null)
                {
                    DialogParameters parameters = new DialogParameters { { "person", person } };
                    _dialogService.ShowDialog("EditContact", parameters, r =>
                    {
                    }, "NoLogoWindow");
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Runs on the dialog copy as it closes, so that instance is marked docked again.
        /// </summary>
        public virtual void OnDialogClosed()
        {
            Docked = true;
        }

        /// <summary>
        /// Only an instance hosted by the dialog service gets this call. Clearing Docked here is
        /// what makes DockOrNot close this copy instead of opening another.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Docked = false;
        }
    }
}
