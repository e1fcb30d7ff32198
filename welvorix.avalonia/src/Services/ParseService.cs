/*
 * Wraps a Parse SDK client that calls named cloud-code functions on a Parse server. The
 * constructor builds the client immediately. If that fails it only writes to the console, leaving
 * _client null. RemotePhoneBook and AddSessionCloudUser check for null and then return null
 * instead of a task. Initialise can be called again to replace the client.
 */
using Parse;
using Parse.Abstractions.Infrastructure;
using Parse.Infrastructure;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace welvorix.avalonia.Services
{
	public class ParseService : IParseService
	{
		private ParseClient _client;
		public ParseService()
		{
			try
			{
				Initialise();
			}
			catch ( Exception ex )
			{
				System.Console.WriteLine("ParseService eager Initialise failed: " + ex.Message);
			}
		}

		public void Initialise()
		{
			// The server URI comes from the WELVORIX_PARSE_SERVER_URL environment variable when it
			// is set, and from the built-in default otherwise. Host metadata is read from this
			// assembly, with "1.0.0" used when a version is missing.
			_client = new ParseClient(new ServerConnectionData
			{
				ApplicationID = @"YOUR_PARSE_APPLICATION_ID",
				ServerURI = Environment.GetEnvironmentVariable("WELVORIX_PARSE_SERVER_URL") ?? @"https://parse-server.example/parse/",
				Key = @"",
				Headers = new Dictionary<string, string>() 
			},
			new LateInitializedMutableServiceHub{},
			new MetadataMutator
			{
				EnvironmentData = new EnvironmentData
				{
					OSVersion = System.Environment.OSVersion.ToString(),
					Platform = ".NET",
					TimeZone = System.TimeZoneInfo.Local.StandardName
				},
				HostManifestData = new HostManifestData
				{
					Version = GetType().Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "1.0.0",
					Name = GetType().Assembly.GetName().Name,
					ShortVersion = GetType().Assembly.GetName().Version?.ToString() ?? "1.0.0",
					Identifier = AppDomain.CurrentDomain.FriendlyName
				}
			}
			);

			// Publicize registers this client as the SDK's shared instance, so static Parse calls
			// elsewhere use it too.
			_client.Publicize();
		}

		public Task<ParseObject?> ParseAutoProvisioning(IDictionary<string, object?> param)
        {
			// param is passed to the cloud function as its arguments, and the function's reply is
			// converted to ParseObject.
			return _client.CallCloudCodeFunctionAsync<ParseObject?>("autoProvisioning", param);
		}

		public Task<object?> ParseRemotePhoneBook(IDictionary<string, object?> param)
        {
			if (_client is null)
				return null;
			return _client.CallCloudCodeFunctionAsync<object?>("RemotePhoneBook", param);
		}

		public Task<ParseObject?> AddSessionCloudUser(IDictionary<string, object?> param)
		{
			if (_client is not null)
				return _client.CallCloudCodeFunctionAsync<ParseObject?>("addSessionClouduser", param);
			return null;
		}

        public Task<ParseObject?> GetWhitelabelObject(string accountName)
        {
			IDictionary<string, object?> param = new Dictionary<string, object?>();
			param.Add("accountName", accountName);
			// The whitelabel lookup sends a single accountName argument to the getWhitelabelWinApp
			// function.
			return _client.CallCloudCodeFunctionAsync<ParseObject?>("getWhitelabelWinApp", param);
		}

	}
}
