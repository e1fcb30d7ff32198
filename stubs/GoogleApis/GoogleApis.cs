// Stands in for Google.Apis.PeopleService.v1, the Google People API client, which the registry does not serve:
// only the service, the connections list request and the data types the Google contact import calls. They are
// built on the served Google.Apis, Google.Apis.Core and Google.Apis.Auth (sign-in, HTTP, JSON), so a list
// request is sent to the People API as the generated client sends it (GET v1/{resourceName}/connections).
using Google.Apis.Discovery;
using Google.Apis.PeopleService.v1.Data;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.PeopleService.v1
{
    public class PeopleServiceService : BaseClientService
    {
        public PeopleServiceService(Initializer initializer) : base(initializer)
        {
            People = new PeopleResource(this);
        }

        public override string Name => "people";

        public override string BaseUri => BaseUriOverride ?? "https://people.googleapis.com/";

        public override string BasePath => "";

        public override IList<string> Features => new string[0];

        public virtual PeopleResource People { get; }
    }

    public class PeopleResource
    {
        public PeopleResource(IClientService service)
        {
            Connections = new ConnectionsResource(service);
        }

        public virtual ConnectionsResource Connections { get; }

        public class ConnectionsResource
        {
            private readonly IClientService _service;

            public ConnectionsResource(IClientService service)
            {
                _service = service;
            }

            public virtual ListRequest List(string resourceName) => new ListRequest(_service, resourceName);

            public class ListRequest : ClientServiceRequest<ListConnectionsResponse>
            {
                public ListRequest(IClientService service, string resourceName) : base(service)
                {
                    ResourceName = resourceName;
                    InitParameters();
                }

                [RequestParameter("resourceName", RequestParameterType.Path)]
                public virtual string ResourceName { get; private set; }

                [RequestParameter("personFields", RequestParameterType.Query)]
                public virtual string PersonFields { get; set; }

                [RequestParameter("pageToken", RequestParameterType.Query)]
                public virtual string PageToken { get; set; }

                public override string MethodName => "list";

                public override string HttpMethod => "GET";

                public override string RestPath => "v1/{+resourceName}/connections";

                protected override void InitParameters()
                {
                    base.InitParameters();
                    RequestParameters.Add("resourceName", new Parameter { Name = "resourceName", IsRequired = true, ParameterType = "path" });
                    RequestParameters.Add("personFields", new Parameter { Name = "personFields", IsRequired = false, ParameterType = "query" });
                    // Only these three parameters are declared here, while the generated People
                    // API ListRequest also declares others, such as pageSize, sortOrder and
                    // syncToken.
                    RequestParameters.Add("pageToken", new Parameter { Name = "pageToken", IsRequired = false, ParameterType = "query" });
                }
            }
        }
    }
}

namespace Google.Apis.PeopleService.v1.Data
{
    public class ListConnectionsResponse
    {
        public IList<Person> Connections { get; set; }
        public string NextPageToken { get; set; }
    }

    /// <summary>
    /// Only four of a person's fields are mapped in this stub, while the generated Person has many
    /// more, so any other fields in a response are not kept.
    /// </summary>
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
