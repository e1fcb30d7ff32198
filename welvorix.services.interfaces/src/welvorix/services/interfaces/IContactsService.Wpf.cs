/*
 * Contract for the contact and group collections. It offers update and remove calls for contacts,
 * groups and person details, and a separate SaveChanges.
 */
using System.Collections.ObjectModel;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IContactsService
    {
        ObservableCollection<PersonModel> Contacts { get; set; }

        ObservableCollection<Group> Groups { get; set; }

        void UpdateContact(PersonModel pm);

        void RemoveContact(PersonModel p);

        void UpdateGroup(Group gr);

        void RemovePersonDetail(PersonDetail detail);

        void RemoveGroup(Group gr);
        void SaveChanges();
    }
}
