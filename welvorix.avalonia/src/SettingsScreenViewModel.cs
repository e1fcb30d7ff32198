/*
 * Builds the settings menu for the current platform and turns a selected entry into navigation, a
 * dialog or a published event. The constructor fills SettingsItems, using each item's third
 * argument as a navigation key. NavigateSelection maps that key: on desktop it announces detail
 * mode and navigates the SettingsDetailView region, on mobile it navigates MasterDetailView, and
 * CheckUpdates, Reset and Exit publish events instead. LinkDesktopAsync scans a pairing QR code,
 * extracts a session id, and sends the operator code and provisioning password from Config through
 * MobilePairingSendService. Config is read in the constructor and again on each OnNavigatedTo.
 */
using Avalonia.Controls;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Avalonia.Controls;

using Avalonia.Controls.Primitives;

using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;

using Avalonia.Media;
using Prism.Navigation.Regions;
using Prism.Navigation;

using welvorix.core;
using welvorix.services.interfaces;
using welvorix.avalonia.Services;
using System.Runtime.InteropServices;
using System.Threading.Tasks.Dataflow;
using System.Linq;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using System.Runtime.Versioning;


namespace welvorix.avalonia
{
    public class SettingsScreenViewModel : ViewModelBase
    {
        /// <summary>
        /// Menu key for the subscriptions entry. NavigateSelection replaces it with "Subscriptions"
        /// or "SubscribeNow", depending on IsSubscribed at the moment of selection.
        /// </summary>
        const string SubscriptionMenuNavId = "__SubscriptionMenu";
        private IRegionManager _regionManager;
        private IStringResource _stringResource;
        IEventAggregator _ea;
        IDialogService _dialogService;
        ISettingsService _settingsService;
        ISubscriptionService _subscription;

        /// <summary>
        /// Bound to the list selection. It is set back to null on navigation to this view and after
        /// starting LinkDesktop, so no entry stays highlighted.
        /// </summary>
        private SettingsItem _settingsSelectedItem;
        public SettingsItem SettingsSelectedItem
        {
            get { return _settingsSelectedItem; }
            set { SetProperty(ref _settingsSelectedItem, value); }
        }

        private Avalonia.Media.IImage _logoImage;

        public Avalonia.Media.IImage LogoImage
        {
            get { return _logoImage; }
            set { SetProperty(ref _logoImage, value); }
        }


