// Part of the stand-in provisioning backend: the accounts of the data file (accounts.json), their
// credentials, and the setup tokens that provision them.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ProvisioningServer;

public sealed class Account
{
    public string AccountName { get; init; }
    public string Username { get; init; }
    public string Password { get; init; }
    /// <summary>The config object autoProvisioning and getWhitelabelWinApp answer with.</summary>
    public JsonObject Config { get; init; }
    /// <summary>The provisioning payload a setup token fetches (providerId, sipaccounts, xmppaccounts).</summary>
    public JsonObject TokenPayload { get; init; }
    public JsonArray PhoneBook { get; init; }
    /// <summary>A setup token of the data file that never expires, for a ready-made setup link.</summary>
    public string SetupToken { get; init; }
    public string CloudId => (string)Config?["objectId"];
}

public sealed class AccountStore
{
    readonly List<Account> _accounts = new();
    readonly ConcurrentDictionary<string, (Account Account, DateTime? ExpiresUtc)> _tokens = new();
    readonly ConcurrentDictionary<string, List<string>> _sessionUsers = new();

    public AccountStore(string dataFile)
    {
        var root = JsonNode.Parse(File.ReadAllText(dataFile))!.AsObject();
        ApplicationId = (string)root["applicationId"];
        foreach (var node in root["accounts"]!.AsArray())
        {
            var account = new Account
            {
                AccountName = (string)node!["accountName"],
                Username = (string)node["username"],
                Password = (string)node["password"],
                Config = node["config"]?.AsObject(),
                TokenPayload = node["token"]?.AsObject(),
                PhoneBook = node["phonebook"]?.AsArray() ?? new JsonArray(),
                SetupToken = (string)node["setupToken"]
            };
            _accounts.Add(account);
            if (!string.IsNullOrEmpty(account.SetupToken))
                _tokens[account.SetupToken] = (account, null);
        }
    }

    public string ApplicationId { get; }

    public IReadOnlyList<Account> Accounts => _accounts;

    public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(24);

    /// <summary>
    /// The account these credentials sign in to, or null. An empty account name matches on the
    /// username alone; a bare provider id as the username (how the client signs in with a provider
    /// id) matches that provider's account. The password is compared in fixed time.
    /// </summary>
    public Account SignIn(string accountName, string username, string password)
    {
        var account = _accounts.FirstOrDefault(a =>
            (string.IsNullOrEmpty(accountName) || string.Equals(a.AccountName, accountName, StringComparison.OrdinalIgnoreCase))
            && (a.Username == username || string.Equals(a.AccountName, username, StringComparison.OrdinalIgnoreCase)));
        if (account == null || password == null)
            return null;
        return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(account.Password), Encoding.UTF8.GetBytes(password))
            ? account : null;
    }

    /// <summary>The account whose setup link carries this SIP account (username, password and domain).</summary>
    public Account FindBySipAccount(string username, string password, string domain) =>
        username == null ? null : _accounts.FirstOrDefault(a => a.TokenPayload?["sipaccounts"] is JsonArray sips
            && sips.Any(s => (string)s?["SipUsername"] == username && (string)s?["SipPassword"] == password
                && string.Equals((string)s?["Domain"], domain, StringComparison.OrdinalIgnoreCase)));

    public Account FindByAccountName(string accountName) =>
        _accounts.FirstOrDefault(a => string.Equals(a.AccountName, accountName, StringComparison.OrdinalIgnoreCase));

    public Account FindByCloudId(string cloudId) =>
        cloudId == null ? null : _accounts.FirstOrDefault(a => a.CloudId == cloudId);

    public string IssueToken(Account account)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        _tokens[token] = (account, DateTime.UtcNow + TokenLifetime);
        return token;
    }

    /// <summary>Found: the token's account; expired: the account and expired = true; unknown: null.</summary>
    public Account CheckToken(string token, out bool expired)
    {
        expired = false;
        if (token == null || !_tokens.TryGetValue(token, out var entry))
            return null;
        expired = entry.ExpiresUtc is DateTime expires && expires <= DateTime.UtcNow;
        return entry.Account;
    }

    /// <summary>Records a user of the account (addSessionClouduser) and returns how many it has.</summary>
    public int AddSessionUser(Account account, string username)
    {
        var users = _sessionUsers.GetOrAdd(account.CloudId, _ => new List<string>());
        lock (users)
        {
            if (!users.Contains(username))
                users.Add(username);
            return users.Count;
        }
    }
}
