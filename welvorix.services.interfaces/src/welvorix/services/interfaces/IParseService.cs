/*
 * Async calls to the Parse backend for the remote phone book, auto-provisioning, session cloud
 * users and whitelabel objects, mostly taking parameter dictionaries; Initialise sets the service
 * up.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

namespace welvorix.services.interfaces;

public interface IParseService
{
    Task<object>        ParseRemotePhoneBook(IDictionary<string,object> param);
    Task<ParseObject>   ParseAutoProvisioning(IDictionary<string,object> param);
    Task<ParseObject>   AddSessionCloudUser(IDictionary<string,object> param);
    Task<ParseObject>   GetWhitelabelObject(string accountName);
    void                Initialise();
}
