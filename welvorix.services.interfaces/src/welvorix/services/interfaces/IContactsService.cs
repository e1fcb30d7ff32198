/*
 * Holds the observable contact and group collections and updates or removes contacts, groups and
 * person details, including bulk removal and clearing a group cache.
 */
using System.Collections.ObjectModel;
using welvorix.core;

namespace welvorix.services.interfaces;

using System.Collections.ObjectModel;
using welvorix.core;
using Prism.Events;

public interface IContactsService
{
	ObservableCollection<PersonModel>	Contacts {get;set;}
	ObservableCollection<Group>			Groups {get;set;}
	void								UpdateContact(PersonModel pm);
	void								RemoveContact(PersonModel p);
	void								RemoveContacts();
	void								UpdateGroup(Group gr);
	void								RemovePersonDetail(PersonDetail detail);
	void								RemoveGroup(Group gr);
	void								RemoveGroups();
    void                                ClearGroupsCache();
}
