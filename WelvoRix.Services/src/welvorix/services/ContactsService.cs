/*
 * Presents IDbContextService as the contacts store. Groups and Contacts load from the database on
 * first read and are then cached, while update and remove calls pass straight through. SaveChanges
 * blocks the caller until the asynchronous save finishes.
 */
using System.Collections.ObjectModel;
using WelvoRix.Services.Interfaces;
using WelvoRix.Core;

namespace WelvoRix.Services
{
    public class ContactsService : IContactsService
    {
        private ObservableCollection<WelvoRix.Core.Group> _groups;
        private ObservableCollection<WelvoRix.Core.PersonModel> _contacts;
        private IDbContextService _database;

        public ObservableCollection<WelvoRix.Core.Group> Groups
        {
            get
            {
                // Assigning null through the setter makes the next read load from the database
                // again. Assigning a collection replaces the cached one.
                if (_groups == null && _database != null)
                {
                    _groups = _database.GetGroups();
                }

                return _groups;
            }
            set { _groups = value; }
        }

        public ObservableCollection<WelvoRix.Core.PersonModel> Contacts
        {
            get
            {
                if (_contacts == null && _database != null)
                {
                    _contacts = _database.GetContacts();
                }

                return _contacts;
            }
            set { _contacts = value; }
        }

        public void UpdateContact(PersonModel pm)
        {
            // These pass-through methods call _database with no null check, so a service built
            // with a null database throws NullReferenceException here.
            _database.UpdateContact(pm);
        }

        public void RemoveContact(PersonModel p) 
        {
            _database.RemoveContact(p);
        }

        public void UpdateGroup(Group gr)
        {
            _database.UpdateGroup(gr);
        }

        public void RemoveGroup(Group gr)
        {
            _database.RemoveGroup(gr);
        }

        public void SaveChanges() 
        {
            // GetAwaiter().GetResult() rethrows the save's original exception instead of wrapping
            // it in an AggregateException.
            _database.SaveChanges().GetAwaiter().GetResult();
        }
        
        public ContactsService(IDbContextService database) 
        {
            _database = database;
        }

        public void RemovePersonDetail(PersonDetail detail)
        {
            _database.RemovePersonDetail(detail);
        }
    }
}
