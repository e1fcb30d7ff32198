// The stand-in provisioning backend as a console program: serves the cloud functions, token
// provisioning, desktop pairing and the operator's graphics files on https://127.0.0.1:{port}/
// from a data file of accounts.
//   ProvisioningServer [--port 8443] [--data accounts.json] [--cert path.pfx] [--trust]
// or the environment: PROVISIONING_PORT, PROVISIONING_DATA, PROVISIONING_CERT, PROVISIONING_TRUST=1.
namespace ProvisioningServer;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        string Option(string name, string variable, string fallback)
        {
            var at = Array.IndexOf(args, name);
            return at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable(variable) ?? fallback;
        }

        var port = int.Parse(Option("--port", "PROVISIONING_PORT", "8443"));
        var data = Option("--data", "PROVISIONING_DATA", Path.Combine(AppContext.BaseDirectory, "accounts.json"));
        var certPath = Option("--cert", "PROVISIONING_CERT", Certificate.DefaultPath);
        var trust = args.Contains("--trust") || Environment.GetEnvironmentVariable("PROVISIONING_TRUST") == "1";

        var certificate = Certificate.LoadOrCreate(certPath);
        if (trust)
            Certificate.Trust(certificate);

        await using var host = await ProvisioningHost.StartAsync(port, data, certificate);
        Console.WriteLine($"Provisioning server on https://127.0.0.1:{host.Port}/ (certificate {certPath}{(trust ? ", trusted" : "")})");
        Console.WriteLine($"  Parse server URL : {host.ParseServerUri}  (application id {host.Accounts.ApplicationId})");
        Console.WriteLine($"  Token host       : {host.TokenHost}");
        Console.WriteLine($"  Pairing URL      : {host.PairingUrl}");
        foreach (var account in host.Accounts.Accounts)
            Console.WriteLine($"  account {account.Username}:{account.AccountName}  setup link {host.SetupLink(account.SetupToken)}");
        Console.WriteLine("Ctrl+C stops it.");
        await host.WaitForShutdownAsync();
        return 0;
    }
}
