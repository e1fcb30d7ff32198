/*
 * Reads the second command-line argument as a URI and fills the credential properties according to
 * its scheme. An scloc link carries a JSON array of ProvisioningInfo in its sipaccounts query
 * value. An scsc link carries a username and password, and a tel link carries a number to dial.
 * Properties the matching branch does not set stay null. Any parse error is swallowed, keeping
 * whatever was assigned before it.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using WelvoRix.Services.Interfaces;
using WelvoRix.Core;
using Newtonsoft.Json;

namespace WelvoRix.Services
{
    public class CommandLineInitialCredentialsProvider: IInitialCredentialsProvider
    {
        public CommandLineInitialCredentialsProvider(ICommandLineArgumentsProvider commandLineArgumentsProvider, IAppConfiguration configuration)
        {
            try
            {
                String args;
                // Only Arguments[1] is read. With one argument or none, every property stays null.
                if (commandLineArgumentsProvider.Arguments.Count > 1)
                {
                    UriBuilder uriBuilder = new UriBuilder(commandLineArgumentsProvider.Arguments[1]);

                    if (uriBuilder.Scheme == "scloc")
                    {
                        this.Scheme = "scloc";

                        NameValueCollection queryString = HttpUtility.ParseQueryString(uriBuilder.Query);

                        // Both branches deserialize sipaccounts. Only the SessionCloud type also
                        // reads providerId.
                        if (configuration.SessionCloudType() == "SessionCloud")
                        {
                            ProviderId = queryString.Get("providerId");
                            args = queryString.Get("sipaccounts");
                            // When the sipaccounts value is missing, DeserializeObject receives
                            // null and throws. The outer catch then leaves Scheme as "scloc" with
                            // SipAccounts null.
                            SipAccounts = JsonConvert.DeserializeObject<ProvisioningInfo[]>(args);
                        }
                        else
                        {
                            args = queryString.Get("sipaccounts");
                            SipAccounts = JsonConvert.DeserializeObject<ProvisioningInfo[]>(args);
                        }
                    }
                    else if (uriBuilder.Scheme == "scsc")
                    {
                        this.Scheme = "scsc"; 

                        NameValueCollection queryString = HttpUtility.ParseQueryString(uriBuilder.Query);

                         UserName = queryString.Get("username");
                        Password = queryString.Get("password");
                    }
                    else if (uriBuilder.Scheme == "tel")
                    {
                        this.Scheme = "tel";

                        try
                        {
                            // A tel URI written without "//" leaves Host empty, so the number is
                            // taken from Path instead.
                            DialledNumber = uriBuilder.Host;
                            if (DialledNumber == null || DialledNumber == "")
                                DialledNumber = uriBuilder.Path;
                        }
                        catch (Exception e)
                        {
                            DialledNumber = "";
                        }
                    }
                }
            }

            catch (Exception e)
            {
            }
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string ProviderId { get; set; }
        public ProvisioningInfo[] SipAccounts { get; set; }
        public string Scheme { get; set; }
        public string DialledNumber { get; set; }
    }
}
