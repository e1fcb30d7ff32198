/*
 * Contract for keeping the phone book current: a timer, local refresh, immediate sync, and remote
 * contact import or request.
 */
namespace welvorix.services.interfaces;

using System.Collections.Generic;

public interface IPhoneBookService
{
    void StartPhoneBookTimer();
    void StopPhoneBookTimer();
    void RefreshPhoneBook();
    void ImportRemoteContacts(IList<object> contacts);
    void RequestRemotePhoneBook(string code, string password, string sipusername, string sippassword, string sipdomain);
    void SyncPhoneBookNow();
}
