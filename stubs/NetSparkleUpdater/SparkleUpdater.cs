// Stands in for NetSparkleUpdater's SparkleUpdater (the library is not served here): reads the
// appcast feed at the given address, finds the newest item and offers it only when it is newer
// than the installed version and its Ed25519 signature (sparkle:edSignature, base64) verifies over
// the downloaded file. A check the user asks for shows the answer in a small window: the newer
// version offered, up to date, or the check failed. No installer is run.
using System.Diagnostics;
using System.Net;
using System.Xml.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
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

        public UI.Avalonia.UIFactory UIFactory { get; set; }
        /// <summary>
        /// RelaunchAfterUpdate, ShowsUIOnMainThread and SecurityProtocolType are only stored, and
        /// CloseApplication is never raised in this stub, since no update is installed.
        /// </summary>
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
            // forceInitialCheck is ignored, and with doInitialCheck the first check runs at once
            // every time; NetSparkleUpdater skips that check when the last one is less than
            // CheckFrequency old, unless it is forced.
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

        /// <summary>Checks now and shows the answer as the library's UI does.</summary>
        public async Task<UpdateInfo> CheckForUpdatesAtUserRequest(bool ignoreSkippedVersions = false)
        {
            // ignoreSkippedVersions is ignored and no version is ever marked skipped, so
            // UserSkipped never comes back from this stub.
            var info = await CheckForUpdatesQuietly();
            if (info.Status == UpdateStatus.UpdateAvailable)
                UIFactory?.Show($"A new version is available: {info.Updates[0].Version} (you have {Configuration?.InstalledVersion}).");
            else if (info.Status == UpdateStatus.UpdateNotAvailable)
                UIFactory?.Show($"You're up to date: {Configuration?.InstalledVersion} is the newest version available.");
            else
                UIFactory?.Show($"The check for updates failed: {_appcastUrl} could not be read.");
            return info;
        }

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
                    // Versions are read with Version.TryParse, and one that fails counts as 0.0,
                    // so an item "2.0.0-beta" is never offered; NetSparkleUpdater compares
                    // semantic versions, prerelease tags included.
                    if (ParseVersion(cast.Version) <= installed)
                        continue;
                    // An item whose file's signature the verifier does not accept is not offered.
                    if (_verifier != null && !_verifier.VerifySignature(cast.DownloadSignature, await client.GetByteArrayAsync(cast.DownloadLink)))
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
        bool VerifySignature(string signature, byte[] data);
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
    /// Ed25519 signature check against the public key (base64) with BouncyCastle: Unsafe accepts all;
    /// otherwise a missing key or signature is refused.
    /// </summary>
    public class Ed25519Checker : Interfaces.ISignatureVerifier
    {
        private readonly Enums.SecurityMode _mode;
        private readonly Ed25519PublicKeyParameters _key;

        public Ed25519Checker(Enums.SecurityMode mode, string publicKey)
        {
            _mode = mode;
            if (!string.IsNullOrEmpty(publicKey))
                _key = new Ed25519PublicKeyParameters(Convert.FromBase64String(publicKey));
        }

        public bool VerifySignature(string signature, byte[] data)
        {
            // Every mode but Unsafe, UseIfPossible included, refuses a missing key or signature
            // here, while NetSparkleUpdater's UseIfPossible lets an item without them through
            // unchecked.
            if (_mode == Enums.SecurityMode.Unsafe)
                return true;
            if (_key == null || string.IsNullOrEmpty(signature))
                return false;
            var verifier = new Ed25519Signer();
            verifier.Init(false, _key);
            verifier.BlockUpdate(data, 0, data.Length);
            return verifier.VerifySignature(Convert.FromBase64String(signature));
        }
    }
}

namespace NetSparkleUpdater.UI.Avalonia
{
    /// <summary>Makes the updater's windows: here one small window with the answer and OK.</summary>
    public class UIFactory
    {
        /// <summary>
        /// applicationIcon is ignored, so the window shows no icon.
        /// </summary>
        public UIFactory(object applicationIcon)
        {
        }

        public void Show(string text) => Dispatcher.UIThread.Post(() =>
        {
            var ok = new Button { Content = "OK", HorizontalAlignment = HorizontalAlignment.Right };
            var window = new Window
            {
                Title = "Software Update", Width = 380, SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new StackPanel { Margin = new Thickness(20), Spacing = 16, Children = { new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap }, ok } },
            };
            ok.Click += (_, _) => window.Close();
            window.Show();
        });
    }
}
