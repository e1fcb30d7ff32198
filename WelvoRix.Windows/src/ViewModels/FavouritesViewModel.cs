/*
 * Shows the contacts service's contacts through a collection view that keeps only favourites whose
 * first name contains the filter text, sorted by full name. The view is re-evaluated when the
 * collection changes, when any contact raises PropertyChanged, when the filter changes and on
 * FavoriteNotification. Calls go to IMakeCall and messaging goes out as event-aggregator events.
 * The same view model can run embedded or in a separate window: DockOrNot opens or closes that
 * window, and the dialog open and close hooks keep Docked in step.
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
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Data;

namespace WelvoRix.Windows.ViewModels
{
    class FavouritesViewModel : BindableBase, IDialogAware
    {
        private IEventAggregator _ea;
        private IContactsService _contactsService;
        private IDialogService _dialogService;
        private IMakeCall _makecall;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Starts empty; since any string contains the empty string, every favourite passes the
        /// filter until text is typed.
        /// </summary>
        private string _filter = "";
        /// <summary>
        /// Static, so one value is shared by every instance of this view model.
        /// </summary>
        private static bool EventsInitalised = false;

        /// <summary>
        /// A view over the live contacts collection, not a copy: filtering and sorting change only
        /// what is shown, never the collection itself.
        /// </summary>
        private ICollectionView _favoritesView;
        public ICollectionView Favorites
        {
            get
            {
                return _favoritesView;
            }
        }
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public DelegateCommand FamilyListCommand { get; private set; }

        public DelegateCommand FavoritesListCommand { get; private set; }
        public DelegateCommand FriendsListCommand { get; private set; }
        public DelegateCommand OtherListCommand { get; private set; }

        public DelegateCommand ContactsCommand { get; private set; }

        public DelegateCommand<PersonModel> VoiceCallCommand{ get; private set; }
        public DelegateCommand<CallDetailMenuInfo> VoiceCallDetailCommand { get; private set; }
        public DelegateCommand<PersonModel> MessageCommand { get; private set; }

        public DelegateCommand<PersonModel> VideoCallCommand { get; private set; }
        public DelegateCommand<CallDetailMenuInfo> VideoCallDetailCommand { get; private set; }

        public DelegateCommand<PersonModel> SelectedCommand { get; private set; }

        public DelegateCommand<PersonModel> EditFavoriteCommand { get; private set; }

        public DelegateCommand AddContactCommand { get; private set; }

        public DelegateCommand<PersonModel> RemoveFavoriteCommand { get; private set; }

        public DelegateCommand<PersonModel> DeleteContactCommand { get; private set; }
        public DelegateCommand DockOrNotCommand { get; private set; }

        public ObservableCollection<MessageSummary> Messages { get; set; }

        private PersonModel _selectedItem = null;
        public PersonModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
            }
        }
        /// <summary>
        /// True while the list is embedded and false while it is shown in the separate window.
        /// OnDialogOpened and OnDialogClosed set it.
        /// </summary>
        private bool _docked;
        public bool Docked
        {
            get { return _docked; }
            set { SetProperty(ref _docked, value); }
        }

        private Profile _activeProfile;

        public Profile ActiveProfile
        {
            get { return _activeProfile; }
            set { SetProperty(ref _activeProfile, value); }
        }

        /// <summary>
        /// The view must exist before its filter and sort are set, and _ea must be assigned before
        /// the FavoriteNotification subscription that uses it.
        /// </summary>
        public FavouritesViewModel(IContactsService contactsService, IStringResource stringResource, ISettingsService settingsService, IDialogService dialogService, IMakeCall makecall, IEventAggregator ea)
        {
            _dialogService = dialogService;
            _makecall = makecall;
            _settingsService = settingsService;

            EditFavoriteCommand = new DelegateCommand<PersonModel>(EditContact);
            RemoveFavoriteCommand = new DelegateCommand<PersonModel>(RemoveFavorite);
            DeleteContactCommand = new DelegateCommand<PersonModel>(DeleteContact);
            SelectedCommand = new DelegateCommand<PersonModel>(OnItemSelected);
            VoiceCallCommand = new DelegateCommand<PersonModel>(VoiceCall);
            VoiceCallDetailCommand = new DelegateCommand<CallDetailMenuInfo>(VoiceCallDetail);
            VideoCallCommand = new DelegateCommand<PersonModel>(VideoCall);
            VideoCallDetailCommand = new DelegateCommand<CallDetailMenuInfo>(VideoCallDetail);
            MessageCommand = new DelegateCommand<PersonModel>(MessageContact);
            _contactsService = contactsService;
            var contacts = _contactsService.Contacts;
            _favoritesView = new CollectionViewSource { Source = contacts }.View;
            _ea = ea;
            if (_favoritesView != null)
            {
                _favoritesView.Filter = FavoritesFilter;
                // Sorting uses FullName while filtering matches on FirstName, so the typed text
                // and the displayed order rely on different properties.
                _favoritesView.SortDescriptions.Add(new SortDescription("FullName", ListSortDirection.Ascending));

            }


            // Only the contacts present now get a PropertyChanged handler here; later additions
            // are hooked in Contacts_CollectionChanged.
            contacts.CollectionChanged += Contacts_CollectionChanged;
            // A contact marked or unmarked as a favourite in its editor refreshes the view too.
            foreach (var person in contacts) person.PropertyChanged += ItemOnPropertyChanged;
            DockOrNotCommand = new DelegateCommand(DockOrNot);

            Docked = true;
            this.Title = stringResource.GetString("Favorites");

            this.ActiveProfile = settingsService.ActiveProfile();
            // The handler runs on the UI thread because Refresh touches a view that the UI binds
            // to.
            if (!EventsInitalised)
            {
                _ea.GetEvent<FavoriteNotification>().Subscribe(RefreshFavorites, ThreadOption.UIThread);
            }

        }

        /// <summary>
        /// When embedded, it opens the separate window and publishes true. Otherwise Cancel closes
        /// the window with ButtonResult.OK and false is published, so listeners learn which way the
        /// list moved.
        /// </summary>
        public void DockOrNot()
        {
            if (this.Docked)
            {
                UnDock();
                _ea.GetEvent<FavouritesDockNotification>().Publish(true);


            }
            else
            {
                Cancel();
                _ea.GetEvent<FavouritesDockNotification>().Publish(false);
            }

        }

        /// <summary>
        /// Reads the summaries from the settings service on every call and keeps each one whose
        /// first number matches the contact. For example, with summaries A (123), B (456) and C
        /// (123) and a contact whose phone is 123, the matches are A and C. C, the last in the
        /// service's order, is then published with LaunchMessaging. With no match, LaunchNewMessage
        /// is published with the contact instead.
        /// </summary>
        private void MessageContact(PersonModel contact)
        {
            ObservableCollection<MessageSummary> MessageList = new();

            Messages = _settingsService.MessageSummaries;

            foreach (var item in Messages)
            {
                if (item.MessageNumbersList.Count != 0)
                {
                    // The contact's first Telephone detail is compared with each summary's first
                    // number; a contact with no telephone matches none and starts a new message.
                    if (item.MessageNumbersList.First().Number == contact.ContactDetails.FirstOrDefault(x => x.DetailType == Core.PersonDetailType.PhoneNumber)?.Detail)
                    {
                        MessageList.Add(item);
                    }
                }


            }

            if (MessageList.Count == 0)
            {
                _ea.GetEvent<LaunchNewMessage>().Publish(contact);

            }
            else
            {
                var message = MessageList.Last();
                _ea.GetEvent<LaunchMessaging>().Publish(message);
            }




        }

        /// <summary>
        /// Shows this list non-modally in the "DockableWindow" window. The callback takes no action
        /// for any result.
        /// </summary>
        private void UnDock()
        {
            DialogParameters parameters = new();
            _dialogService.Show("Favourites", parameters, result =>
            {
                if (result.Result == ButtonResult.None)
                    return;
                else if (result.Result == ButtonResult.OK)
                    ;
                else if (result.Result == ButtonResult.Cancel)
                    ;

            }, "DockableWindow");

        }

        /// <summary>
        /// Opens the modal delete dialog with the contact under "contact". The favourites view is
        /// refreshed only when the dialog returns OK.
        /// </summary>
        private void DeleteContact(PersonModel person)
        {
            DialogParameters parameters = new()
            {
               { "contact", person }
            };
            _dialogService.ShowDialog("DeleteContact", parameters, result =>
            {
                if (result.Result == ButtonResult.None)
                    return;
                else if (result.Result == ButtonResult.OK)
                    ;
                else if (result.Result == ButtonResult.Cancel)
                    ;

                if (result.Result == ButtonResult.OK)
                {
                    RefreshFavorites();
                }
            }, "NoLogoWindow");

        }



        /// <summary>
        /// Passes "true", so the window closes with ButtonResult.OK.
        /// </summary>
        public void Cancel()
        {
            this.CloseDialog("true");
        }

        /// <summary>
        /// Ignores case: "true" gives OK and "false" gives Cancel. Null or other text leaves
        /// ButtonResult.None.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = new();

            if (parameter?.ToLower() == "true")
            {
                result = ButtonResult.OK;
            }
            else if (parameter?.ToLower() == "false")
            {
                result = ButtonResult.Cancel;
            }

            this.RaiseRequestClose(new DialogResult(result));
        }

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Does nothing when no subscriber is attached.
        /// </summary>
        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            this.RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Re-runs FavoritesFilter and the FullName sort over every contact.
        /// </summary>
        private void RefreshFavorites()
        {
            Favorites.Refresh();
        }

        /// <summary>
        /// Each newly added contact gets the PropertyChanged handler, so later favourite changes
        /// show up. Any exception is caught, and a failing cast in the loop also skips the refresh.
        /// </summary>
        private void Contacts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.NewItems != null)
                    foreach (PersonModel person in e.NewItems) person.PropertyChanged += ItemOnPropertyChanged;
                Favorites.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any property of any contact triggers a full refresh, not only the favourite flag.
        /// </summary>
        private void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Favorites.Refresh();
        }

        /// <summary>
        /// Refreshes only when the text really changes, so setting the same value again skips the
        /// filter pass.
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
                    SetProperty(ref _filter, value);
                    Favorites.Refresh();
                }
            }
        }


        /// <summary>
        /// Dials the exact detail chosen in the menu, passing Guid.Empty as the contact id; the
        /// final false asks for a voice call. A null or empty number dials nothing, and a null info
        /// or contact throws into the catch, so no call is made.
        /// </summary>
        private void VoiceCallDetail(CallDetailMenuInfo info)
        {
            try
            {
                string dialledNumber = info.ContactNumber.Detail;
                var name = info.Contact.FullName;

                if (dialledNumber != null)
                {
                    if (dialledNumber.Length > 0)
                    {
                        _makecall.DialNumber(dialledNumber, name, System.Guid.Empty, dialledNumber, false, false);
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
        /// Same as VoiceCallDetail, except that the final true asks for a video call.
        /// </summary>
        private void VideoCallDetail(CallDetailMenuInfo info)
        {
            try
            {
                string dialledNumber = info.ContactNumber.Detail;
                var name = info.Contact.FullName;

                if (dialledNumber != null)
                {
                    if (dialledNumber.Length > 0)
                    {
                        _makecall.DialNumber(dialledNumber, name, System.Guid.Empty, dialledNumber, false, true);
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
        /// Single needs exactly one primary phone detail. With none, or with two marked primary, it
        /// throws InvalidOperationException into the catch and no call is made. The contact's
        /// identifier is passed along, and true asks for video.
        /// </summary>
        private void VideoCall(PersonModel person)
        {
            try
            {
                string dialledNumber = "";


                dialledNumber = person.ContactDetails.Single(x => x.PrimaryDetail == true && x.DetailType == Core.PersonDetailType.PhoneNumber).Detail;
                if (dialledNumber != null)
                {
                    if (dialledNumber.Length > 0)
                    {
                        _makecall.DialNumber(dialledNumber, person.FullName, person.ContactIdentifier, dialledNumber, false, true);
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
        /// Same lookup as VideoCall, with the final false asking for a voice call. Zero or several
        /// primary phone numbers end in the catch, and no call is made.
        /// </summary>
        private void VoiceCall(PersonModel person)
        {
            try
            {
                string dialledNumber = "";


                dialledNumber = person.ContactDetails.Single(x => x.PrimaryDetail == true && x.DetailType == Core.PersonDetailType.PhoneNumber).Detail;
                if (dialledNumber != null)
                {
                    if (dialledNumber.Length > 0)
                    {
                        _makecall.DialNumber(dialledNumber, person.FullName, person.ContactIdentifier, dialledNumber, false, false);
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
        /// Clears the flag, writes the contact back and saves before refreshing, so the contact
        /// leaves the view only after the change is stored.
        /// </summary>
        private void RemoveFavorite(PersonModel pm)
        {
            pm.Favorite = false;
            _contactsService.UpdateContact(pm);
            _contactsService.SaveChanges();
            RefreshFavorites();
        }
        /// <summary>
        /// Null is ignored. The modal editor gets the contact under "person", and its callback
        /// takes no action for any result.
        /// </summary>
        private void EditContact(PersonModel person)
        {
            if (person != null)
            {
                DialogParameters parameters = new()
                {
                { "person", person }
                };
                _dialogService.ShowDialog("EditContact", parameters, result =>
                {
                    if (result.Result == ButtonResult.None)
                        return;
                    else if (result.Result == ButtonResult.OK)
                        ;
                    else if (result.Result == ButtonResult.Cancel)
                        ;

                });
            }
        }

        /// <summary>
        /// Selecting a contact opens the same editor as EditContact, with the same parameter key.
        /// </summary>
        private void OnItemSelected(PersonModel person)
        {
            if (person != null)
            {
                DialogParameters parameters = new()
                {
                { "person", person }
                };
                _dialogService.ShowDialog("EditContact", parameters, result =>
                {
                    if (result.Result == ButtonResult.None)
                        return;
                    else if (result.Result == ButtonResult.OK)
                        ;
                    else if (result.Result == ButtonResult.Cancel)
                        ;

                });
            }
        }

        /// <summary>
        /// Matches only on the first name containing the filter, ignoring case; it does not check
        /// Favorite.
        /// </summary>
        public bool PersonFilter(object item)
        {

            return (item as PersonModel).FirstName.Contains(Filter, StringComparison.CurrentCultureIgnoreCase);
        }
        /// <summary>
        /// A contact passes only if it is a favourite and its first name contains the filter,
        /// ignoring case in the current culture. A null first name counts as empty. With filter
        /// "an", favourite "Anna" passes, favourite "Bob" fails and non-favourite "Dan" fails.
        /// </summary>
        public bool FavoritesFilter(object item)
        {

            PersonModel person = item as PersonModel;
            return ((person.Favorite && (person.FirstName ?? "").Contains(Filter, StringComparison.CurrentCultureIgnoreCase)));

        }

        /// <summary>
        /// Closing the separate window means the list is embedded again.
        /// </summary>
        public virtual void OnDialogClosed()
        {
            Docked = true;

        }

        /// <summary>
        /// Opening as a dialog means this instance is in the separate window.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Docked = false;


        }


    }
}
