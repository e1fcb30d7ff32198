// Stands in for the Parse SDK's ParseClient: calls the backend's cloud functions over its REST
// interface (POST {server}/functions/{name}, reply {"result": ...} or {"code": n, "error": "..."}).
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Parse.Abstractions.Infrastructure;
using Parse.Infrastructure;

namespace Parse;

public class ParseClient
{
    static readonly HttpClient Http = new();

    /// <summary>
    /// serviceHub is ignored and only the first mutator is kept, and only its
    /// HostManifestData.Version is read later; the Parse SDK's ParseClient applies every mutator it
    /// is given.
    /// </summary>
    public ParseClient(IServerConnectionData configuration, LateInitializedMutableServiceHub serviceHub = null, params MetadataMutator[] mutators)
    {
        ServerConnectionData = configuration;
        Metadata = mutators?.FirstOrDefault();
    }

    /// <summary>The client that Publicize made the default one.</summary>
    public static ParseClient Instance { get; private set; }

    public IServerConnectionData ServerConnectionData { get; }

    public MetadataMutator Metadata { get; }

    public void Publicize() => Instance = this;

    public async Task<T> CallCloudCodeFunctionAsync<T>(string name, IDictionary<string, object> parameters, CancellationToken cancellationToken = default)
    {
        var server = ServerConnectionData.ServerURI.EndsWith('/') ? ServerConnectionData.ServerURI : ServerConnectionData.ServerURI + "/";
        using var request = new HttpRequestMessage(HttpMethod.Post, server + "functions/" + Uri.EscapeDataString(name))
        {
            Content = new StringContent(JsonSerializer.Serialize(parameters ?? new Dictionary<string, object>()), Encoding.UTF8, "application/json")
        };
        request.Headers.Add("X-Parse-Application-Id", ServerConnectionData.ApplicationID);
        if (!string.IsNullOrEmpty(ServerConnectionData.Key))
            request.Headers.Add("X-Parse-Client-Key", ServerConnectionData.Key);
        if (!string.IsNullOrEmpty(ServerConnectionData.MasterKey))
            request.Headers.Add("X-Parse-Master-Key", ServerConnectionData.MasterKey);
        foreach (var header in ServerConnectionData.Headers ?? new Dictionary<string, string>())
            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        if (Metadata?.HostManifestData?.Version is string version)
            request.Headers.TryAddWithoutValidation("X-Parse-Client-Version", "net" + version);

        using var response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false);
        var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

        JsonElement root;
        try
        {
            root = JsonDocument.Parse(body).RootElement;
        }
        catch (JsonException)
        {
            throw new ParseFailureException(100, $"Invalid response from server ({(int)response.StatusCode}).");
        }

        if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("error", out var error))
        {
            var code = root.TryGetProperty("code", out var c) && c.TryGetInt32(out var n) ? n : 1;
            throw new ParseFailureException(code, error.ValueKind == JsonValueKind.String ? error.GetString() : error.GetRawText());
        }
        if (!response.IsSuccessStatusCode)
            throw new ParseFailureException(100, $"Server answered {(int)response.StatusCode}.");

        var result = root.ValueKind == JsonValueKind.Object && root.TryGetProperty("result", out var r) ? Decode(r) : null;
        return result switch
        {
            null => default,
            T value => value,
            Dictionary<string, object> fields when typeof(T) == typeof(ParseObject) => (T)(object)ToParseObject(null, fields),
            _ => (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture)
        };
    }

    /// <summary>
    /// JSON to the shapes the callers read: objects as Dictionary, arrays as List, integers as long,
    /// and Parse's typed values ("__type": Object, Pointer, File, Date) as ParseObject, ParseFile, DateTime.
    /// </summary>
    static object Decode(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var fields = new Dictionary<string, object>();
                foreach (var property in element.EnumerateObject())
                    fields[property.Name] = Decode(property.Value);
                // Only Object, Pointer, File and Date are converted; Parse's other typed values,
                // such as Bytes, GeoPoint and Relation, stay plain dictionaries here, unlike the
                // SDK, which decodes them.
                switch (fields.GetValueOrDefault("__type") as string)
                {
                    case "Object":
                    case "Pointer":
                        return ToParseObject(fields.GetValueOrDefault("className") as string, fields);
                    case "File":
                        return new ParseFile(fields.GetValueOrDefault("name") as string, new Uri((string)fields["url"]));
                    case "Date":
                        return DateTime.Parse((string)fields["iso"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                }
                return fields;
            case JsonValueKind.Array:
                return element.EnumerateArray().Select(Decode).ToList();
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.TryGetInt64(out var integer) ? integer : element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    static ParseObject ToParseObject(string className, Dictionary<string, object> fields)
    {
        var obj = new ParseObject(className) { ObjectId = fields.GetValueOrDefault("objectId") as string };
        foreach (var field in fields)
        {
            if (field.Key is not ("__type" or "className" or "objectId"))
                obj[field.Key] = field.Value;
        }
        return obj;
    }
}