        /// <summary>
        /// The first Config row. LinkDesktopAsync reads the operator code and provisioning password
        /// from it, so it must be loaded before pairing.
        /// </summary>
        private Config _config;

        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }

        }

        private ObservableCollection<SettingsItem> _settingsitems = new();

        public ObservableCollection<SettingsItem> SettingsItems
        {
            get { return _settingsitems; }
            set { SetProperty(ref _settingsitems, value); }
        }

        /// <summary>
        /// Receives the selected item's navigation key string and dispatches it through
        /// NavigateSelection.
        /// </summary>
        public DelegateCommand<string> NavigateCommand { get; private set; }
        public DelegateCommand NavigateToPreferencesCommand { get; private set; }
        public DelegateCommand NavigateBackToMasterCommand { get; private set; }
        public DelegateCommand<Window> ShowImportContactsCommand { get; private set; }

        public DelegateCommand ShowAboutCommand { get; private set; }
        public DelegateCommand NavigatePermissionsCommand { get; private set; }

        public SettingsScreenViewModel(IRegionManager regionManager, ISettingsService settingsService, IStringResource stringResource, IEventAggregator ea, IDialogService dialogService, ISubscriptionService subscription)
        {

            _ea = ea;
            _regionManager = regionManager;
            _stringResource = stringResource;
            _dialogService = dialogService;
            _settingsService = settingsService;
            _subscription = subscription;

            NavigateToPreferencesCommand = new(NavigatePreferences);
            NavigateBackToMasterCommand = new(NavigateBackToMaster);
            NavigateCommand = new(NavigateSelection);
            // The LinkDesktopEvent starts a scan on the UI thread. The returned task is discarded,
            // and LinkDesktopAsync handles its own exceptions.
            ea.GetEvent<LinkDesktopEvent>().Subscribe(() => { _ = PromptLinkDesktopAsync(); }, ThreadOption.UIThread);

            ShowImportContactsCommand = new(ShowImportContactsOptions);
            ShowAboutCommand = new(ShowAbout);

            // Read once here; it is not refreshed when the view is navigated to again.
            Subscribed = _subscription.IsSubscribed;

            // Each label falls back to its key when the string resource returns null, the icon is
            // looked up in the application resources, and the third argument is the key passed to
            // NavigateSelection.
            SettingsItem item = new(_stringResource.GetString("Accounts") ?? "Accounts",
                            Avalonia.Application.Current.FindResource("people_team_regular"),
                            getViewName("accounts"));

            SettingsItem item2 = new(_stringResource.GetString("Preferences") ?? "Preferences",
                Avalonia.Application.Current.FindResource("wrench_regular"),
                getViewName("prefs"));

            SettingsItem item3 = new(_stringResource.GetString("SIPLog") ?? "SIPLog",
                Avalonia.Application.Current.FindResource("document_one_page_regular"),
                "SIPLog");

            SettingsItem item4 = new(_stringResource.GetString("Help") ?? "Help",
                Avalonia.Application.Current.FindResource("question_regular"),
                "Help");

            SettingsItem item5 = new(_stringResource.GetString("About") ?? "About",
                Avalonia.Application.Current.FindResource("info_regular"),
                "About");

            // The list order (Accounts, Preferences, About, Help, SIPLog) differs from the order
            // the items were created in.
            SettingsItems.Add(item);
            SettingsItems.Add(item2);
            SettingsItems.Add(item5);
            SettingsItems.Add(item4);
            SettingsItems.Add(item3);

            // Created before the platform branch because both branches add Reset, after their
            // platform-specific items.
            SettingsItem item9 = new(_stringResource.GetString("Reset") ?? "Reset", Avalonia.Application.Current.FindResource("arrow_sync_circle_regular"), "Reset");
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux()) // desktop has more items in the menu
            {
                SettingsItem item6 = new(_stringResource.GetString("ImportContacts") ?? "ImportContacts",
                Avalonia.Application.Current.FindResource("arrow_download_regular"),
                "ImportContacts");
                SettingsItems.Add(item6);

                SettingsItem item7 = new(_stringResource.GetString("CheckUpdates") ?? "CheckUpdates",
                Avalonia.Application.Current.FindResource("arrow_sync_circle_regular"),
                "CheckUpdates");

                bool UsingSessionCloud = _settingsService.AppConfig().SessionCloud();
                string cloudType = _settingsService.AppConfig().SessionCloudType();
                // CheckUpdates appears only when session cloud is enabled.
                if (UsingSessionCloud)
                {
                    SettingsItems.Add(item7);
                }
                SettingsItems.Add(item9);
                // Exit is added last, and only on Windows, after Reset.
                if (OperatingSystem.IsWindows())
                {
                    SettingsItem item10 = new(_stringResource.GetString("Exit") ?? "Exit", Avalonia.Application.Current.FindResource("dismiss_regular"), "Exit");
                    SettingsItems.Add(item10);
                }
            }
            else // iOS and Android get more options
            {
 
                // Mobile menu tail, in order: Permissions, LinkDesktop, Subscriptions when
                // allowed, then Reset.
                SettingsItem item3p = new(_stringResource.GetString("Permissions") ?? "Permissions",Avalonia.Application.Current.FindResource("key_regular"),"PermissionsScreen");
                SettingsItems.Add(item3p);
                
                SettingsItem item8 = new(_stringResource.GetString("LinkDesktop") ?? "Link Desktop",Avalonia.Application.Current.FindResource("qr_code_regular"),"LinkDesktop");
                SettingsItems.Add(item8);

                SettingsItem itemSubscriptions = new(
                    _stringResource.GetString("Subscriptions") ?? "Subscriptions",
                    Avalonia.Application.Current.FindResource("cart_regular"),
                    SubscriptionMenuNavId);

                // Resolved from the container here, whereas the desktop branch reads the same
                // settings through _settingsService.AppConfig().
                var appConfigMenu = ContainerLocator.Container.Resolve<IAppConfiguration>();
                bool UsingSessionCloud = appConfigMenu.SessionCloud();
                string cloudType = appConfigMenu.SessionCloudType();
                var menuLocale = _settingsService.UserPreferences.FirstOrDefault()?.language;
                // Subscriptions is shown only when the cloud type is not "Whitelabel" and session
                // cloud is off. With session cloud on, it is hidden whatever the type.
                if (cloudType != "Whitelabel" && !UsingSessionCloud)
                {
                    SettingsItems.Add(itemSubscriptions);
                }
                SettingsItems.Add(item9);
            }

            // FirstOrDefault leaves Config null when the config table has no rows;
            // LinkDesktopAsync then finds no operator code and stops.
            Config = _settingsService.Config.FirstOrDefault();
        }
        /// <summary>
        /// Maps a logical name to a registered view name: desktop platforms use the Tablet
        /// variants, and any name other than "prefs" falls back to the accounts view.
        /// </summary>
        private string getViewName(string viewName)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                switch (viewName)
                {
                    case "accounts":
                        {
                            return "SIPAccountsTablet";
                        }
                    case "prefs":
                        {
                            return "PreferencesScreenTablet";
                        }
                    default:
                        {
                            return "SIPAccountsTablet";
                        }

                }
            }
            else
            {
                switch (viewName)
                {
                    case "accounts":
                        {
                            return "SIPAccounts";
                        }
                    case "prefs":
                        {
                            return "PreferencesScreen";
                        }
                    default:
                        {
                            return "SIPAccounts";
                        }

                }
            }
        }

        private void NavigateSelection(string selection)
        {

            // LinkDesktop is started without awaiting, so the selection clears at once while the
            // scan is still running.
            if (selection == "LinkDesktop")
            {
                _ = LinkDesktopAsync();
                // when done, pop away the 'hover preview' in android and iOS
                SettingsSelectedItem = null;
                return;
            }

            if (selection == SubscriptionMenuNavId)
            {
                selection = _subscription.IsSubscribed ? "Subscriptions" : "SubscribeNow";
            }

            // This check comes after the subscription mapping, so "About" is handled here
            // regardless of where it came from, and no navigation parameters are built for it.
            if (selection == "About") // do this locally, so no carry history/parameters
            {
                ShowAbout();
                return;
            }

            // Every remaining key is a view name. It is navigated to with a "viewtype" parameter
            // equal to the key itself.
            if (selection != "CheckUpdates" && selection != "Exit" && selection != "Reset")
            {
                NavigationParameters navParams = new NavigationParameters();
                navParams.Add("viewtype", selection); // for the view to check and select
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    try
                    {
                        // DetailMode is published before the navigation request, and any exception
                        // from either is written to the console instead of propagating.
                        _ea.GetEvent<ViewModeNotification>().Publish("DetailMode");
                        _regionManager.RequestNavigate("SettingsDetailView", selection, navParams);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                    return;
                }
                else
                {

                    // Mobile replaces the master view in MasterDetailView, with no try/catch
                    // around the request.
                    _regionManager.RequestNavigate("MasterDetailView", selection, navParams);
                    return;
                }

            }
            else if (selection == "CheckUpdates")
            {
                // CheckUpdates, Reset and Exit only publish events; whoever subscribes performs
                // the action.
                _ea.GetEvent<CheckForUpdatesEvent>().Publish();
            }
            else if (selection == "Reset")
            {
                _ea.GetEvent<ResetAppEvent>().Publish();
            }
            else if (selection == "Exit")
            {
                _ea.GetEvent<QuitApplication>().Publish();
            }

        }

        /// <summary>
        /// Exists so the LinkDesktopEvent subscription has a method to discard the task from.
        /// </summary>
        private async Task PromptLinkDesktopAsync()
        {
            await LinkDesktopAsync();
        }

        private async Task LinkDesktopAsync()
        {
            // Any exception from scanning, parsing or sending ends the attempt without a message
            // to the user.
            try
            {
                var barcodeScanner = ContainerLocator.Container.Resolve<IBarCodeScanner>();
                var scanResult = await barcodeScanner.ScanAsync();
                var url = scanResult?.ToString() ?? string.Empty;

                // The credentials go only to the provisioning host this program knows, the one its
                // own pairing code names; the scanned code gives the session id alone.
                string desktopAddress = Environment.GetEnvironmentVariable("WELVORIX_PROVISIONING_HOST") ?? "cloud.provisioning.example";
                string sessionId;

                // For a URL whose path is /pair/abc123, AbsolutePath is "/pair/abc123" and the
                // session id becomes "abc123".
                if (url.StartsWith("https://") && url.Contains("/pair/"))
                {
                    var uri = new Uri(url);
                    sessionId = uri.AbsolutePath.Substring("/pair/".Length);
                }
                else if (url.StartsWith("scpair:"))
                {
                    // For "scpair:x/abc", rest is "x/abc" and the session id becomes "abc". A code
                    // with no slash after the prefix stops here.
                    var rest = url.Substring("scpair".Length + 1); // strip "scpair:"
                    var slashIdx = rest.IndexOf('/');
                    if (slashIdx < 0) return;
                    sessionId = rest.Substring(slashIdx + 1);
                }
                else
                {
                    return; // not a recognised pairing QR
                }

                // Both values come from the loaded Config. An empty operator code stops before
                // sending, while an empty password is still sent.
                var operatorCode = Config?.operatorcode ?? string.Empty;
                var provisioningPassword = Config?.provisioningpassword ?? string.Empty;
                if (string.IsNullOrEmpty(operatorCode))
                    return;

                // Resolved as a concrete type from the container. It receives the host from the
                // environment or the built-in default, together with the scanned session id.
                var sendService = ContainerLocator.Container.Resolve<MobilePairingSendService>();
                await sendService.SendCredentialsAsync(
                    desktopAddress, sessionId, operatorCode, provisioningPassword);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens preferences directly, choosing the Tablet view and detail-mode notice on desktop
        /// and MasterDetailView on mobile, as NavigateSelection does.
        /// </summary>
        private void NavigatePreferences()
        {
            NavigationParameters navParams = new NavigationParameters();
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                navParams.Add("viewtype", "PreferencesScreenTablet");
                _ea.GetEvent<ViewModeNotification>().Publish("DetailMode");
                _regionManager.RequestNavigate("SettingsDetailView", "PreferencesScreenTablet", navParams);
                return;
            }
            else
            {
                navParams.Add("viewtype", "PreferencesScreen");
                _regionManager.RequestNavigate("MasterDetailView", "PreferencesScreen", navParams);
                return;
            }
        }

        /// <summary>
        /// Navigates to the accounts view without a "viewtype" parameter, unlike the paths through
        /// NavigateSelection.
        /// </summary>
        private void NavigateAccounts()
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _ea.GetEvent<ViewModeNotification>().Publish("DetailMode");
                _regionManager.RequestNavigate("SettingsDetailView", "SIPAccountsTablet");
                return;
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts");
                return;
            }
        }

        /// <summary>
        /// Returns the whole MasterDetailView region to the settings list, with a "viewtype" naming
        /// that list view.
        /// </summary>
        private void NavigateBackToMaster()
        {
            NavigationParameters navParams = new NavigationParameters();
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                navParams.Add("viewtype", "SettingsScreenTablet");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet", navParams);
                return;
            }
            else
            {
                navParams.Add("viewtype", "SettingsScreen");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", navParams);
                return;
            }
        }

        /// <summary>
        /// Announces master mode, clears the highlighted item and rereads Config, so pairing uses
        /// the latest stored operator code and password.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            _ea.GetEvent<ViewModeNotification>().Publish("MasterMode");
            SettingsSelectedItem = null; // nothing selected
            Config = _settingsService.Config.FirstOrDefault();
        }

        /// <summary>
        /// Only desktop opens the dialog, passing the owner window under "Window". OK moves to the
        /// contacts view and publishes SetCheckedStateContactsEvent, while Cancel and mobile do
        /// nothing.
        /// </summary>
        private void ShowImportContactsOptions(Window importWindow)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                DialogParameters p = new()
                {
                   { "WindowName", "MediumWindow" },
                   { "Window", importWindow },
                };

                _dialogService.ShowDialog("ImportContacts", p, result =>
                {
                    switch (result.Result)
                    {
                        case ButtonResult.OK:
                            {
                                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreenTablet");
                                _ea.GetEvent<SetCheckedStateContactsEvent>().Publish();
                                break;
                            }
                        case ButtonResult.Cancel:
                            {
                                break;
                            }
                    }
                   ;
                });
            }
        }

        /// <summary>
        /// Android and iOS navigate to the About view in MasterDetailView and log whether it
        /// succeeded. Other platforms open the About dialog and ignore its result.
        /// </summary>
        private void ShowAbout()
        {
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                Console.WriteLine("[ShowAbout] Requesting navigation to 'About' in region 'MasterDetailView'");
                _regionManager.RequestNavigate("MasterDetailView", "About", nr =>
                 {
                     if (nr.Result == true)
                     {
                         Console.WriteLine("[ShowAbout] About navigation succeeded.");
                     }
                     else
                     {
                         Console.WriteLine($"[ShowAbout] About navigation FAILED. Result={nr.Result} Error={(nr.Error != null ? nr.Error.ToString() : "<none>")}");
                     }
                 });
                return;
            }
            // Desktop/tablet: show dialog
            DialogParameters p = new()
            {
               { "WindowName", "AboutWindow" },
            };
            _dialogService.ShowDialog("About", p, result =>
            {
                switch (result.Result)
                {
                    case ButtonResult.OK:
                        {
                           
                            break;
                        }
                    case ButtonResult.Cancel:
                        {
                            break;
                        }
                }
                ;
            });
        }

        /// <summary>
        /// Backs the Subscribed binding and is set once from the subscription service in the
        /// constructor.
        /// </summary>
        private bool _subscribed;
        public bool Subscribed
        {
            get { return _subscribed; }
            set { SetProperty(ref _subscribed, value); }
        }
    }
}
