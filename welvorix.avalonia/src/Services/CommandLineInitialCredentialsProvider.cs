/*
 * Reads the second command-line argument as a URI and sets properties by its scheme. For scloc, it
 * takes either a provisioning token and host, or a JSON array of SIP accounts, adding providerId
 * when the configuration reports "SessionCloud". For scsc it takes a username and password, and
 * for tel and callto a dialled number. With no argument or another scheme, every property stays
 * null. Any exception is swallowed, keeping whatever was set before it.
 */
using System;
using System.Collections.Specialized;
using Newtonsoft.Json;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia.Services;

public class CommandLineInitialCredentialsProvider : IInitialCredentialsProvider
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string ProviderId { get; set; }
    public ProvisioningInfo[] SipAccounts { get; set; }
    public string Scheme { get; set; }
    public string DialledNumber { get; set; }
    
    public string ProvisioningToken { get; set; }
    public string ProvisioningHost { get; set; }

    public CommandLineInitialCredentialsProvider(
        ICommandLineArgumentsProvider commandLineArgumentsProvider, IAppConfiguration configuration)
    {

        try
        {
            if (commandLineArgumentsProvider.Arguments.Count > 1)
            {
                // Index 0 is skipped. UriBuilder assumes http for a string without a scheme, so a
                // bare argument matches none of the branches.
                var uri = new UriBuilder(commandLineArgumentsProvider.Arguments[1]);


                if (uri.Scheme == "scloc")
                {
                    Scheme = "scloc"; // Normal provisioning, not Lite sharded
                    NameValueCollection parameters = System.Web.HttpUtility.ParseQueryString(uri.Query);
                    // A token takes precedence. When it is present, providerId and sipaccounts are
                    // ignored.
                    if (parameters["token"] != null)
                    {
                        ProvisioningToken = parameters["token"];
                        ProvisioningHost = parameters["host"];
                    }
                    else if(configuration.SessionCloudType()== "SessionCloud")
                    {
                        ProviderId = parameters["providerId"];
                        var skipAccounts = parameters["sipaccounts"];
                        // ParseQueryString URL-decodes the value before it is deserialized.
                        // Malformed JSON throws and lands in the outer catch, leaving SipAccounts
                        // null.
                        SipAccounts = skipAccounts != null
                            ? JsonConvert.DeserializeObject<ProvisioningInfo[]>(skipAccounts)
                            : null;
                    }
                    else 
                    {
                        var skipAccounts = parameters["sipaccounts"];
                        SipAccounts = skipAccounts != null
                            ? JsonConvert.DeserializeObject<ProvisioningInfo[]>(skipAccounts)
                            : null;
                    }
                }

                else if (uri.Scheme == "scsc")
                {
                    Scheme = "scsc";  // Provisioning Sharded(Lite)
                    NameValueCollection parameters = System.Web.HttpUtility.ParseQueryString(uri.Query);

                    UserName = parameters["username"];
                    Password = parameters["password"];
                }
                else if (uri.Scheme == "tel")
                {
                    Scheme = "tel";
                    try
                    {
                        // A URI written with "//" carries the number in Host. Otherwise Host is
                        // empty and the number is taken from Path.
                        DialledNumber = uri.Host;
                        if(DialledNumber == null || DialledNumber == "") DialledNumber = uri.Path;
                    }
                    catch (Exception e)
                    {
                        // On failure the number becomes an empty string rather than staying null.
                        DialledNumber = "";
                    }
                }
                else if (uri.Scheme == "callto")
                {
                    Scheme = "callto";
                    try
                    {
                        DialledNumber = uri.Host;
                        if(DialledNumber == null || DialledNumber == "") DialledNumber = uri.Path;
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
}
