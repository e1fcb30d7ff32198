/*
 * Tests the settings pages through their view models, each built on services made with Fake.Of.
 * The region manager fake records every navigation as "region/view" in _navigated, and the
 * settings fake records the first argument of each Update call in _saved while handing out the
 * single _prefs object. The composite commands _saveProfiles and _saveRules are real, so a test
 * registers its own DelegateCommand on them to see what a page saves. Some tests go past the view
 * models: a BusinessHarness dials through an edited rule, a loopback TCP server feeds appcasts to
 * the updater, and the headless tests navigate real views in a SettingsDetailView region.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using NetSparkleUpdater.Configurations;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Prism.Dialogs;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.avalonia;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using welvorix.services.interfaces;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// Settings and the pages it opens, through their view models as App joins them (the shared
/// composite commands, region navigation, the settings service).
/// </summary>
[Collection("engine")]
public class SettingsTests
{
    /// <summary>
    /// A real aggregator, so events that a view model publishes reach the subscriptions the test
    /// makes on the same instance.
    /// </summary>
    private readonly EventAggregator _ea = new();
    private readonly SaveAllProfilesCommands _saveProfiles = new();
    private readonly SaveAllRulesCommands _saveRules = new();
    /// <summary>
    /// Filled by every Regions() fake, for example "SettingsDetailView/SIPAccountsTablet" for a
    /// navigation to SIPAccountsTablet in SettingsDetailView.
    /// </summary>
    private readonly List<string> _navigated = new();
    /// <summary>
    /// Holds, in call order, what the Settings() fakes were asked to save, so a test can check both
    /// what was saved and which save came first or last.
    /// </summary>
    private readonly List<object> _saved = new();
    /// <summary>
    /// Every Settings() fake returns this one object as its only preference row, so changes a view
    /// model makes to preferences show up here.
    /// </summary>
    private readonly Preferences _prefs = new(Fake.Of<IStringResource>(new()));

    /// <summary>
    /// Each call makes a new fake, but all of them append to the shared _navigated list; a[0] and
    /// a[1] are the region name and view name handed to RequestNavigate.
    /// </summary>
    private IRegionManager Regions() => Fake.Of<IRegionManager>(new()
    {
        ["RequestNavigate"] = a => { _navigated.Add(a[0] + "/" + a[1]); return null; },
    });

    /// <summary>
    /// With no list, SIPAccounts is empty and ActiveProfile is null; with a list, ActiveProfile is
    /// its first profile. The device getters add one device each to the collection they are given
    /// ("Speakers"/out0 and "Mic"/in0), and these are the devices the preferences test expects to
    /// see selected.
    /// </summary>
    private ISettingsService Settings(ObservableCollection<Profile> accounts = null) => Fake.Of<ISettingsService>(new()
    {
        ["SIPAccounts"] = _ => accounts ?? new ObservableCollection<Profile>(),
        ["ActiveProfile"] = _ => accounts?.FirstOrDefault(),
        ["UserPreferences"] = _ => new ObservableCollection<Preferences> { _prefs },
        ["Config"] = _ => new ObservableCollection<Config> { new Config() },
        ["XmppProfiles"] = _ => new ObservableCollection<XmppProfile>(),
        ["AppConfig"] = _ => Fake.Of<IAppConfiguration>(new()),
        ["UpdatePreferences"] = a => { _saved.Add(a[0]); return null; },
        ["UpdateShortcutKey"] = a => { _saved.Add(a[0]); return null; },
        ["UpdateXmppProfile"] = a => { _saved.Add(a[0]); return null; },
        ["GetPlayoutDevices"] = a => { ((ObservableCollection<MediaDeviceInfo>)a[0]).Add(new MediaDeviceInfo { DeviceName = "Speakers", UniqueId = "out0", MediaIndex = 0 }); return null; },
        ["GetRecordDevices"] = a => { ((ObservableCollection<MediaDeviceInfo>)a[0]).Add(new MediaDeviceInfo { DeviceName = "Mic", UniqueId = "in0", MediaIndex = 0 }); return null; },
    });

    /// <summary>
    /// Gives the detail page the shared save commands, so a profile or rule it saves reaches any
    /// DelegateCommand a test registered on them.
    /// </summary>
    private SIPDetailViewModel Detail(ISettingsService settings) => new(Regions(), _saveProfiles, Fake.Of<IStringResource>(new()), _ea,
        _saveRules, new DeleteRuleCommands(), settings, Fake.Of<INativeLogger>(new()));

    /// <summary>
    /// A context with a relative Uri of the view name and no navigation service; parameters default
    /// to an empty set, so OnNavigatedTo never receives null.
    /// </summary>
    private static NavigationContext To(string view, NavigationParameters p = null)
        => new(null, new Uri(view, UriKind.Relative), p ?? new NavigationParameters());

    [Fact]
    public void AnAccountIsSavedThroughTheSharedSaveCommandOnlyWithADomainOrSubdomain()
    {
        // Each profile that reaches the shared SaveProfilesCommand is appended to saved.
        var saved = new List<Profile>();
        _saveProfiles.SaveProfilesCommand.RegisterCommand(new Prism.Commands.DelegateCommand<Profile>(saved.Add));
        var vm = Detail(Settings());
        var profile = new Profile { AccountName = "a", Username = "100", Password = "pw" };
        vm.OnNavigatedTo(To("SIPDetailTablet", new NavigationParameters { { "profile", profile }, { "NewProfile", true } }));

        // The profile has neither a Domain nor a Subdomain yet, so this save must not reach the
        // composite command.
        vm.SaveProfileCommand.Execute();
        Assert.Empty(saved);

        // A Subdomain on its own is enough for the second save to go through.
        profile.Subdomain = "office";
        vm.SaveProfileCommand.Execute();
        Assert.Same(profile, saved.Single());
        // After a successful save the page returns to the account list in the settings detail
        // region.
        Assert.Contains("SettingsDetailView/SIPAccountsTablet", _navigated);
    }

    [Fact]
    public void MakingAnAccountActiveClearsTheOthersAndDeleteReachesTheRegistration()
    {
        var a = new Profile { Id = 1, ProfileId = 1, AccountName = "a", active = true };
        var b = new Profile { Id = 2, ProfileId = 2, AccountName = "b" };
        var deleted = new List<Profile>();
        var reg = Fake.Of<IRegistrationControl>(new() { ["DeleteSIPAccount"] = x => { deleted.Add((Profile)x[0]); return null; } });
        var list = new SIPAccountsViewModel(Fake.Of<IStringResource>(new()), Settings(new() { a, b }), _saveProfiles, new DeleteProfileCommands(),
            reg, _ea, Regions(), Fake.Of<IPlatformNavigation>(new()), Fake.Of<IDialogService>(new()),
            Microsoft.Extensions.Logging.Abstractions.NullLogger<SIPAccountsViewModel>.Instance);

        // Making b the default account must also clear a's active flag.
        list.DefaultSIPAccountCommand.Execute(b);
        // The dialog shares the registration fake with the list, so its delete shows up in
        // deleted.
        var dialog = new DeleteSIPAccountViewModel(reg, Regions(), _ea, Fake.Of<IPlatformNavigation>(new()), Fake.Of<IStringResource>(new()));
        dialog.OnDialogOpened(new DialogParameters { { "profile", a } });
        dialog.DeleteProfileCommand.Execute();

        Assert.True(b.active);
        Assert.False(a.active);
        Assert.Same(a, deleted.Single());
    }

    [Fact]
    public void ReorderingACodecSwapsItWithItsNeighbourAndSaves()
    {
        var saved = new List<Profile>();
        _saveProfiles.SaveProfilesCommand.RegisterCommand(new Prism.Commands.DelegateCommand<Profile>(saved.Add));
        var vm = Detail(Settings());
        // The "viewtype" parameter selects the WiFi audio codec list that AudioCodecs is filled
        // from.
        vm.OnNavigatedTo(To("AudioCodecs", new NavigationParameters { { "profile", new Profile { EncryptAudio = "Disabled" } }, { "viewtype", "WiFiAudioCodecs" } }));
        // The name at index 1 is taken before the move; after moving it up, that codec must sit at
        // index 0.
        var second = vm.AudioCodecs[1].CodecName;

        vm.AudioCodecUpCommand.Execute(vm.AudioCodecs[1]);

        Assert.Equal(second, vm.AudioCodecs[0].CodecName);
        Assert.NotEmpty(saved);
    }

    [Fact]
    public void ADialRuleAddedInTheEditorIsAppliedWhenDialling()
    {
        // The harness is disposed when the test ends; its Accounts list also backs the settings
        // fake, so the editor and the dialler see the same profile.
        using var h = new BusinessHarness();
        var profile = h.Accounts[0];
        var detail = Detail(Settings(h.Accounts));
        // The detail page and the editor share _saveProfiles and _saveRules, which the test relies
        // on when it expects the saved rule in detail.DialRules.
        detail.OnNavigatedTo(To("DialPlanTablet", new NavigationParameters { { "profile", profile } }));
        var editor = new EditRuleViewModel(Regions(), _saveProfiles, _ea, _saveRules, Fake.Of<IStringResource>(new()));
        editor.OnNavigatedTo(To("EditRuleTablet", new NavigationParameters { { "profile", profile } }));
        editor.DialPlanRule.Name = "outside line";
        editor.DialPlanRule.MatchPattern = "9xxx";
        editor.DialPlanRule.PrefixRemove = "9";
        // Worked example: "9123" matches 9xxx, removing the prefix "9" leaves "123", and adding
        // "0044" gives "0044123", the number asserted on the placed call.
        editor.DialPlanRule.PrefixAdd = "0044";

        editor.SaveEditedRuleCommand.Execute();
        // The account registers only after the rule is saved, so the dial that follows uses the
        // profile with the new rule.
        h.StartRegistered();
        h.Dial.DialNumber("9123", "", Guid.Empty, "9123", false, false);

        Assert.Single(detail.DialRules);
        Assert.Equal("0044123", h.Calls.CallDisplayList.Single().CallList.Single().dialledNumber);
    }

    [Fact]
    public void DeletingADialRuleRemovesItFromTheProfile()
    {
        var profile = new Profile { EncryptAudio = "Disabled" };
        // The rule points back to its profile through DialRuleProfile, as a rule created in the
        // editor would.
        var rule = new DialRule { Name = "r", MatchPattern = "1x", DialRuleProfile = profile };
        profile.DialRules.Add(rule);
        var vm = Detail(Settings());
        vm.OnNavigatedTo(To("DialPlanTablet", new NavigationParameters { { "profile", profile } }));

        vm.DeleteDialRuleCommand.Execute(rule);

        Assert.Empty(profile.DialRules);
    }

    [Fact]
    public void TheRuleSaveButtonOpensOnlyWithANameFilledIn()
    {
        // Chains the two converters as the save button's binding does: the IsNullOrWhiteSpace
        // result goes to SaveDialRuleConverter in a one-item list. A name of " " counts as
        // whitespace, so the button stays disabled.
        object Enabled(string name) => new SaveDialRuleConverter().Convert(
            new List<object> { new IsNullOrWhiteSpaceConverter().Convert(name, typeof(bool), null, null) }, typeof(bool), null, null);

        Assert.Equal(true, Enabled("outside line"));
        Assert.Equal(false, Enabled(" "));
    }

    [Fact]
    public void AnXmppAccountIsStoredWithItsJidBuiltFromUserAndDomain()
    {
        var vm = new XmppDetailViewModel(Settings(), Regions(), _ea, Fake.Of<IRegistrationControl>(new()), Fake.Of<IAppConfiguration>(new()));
        // The domain comes from the profile passed in, and the user name is set afterwards, so the
        // Jid is built only on save: "alice" + "@" + "chat.local".
        vm.OnNavigatedTo(To("XmppDetailTablet", new NavigationParameters { { "xmppprofile", new XmppProfile { Domain = "chat.local" } }, { "NewProfile", true } }));
        vm.Username = "alice";

        vm.SaveProfileCommand.Execute();

        Assert.Equal("alice@chat.local", Assert.IsType<XmppProfile>(_saved.Single()).Jid);
    }

    /// <summary>
    /// The picker fake is replaced only by the ringtone test, which needs PickFileAsync to return a
    /// real file.
    /// </summary>
    private PreferencesScreenViewModel Preferences(IFilePickerService picker = null)
        => new(Settings(), Regions(), _ea, Fake.Of<IStringResource>(new()), Fake.Of<IAudioService>(new()),
            picker ?? Fake.Of<IFilePickerService>(new()));

    [Fact]
    public void PreferencesListTheEngineDevicesAndStoreTheChoice()
    {
        // The constructor already fills the device lists from the settings fake and selects the
        // one device in each list.
        var vm = Preferences();
        Assert.Equal("Speakers", vm.SelectedPlayoutDevice.DeviceName);
        Assert.Equal("Mic", vm.SelectedHeadsetRecordDevice.DeviceName);

        // Changing the device stores the selected playout device's UniqueId on the shared _prefs
        // and saves it, which must be the last save recorded.
        vm.PlayoutDeviceChangedCommand.Execute();

        Assert.Equal("out0", _prefs.SpeakerPlayoutSelection.UniqueId);
        Assert.Same(_prefs, _saved.Last());
    }

    [Fact]
    public void AppResourcesReadTheTranslationOfTheUiCultureAStoredLanguageSets()
    {
        // CurrentUICulture is changed twice below; the finally block restores it so later code on
        // this thread reads resources in the culture it started with.
        var before = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en");
            var english = AppResources.Contacts;
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de");
            Assert.Equal(("Contacts", "Kontakte"), (english, AppResources.Contacts));
        }
        finally { CultureInfo.CurrentUICulture = before; }
    }

    [Fact]
    public void AChosenRingtoneIsCopiedForTheMediaLayerAndCanBeReset()
    {
        // A file in a folder of its own; three bytes are enough because the page only copies the
        // file.
        var wav = Path.Combine(Directory.CreateTempSubdirectory().FullName, "ring.wav");
        File.WriteAllBytes(wav, new byte[] { 1, 2, 3 });
        var vm = Preferences(Fake.Of<IFilePickerService>(new() { ["PickFileAsync"] = _ => Task.FromResult(wav) }));
        // The place where the test expects the copy that the media layer reads.
        var copy = Path.Combine(EnvironmentUtils.GetFolderPath(false), "CustomRingtone.wav");

        vm.BrowseRingtoneCommand.Execute();

        Assert.True(_prefs.usecustomringtone);
        Assert.Equal(wav, vm.Ringtone);
        Assert.True(File.Exists(copy));

        // Resetting must clear the flag and remove the copied file, not just the path shown on the
        // page.
        vm.ResetRingtoneCommand.Execute();
        Assert.False(_prefs.usecustomringtone);
        Assert.False(File.Exists(copy));
    }

    [Fact]
    public void AnEditedShortcutKeyIsSavedAndAnnounced()
    {
        // Counts UpdateShortcutEvent publications; exactly one is expected per save.
        var announced = 0;
        _ea.GetEvent<UpdateShortcutEvent>().Subscribe(() => announced++);
        var key = _prefs.ShortcutKeys.First();
        // Opening the editor from preferences is checked only through the navigation it records in
        // _navigated.
        Preferences().EditShortcutKeyCommand.Execute(key);
        var editor = new EditShortcutKeyViewModel(Settings(), _ea, Fake.Of<IStringResource>(new()), Regions());
        editor.OnNavigatedTo(To("EditShortcutKey", new NavigationParameters { { "key", key } }));
        // Only the character changes; the saved key's KeyCombination is then expected to contain
        // it.
        editor.ShortcutKey.Character = "Q";

        editor.SaveKeyCommand.Execute();

        Assert.Contains("SettingsDetailView/EditShortcutKey", _navigated);
        Assert.Contains("Q", key.KeyCombination);
        Assert.Same(key, _saved.First());
        Assert.Equal(1, announced);
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public void TheSipLogShowsTheEngineLogFileOnceLoggingIsOn()
    {
        // The engine writes its log in the documents folder; the page reads it there.
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
        // The page is expected to read log files from the folder that
        // EnvironmentUtils.GetFolderPath(false) returns, so the test writes a single REGISTER line
        // there.
        var log = Path.Combine(EnvironmentUtils.GetFolderPath(false), "siplog20990101.txt");
        File.WriteAllText(log, "REGISTER sip:127.0.0.1 SIP/2.0\n");
        // With siplog off, the page would have no log to show.
        _prefs.siplog = true;
        var vm = new LogScreenViewModel(Settings(), Fake.Of<IStringResource>(new()), Regions(), Fake.Of<IAppConfiguration>(new()));
        try
        {
            vm.OnNavigatedTo(To("SIPLog"));
            // The log loads in the background, so the UI thread's jobs are run up to 50 times with
            // 20 ms pauses (about one second) until LogText is no longer empty.
            for (var i = 0; i < 50 && vm.LogText == ""; i++)
            {
                Avalonia.Threading.Dispatcher.UIThread.RunJobs();
                Thread.Sleep(20);
            }
            Assert.Contains("REGISTER", vm.LogText);
        }
        finally
        {
            // The file is deleted even when the assertion fails, so later tests do not find it.
            File.Delete(log);
        }
    }

    [Fact]
    public void TheUpdaterOffersANewerVersionOnlyWhenItsFilesSignatureVerifies()
    {
        // A key pair of the test's own signs the package as the appcast's sparkle:edSignature.
        var generator = new Ed25519KeyPairGenerator();
        // Ed25519 key pair generation; the public half becomes the updater's trusted key below.
        generator.Init(new Ed25519KeyGenerationParameters(new SecureRandom()));
        var keys = generator.GenerateKeyPair();
        var package = System.Text.Encoding.ASCII.GetBytes("installer");
        var signer = new Ed25519Signer();
        signer.Init(true, keys.Private);
        signer.BlockUpdate(package, 0, package.Length);
        // The signature covers exactly the bytes that the server returns for /app.msi.
        var signature = Convert.ToBase64String(signer.GenerateSignature());
        var publicKey = Convert.ToBase64String(((Ed25519PublicKeyParameters)keys.Public).GetEncoded());

        // Port 0 lets the system choose a free port, which is read back and used in every URL.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Serves one request per connection. It takes the path as the second space-separated token
        // of the request line: /app.msi gets the package, and any other path gets an appcast whose
        // enclosure points at /app.msi.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                using var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                var request = new byte[4096];
                var path = System.Text.Encoding.ASCII.GetString(request, 0, await stream.ReadAsync(request)).Split(' ')[1];
                // /older.xml advertises 0.0.1 and every other appcast advertises 99.0.0;
                // /forged.xml carries a signature other than the one made above.
                var body = path == "/app.msi" ? package : System.Text.Encoding.UTF8.GetBytes(
                    "<rss xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\"><channel><item><title>v</title>"
                    + $"<enclosure url=\"http://127.0.0.1:{port}/app.msi\" sparkle:version=\"{(path == "/older.xml" ? "0.0.1" : "99.0.0")}\" "
                    + $"sparkle:edSignature=\"{(path == "/forged.xml" ? Convert.ToBase64String(new byte[64]) : signature)}\"/></item></channel></rss>");
                // Content-Length and Connection: close let the client read the whole body and then
                // end the connection.
                await stream.WriteAsync(System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                await stream.WriteAsync(body);
            }
        });

        // Each check builds a new updater in strict mode with the test's public key, and the fake
        // assembly reports version 1.0.0 to compare against.
        UpdateStatus Check(string name) => new CustomSparkleUpdater($"http://127.0.0.1:{port}/{name}.xml", new Ed25519Checker(SecurityMode.Strict, publicKey))
        {
            Configuration = new JSONConfiguration(Fake.Of<IAssemblyAccessor>(new() { ["AssemblyVersion"] = _ => "1.0.0" })),
        }.CheckForUpdatesAtUserRequest(false).Result.Status;

        // 0.0.1 is older than 1.0.0, so nothing is offered; 99.0.0 with a matching signature is
        // offered; 99.0.0 with the forged signature is not.
        Assert.Equal(UpdateStatus.UpdateNotAvailable, Check("older"));
        Assert.Equal(UpdateStatus.UpdateAvailable, Check("newer"));
        Assert.Equal(UpdateStatus.UpdateNotAvailable, Check("forged"));
        // With the listener stopped the appcast cannot be fetched, so the updater cannot decide
        // either way.
        listener.Stop();
        Assert.Equal(UpdateStatus.CouldNotDetermine, Check("newer"));
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public void ResetFromTheSettingsListAsksTheAppToReset()
    {
        var reset = 0;
        _ea.GetEvent<ResetAppEvent>().Subscribe(() => reset++);
        // The Reset item's Uri goes through the same command a tap on the list uses, and it must
        // publish ResetAppEvent once.
        var vm = new SettingsScreenViewModel(Regions(), Settings(), Fake.Of<IStringResource>(new()), _ea,
            Fake.Of<IDialogService>(new()), Fake.Of<ISubscriptionService>(new()));

        vm.NavigateCommand.Execute(vm.SettingsItems.Single(i => i.Uri == "Reset").Uri);

        Assert.Equal(1, reset);
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public void LinkDesktopSendsTheCredentialsToTheProvisioningHostItKnows()
    {
        // The provisioning host is a listener here; the phone's host gives the scanner and the sender.
        var known = new TcpListener(IPAddress.Loopback, 0);
        // The listener stands in for the provisioning host; the environment variable points the
        // app at its port and is restored afterwards.
        known.Start();
        var before = Environment.GetEnvironmentVariable("WELVORIX_PROVISIONING_HOST");
        Environment.SetEnvironmentVariable("WELVORIX_PROVISIONING_HOST", "127.0.0.1:" + ((IPEndPoint)known.LocalEndpoint).Port);
        // Registers the scanner, which returns a pairing link, and the sender service in the
        // app-wide container, so the link-desktop flow can resolve them.
        var registry = (Prism.Ioc.IContainerRegistry)Prism.Ioc.ContainerLocator.Current;
        registry.RegisterInstance(Fake.Of<IBarCodeScanner>(new() { ["ScanAsync"] = _ => Task.FromResult<object>("https://cloud.provisioning.example/pair/abc") }));
        registry.Register<welvorix.avalonia.Services.MobilePairingSendService>();
        var vm = new SettingsScreenViewModel(Regions(), Settings(), Fake.Of<IStringResource>(new()), _ea,
            Fake.Of<IDialogService>(new()), Fake.Of<ISubscriptionService>(new())) { Config = new Config { operatorcode = "alice:acme", provisioningpassword = "alice-pass" } };

        vm.NavigateCommand.Execute("LinkDesktop");

        // Waits up to 10 seconds; the test checks only that a connection reaches the known host,
        // not what is sent.
        var reached = known.AcceptTcpClientAsync().Wait(TimeSpan.FromSeconds(10));
        known.Stop();
        Environment.SetEnvironmentVariable("WELVORIX_PROVISIONING_HOST", before);
        Assert.True(reached);
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public void EverySettingsPageOpensInTheSettingsDetailRegion()
    {
        // Uses the container's real region manager and makes the content control the
        // SettingsDetailView region, so navigation creates real views.
        var regions = Prism.Ioc.ContainerLocator.Container.Resolve<IRegionManager>();
        var host = new Avalonia.Controls.ContentControl();
        RegionManager.SetRegionManager(host, regions);
        RegionManager.SetRegionName(host, "SettingsDetailView");
        var window = new Avalonia.Controls.Window { Content = host };
        window.Show();
        var profile = new NavigationParameters { { "profile", new Profile { AccountName = "a", Username = "100", Password = "pw", Domain = "127.0.0.1" } } };

        // Pages that need an account share the same profile parameters, so every one of them gets
        // the same Profile object.
        foreach (var (view, p) in new (string, NavigationParameters)[]
        {
            ("SIPAccountsTablet", null), ("SIPDetailTablet", profile), ("AdvancedTablet", profile), ("AudioCodecs", profile),
            ("VideoCodecs", profile), ("DialPlanTablet", profile), ("EditRuleTablet", profile), ("XmppDetailTablet", null),
            ("PreferencesScreenTablet", null), ("Devices", null), ("AlertsAndSoundsTablet", null), ("ShortcutKeys", null),
            ("SIPLog", null), ("Help", null),
        })
        {
            NavigationResult result = null;
            // The callback stores the outcome; running the UI jobs lets the navigation finish
            // before it is checked.
            regions.RequestNavigate("SettingsDetailView", view, r => result = r, p ?? new NavigationParameters());
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Assert.True(result?.Result == true, view + ": " + result?.Error);
            // The host's content type name must equal the view name navigated to.
            Assert.Equal(view, host.Content?.GetType().Name);
            // The codec pages list the account's codecs, which the view model sets once navigated to.
            if (view.EndsWith("Codecs"))
                Assert.NotEqual(0, Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants((Avalonia.Controls.Control)host.Content).OfType<Avalonia.Controls.ListBox>().First().ItemCount);
        }

        // The preferences page opens its sub-pages through its behaviours (a tap on the row).
        regions.RequestNavigate("SettingsDetailView", "PreferencesScreenTablet");
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        // Finds the Devices row by name and raises Tapped on it, as a tap on the row would.
        var devices = Avalonia.Controls.ControlExtensions.FindControl<Avalonia.Controls.Border>((Avalonia.Controls.Control)host.Content, "DevicesItem");
        devices.RaiseEvent(new Avalonia.Input.TappedEventArgs(Avalonia.Input.InputElement.TappedEvent, null));
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Assert.IsType<Devices>(host.Content);

        // A tap on a rule of the dial plan opens it in the rule editor.
        ((Profile)profile["profile"]).DialRules.Add(new DialRule { Name = "r", MatchPattern = "9x?" });
        // A rule is added first so the dial plan has a RuleItem row to tap.
        regions.RequestNavigate("SettingsDetailView", "DialPlanTablet", profile);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants((Avalonia.Controls.Control)host.Content).OfType<Avalonia.Controls.Border>().First(b => b.Name == "RuleItem")
            .RaiseEvent(new Avalonia.Input.TappedEventArgs(Avalonia.Input.InputElement.TappedEvent, null));
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Assert.IsType<EditRuleTablet>(host.Content);
        // Closes the window that hosts the region.
        window.Close();
    }

    [Fact]
    public void UpdatesStatusShowsTheTextItIsGiven()
    {
        // The dialog shows the "text" parameter unchanged.
        var vm = new UpdatesStatusViewModel(Fake.Of<IStringResource>(new()));
        vm.OnDialogOpened(new DialogParameters { { "text", "No updates" } });
        Assert.Equal("No updates", vm.ErrorMessageText);
    }

    [Fact]
    public void HelpListsItsLinks()
    {
        var vm = new HelpViewModel(Settings(), Regions(), Fake.Of<IStringResource>(new()), Fake.Of<IAppConfiguration>(new()));
        vm.OnNavigatedTo(To("Help"));
        // The help page is expected to list exactly two links.
        Assert.Equal(2, vm.HelpLinks.Count);
    }
}
