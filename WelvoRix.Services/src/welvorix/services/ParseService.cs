/*
 * Calls named cloud functions on a Parse server and returns their tasks unawaited, so failures
 * surface where the caller awaits. Initialise must run first because it creates the client every
 * call uses. Until it runs, each method throws on the null client.
 */
using System.Collections.Generic;
using Parse;
using Parse.Infrastructure;
using System.Threading.Tasks;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Services
{
   public class ParseService : IParseService
   {

      private ParseClient _client;

      public ParseService()
      {


      }
      public void Initialise()
      {
         // The server address comes from the WELVORIX_PARSE_SERVER_URL environment variable when
         // that is set, and from the fixed default otherwise.
         _client = new ParseClient(new ServerConnectionData
         {

            ApplicationID = "YOUR_PARSE_APPLICATION_ID",
            ServerURI = Environment.GetEnvironmentVariable("WELVORIX_PARSE_SERVER_URL") ?? "https://parse-server.example/parse/",
            Key = "",
            MasterKey = "",
            Headers = new Dictionary<string, string>()


         });

      }

      public Task<ParseObject> ParseAutoProvisioning(IDictionary<string, object> param)
      {
         return _client.CallCloudCodeFunctionAsync<ParseObject>("autoProvisioning", param);
      }

      public Task<ParseObject> AddSessionCloudUser(IDictionary<string, object> param)
      {
         return _client.CallCloudCodeFunctionAsync<ParseObject>("addSessionClouduser", param);
      }

      public Task<ParseObject> GetWhitelabelObject(string accountName)
      {
         IDictionary<string, object> param = new Dictionary<string, object>();
         // The getWhitelabelWinApp function receives its single argument under the key
         // accountName.
         param.Add( "accountName", accountName );
         return _client.CallCloudCodeFunctionAsync<ParseObject>( "getWhitelabelWinApp", param );
      }

      public Task<object> ParseRemotePhoneBook(IDictionary<string, object> param)
      {
         return _client.CallCloudCodeFunctionAsync<object>( "RemotePhoneBook", param );
      }

   }
}
