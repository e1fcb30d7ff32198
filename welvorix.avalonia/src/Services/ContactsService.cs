/*
 * Caches groups and contacts read from the database service: each collection loads on first get
 * and is then reused, and its setter discards assignments. Updates and removals are forwarded to
 * the database without touching the cached collections. Only RemoveGroups and ClearGroupsCache
 * drop the group cache so the next read reloads it. Group and detail removals print the stack
 * trace of any exception instead of throwing.
 */
using System;
using System.Collections.ObjectModel;
using Avalonia.Threading;
using Parse;
using welvorix.core;
using welvorix.services.interfaces;


namespace welvorix.avalonia.Services
{
    public class ContactsService : IContactsService
    {
        private ObservableCollection<Group> _groups;
        private ObservableCollection<PersonModel> _contacts;
        private IDbContextService _database = null;
        public ObservableCollection<Group> Groups
        {
            get
            {
                // With no database, this returns null on every read and never caches.
                if (_groups == null && _database != null)
                {
                    _groups = _database.GetGroups();
                }

                return _groups;
            } 
            // Assignments are ignored, so the cached collection can be replaced only by reloading.
            set
            {
            }
        }

        public ObservableCollection<PersonModel> Contacts
        {
            get
            {
                if (_contacts == null && _database != null)
                {
                    _contacts = _database.GetContacts();
                }
                return _contacts;
            }
            set
            {
            }
        }
 
        /// <summary>
        /// The cached _contacts is not reset here, so a collection already read is not reloaded.
        /// </summary>
        public void UpdateContact(PersonModel pm)
        {
           _database.UpdateContact(pm);
        }

        public void RemoveContact(PersonModel p)
        {
           _database.RemoveContact(p);
        }
        public void RemoveContacts()
        {
            _database.RemoveContacts();
        }
        


        public void UpdateGroup(Group gr)
        {
            _database.UpdateGroup(gr);
        }

        public void RemoveGroup(Group gr)
        {
            try
            {
                _database.RemoveGroup(gr);   
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        public void RemoveGroups()
        {
            try
            {
                _database.RemoveGroups();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }

            // Cleared even if the removal threw, so the next Groups read goes back to the
            // database.
            _groups = null;
        }

        public void ClearGroupsCache()
        {
            // Force re-read from database next time Groups property is accessed
            _groups = null;
        }

        public void RemovePersonDetail(PersonDetail detail)
        {
            try
            {
                _database.RemovePersonDetail(detail);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        public ContactsService(IDbContextService database)
        {
            _database = database;
           
           
        }
       
    }
}
