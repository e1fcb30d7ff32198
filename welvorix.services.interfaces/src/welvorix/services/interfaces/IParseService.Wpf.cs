/*
 * Contract for Parse SDK calls: asynchronous remote phone book, auto-provisioning, session cloud
 * user and whitelabel lookups, most of which take string-keyed parameter dictionaries, plus
 * Initialise.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

namespace WelvoRix.Services.Interfaces
{
    public interface IParseService
    {
        Task<object> ParseRemotePhoneBook(IDictionary<string, object> param);

        Task<ParseObject> ParseAutoProvisioning(IDictionary<string, object> param);

        Task<ParseObject> AddSessionCloudUser(IDictionary<string, object> param);

        Task<ParseObject> GetWhitelabelObject(string accountName);

        void Initialise();
    }
}
