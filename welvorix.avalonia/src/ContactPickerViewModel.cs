/*
 * Lets the user pick a phone number from the contacts so it can be prefilled in the add-favourite
 * view. On each navigation it takes the contact list from the contacts service, collapses every
 * entry and resets the filter. The filter text then narrows and sorts that list into
 * FilteredContacts. Tapping a contact with one number navigates straight away with its name and
 * number; with several numbers it toggles IsSelected so one can be chosen through
 * SelectNumberCommand. Because KeepAlive is false, the region drops this instance when the user
 * navigates away.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace welvorix.avalonia
{
    public class ContactPickerViewModel : ViewModelBase, IRegionMemberLifetime
    {
        private readonly IContactsService _contactsService;
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Holds the list as returned by the contacts service, so IsSelected changes land on the
        /// service's PersonModel objects; it is null until OnNavigatedTo, or when the service has
        /// no list.
        /// </summary>
        private ObservableCollection<PersonModel> _allContacts;
        public bool KeepAlive => false;

        private string _filter = string.Empty;
        public string Filter
        {
            get => _filter;
            set
            {
                if (SetProperty(ref _filter, value))
                    ApplyFilter();
            }
        }

        private ObservableCollection<PersonModel> _filteredContacts = new();
        public ObservableCollection<PersonModel> FilteredContacts
        {
            get => _filteredContacts;
            set => SetProperty(ref _filteredContacts, value);
        }

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand<PersonDetail> SelectNumberCommand { get; }

        public ContactPickerViewModel(IContactsService contactsService, IRegionManager regionManager)
        {
            _contactsService = contactsService;
            _regionManager = regionManager;

            CancelCommand = new DelegateCommand(NavigateBack);
            SelectNumberCommand = new DelegateCommand<PersonDetail>(OnNumberSelected);
        }

        public void OnContactTapped(PersonModel contact)
        {
            if (contact == null) return;

            // Contacts with no phone-number details are ignored by the tap.
            var phoneNumbers = contact.ContactDetails?
                .Where(d => d.DetailType == PersonDetailType.PhoneNumber)
                .ToList();

            if (phoneNumbers == null || phoneNumbers.Count == 0)
                return;

            if (phoneNumbers.Count == 1)
            {
                NavigateToAddFavorite(contact.FullName ?? string.Empty, phoneNumbers[0].Detail);
                return;
            }

            // Every contact is collapsed first and then this one is toggled, so tapping another
            // contact moves the expansion to it and tapping the same one again collapses it.
            bool wasExpanded = contact.IsSelected;
            if (_allContacts != null)
            {
                foreach (var c in _allContacts)
                    c.IsSelected = false;
            }
            contact.IsSelected = !wasExpanded;
        }

        private void OnNumberSelected(PersonDetail detail)
        {
            if (detail == null) return;

            // The name is found by looking for the contact whose details include this detail; if
            // none does, an empty name is passed on.
            var contact = _allContacts?.FirstOrDefault(c => c.ContactDetails?.Contains(detail) == true);
            string name = contact?.FullName ?? string.Empty;
            NavigateToAddFavorite(name, detail.Detail);
        }

        private void NavigateToAddFavorite(string name, string number)
        {
            var parameters = new NavigationParameters
            {
                { "PickedName", name },
                { "PickedNumber", number }
            };
            _regionManager.RequestNavigate("MasterDetailView", "AddFavoriteView", parameters);
        }

        private void NavigateBack()
        {
            // The desktop's favourites list is FavoritesScreenTablet.
            _regionManager.RequestNavigate("MasterDetailView",
                OperatingSystem.IsAndroid() || OperatingSystem.IsIOS() ? "FavoritesScreen" : "FavoritesScreenTablet");
        }

        private void ApplyFilter()
        {
            if (_allContacts == null)
                return;

            // A blank or whitespace filter keeps every contact; otherwise a contact matches
            // case-insensitively on its name or on any detail text. Results are sorted by name,
            // with null names treated as empty so they come first.
            var filtered = (string.IsNullOrWhiteSpace(Filter)
                    ? _allContacts.AsEnumerable()
                    : _allContacts.Where(c =>
                        (c.FullName ?? "").Contains(Filter, StringComparison.OrdinalIgnoreCase) ||
                        (c.ContactDetails?.Any(d => d.Detail.Contains(Filter, StringComparison.OrdinalIgnoreCase)) ?? false)))
                .OrderBy(c => c.FullName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // A new collection replaces the old one and raises a property change, instead of
            // editing the old one in place.
            FilteredContacts = new ObservableCollection<PersonModel>(filtered);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            _allContacts = _contactsService.Contacts;

            if (_allContacts != null)
            {
                foreach (var c in _allContacts)
                    c.IsSelected = false;
            }
            // The setter calls ApplyFilter only when the value changes, so the explicit call still
            // rebuilds the list for the newly loaded contacts when the filter was already empty.
            Filter = string.Empty;
            ApplyFilter();
        }
    }
}
