/*
 * Contract for a phone book timer, importing remote contacts, and requesting the remote phone book
 * with a code, password and SIP credentials.
 */
using System.Collections.Generic;

namespace WelvoRix.Services.Interfaces
{
    public interface IPhoneBookService
    {
        void StartPhoneBookTimer();

        void StopPhoneBookTimer();

        void ImportRemoteContacts(IList<object> contacts);

        void RequestRemotePhoneBook(string code, string password, string sipusername, string sippassword);
    }
}
