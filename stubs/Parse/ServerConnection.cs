// Stands in for the Parse SDK's client configuration types: where the backend is, and what the
// client tells it about itself.
namespace Parse.Abstractions.Infrastructure
{
    public interface IServerConnectionData
    {
        string ApplicationID { get; }
        string ServerURI { get; }
        string Key { get; }
        string MasterKey { get; }
        IDictionary<string, string> Headers { get; }
    }
}

namespace Parse.Infrastructure
{
    using Parse.Abstractions.Infrastructure;

    public class ServerConnectionData : IServerConnectionData
    {
        public string ApplicationID { get; set; }
        public string ServerURI { get; set; }
        public string Key { get; set; }
        public string MasterKey { get; set; }
        public IDictionary<string, string> Headers { get; set; }
    }

    /// <summary>The service hub the client builds on; this client needs no services from it.</summary>
    public class LateInitializedMutableServiceHub
    {
    }

    public class MetadataMutator
    {
        public EnvironmentData EnvironmentData { get; set; }
        public HostManifestData HostManifestData { get; set; }
    }

    public class EnvironmentData
    {
        public string OSVersion { get; set; }
        public string Platform { get; set; }
        public string TimeZone { get; set; }
    }

    public class HostManifestData
    {
        public string Version { get; set; }
        public string Name { get; set; }
        public string ShortVersion { get; set; }
        public string Identifier { get; set; }
    }
}
