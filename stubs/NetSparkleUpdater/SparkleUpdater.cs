// Stands in for NetSparkleUpdater's SparkleUpdater (the library is not served here): reads the
// appcast feed at the given address, finds the newest item and offers it only when it is newer
// than the installed version and its signature passes the verifier. No installer is run.
using System.Diagnostics;
using System.Net;
using System.Xml.Linq;
using NetSparkleUpdater.Configurations;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater
{
    public delegate void CloseApplication();

    public class SparkleUpdater
    {
        private static readonly XNamespace SparkleNs = "http://www.andymatuschak.org/xml-namespaces/sparkle";
        private readonly string _appcastUrl;
        private readonly ISignatureVerifier _verifier;
        private CancellationTokenSource _loop;

        public SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
        {
            _appcastUrl = appcastUrl;
            _verifier = signatureVerifier;
        }

        public object UIFactory { get; set; }
        public bool RelaunchAfterUpdate { get; set; }
        public bool ShowsUIOnMainThread { get; set; }
        public LogWriter LogWriter { get; set; } = new LogWriter(false);
        public SecurityProtocolType SecurityProtocolType { get; set; }
        public Configuration Configuration { get; set; }
        public TimeSpan CheckFrequency { get; set; } = TimeSpan.FromHours(24);

        /// <summary>Raised when the application must close so an update can be installed.</summary>
        public event CloseApplication CloseApplication;

        /// <summary>Checks in the background, first at once when asked, then every CheckFrequency.</summary>
        public void StartLoop(bool doInitialCheck, bool forceInitialCheck)
        {
            _loop?.Cancel();
            _loop = new CancellationTokenSource();
            var token = _loop.Token;
            _ = Task.Run(async () =>
            {
                if (!doInitialCheck)
                    await Task.Delay(CheckFrequency, token);
                while (!token.IsCancellationRequested)
                {
                    await CheckForUpdatesQuietly();
                    await Task.Delay(CheckFrequency, token);
                }
            }, token);
        }

        public void StopLoop() => _loop?.Cancel();

        public Task<UpdateInfo> CheckForUpdatesAtUserRequest(bool ignoreSkippedVersions = false) => CheckForUpdatesQuietly();

        public async Task<UpdateInfo> CheckForUpdatesQuietly()
        {
            try
            {
                using var client = new HttpClient();
                var feed = XDocument.Parse(await client.GetStringAsync(_appcastUrl));
                var installed = ParseVersion(Configuration?.InstalledVersion);
                var updates = new List<AppCastItem>();
                foreach (var item in feed.Descendants("item"))
                {
                    var enclosure = item.Element("enclosure");
                    var cast = new AppCastItem
                    {
                        Title = (string)item.Element("title"),
                        Version = (string)enclosure?.Attribute(SparkleNs + "version") ?? (string)item.Element(SparkleNs + "version"),
                        DownloadLink = (string)enclosure?.Attribute("url"),
                        DownloadSignature = (string)enclosure?.Attribute(SparkleNs + "edSignature") ?? (string)enclosure?.Attribute(SparkleNs + "signature"),
                    };
                    if (ParseVersion(cast.Version) <= installed)
                        continue;
                    // An item whose signature the verifier does not accept is not offered.
                    if (_verifier != null && !_verifier.VerifySignature(cast.DownloadSignature, cast.DownloadLink ?? ""))
                    {
                        LogWriter.PrintMessage("Update {0} rejected: signature not valid", cast.Version);
                        continue;
                    }
                    updates.Add(cast);
                }
                updates.Sort((a, b) => ParseVersion(b.Version).CompareTo(ParseVersion(a.Version)));
                return new UpdateInfo(updates.Count > 0 ? UpdateStatus.UpdateAvailable : UpdateStatus.UpdateNotAvailable, updates);
            }
            catch (Exception e)
            {
                LogWriter.PrintMessage("Update check failed: {0}", e.Message);
                return new UpdateInfo(UpdateStatus.CouldNotDetermine, new List<AppCastItem>());
            }
        }

        private static Version ParseVersion(string text)
            => Version.TryParse(text, out var v) ? v : new Version(0, 0);
    }

    public class AppCastItem
    {
        public string Title { get; set; }
        public string Version { get; set; }
        public string DownloadLink { get; set; }
        public string DownloadSignature { get; set; }
    }

    public class UpdateInfo
    {
        public UpdateInfo(UpdateStatus status, List<AppCastItem> updates)
        {
            Status = status;
            Updates = updates;
        }

        public UpdateStatus Status { get; }
        public List<AppCastItem> Updates { get; }
    }

    public class LogWriter
    {
        private readonly bool _printToConsole;

        public LogWriter(bool printDiagnosticToConsole)
        {
            _printToConsole = printDiagnosticToConsole;
        }

        public void PrintMessage(string message, params object[] arguments)
        {
            var text = "netsparkle: " + string.Format(message, arguments);
            if (_printToConsole)
                Console.WriteLine(text);
            else
                Debug.WriteLine(text);
        }
    }
}

namespace NetSparkleUpdater.Enums
{
    public enum SecurityMode { Unsafe, UseIfPossible, Strict, OnlyVerifySoftwareDownloads }

    public enum UpdateStatus { UpdateAvailable, UpdateNotAvailable, UserSkipped, CouldNotDetermine }
}

namespace NetSparkleUpdater.Interfaces
{
    public interface ISignatureVerifier
    {
        bool VerifySignature(string signature, string data);
    }

    public interface IAssemblyAccessor
    {
        string AssemblyVersion { get; }
    }
}

namespace NetSparkleUpdater.AssemblyAccessors
{
    /// <summary>Reads the version of the file at the given path.</summary>
    public class AssemblyDiagnosticsAccessor : Interfaces.IAssemblyAccessor
    {
        public AssemblyDiagnosticsAccessor(string assemblyPath)
        {
            try
            {
                AssemblyVersion = FileVersionInfo.GetVersionInfo(assemblyPath).FileVersion;
            }
            catch (Exception)
            {
                AssemblyVersion = null;
            }
        }

        public string AssemblyVersion { get; }
    }
}

namespace NetSparkleUpdater.Configurations
{
    public abstract class Configuration
    {
        protected Configuration(Interfaces.IAssemblyAccessor accessor)
        {
            InstalledVersion = accessor?.AssemblyVersion;
        }

        public string InstalledVersion { get; }
    }

    public class JSONConfiguration : Configuration
    {
        public JSONConfiguration(Interfaces.IAssemblyAccessor accessor) : base(accessor)
        {
        }
    }
}

namespace NetSparkleUpdater.SignatureVerifiers
{
    /// <summary>
    /// Ed25519 signature check. No Ed25519 implementation is at hand here, so no signature can be
    /// proven: under Strict every signature is refused; Unsafe accepts all.
    /// </summary>
    public class Ed25519Checker : Interfaces.ISignatureVerifier
    {
        private readonly Enums.SecurityMode _mode;

        public Ed25519Checker(Enums.SecurityMode mode, string publicKey)
        {
            _mode = mode;
        }

        public bool VerifySignature(string signature, string data)
            => _mode == Enums.SecurityMode.Unsafe;
    }
}

namespace NetSparkleUpdater.UI.Avalonia
{
    /// <summary>Makes the updater's windows; the stand-in shows none.</summary>
    public class UIFactory
    {
        public UIFactory(object applicationIcon)
        {
        }
    }
}
