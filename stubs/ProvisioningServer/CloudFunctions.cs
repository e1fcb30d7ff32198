// Part of the stand-in provisioning backend: the cloud functions the client calls by name
// (POST /parse/functions/{name}), answering from the accounts of the data file.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace ProvisioningServer;

public static class CloudFunctions
{
    /// <summary>Parse's error code for a failed cloud function.</summary>
    const int ScriptFailed = 141;
    const int ObjectNotFound = 101;

    /// <param name="filesUrl">Where this server serves the files the configs name (files/ beside the program).</param>
    public static (int Status, JsonObject Body) Call(AccountStore store, string name, JsonObject p, string filesUrl)
    {
        switch (name)
        {
            case "autoProvisioning":
            {
                var account = store.SignIn(Text(p, "accountName"), Text(p, "username"), Text(p, "password"));
                // A setup link signs in with its provider id and no password: the link's token already
                // carried the SIP accounts, so the reply is that provider's configuration.
                if (account == null && string.IsNullOrEmpty(Text(p, "password")))
                    account = store.FindByAccountName(Text(p, "username"));
                return account?.Config == null ? Error(ScriptFailed, "Invalid username or password.") : Result(ConfigReply(account, filesUrl));
            }
            case "getWhitelabelWinApp":
            {
                // Asks by account name alone; an unknown name answers null (no such provider).
                var account = store.FindByAccountName(Text(p, "accountName"));
                return Result(account?.Config == null ? null : ConfigReply(account, filesUrl));
            }
            case "RemotePhoneBook":
            {
                // A client provisioned by a setup link holds no provisioning password: its SIP account signs it in.
                var account = store.SignIn(Text(p, "accountName"), Text(p, "username"), Text(p, "password"))
                    ?? store.FindBySipAccount(Text(p, "sipusername"), Text(p, "sippassword"), Text(p, "sipdomain"));
                return account == null ? Error(ScriptFailed, "Invalid username or password.") : Result(account.PhoneBook.DeepClone());
            }
            case "addSessionClouduser":
            {
                var account = store.FindByCloudId(Text(p, "cloudid"));
                if (account == null)
                    return Error(ObjectNotFound, "Object not found.");
                var username = Text(p, "username");
                if (string.IsNullOrEmpty(username))
                    return Error(ScriptFailed, "username is required.");
                var users = store.AddSessionUser(account, username);
                return Result(new JsonObject
                {
                    ["__type"] = "Object",
                    ["className"] = "SessionCloudUser",
                    ["objectId"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(5)).ToLowerInvariant(),
                    ["username"] = username,
                    ["classtype"] = Text(p, "classtype"),
                    ["cloudid"] = account.CloudId,
                    ["users"] = users
                });
            }
            default:
                return Error(ScriptFailed, $"Invalid function: \"{name}\"");
        }
    }

    /// <summary>
    /// The account's config as a backend object, its graphics' files with their URLs on this server.
    /// The licence always answers no.
    /// </summary>
    static JsonObject ConfigReply(Account account, string filesUrl)
    {
        var reply = account.Config.DeepClone().AsObject();
        foreach (var file in reply.Select(p => p.Value).OfType<JsonObject>().SelectMany(o => o.Select(p => p.Value)).OfType<JsonObject>())
            if ((string)file["__type"] == "File")
                file["url"] = filesUrl + (string)file["name"];
        reply["__type"] = "Object";
        reply["className"] ??= "Config";
        reply["licensed"] = false;
        return reply;
    }

    static string Text(JsonObject p, string key) =>
        p[key] is JsonValue v && v.TryGetValue(out string s) ? s : p[key]?.ToJsonString();

    static (int, JsonObject) Result(JsonNode result) => (200, new JsonObject { ["result"] = result });

    static (int, JsonObject) Error(int code, string message) => (400, new JsonObject { ["code"] = code, ["error"] = message });
}
