// Part of the stand-in provisioning backend: the self-signed TLS certificate for 127.0.0.1 and
// localhost, kept on disk so it is made (and trusted) once per machine. Its subject is not
// CN=localhost and is its own: another certificate of the same name (a system one, or one made
// under another home folder) would shadow it when the chain is checked.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ProvisioningServer;

public static class Certificate
{
    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
        "provisioning-server", "localhost.pfx");

    /// <summary>Loads the certificate at path, or makes one there (with its public part beside it as .crt).</summary>
    public static X509Certificate2 LoadOrCreate(string path)
    {
        if (File.Exists(path))
        {
            var existing = X509CertificateLoader.LoadPkcs12FromFile(path, null, X509KeyStorageFlags.Exportable);
            if (existing.NotAfter > DateTime.Now.AddDays(1))
                return existing;
        }

        using var key = RSA.Create(2048);
        var request = new CertificateRequest($"CN=Local provisioning server {Guid.NewGuid():N}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(System.Net.IPAddress.Loopback);
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(2));

        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllBytes(path, created.Export(X509ContentType.Pfx));
        File.WriteAllText(Path.ChangeExtension(path, ".crt"), created.ExportCertificatePem());
        return X509CertificateLoader.LoadPkcs12FromFile(path, null, X509KeyStorageFlags.Exportable);
    }

    /// <summary>
    /// Adds the certificate to the current user's trusted roots, which .NET programs of this user
    /// (the softphone, the tests) use when they check a server certificate.
    /// </summary>
    public static void Trust(X509Certificate2 certificate)
    {
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        if (store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count == 0)
            store.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
    }
}
