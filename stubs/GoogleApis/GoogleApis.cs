// Stands in for the Google API client libraries that the Google contact import calls (OAuth sign-in,
// the People service): Google cannot be reached from here, so sign-in fails with an
// HttpRequestException, which the import reports as a network error.
using Google.Apis.Auth.OAuth2;
using Google.Apis.PeopleService.v1.Data;

namespace Google
{
    public class GoogleApiException : Exception
    {
        public GoogleApiException(string serviceName, string message) : base(message) { }
    }
}

namespace Google.Apis.Auth.OAuth2.Responses
{
    public class TokenResponseException : Exception
    {
        public TokenResponseException(string message) : base(message) { }
    }
}

namespace Google.Apis.Auth.OAuth2
{
    public class ClientSecrets
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class UserCredential
    {
        public Task<bool> RevokeTokenAsync(CancellationToken taskCancellationToken) => Task.FromResult(true);
    }

    public static class GoogleWebAuthorizationBroker
    {
        public static Task<UserCredential> AuthorizeAsync(ClientSecrets clientSecrets, IEnumerable<string> scopes, string user,
            CancellationToken taskCancellationToken)
        {
            return Task.FromException<UserCredential>(new HttpRequestException("Google sign-in cannot be reached from this machine."));
        }
    }
}

namespace Google.Apis.Services
{
    public abstract class BaseClientService
    {
        protected BaseClientService(Initializer initializer) { }

        public class Initializer
        {
            public string ApplicationName { get; set; }
            public object HttpClientInitializer { get; set; }
        }
    }
}

namespace Google.Apis.PeopleService.v1
{
    public class PeopleServiceService : Google.Apis.Services.BaseClientService
    {
        public PeopleServiceService(Initializer initializer) : base(initializer) { }

        public PeopleResource People { get; } = new PeopleResource();
    }

    public class PeopleResource
    {
        public ConnectionsResource Connections { get; } = new ConnectionsResource();

        public class ConnectionsResource
        {
            public ListRequest List(string resourceName) => new ListRequest();

            public class ListRequest
            {
                public string PersonFields { get; set; }

                public ListConnectionsResponse Execute() => new ListConnectionsResponse { Connections = new List<Person>() };
            }
        }
    }
}

namespace Google.Apis.PeopleService.v1.Data
{
    public class ListConnectionsResponse
    {
        public IList<Person> Connections { get; set; }
    }

    public class Person
    {
        public IList<Name> Names { get; set; }
        public IList<PhoneNumber> PhoneNumbers { get; set; }
        public IList<Address> Addresses { get; set; }
        public IList<EmailAddress> EmailAddresses { get; set; }
    }

    public class Name
    {
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
    }

    public class PhoneNumber
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class Address
    {
        public string ExtendedAddress { get; set; }
        public string City { get; set; }
        public string StreetAddress { get; set; }
        public string PostalCode { get; set; }
        public string Region { get; set; }
    }

    public class EmailAddress
    {
        public string Value { get; set; }
    }
}
