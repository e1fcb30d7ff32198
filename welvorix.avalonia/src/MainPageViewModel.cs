/*
 * Main page view model that turns events from the Prism event aggregator into navigation, dialogs
 * and overlay flags for the whole app. The constructor subscribes every handler and builds the
 * commands. A loaded-window event, and on desktop a URL-provisioning event, runs a one-shot
 * start-up routine. That routine picks a provisioning path from the session-cloud setting, the
 * cloud type and the scheme of the launch credentials, then hands off to the whitelabel, generic,
 * local or token-fetch configuration methods. Desktop errors and prompts open IDialogService
 * dialogs, while mobile sets a shared ShowDialog flag plus one per-overlay visibility flag.
 * ResetApp runs on a background thread and moves every change to bound state onto the UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading.Channels;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Regions;


using welvorix;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using welvorix.business;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using Serilog;

namespace welvorix.avalonia;

/// <summary>
/// Prism keeps this view model alive in its region after navigating away, so its subscriptions and
/// overlay state outlive view switches.
/// </summary>
[RegionMemberLifetime(KeepAlive = true)]
public class MainPageViewModel : ViewModelBase
{
    // Static guards so that further instances don't register the same
    // subscriptions and composite commands a second time.
    private static bool _incomingCallSubscribed;
    /// <summary>
    /// Once set, later instances skip registration, so the shared composite commands keep calling
    /// the first instance's command objects.
    /// </summary>
    private static bool _compositeCommandsRegistered;

    Microsoft.Extensions.Logging.ILogger<MainPageViewModel> _log;

    private string _fileLocation = "";
    private string _filetype = "";

    /// <summary>
    /// The call and screen commands below are registered into the shared ITabScreenCommands
    /// composites in the constructor, which lets other screens raise them without a reference to
    /// this view model.
    /// </summary>
    public DelegateCommand<CallDisplayInfo> ShowIncomingCallCommand { get; private set; }
    public DelegateCommand<CallDisplayInfo> ShowCallScreenCommand { get; private set; }
    public DelegateCommand CloseCallScreenCommand { get; private set; }
    public DelegateCommand<object> ShowMainScreenCommand { get; private set; }
    public DelegateCommand ShowSplashScreenCommand { get; private set; }
    public DelegateCommand<object> ShowProvisioningViewCommand { get; private set; }
    public DelegateCommand ShutdownCommand { get; private set; }

    /// <summary>
    /// All of these commands are assigned inside the constructor's try block after the event
    /// subscriptions, so they stay null if an earlier step in that block throws.
    /// </summary>
    public DelegateCommand LaunchAccountsShortcutKeyCommand { get; private set; }
    public DelegateCommand NewGroupCommand { get; private set; }
    public DelegateCommand AddContactCommand { get; private set; }
    public DelegateCommand ShowImportContactsCommand { get; private set; }
    public DelegateCommand ImportContactsCommand { get; private set; }
    public DelegateCommand BrowseContactsLocationCommand { get; private set; }
    /// <summary>
    /// Both radio-style commands write the same _appendOption field, so whichever runs last decides
    /// how ImportContacts treats existing contacts.
    /// </summary>
    public DelegateCommand<object> AppendContactsCommand { get; private set; }
    public DelegateCommand<object> EraseContactsCommand { get; private set; }

    /// <summary>
    /// Filled by BrowseContactsLocation from the file picker and reset to an empty string after
    /// each ImportContacts.
    /// </summary>
    public string ContactsLocation { get => _fileLocation; set => SetProperty(ref _fileLocation, value); }
    public string FileType { get => _filetype; set => SetProperty(ref _filetype, value); }

    /// <summary>
    /// The constructor fills this with three entries, Title first, so the combo box starts on the
    /// Title entry rather than on an import source.
    /// </summary>
    private ObservableCollection<DisplayImportOptions> _importContactsOptions = new ObservableCollection<DisplayImportOptions>();
    public ObservableCollection<DisplayImportOptions> ImportContactsOptions { get => _importContactsOptions; set { SetProperty(ref _importContactsOptions, value); } }

    private DisplayImportOptions _selectedImportType;
    /// <summary>
    /// Passed unchanged to BrowseContacts.ImportContacts together with ContactsLocation and
    /// _appendOption.
    /// </summary>
    public DisplayImportOptions SelectedImportType { get => _selectedImportType; set => SetProperty(ref _selectedImportType, value); }

    private string _productName = string.Empty;
    public string ProductName { get => _productName; set => SetProperty(ref _productName, value); }

    /// <summary>
    /// Taken from the first stored preferences record in the constructor, and used there to pick
    /// RTL and the shortcut keys; ResetApp clears its push fields and saves it.
    /// </summary>
    public Preferences UserPreferences { get; set; }

    INativeLogger _nativelogger;
    IRegionManager _regionManager;
    IEventAggregator _ea;
    IPlatformNavigation _platformNavigation;
    ISettingsService _settingsService;
    IContactsService _contactsService;
    ICSVStringResource _csvstringResource;
    ITabScreenCommands _tabScreenCommands;
    IBackgroundService _backgroundService;
    IToastNotificationService _toastService;
    IMacOSNotifications _macOSNotificationService;
    IRegistrationControl _registrationControl;
    ICallControl _callcontrol;
    ISIPProvisioning _sipprovisioning;
    IAppConfiguration _appConfig;
    IStringResource _stringResource;
    IErrorMessageResource _errorResource;
    IFilePickerService _filePickerService;
    IDialogService _dialogService;

    /// <summary>
    /// Created anew on every browse and read by ImportContacts; before the first browse it is null,
    /// so an import does nothing except clear the location and dismiss.
    /// </summary>
    BrowseContacts? _bc;

    CallDisplayInfo _info;

    /// <summary>
    /// Holds the first stored config record and is reloaded from the settings service in several
    /// handlers, so another reference held elsewhere can point to a different object after a
    /// reload.
    /// </summary>
    private Config _config;
    public Config Config { get => _config; set => SetProperty(ref _config, value); }

    /// <summary>
    /// Set only by AppendContacts and EraseImportNewContact; until either runs it holds the enum's
    /// default value.
    /// </summary>
    AppendContactsOption _appendOption;

    private AccountInfo _accountInfo;
    public AccountInfo accountInfo { get => _accountInfo; set => SetProperty(ref _accountInfo, value); }

    /// <summary>
    /// Each of these flags pairs with ShowDialog: the matching HideShow handler sets both to true
    /// to show an overlay and both to false to hide it.
    /// </summary>
    private bool _deleteContactVisible;
    private bool _deleteGroupVisible;
    private bool _deleteAccountVisible;
    private bool _renameGroupVisible;
    private bool _newGroupVisible;

    public bool DeleteContactVisible { get => _deleteContactVisible; set => SetProperty(ref _deleteContactVisible, value); }
    public bool DeleteGroupVisible { get => _deleteGroupVisible; set => SetProperty(ref _deleteGroupVisible, value); }
    public bool DeleteAccountVisible { get => _deleteAccountVisible; set => SetProperty(ref _deleteAccountVisible, value); }
    public bool RenameGroupVisible { get => _renameGroupVisible; set => SetProperty(ref _renameGroupVisible, value); }
    public bool NewGroupVisible { get => _newGroupVisible; set => SetProperty(ref _newGroupVisible, value); }

    private bool _showDialog;
    /// <summary>
    /// Shared by every mobile overlay, including errors, deletes, group edits, file offers and room
    /// invites; hiding any one of them sets it false whatever the other visibility flags hold.
    /// </summary>
    public bool ShowDialog { get => _showDialog; set => SetProperty(ref _showDialog, value); }

    private bool _displayErrorVisible;
    public bool DisplayErrorVisible { get => _displayErrorVisible; set => SetProperty(ref _displayErrorVisible, value); }

    /// <summary>
    /// Stops HideShowDisplayError from handling its own republished DisplayErrorEvent. It starts
    /// false, so a string error published straight to that event shows nothing until a caller sets
    /// it true or a hide event has run.
    /// </summary>
    private bool _isHandlingDisplayErrorEvent;

    // File offer dialog state (iOS/Android)
    private bool _fileOfferVisible;
    /// <summary>
    /// Set by ShowFileOffer on mobile only; desktop uses a FileOfferDialog instead.
    /// </summary>
    public bool FileOfferVisible { get => _fileOfferVisible; set => SetProperty(ref _fileOfferVisible, value); }

    private string _fileOfferMessage = string.Empty;
    public string FileOfferMessage { get => _fileOfferMessage; set => SetProperty(ref _fileOfferMessage, value); }

    /// <summary>
    /// Holds a single offer, so a second offer that arrives before the user answers replaces the
    /// first and only the newest is accepted or rejected.
    /// </summary>
    private XmppFileOfferInfo? _pendingFileOfferInfo;

    public DelegateCommand AcceptFileOfferCommand { get; private set; }
    public DelegateCommand DenyFileOfferCommand { get; private set; }

    // Room invitation dialog state (iOS/Android)
    private bool _roomInviteVisible;
    public bool RoomInviteVisible { get => _roomInviteVisible; set => SetProperty(ref _roomInviteVisible, value); }

    private string _roomInviteMessage = string.Empty;
    public string RoomInviteMessage { get => _roomInviteMessage; set => SetProperty(ref _roomInviteMessage, value); }

    /// <summary>
    /// Same single-slot rule as the file offer: a newer invitation replaces an unanswered one.
    /// </summary>
    private XmppRoomInvitationInfo? _pendingRoomInvitation;

    public DelegateCommand AcceptRoomInviteCommand { get; private set; }
    public DelegateCommand DeclineRoomInviteCommand { get; private set; }

    private FlowDirection _rtl;
    /// <summary>
    /// Set once in the constructor from the stored language; a change of language later does not
    /// update it here.
    /// </summary>
    public FlowDirection RTL { get => _rtl; set => SetProperty(ref _rtl, value); }

    /// <summary>
    /// Replaced with a new collection, not changed in place, both in the constructor and in
    /// UpdateLaunchShortcut, so bindings get a property change for the whole list.
    /// </summary>
    public ObservableCollection<ShortcutKey> ShortcutKeys { get; set; } = new ObservableCollection<ShortcutKey>();

    private ShortcutKey _sIPAccountsKey;

    public ShortcutKey SIPAccountsKey { get => _sIPAccountsKey; set => SetProperty(ref _sIPAccountsKey, value); }

    private bool _logotrigger;

    /// <summary>
    /// The value itself carries no meaning; logo views react to the change notification raised each
    /// time UpdateLogo or UpdateAboutLogo flips it.
    /// </summary>
    public bool LogoTrigger { get => _logotrigger; set => SetProperty(ref _logotrigger, value); }
    /// <summary>
    /// The platform notification service is resolved from the container instead of injected:
    /// Windows gets only the toast service and macOS only the macOS service, and IncomingCall
    /// relies on that pairing. Every step after field assignment sits in one try block whose
    /// failure is logged and swallowed, so any subscription or command after the failing line stays
    /// unset.
    /// </summary>
    public MainPageViewModel(IRegionManager regionManager, ITabScreenCommands tabScreenCommands, IStringResource stringResource, IErrorMessageResource errorResource, IEventAggregator ea, ISettingsService settingsService, IBackgroundService backgroundService, IRegistrationControl registrationControl, ICallControl callcontrol, ISIPProvisioning sipprovisioning, IContactsService contactsService, IFilePickerService filePickerService,ICSVStringResource csvstringResource, IDialogService dialogService, INativeLogger nativelogger,IPlatformNavigation platformNavigation, ILogger<MainPageViewModel> log)
    {
        var container = Prism.Ioc.ContainerLocator.Container;
        if (OperatingSystem.IsWindows())
        {
            _toastService = container.Resolve<IToastNotificationService>();
        }
        else if (OperatingSystem.IsMacOS())
        {
            _macOSNotificationService = container.Resolve<IMacOSNotifications>();
        }
        _log = log;
        _nativelogger = nativelogger;
        _regionManager = regionManager;
        _ea = ea;
        _settingsService = settingsService;
        _contactsService = contactsService;
        _backgroundService = backgroundService;
        _tabScreenCommands = tabScreenCommands;
        _registrationControl = registrationControl;
        _callcontrol = callcontrol;
        _sipprovisioning = sipprovisioning;
        _stringResource = stringResource;
        _csvstringResource = csvstringResource;
        _filePickerService = filePickerService;
        _platformNavigation = platformNavigation;

        // _appConfig holds the app-level settings (session cloud, cloud type, external
        // provisioning, app version) that every provisioning branch below reads.
        _appConfig = settingsService.AppConfig();
        _errorResource = errorResource;
        _dialogService = dialogService;
        // Config can be null when no config record exists, since FirstOrDefault returns null on an
        // empty sequence.
        Config = settingsService.Config.FirstOrDefault();

        
        try
        {
            nativelogger.LogInfo("MainPageViewModel constructor");
            // With ThreadOption.UIThread, Prism delivers each handler on the UI thread whatever
            // thread publishes. These per-instance subscriptions are made again by every new
            // instance, unlike the guarded ones.
            ea.GetEvent<SendIncomingMessageToast>().Subscribe(IncomingMessage, ThreadOption.UIThread);
            _ea.GetEvent<ShowErrorMessageEvent>().Subscribe(ShowProvisioningErrorMessage, ThreadOption.UIThread);
            _ea.GetEvent<ShowBasicErrorMessageEvent>().Subscribe(ShowBasicErrorMessage, ThreadOption.UIThread);
            _ea.GetEvent<ShowLicenseError>().Subscribe(LicenseError, ThreadOption.UIThread);
            _ea.GetEvent<ProductNameUpdateNotification>().Subscribe(UpdateProductName, ThreadOption.UIThread);
            ea.GetEvent<LaunchVideoViewNotification>().Subscribe(LaunchVideoWindow, ThreadOption.UIThread);
            ea.GetEvent<QuitApplication>().Subscribe(QuitCalled, ThreadOption.UIThread);
            // Subscribe only once across all instances.
            if (!_resetAppSubscribed)
            {
                _resetAppSubscribed = true;
                // Runs on a background thread and holds a strong reference to this instance, so
                // the reset handler stays reachable even if nothing else refers to the view model;
                // ResetApp therefore marshals to the UI thread itself.
                ea.GetEvent<ResetAppEvent>().Subscribe(ResetApp, ThreadOption.BackgroundThread, keepSubscriberReferenceAlive: true);
            }
            // The real window close happens in ExitApplication on this event; QuitApplication only
            // starts the controlled shutdown.
            ea.GetEvent<ReadyExitApplication>().Subscribe(ExitApplication, ThreadOption.UIThread);

            // ===== Error message handling Begin =====
            _ea.GetEvent<DisplayErrorEvent>().Subscribe(HideShowDisplayError, ThreadOption.UIThread);
            // The HideShow handlers get the event payload as an object and decide from its runtime
            // type whether to show or hide their overlay.
            _ea.GetEvent<DeleteContactEvent>().Subscribe(HideShowDeleteContact, ThreadOption.UIThread);
            _ea.GetEvent<DeleteAccountEvent>().Subscribe(HideShowDeleteAccount, ThreadOption.UIThread);
            _ea.GetEvent<DeleteGroupEvent>().Subscribe(HideShowDeleteGroup, ThreadOption.UIThread);
            _ea.GetEvent<RenameGroupEvent>().Subscribe(HideShowRenameGroup, ThreadOption.UIThread);
            _ea.GetEvent<NewGroupEvent>().Subscribe(HideShowNewGroup, ThreadOption.UIThread);
            // Start-up is driven by events rather than by the constructor; OnInitialised guards
            // itself so that the first of these events wins.
            _ea.GetEvent<MainWindowsLoaded>().Subscribe(OnInitialised, ThreadOption.UIThread);
            // On desktop the URL provisioning event also triggers the initialisation.
            if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
            {
                ea.GetEvent<MacOSHandleURlEventProvisioning>().Subscribe(OnInitialised, ThreadOption.UIThread);
            }
            // Guard against accumulating one identical subscription per
            // MainPageViewModel instance — see class-level _incomingCallSubscribed.
            if (!_incomingCallSubscribed)
            {
                _incomingCallSubscribed = true;
                _ea.GetEvent<IncomingCallCreated>().Subscribe(IncomingCall, ThreadOption.UIThread);
                // Like the incoming-call subscription, this call-screen subscription belongs only
                // to the first instance.
                _ea.GetEvent<ShowCallScreenNotification>().Subscribe(ShowCallScreen, ThreadOption.UIThread);
            }
            _ea.GetEvent<SIPConfigInit>().Subscribe(SIPConfigReady, ThreadOption.UIThread);
            _ea.GetEvent<SignInResultEvent>().Subscribe(SignInResult, ThreadOption.UIThread);
            // No thread option is given here, so Prism runs the handler on the publisher's thread;
            // the access check either calls UpdateLogo directly or posts it to the UI thread.
            _ea.GetEvent<UpdateLogoNotification>().Subscribe((url) =>
            {
                if (Dispatcher.UIThread.CheckAccess())
                    UpdateLogo(url);
                else
                    Dispatcher.UIThread.Post(() => UpdateLogo(url));
            });
            // Uses UIThread delivery, unlike the logo subscription above, but UpdateAboutLogo
            // moves its download off the UI thread anyway.
            _ea.GetEvent<UpdateAboutImageNotification>().Subscribe(UpdateAboutLogo, ThreadOption.UIThread);
            _ea.GetEvent<UpdateShortcutEvent>().Subscribe(UpdateLaunchShortcut, ThreadOption.UIThread);
            ea.GetEvent<NavigateToSipLoginEvent>().Subscribe(ShowSipLogin, ThreadOption.UIThread);
            // Buddy subscription and file offer handling
            ea.GetEvent<XmppSubscriptionRequestEvent>().Subscribe(ShowBuddyRequest, ThreadOption.UIThread);
            ea.GetEvent<XmppFileOfferEvent>().Subscribe(ShowFileOffer, ThreadOption.UIThread);

            // Set the product name
            var tmpConfig = _settingsService.Config;
            // The null-conditionals give an empty string when there is no config record or no
            // account name.
            var accountName = tmpConfig?.FirstOrDefault()?.accountName ?? "";
            var tmpCloudType = _appConfig.SessionCloudType();
            // When session cloud is on, is not Whitelabel and the stored account name is empty,
            // ProductName keeps its empty start value until a ProductNameUpdateNotification
            // arrives.
            if (!_appConfig.SessionCloud())
            {
                // DNS provisioning: product name = app name
                ProductName = settingsService.AppConfig().ProductName();
            }
            else if (tmpCloudType == "Whitelabel")
            {
                // Whitelabel: product name = app name
                ProductName = settingsService.AppConfig().ProductName();
                accountName = _appConfig.AccountName();
            }
            else if (accountName != null && accountName != "")
            {
                // Non-whitelabel: product name comes from provisioning
                ProductName = accountName;
            }


            
            // ===== Event handler initialisation =====
            LaunchAccountsShortcutKeyCommand = new DelegateCommand(LaunchAccountsShortcutKey);
            // Commands are built after all the subscriptions, so an event that fires before this
            // point finds them still null.
            NewGroupCommand = new DelegateCommand(CreateNewGroup);
            AddContactCommand = new DelegateCommand(AddContact);
            ShowImportContactsCommand = new DelegateCommand(ShowImportContactsOptions);
            ImportContactsCommand = new DelegateCommand(ImportContacts);
            BrowseContactsLocationCommand = new DelegateCommand(BrowseContactsLocation);
            AppendContactsCommand = new DelegateCommand<object>(AppendContacts);
            EraseContactsCommand = new DelegateCommand<object>(EraseImportNewContact);

            ShowIncomingCallCommand = new DelegateCommand<CallDisplayInfo>(ShowIncomingCall);
            ShowCallScreenCommand = new DelegateCommand<CallDisplayInfo>(ShowCallScreen);
            CloseCallScreenCommand = new DelegateCommand(CloseCallScreen);
            ShowSplashScreenCommand = new DelegateCommand(ShowSplashScreen);
            ShowProvisioningViewCommand = new DelegateCommand<object>(ShowProvisioningScreen);
            ShowMainScreenCommand = new DelegateCommand<object>(ShowMainScreen);

            AcceptFileOfferCommand = new DelegateCommand(AcceptFileOffer);
            DenyFileOfferCommand = new DelegateCommand(DenyFileOffer);
            AcceptRoomInviteCommand = new DelegateCommand(AcceptRoomInvite);
            DeclineRoomInviteCommand = new DelegateCommand(DeclineRoomInvite);
            // Room invitations share the overlay scheme of file offers: a dialog on desktop and
            // the RoomInvite flags on mobile.
            _ea.GetEvent<XmppRoomInvitationEvent>().Subscribe(OnRoomInvitationReceived, ThreadOption.UIThread);

            // ShowMainScreen both handles and republishes this event, which is how it retries
            // while calls are still on screen.
            _ea.GetEvent<ShowMainScreenNotification>().Subscribe(ShowMainScreen, ThreadOption.UIThread);

            // Register shared composite commands only once.
            if (!_compositeCommandsRegistered)
            {
                _compositeCommandsRegistered = true;
                // Only ShowMainScreen, call, incoming-call, splash and provisioning commands are
                // shared; the contact and file commands stay local to this view model.
                _tabScreenCommands.ShowMainScreenCompositeCommand.RegisterCommand(ShowMainScreenCommand);
                _tabScreenCommands.ShowCallScreenCompositeCommand.RegisterCommand(ShowCallScreenCommand);
                _tabScreenCommands.CloseCallScreenCompositeCommand.RegisterCommand(CloseCallScreenCommand);
                _tabScreenCommands.ShowIncomingCallCompositeCommand.RegisterCommand(ShowIncomingCallCommand);
                _tabScreenCommands.ShowSplashScreenCompositeCommand.RegisterCommand(ShowSplashScreenCommand);
                _tabScreenCommands.ShowProvisioningViewCompositeCommand.RegisterCommand(ShowProvisioningViewCommand);
            }


            // UserPreferences is dereferenced right away, so a missing preferences record throws
            // here and the catch below skips the rest of the set-up.
            UserPreferences = _settingsService.UserPreferences.FirstOrDefault();
            // Exact, case-sensitive match on the stored language name; any other value, including
            // a different spelling, gives left-to-right.
            if (UserPreferences.language == "Arabic")
            {
                RTL = FlowDirection.RightToLeft;
            }
            else
            {
                RTL = FlowDirection.LeftToRight;
            }

            // A copy of the stored list, so edits made through this collection do not touch the
            // preferences object until they are saved elsewhere.
            ShortcutKeys = new ObservableCollection<ShortcutKey>(UserPreferences.ShortcutKeys);
            // Null when no shortcut has the LaunchAccounts action.
            SIPAccountsKey = ShortcutKeys.FirstOrDefault(k => k.Action =="LaunchAccounts");

            // Set up the import options combo box
            ImportContactsOptions.Add(new DisplayImportOptions(_stringResource.GetString(ImportContactsOption.Title.ToString()) ?? ImportContactsOption.Title.ToString(), ImportContactsOption.Title));
            // Each label falls back to the enum member name when the string resource returns null
            // for that key.
            ImportContactsOptions.Add(new DisplayImportOptions(_stringResource.GetString(ImportContactsOption.ImportCSV.ToString()) ?? ImportContactsOption.ImportCSV.ToString(), ImportContactsOption.ImportCSV));

            ImportContactsOptions.Add(new DisplayImportOptions(_stringResource.GetString(ImportContactsOption.ImportWebservice.ToString()) ?? ImportContactsOption.ImportWebservice.ToString(), ImportContactsOption.ImportWebservice));
            // Title is added first, so the selection starts on the Title entry.
            SelectedImportType = ImportContactsOptions.First();


            // Every overlay starts hidden no matter what state was left in the backing fields.
            ShowDialog = false;
            DeleteContactVisible = false;
            DeleteAccountVisible = false;
            DeleteGroupVisible = false;
            RenameGroupVisible = false;
            NewGroupVisible = false;
            DisplayErrorVisible = false;

            nativelogger.LogInfo("MainPageViewModel constructor Exit");
        }
        catch(Exception ex)
        {
            // The error goes only to the native logger, as the stack trace when there is one and
            // otherwise the message, and the constructor returns normally.
            nativelogger.LogInfo(ex.StackTrace ?? ex.Message);
        }

    }

    private void UpdateLaunchShortcut()
    {
        // Reads the stored preferences again rather than the UserPreferences property, so the
        // UserPreferences object keeps its old ShortcutKeys list.
        var p = _settingsService.UserPreferences.FirstOrDefault();

        ShortcutKeys = new ObservableCollection<ShortcutKey>(p.ShortcutKeys);
        SIPAccountsKey = ShortcutKeys.FirstOrDefault(k => k.Action == "LaunchAccounts");

    }

    // This function is handling the updating of the logo url received from the license check
    private void UpdateLogo(string logourl)
    {
        // Work runs on the thread pool so the download never blocks the caller; the task is
        // discarded, so its only error reporting is the catch inside it.
        _ = Task.Run(async () =>
        {
            try
            {
                using HttpClient webClient = new HttpClient();
                // Fixed two-second wait before each download, applied to every logo update.
                await Task.Delay(2000);
                // A relative or malformed URL throws here and ends up in the catch below, logged
                // with the original string.
                Uri uri = new Uri(logourl);
                _log.LogInformation("UpdateLogo: downloading logo from {Url}", uri);
                var img = await webClient.GetByteArrayAsync(uri);
                _log.LogInformation("UpdateLogo: downloaded {Bytes} bytes from {Url}", img?.Length ?? 0, uri);
                // Awaited, so an exception while saving on the UI thread also reaches the catch.
                // The config is reloaded from storage before changing it so that the saved record
                // gets the new image.
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    Config = _settingsService.Config.FirstOrDefault();
                    Config.LogoImage = img;
                    _settingsService.UpdateConfig(Config);

                    // Toggle to indicate to logos that an update has occurred
                    LogoTrigger = !LogoTrigger;
                });
            }
            catch (Exception e)
            {
                _log.LogError(e, "UpdateLogo: failed to download/persist logo from {Url}: {Message}", logourl, e.Message);
            }
        });
    }

    /// <summary>
    /// Same delay-download-save sequence as UpdateLogo, but it writes AboutImage and has no
    /// try/catch of its own. It flips the same LogoTrigger, so both logo kinds refresh on either
    /// update.
    /// </summary>
    private void UpdateAboutLogo(string logourl)
    {
        _ = Task.Run(async () =>
        {
            using HttpClient webClient = new HttpClient();
            await Task.Delay(2000);
            Uri uri = new Uri(logourl);
            var img = await webClient.GetByteArrayAsync(uri);
            _ = Dispatcher.UIThread.InvokeAsync(() =>
            {
                Config = _settingsService.Config.FirstOrDefault();
                Config.AboutImage = img;
                _settingsService.UpdateConfig(Config);

                // Toggle to indicate to logos that an update has occurred
                LogoTrigger = !LogoTrigger;
            });
        });
    }

    private void QuitCalled()
    {
        // Starts the registration layer's shutdown; the application itself is closed only when
        // ReadyExitApplication reaches ExitApplication.
        _registrationControl.StartControlledShutdown();
    }

    // Prevents a second reset from running while one is still in progress.
    private bool _resetInProgress;

    // Static so that the reset subscription is made only once across instances.
    private static bool _resetAppSubscribed;

    /// <summary>
    /// Order matters: stop reprovisioning, disable every account, wait, tear down state machines,
    /// delete stored data, reset the config on the UI thread, save, reset provisioning and the user
    /// agent, then navigate to login. async void, so every failure must be caught inside; the catch
    /// logs it and skips the steps that remain.
    /// </summary>
    private async void ResetApp()
    {
        _nativelogger.LogInfo("ResetApp: event received");
        if (_resetInProgress)
        {
            _log.LogInformation("ResetApp: reset already in progress");
            _nativelogger.LogInfo("ResetApp: reset already in progress");
            return;
        }
        _resetInProgress = true;

        try
        {
            _log.LogInformation("ResetApp: clearing provisioning and SIP profiles");
            _nativelogger.LogInfo("ResetApp: clearing provisioning and SIP profiles");

            _sipprovisioning.StopReprovisionTimer();

            // Both references are captured once, so the same objects are changed and saved even if
            // the Config or UserPreferences properties are replaced during the awaits.
            var config = Config;
            var userPreferences = UserPreferences;

            // The lists are copied on the UI thread because the config collections are UI-bound;
            // the loops below walk these copies while the originals are cleared later on.
            var configSnapshots = await Dispatcher.UIThread.InvokeAsync(() =>
                (accounts: config.brandProfile.ToList(),
                 helpLinks: config.helplinks.ToList()));

            // Copied with ToList so that removing accounts later does not change the collection
            // being enumerated.
            var accounts = _settingsService.SIPAccounts.ToList();
            foreach (var account in accounts)
            {
                // Each account is marked disabled before its notification goes out, so the
                // notification carries the disabled state.
                account.AccountEnabled = false;
                _registrationControl.SendAccountDisabledNotification(account);
            }

            // Short grace period so the disabled notifications can be processed
            // before the state machines are torn down.
            await Task.Delay(500);

            // Runs only after every account has been disabled and the grace period has passed.
            _registrationControl.ClearStateMachines();

            foreach (var account in accounts)
            {
                _settingsService.RemoveSIPAccount(account);
            }

            _contactsService.RemoveContacts();
            _contactsService.RemoveGroups();

            foreach (var account in configSnapshots.accounts)
            {
                // Each removal has its own empty catch, so a brand-profile entry that cannot be
                // removed neither stops the loop nor aborts the reset.
                try { _settingsService.RemoveSIPAccount(account); } catch { }
            }

            // Copied before removal for the same reason as the SIP accounts.
            var xmppProfiles = _settingsService.XmppProfiles.ToList();
            foreach (var xmppProfile in xmppProfiles)
            {
                _settingsService.RemoveXmppProfile(xmppProfile);
            }

            foreach (var helpLink in configSnapshots.helpLinks)
            {
                _settingsService.RemoveHelpLink(helpLink);
            }

            // The config fields are reset on the UI thread because bound views read them; the
            // provisioning credentials, the initialised flag and the version all go back to their
            // first-run values.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                config.brandProfile.Clear();
                config.LogoImage = null;
                config.helplinks.Clear();
                config.initialised = false;
                config.operatorcode = "";
                config.provisioningpassword = "";
                config.provisioningusername = "";
                config.version = 0;
                config.externalProvisioning = false;
                config.updateprovisioning = false;

                // Only the push-related preference fields are cleared; language, shortcuts and
                // alert settings survive a reset.
                if (userPreferences != null)
                {
                    userPreferences.resolvedpush = string.Empty;
                    userPreferences.resolvedpuship = string.Empty;
                    userPreferences.lastPushProbeUtc = null;
                }
            });

            // Saved after the UI-thread block has finished, so the stored record matches what the
            // views now show.
            _settingsService.UpdateConfig(config);
            if (userPreferences != null)
            {
                _settingsService.UpdatePreferences(userPreferences);
            }

            _sipprovisioning.ResetState();
            // Full teardown of the user agent and the SIP log.
            _registrationControl.DestroyUserAgent();
            SipEngine.ClearSipLog();

            // Navigation must happen on the UI thread; reaching this point also means no earlier
            // step threw.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                _platformNavigation.NavigateToLoginScreen();
            });

            _nativelogger.LogInfo("ResetApp: completed; login navigation requested");
        }
        catch (Exception e)
        {
            _log.LogError(e, "ResetApp: failed while clearing provisioning state");
            _nativelogger.LogInfo("ResetApp: failed while clearing provisioning state: " + e.Message);
        }
        finally
        {
            // Cleared even after a failure, so a later reset event can try again.
            _resetInProgress = false;
        }

    }

    /// <summary>
    /// Desktop only; on Android and iOS the event is ignored here. The background thread is stopped
    /// first, then the main window is closed and the desktop lifetime shut down. If the lifetime is
    /// not a classic desktop one, only the background thread stops.
    /// </summary>
    private void ExitApplication()
    {
        if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
        { 
            _backgroundService.StopThread();

            var lifetime = Avalonia.Application.Current!.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            if (lifetime != null)
            {
                // Close the active view
                lifetime.MainWindow.Close();

                lifetime.Shutdown();

            }
        }
    }

    private void AppendContacts(object option)
    {
        // The parameter must be a boxed bool; unboxing null throws NullReferenceException and any
        // other type throws InvalidCastException. true maps to Append and false to Erase.
        var selected = (bool)option;
        _appendOption = selected ? AppendContactsOption.Append : AppendContactsOption.Erase;
    }

    private void EraseImportNewContact(object option)
    {
        var selected = (bool)option;
        // The reverse mapping of AppendContacts: true here means Erase, so a checked Erase option
        // and an unchecked Append option give the same result.
        _appendOption = selected ? AppendContactsOption.Erase : AppendContactsOption.Append;
    }

    /// <summary>
    /// Import the contacts
    /// </summary>
    private void ImportContacts()
    {
        // The import runs through the BrowseContacts object that made the last selection; the
        // location is cleared and the dialog dismissed even when no selection was ever made.
        _bc?.ImportContacts(ContactsLocation, SelectedImportType, _appendOption);
        ContactsLocation = "";
        _ea.GetEvent<DismissImportContacts>().Publish();
    }

    /// <summary>
    /// Let the user browse the filesystem for the contact file
    /// </summary>
    private async void BrowseContactsLocation()
    {
        // A new BrowseContacts object replaces any earlier one, and its result overwrites
        // ContactsLocation when the picker returns.
        _bc = new BrowseContacts(_filePickerService, _contactsService, _csvstringResource, _errorResource, _ea);
        ContactsLocation = await _bc.BrowseContactsLocation();
    }

    /// <summary>
    /// Display the import options dialog
    /// </summary>
    private void ShowImportContactsOptions()
    {
        
        // ImportContactsEvent goes out before the modal ImportContacts dialog opens; every result
        // falls through to break, so how the dialog closes changes nothing here.
        _ea.GetEvent<ImportContactsEvent>().Publish();
        DialogParameters parameters = new DialogParameters
        {
            { "WindowName", "MediumWindow"},
        };
        _dialogService.ShowDialog("ImportContacts", parameters, r =>
        {
            switch (r.Result)
            {
                case ButtonResult.Cancel:
                    break;
                case ButtonResult.OK:
                    break;
                default:
                    break;
            }
        });

    }

    /// <summary>
    /// Add a new contact
    /// </summary>
    private void AddContact()
    {
        // Only publishes an event; the subscriber does the navigation to the add-contact view.
        _ea.GetEvent<NavigateAddContact>().Publish();
    }

    /// <summary>
    /// Create a new group
    /// </summary>
    private void CreateNewGroup()
    {
        // Only publishes an event; the new-group overlay is shown when a NewGroupEvent carrying a
        // Group arrives.
        _ea.GetEvent<NewGroupCreateEvent>().Publish();
    }

    /// <summary>
    /// Update the product name
    /// </summary>
    /// <param name="name"></param>
    private void UpdateProductName(string name)
    {
        // Null or empty names are ignored, so the current product name stays.
        if (name != null && name != "")
        {
            ProductName = name;
        }
    }

    // One-shot guard: the initialisation runs only once.
    private bool _initialized;

    /// <summary>
    /// Start-up router. With session cloud off it goes straight to the main view. Otherwise the
    /// credential scheme decides: scsc is external provisioning with operator code and password,
    /// scloc is local provisioning by token or by listed accounts, and any other scheme goes
    /// through full provisioning. For example, session cloud on, scheme scloc, a non-empty token
    /// and no accounts leads to FetchTokenAndProvision.
    /// </summary>
    private void OnInitialised()
    {
        if (_initialized) return;
        _initialized = true;

        _log.LogInformation("OnInitialised ");
        if (_appConfig == null)
        {
            // Returns without navigating, and because _initialized is already set, later loaded
            // events cannot retry.
            return;
        }
        var sessionCloud = _appConfig.SessionCloud();
        var cloudType = _appConfig.SessionCloudType();

        Config = _settingsService.Config?.FirstOrDefault();
        var external_provisioning = false;
        // Read separately from Config but from the same source, only to get the stored
        // external-provisioning flag.
        var localConfig = _settingsService.Config?.FirstOrDefault();
        // External provisioning comes from the app configuration for Whitelabel,
        // otherwise from the stored config.
        if (cloudType == "Whitelabel")
        {
            // Whitelabel takes the flag from the app configuration; every other cloud type takes
            // it from the stored config and treats a missing config as false.
            external_provisioning = _appConfig.ExternalProvisioning();
        }
        else
        {
            external_provisioning = localConfig?.externalProvisioning ?? false;
        }

        if (sessionCloud == false)
        {
            // With session cloud off nothing needs provisioning, so the app start event is sent
            // before any navigation.
            SendAppStartEvent();
            _platformNavigation.NavigateToMainView();
            // With no SIP accounts the settings view is shown so the user can add one; otherwise
            // the dial pad.
            if (_settingsService.SIPAccounts.Count == 0)
            {
                _platformNavigation.NavigateToSettings();
            }
            else
            {
                _platformNavigation.NavigateToDialPad();
            }
            var scheme = _settingsService.CredentialsProvider().Scheme;
            // A tel or callto launch link carries a number; it is published two seconds later on a
            // pool thread, giving the dial pad time to appear first. A null number is sent as an
            // empty string.
            if (scheme == "tel" || scheme == "callto")
            {
                var number = _settingsService.CredentialsProvider().DialledNumber;
                _log.LogInformation("tel uri " + number);
                _ = Task.Run(async () =>
                {
                    await Task.Delay(2000);
                    _ea.GetEvent<TeluriNotification>().Publish(number ?? string.Empty);
                });
            }

        }
        else
        {
            bool credentialsPresent = false;
            try
            {
                var scheme = _settingsService.CredentialsProvider().Scheme;
                // scsc link: both operator code and password must be non-empty before they are
                // copied into the in-memory Config and counted as present; otherwise the
                // configuration methods run as if none were given.
                if (scheme == "scsc")
                {
                    _log.LogInformation("OnInitialised() Scheme scsc external provisioning");
                    string? operatorCode = _settingsService.CredentialsProvider().UserName;
                    string? password = _settingsService.CredentialsProvider().Password;
                    if (operatorCode != null && operatorCode != "" && password != null && password != "")
                    {
                        credentialsPresent = true;
                        Config.operatorcode = operatorCode;
                        Config.provisioningpassword = password;
                    }

                    if (cloudType == "Whitelabel")
                    {
                        _log.LogInformation("OnInitialised() Whitelabel external provisioning");
                        WhitelabelConfiguration(external_provisioning, credentialsPresent);
                    }
                    else
                    {
                        _log.LogInformation("OnInitialised() Generic external provisioning");
                        GenericConfiguration(credentialsPresent, scheme);
                    }
                }
                else if (scheme == "scloc")
                {
                    _log.LogInformation("OnInitialised() scheme scloc local provisioning");
                    // Locally provisioned: either a token that still has to be fetched,
                    // or the SIP accounts supplied directly.
                    var credentials = _settingsService.CredentialsProvider();
                    // Token form: a provisioning token and no listed accounts. A missing or empty
                    // SipAccounts array counts as none.
                    if (!string.IsNullOrEmpty(credentials.ProvisioningToken)
                        && (credentials.SipAccounts == null || credentials.SipAccounts.Length == 0))
                    {
                        _log.LogInformation("OnInitialised() scloc token form - fetching config");
                        FetchTokenAndProvision(credentials.ProvisioningToken, credentials.ProvisioningHost, cloudType);
                    }
                    else if (cloudType == "Whitelabel")
                    {
                        _log.LogInformation("OnInitialised() Whitelabel scloc local provisioning");
                        // Reads SipAccounts directly; this branch is reached when SipAccounts is
                        // non-empty or the token is empty.
                        var hasAccounts = _settingsService.CredentialsProvider().SipAccounts.Length > 0;
                        LocalWhitelabelConfiguration(hasAccounts);
                    }
                    else
                    {
                        _log.LogInformation("OnInitialised() Generic scloc local provisioning");
                        var providerId = _settingsService.CredentialsProvider().ProviderId;
                        var accounts = _settingsService.CredentialsProvider().SipAccounts;
                        // Needs both a provider id and at least one account; the provider id
                        // becomes the operator code with an empty password.
                        if (providerId != null && providerId != "" && accounts.Length > 0)
                        {
                            credentialsPresent = true;
                            Config.operatorcode = providerId;
                            Config.provisioningpassword = "";
                        }
                        LocalGenericConfiguration(credentialsPresent);
                    }
                }
                else if (sessionCloud)
                {
                    // Go through full provisioning
                    if (cloudType == "Whitelabel")
                    {
                        WhitelabelConfiguration(external_provisioning, false);
                    }
                    else
                    {
                        // A null scheme is passed on as an empty string.
                        GenericConfiguration(false, scheme ?? string.Empty);
                    }

                    // A dialled number arriving with the link is called after a short delay.
                    if (scheme == "tel" || scheme == "callto")
                    {
                        var number = _settingsService.CredentialsProvider().DialledNumber;
                        _log.LogInformation("tel uri " + number);
                        _ = Task.Run(async () =>
                        {
                            await Task.Delay(2000);
                            _ea.GetEvent<TeluriNotification>().Publish(number ?? string.Empty);
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the session-cloud branch is logged as information with the
                // message only, and start-up ends without navigation.
                _log.LogInformation(e.Message);
            }

        }
    }

    // Fetches the provisioning data for a locally provisioned token link and then
    // runs the same local configuration as the direct form.
    private async void FetchTokenAndProvision(string token, string host, string type)
    {
        TokenProvisionResult res;
        try
        {
            res = await Prism.Ioc.ContainerLocator.Container
                .Resolve<ITokenProvisioningFetcher>()
                .FetchAsync(token, host);
        }
        catch (Exception e)
        {
            _log.LogError(e, "Token provisioning fetch threw: {Message}", e.Message);
            res = TokenProvisionResult.Failure(TokenProvisionStatus.Network);
        }

        // Apply the result on the UI thread.
        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            // On failure nothing is changed and no configuration runs; the user only sees the
            // error text for the status.
            if (!res.IsSuccess)
            {
                _log.LogWarning("Token provisioning failed: {Status}", res.Status);
                ShowBasicErrorMessage(TokenProvisionErrorText(res.Status));
                return;
            }

            var credentials = _settingsService.CredentialsProvider();
            // The fetched accounts are written into the credentials provider because the local
            // configuration methods read SipAccounts from it.
            credentials.SipAccounts = res.Wrapper!.sipaccounts;

            if (type == "Whitelabel")
            {
                _log.LogInformation("OnInitialised() Whitelabel scloc token provisioning");
                var hasAccounts = credentials.SipAccounts.Length > 0;
                LocalWhitelabelConfiguration(hasAccounts);
            }
            else
            {
                _log.LogInformation("OnInitialised() Generic scloc token provisioning");
                // Fall back to the provider id in the fetched data if the link had none.
                var providerId = string.IsNullOrEmpty(credentials.ProviderId)
                    ? res.Wrapper!.providerId
                    : credentials.ProviderId;
                credentials.ProviderId = providerId;
                var credentialsPresent = false;
                if (!string.IsNullOrEmpty(providerId) && credentials.SipAccounts.Length > 0)
                {
                    credentialsPresent = true;
                    Config.operatorcode = providerId;
                    Config.provisioningpassword = "";
                }
                LocalGenericConfiguration(credentialsPresent);
            }
            // XMPP accounts from the fetched data are provisioned after the SIP configuration, on
            // both the whitelabel and generic paths.
            LoginScreenViewModel.ProvisionXmppAccounts(_settingsService, _log, res.Wrapper!.xmppaccounts);
        });
    }

    /// <summary>
    /// NotFound and Expired share one message; RateLimited has its own; every other status, Network
    /// included, gets the connection message.
    /// </summary>
    private string TokenProvisionErrorText(TokenProvisionStatus status)
    {
        switch (status)
        {
            case TokenProvisionStatus.NotFound:
            case TokenProvisionStatus.Expired:
                return "This setup link has expired or was already used. Please ask your administrator to resend it.";

            case TokenProvisionStatus.RateLimited:
                return "Too many setup attempts. Please wait a moment and try again.";

            default:
                return "Could not reach the provisioning server. Please check your connection and try again.";
        }
    }

    private void SendAppStartEvent()
    {
        // A new AppStart event object is built for each call and handed to the background
        // service's connection channel.
        var ev = new AppStart();
        _backgroundService.SendConnectionEvent(ev);
    }

    /// <summary>
    /// With accounts present, a scloc link with at least one account first disables and deletes
    /// every stored SIP account, then setup runs from Config with the final flag false. Without
    /// accounts it only shows the main view and starts no setup.
    /// </summary>
    private void LocalWhitelabelConfiguration(bool accountsPresent)
    {
        _log.LogInformation(" + LocalWhitelabelConfiguration() ");
        var config = Config;
        if (accountsPresent)
        {
            if (_settingsService.CredentialsProvider().Scheme == "scloc" && _settingsService.CredentialsProvider().SipAccounts.Length > 0)
            {
                foreach(var account in _settingsService.SIPAccounts)
                {
                    _registrationControl.SendAccountDisabledNotification(account);
                    _registrationControl.DeleteSIPAccount(account);
                }
            }
            _sipprovisioning.SetupConfig(config.operatorcode, config.provisioningpassword, false, false);
        }
        else
        {
            _platformNavigation.NavigateToMainView();
        }
    }

    private void LocalGenericConfiguration(bool credentialsPresent)
    {
        var config = Config;
        // Existing accounts are replaced only when the link supplies at least one account, and
        // only when a setup follows below.
        if ((credentialsPresent || Config.initialised) &&
            _settingsService.CredentialsProvider().Scheme == "scloc" && _settingsService.CredentialsProvider().SipAccounts.Length > 0)
        {
            foreach(var account in _settingsService.SIPAccounts)
            {
                _registrationControl.SendAccountDisabledNotification(account);
                _registrationControl.DeleteSIPAccount(account);
            }
        }
        // An initialised config always re-runs setup with the final flag true, the value the
        // mobile log labels reprovision=true.
        if (Config.initialised)
        {
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                _log.LogInformation(
                    "LocalGenericConfiguration mobile reprovision requested operator={Operator} " +
                    "reprovision=true",
                    config.operatorcode);
                _sipprovisioning.SetupConfig(config.operatorcode, config.provisioningpassword, false, true);
                // On mobile the permission screens follow setup, whatever the account count.
                ShowPermissions();
            }
            else
            {
                _sipprovisioning.SetupConfig(config.operatorcode, config.provisioningpassword, false, true);
                // Desktop checks the account count after setup and any deletions above, choosing
                // SIP login or the dial pad.
                if (_settingsService.SIPAccounts.Count == 0)
                    ShowSipLogin();
                else
                    _platformNavigation.NavigateToDialPad();
            }
        }
        else
        {
            // Not initialised and no credentials: nothing is set up and no navigation happens
            // here.
            if (credentialsPresent)
            {
                _sipprovisioning.SetupConfig(config.operatorcode, config.provisioningpassword, false, false);
            }
        }
    }

    /// <summary>
    /// Only the first call id is used; an empty callId list throws, and the catch writes the stack
    /// trace to the console. videoopen stops a second window for the same call.
    /// </summary>
    private void LaunchVideoWindow(CallDisplayInfo info)
    {
        try
        {
            _info = info;
            int callId = info.callId.First();
            // Windows and macOS render through the background service, with two fresh RenderInfo
            // objects for the call.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS())
            {
                if (info.videoopen == false && info.videoActive == true)
                {
                    info.videoopen = true;
                    VideoRenderInfo vinfo = new VideoRenderInfo(new RenderInfo(), new RenderInfo(), callId);
                    var startRender = new StartVideoRender(callId, vinfo);
                    _backgroundService.SendCallEvent(startRender);
                }
            }
            else
            {
                // Any other desktop platform, Linux for example, opens a non-modal VideoControls
                // dialog; Android and iOS navigate instead.
                if (!(OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()))
                {
                    // Handle our WindowName (WindowType) = VideoWindow
                    DialogParameters parameters = new DialogParameters
                    {
                        { "WindowName", "VideoWindow"},
                        { "CallId", callId },
                        { "Info",info},
                    };
                    if (info.videoopen == false && info.videoActive == true)
                    {
                        info.videoopen = true;
                        // Every dialog result resets videoopen, so the video can be opened again
                        // after any kind of close.
                        _dialogService.Show("VideoControls", parameters, r =>
                        {
                            if (r.Result == ButtonResult.OK)
                            {
                                info.videoopen = false;
                            }
                            else if (r.Result == ButtonResult.Cancel)
                            {
                                info.videoopen = false;
                            }
                            else if (r.Result == ButtonResult.None)
                            {
                                info.videoopen = false;
                            }
                            else
                            {
                                info.videoopen = false;
                            }

                        });
                        // Published right after the dialog opens, so render listeners get the same
                        // info object the dialog holds.
                        _ea.GetEvent<SendRenderNotification>().Publish(info);

                    }
                }
                else
                {
                    // Navigate to the mobile video view
                    NavigationParameters parameters = new NavigationParameters
                    {
                        { "CallId", callId },
                        { "Info", info },
                    };
                    // The active view's class name is compared with the MobileVideo view name to
                    // avoid navigating to it twice.
                    var currentView = _regionManager.Regions["MainView"].ActiveViews.FirstOrDefault();
                    var currentViewName = currentView?.GetType().Name;
                    Console.WriteLine($"LaunchVideoWindow: iOS/Android path callId={callId} currentViewName={currentViewName ?? "NULL"} videoActive={info.videoActive}");

                    // Guard: Don't renavigate if already on MobileVideo
                    if (currentViewName != "MobileVideo")
                    {
                        Console.WriteLine("LaunchVideoWindow: Navigating to MobileVideo");
                        _regionManager.RequestNavigate("MainView", "MobileVideo", parameters);
                    }
                    else
                    {
                        Console.WriteLine("LaunchVideoWindow: Already on MobileVideo, skipping");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.StackTrace);
        }
    }

    private void IncomingMessage(MessageSummary message)
    {
        // Reads the message-alert preference but only publishes a refresh; the message summary
        // itself is not passed on.
        Preferences up = _settingsService.UserPreferences.FirstOrDefault();
        var msgalert = up.MessageAlerts;
        _ea.GetEvent<RefreshMessagesEvent>().Publish();
    }

    /// <summary>
    /// Config is reloaded first. External provisioning with no accounts starts the reprovision
    /// timer and then either shows the provisioning screen or, on desktop with credentials, sets up
    /// directly. Without external provisioning and with no accounts, desktop sets up and mobile
    /// shows SIP login. With accounts, mobile may reprovision through the version gate, then every
    /// platform sends app start and shows the dial pad.
    /// </summary>
    private void WhitelabelConfiguration( bool external_provisioning, bool credentialsPresent)
    {
        try
        {
            _log.LogInformation("WhitelabelConfiguration ");
            Config = _settingsService.Config.FirstOrDefault();
            if (external_provisioning && _settingsService.SIPAccounts.Count == 0)
            {
                _sipprovisioning.StartReprovisionTimer();
                if (!credentialsPresent)
                {
                    // Without credentials the user must provide them, so the provisioning screen
                    // is shown on every platform.
                    ShowProvisioningScreen(this);
                }
                else if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                {
                    ShowProvisioningScreen(this);
                }
                else
                {
                    // Desktop with credentials — setup config without login dialog.
                    if (Config.operatorcode != "" || Config.provisioningpassword != "")
                        _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, false);
                }
            }
            else if (_settingsService.SIPAccounts.Count == 0)
            {
                if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                {
                    // Desktop: setup config and navigate directly
                    _log.LogInformation("WhitelabelConfiguration no accounts setup config (desktop)");
                    _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, false);
                }
                else
                {
                    _log.LogInformation("WhitelabelConfiguration no accounts, showing SIP login (mobile)");
                    ShowSipLogin();
                }
            }
            else
            {
                // Mobile with existing accounts: reprovision only after the app version changed.
                if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                {
                    if (ShouldReprovisionForUpgrade(Config))
                    {
                        _log.LogInformation(
                            "WhitelabelConfiguration mobile existing accounts reprovision operator={Operator} " +
                            "reprovision=true",
                            Config.operatorcode);
                        _sipprovisioning.SetupConfig(Config.operatorcode, Config.provisioningpassword, false, true);
                    }
                    else
                    {
                        _log.LogInformation(
                            "WhitelabelConfiguration mobile reprovision SKIPPED (no app-version upgrade) " +
                            "operator={Operator}", Config.operatorcode);
                    }
                }

                _log.LogInformation("WhitelabelConfiguration NavigateToDialPad send app start");
                SendAppStartEvent();
                _platformNavigation.NavigateToDialPad();
            }

        }
        catch (Exception e)
        {
            // The stack trace is passed as the message template; with an empty argument array it
            // is logged as text.
            _log.LogWarning(e.StackTrace, Array.Empty<object>());
        }
    }

    /// <summary>
    /// True when the running app version differs from the version stored in the config,
    /// or when the version cannot be determined. The new version is stored before
    /// returning true, so the reprovisioning happens once per version.
    /// </summary>
    private bool ShouldReprovisionForUpgrade(Config config)
    {
        try
        {
            // A null app configuration or an empty version both count as unknown and return true.
            var current = _appConfig?.AppVersion() ?? string.Empty;
            if (string.IsNullOrEmpty(current)) return true;          // can't tell — be safe

            // Ordinal comparison, so stored 1.2 against running 1.3 differs, the record is saved
            // with 1.3 and true is returned; at the next start both read 1.3 and false is
            // returned.
            if (string.Equals(config.softwareversion, current, StringComparison.Ordinal))
                return false;                                         // same build

            config.softwareversion = current;
            // The new version is saved before the caller runs setup, so a failed setup is not
            // retried by this gate.
            _settingsService.UpdateConfig(config);
            _log.LogInformation("Reprovision gate: app version changed to {Version} — reprovisioning once", current);
            return true;
        }
        catch (Exception e)
        {
            _log.LogWarning("Reprovision gate error: {Error} — reprovisioning to be safe", e.Message);
            return true;
        }
    }

    /// <summary>
    /// Configuration for the non-Whitelabel flows.
    /// </summary>
    private void GenericConfiguration(bool credentialsPresent, string scheme)
    {
        var config = Config;
        if (!config.initialised && !credentialsPresent)
        {
            _platformNavigation.NavigateToLoginScreen();
        }
        else if (config.initialised)
        {
            if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
            {
                // Desktop: start the reprovision timer and reprovision.
                _sipprovisioning.StartReprovisionTimer();
                _sipprovisioning.SetupConfig(config.operatorcode, config.provisioningpassword, false, true, null, scheme);
                if (_settingsService.SIPAccounts.Count == 0)
                {
                    // QR flow: if QR was scanned (external provisioning),
                    // go to waiting screen. Otherwise show manual login.
                    if (config.externalProvisioning)
                    {
                        ShowProvisioningScreen(this);
                    }
                    else
                    {
                        ShowSipLogin();
                    }
                }
                else
                {
                    SendAppStartEvent();
                    _platformNavigation.NavigateToDialPad();
                }
            }
            else
            {
                // Mobile: reprovision only when accounts exist and the app version changed.
                if (_settingsService.SIPAccounts.Count == 0)
                {
                    if (config.externalProvisioning)
                    {
                        ShowProvisioningScreen(this);
                    }
                    else
                    {
                        ShowSipLogin();
                    }
                }
                else if (ShouldReprovisionForUpgrade(config))
                {
                    _log.LogInformation(
                        "GenericConfiguration mobile reprovision requested operator={Operator} scheme={Scheme} " +
                        "reprovision=true accountCount={AccountCount}",
                        config.operatorcode,
                        scheme,
                        _settingsService.SIPAccounts.Count);
                    _sipprovisioning.SetupConfig(config.operatorcode, config.provisioningpassword, false, true, null, scheme);
                    SendAppStartEvent();
                    _platformNavigation.NavigateToDialPad();
                }
                else
                {
                    _log.LogInformation(
                        "GenericConfiguration mobile reprovision SKIPPED (no app-version upgrade) " +
                        "operator={Operator}", config.operatorcode);
                    SendAppStartEvent();
                    _platformNavigation.NavigateToDialPad();
                }
            }
        }
        else
        {
            if (!credentialsPresent)
            {
                if (config.initialised == false || _settingsService.SIPAccounts.Count() == 0)
                {
                    ShowProvisioningScreen(this);
                }
            }
            // Reaching this branch means the config is not initialised and credentials are
            // present, so setup runs with the final flag false.
            if (credentialsPresent)
            {
                _sipprovisioning.SetupConfig(config.operatorcode, config.provisioningpassword, false, false);

            }
        }
    }

    private void IncomingCall(CallDisplayInfo info)
    {
        _log.LogInformation("MainPageViewModel.IncomingCall received");
        // Preferences are read fresh for each call, so a changed alert setting applies at once.
        var p = _settingsService.UserPreferences.FirstOrDefault();

        // Windows and macOS show a notification when incoming call alerts are enabled;
        // the other platforms navigate to the call screen.
        if (OperatingSystem.IsWindows())
        {
            if (p.IncomingCallsAlerts)
                _toastService.ShowIncomingCallToastNotification(info);
        }
        else if (OperatingSystem.IsMacOS())
        {
            if (p.IncomingCallsAlerts)
                _macOSNotificationService.ShowIncomingCallNotification(info);
        }
        else
        {
            _log.LogInformation("MainPageViewModel.IncomingCall: navigating to call screen");
            _platformNavigation.NavigateToCallScreen(info);
        }
    }

    private void LaunchAccountsShortcutKey()
    {
        // Bound to the LaunchAccounts shortcut; it only navigates.
        _platformNavigation.NavigateToSIPAccounts();
    }

    private void SignInResult(bool result)
    {
        _log.LogInformation("SignInResult ");
        // A failed sign-in (false) leaves the current screen as it is.
        if (result)
        {
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                var permissions = Prism.Ioc.ContainerLocator.Container.Resolve<IPermissions>();
                // On mobile, missing permissions take priority: the permission flow takes over and
                // app start and navigation are skipped on this call.
                if (permissions.CheckAnyPermissionNotGranted())
                {
                    permissions.HandleNotGrantedPermissions();
                }
                else
                {
                    SendAppStartEvent();
                    var cfg = _settingsService.Config.FirstOrDefault();
                    var cloudType = _settingsService.AppConfig().SessionCloudType();
                    var qrScan = _settingsService.AppConfig().QRCode();
                    var externalProvisioning = _settingsService.AppConfig().ExternalProvisioning();
                    if (_settingsService.SIPAccounts.Count == 0)
                    {
                        // Whitelabel with external provisioning or QR code goes back to the
                        // provisioning login; plain whitelabel goes to the SIP login screen
                        // through platform navigation.
                        if (cloudType == "Whitelabel")
                        {
                            if (externalProvisioning || qrScan)
                            {
                                _platformNavigation.NavigateToLoginScreen();
                            }
                            else
                            {
                                _platformNavigation.NavigateToSipLogin();
                            }
                        }
                        else
                        {
                            ShowSipLogin();
                        }
                    }
                    else
                    {
                        _platformNavigation.NavigateToDialPad();
                    }
                }
            }
            else
            {
                _log.LogInformation("send app start event ");
                SendAppStartEvent();
                // Desktop sends app start before choosing SIP login or the dial pad by account
                // count.
                if (_settingsService.SIPAccounts.Count == 0)
                {
                    ShowSipLogin();
                }
                else
                {
                    _platformNavigation.NavigateToDialPad();
                }
            }
        }
    }

    private void ShowSipLogin()
    {
        _log.LogInformation("ShowSipLogin called");
        NavigationParameters navParams = new NavigationParameters();
        var config = _settingsService.Config.FirstOrDefault();
        Profile profile = null;
        var sessionCloud = _appConfig.SessionCloud();
        _log.LogInformation("ShowSipLogin: sessioncloud={SC}, initialised={Init}", sessionCloud, config.initialised);
        // The first brand profile is copied into a new Profile when session cloud is on and one
        // exists; otherwise the form starts blank. NewProfile tells the login view it is creating,
        // not editing.
        if (sessionCloud && (config.brandProfile?.Count() ?? 0) != 0)
        {
            profile = new Profile(config.brandProfile.First());
        }
        else
        {
            profile = new Profile();
        }

        navParams.Add("profile", profile);
        navParams.Add("NewProfile", true);
        if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
        {
            // Desktop registers the tablet login view with MainView before navigating, so the
            // navigation target exists even if nothing registered it earlier.
            _regionManager.RegisterViewWithRegion("MainView", "SIPLoginTablet");
            _regionManager.RequestNavigate("MainView", "SIPLoginTablet", navParams);
        }
        else
        {
            _platformNavigation.NavigateToSipLogin(navParams);
        }
    }

    private void ShowIncomingCall(CallDisplayInfo info)
    {
        // Same steps as ShowCallScreen: announce the tablet multi-call screen, navigate, and on
        // desktop set the keypad's checked state.
        _ea.GetEvent<StartCallNotification>().Publish("MultiInCallScreenTablet");
        _platformNavigation.NavigateToCallScreen(info);
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _ea.GetEvent<SetCheckedStateKeypadEvent>().Publish();
        }
    }

    private void SIPConfigReady()
    {
        // Mobile always goes to the permission screens when SIP config is ready.
        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
        {
            ShowPermissions();
        }
        else
        {
            // Desktop acts only when there are no accounts and the config is initialised;
            // otherwise the current screen stays.
            if (_settingsService.SIPAccounts.Count == 0 && Config.initialised == true)
            {
                _log.LogInformation("No SIP accounts , config initialised,ShowSipLogin ");
                ShowSipLogin();
            }
        }
    }

    private void ShowCallScreen(CallDisplayInfo info)
    {
        _ea.GetEvent<StartCallNotification>().Publish("MultiInCallScreenTablet");
        _platformNavigation.NavigateToCallScreen(info);
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _ea.GetEvent<SetCheckedStateKeypadEvent>().Publish();
        }
    }

    private void ShowProvisioningScreen(object obj)
    {
        // The argument is not used; every caller ends on the login screen.
        _log.LogInformation("ShowProvisioningScreen ");

        _platformNavigation.NavigateToLoginScreen();

    }

    private void ShowSplashScreen()
    {
        // Targets TabRegion, not the MainView region used by most other navigation here.
        _regionManager.RequestNavigate("TabRegion", "SplashScreen");
    }

    private void CloseCallScreen()
    {
        // Closes only when at most one call is displayed; with two or more the call screen stays
        // for the remaining calls.
        if (_callcontrol.CallDisplayList.Count <= 1)
            _platformNavigation.CloseCallScreen();
    }

    private void ShowMainScreen(object obj)
    {
        _log.LogInformation("Show Dial view ");
        // With no calls on screen, mobile goes to the permission screens and desktop to SIP login
        // or the dial pad.
        if (_callcontrol.CallDisplayList.Count == 0)
        {
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                ShowPermissions();
            }
            else
            {
                if (_settingsService.SIPAccounts.Count == 0)
                {
                    ShowSipLogin();
                }
                else
                {
                    _platformNavigation.NavigateToDialPad();
                }
            }
        }
        else
        {
            // While calls are still displayed, the same event is republished after 500 ms and this
            // method runs again, polling until the list is empty. For example, a call that ends
            // 1.2 s after the first try is seen on the third retry, about 1.5 s in.
            _ = Task.Run(async () =>
            {
                await Task.Delay(500);
                _ea.GetEvent<ShowMainScreenNotification>().Publish(new object());

            });

        }

    }
    private void ShowBasicErrorMessage(string MessageText)
    {

        // Desktop opens a modal small-window DisplayError dialog; the result is not acted on.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            // Handle our WindowName (WindowType) = SmallWindow
            DialogParameters parameters = new DialogParameters
            {
                { "WindowName", "SmallWindow" },
                { "message", MessageText }
            };

            _dialogService.ShowDialog("DisplayError", parameters, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.Cancel:
                        break;
                    case ButtonResult.OK:
                        break;
                    default:
                        break;
                }
            });
        }
        else
        {
            // Show the error overlay on the main screen
            _isHandlingDisplayErrorEvent = true;
            HideShowDisplayError(MessageText);
        }
    }

    private void ShowProvisioningErrorMessage(string MessageText)
    {
        // Called for tokens that are missing, expired meaning that the App cannot initialise


        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            // Desktop picks a screen before showing the error. Whitelabel without external
            // provisioning goes to ConfigFailed; whitelabel with external provisioning, or
            // SessionCloud, goes to the dial pad only when accounts exist. Any other combination
            // leaves the screen as it is.
            var cloudType = _appConfig.SessionCloudType();
            var externalProvisioning = _appConfig.ExternalProvisioning();

            // Whitelabel mode required for external provisioned login screen
            if (cloudType == "Whitelabel" && externalProvisioning == false)
            {
                _regionManager.RequestNavigate("MainView", "ConfigFailed");
            }
            else if (cloudType == "Whitelabel" && externalProvisioning != false)
            {
                if (_settingsService.SIPAccounts.Count != 0)
                {
                    SendAppStartEvent();
                    _platformNavigation.NavigateToDialPad();
                }

            }
            else if (cloudType == "SessionCloud" && _settingsService.SIPAccounts.Count != 0)
            {
                SendAppStartEvent();
                _platformNavigation.NavigateToDialPad();
            }

            // Handle our WindowName (WindowType) = SmallWindow
            DialogParameters parameters = new DialogParameters
            {
                { "WindowName", "SmallWindow" },
                { "message", MessageText }
            };

            // The error dialog is shown in every desktop case, after any navigation above.
            _dialogService.ShowDialog("DisplayError", parameters, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.Cancel:
                        break;
                    case ButtonResult.OK:
                        break;
                    default:
                        break;
                }
            });
        }
        else
        {
            var container = Prism.Ioc.ContainerLocator.Container;

            if (OperatingSystem.IsAndroid())
            {
                // Android also shows a native dialog through the main activity provider, on top of
                // the overlay set below; iOS gets only the overlay.
                container.Resolve<IMainActivityProvider>().ShowDialog(MessageText);
            }
            // Show the error overlay on the main screen
            _isHandlingDisplayErrorEvent = true;
            HideShowDisplayError(MessageText);
        }
    }

    private void LicenseError(string dummy)
    {
        // The payload is not used; the localized LicenseError text, or the fixed English fallback,
        // is sent back out as a basic error, which this view model shows through
        // ShowBasicErrorMessage.
        var message = _stringResource.GetString("LicenseError");
        if (message == null)
            message = "License Error";
        _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish(message);

    }

    private void ShowBuddyRequest(XmppSubscriptionRequestInfo info)
    {
        // Desktop: show popup dialog.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            var parameters = new DialogParameters
            {
                { "jid", info.FromJid },
                { "profileId", info.ProfileId }
            };
            _dialogService.ShowDialog("BuddyRequestDialog", parameters, r => { });
        }
    }

    private void ShowFileOffer(XmppFileOfferInfo info)
    {
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            // Desktop passes the sender, profile, stream id, file name and size to a modal
            // FileOfferDialog, which handles the answer itself.
            var parameters = new DialogParameters
            {
                { "jid", info.FromJid },
                { "profileId", info.ProfileId },
                { "sid", info.Sid },
                { "filename", info.Filename },
                { "fileSize", info.FileSize }
            };
            _dialogService.ShowDialog("FileOfferDialog", parameters, r => { });
        }
        else
        {
            // Mobile: show in-app notification overlay
            _pendingFileOfferInfo = info;
            // A size of zero or less leaves out the size part. For example, 2048 bytes and file
            // x.pdf gives a message ending in x.pdf (2.0 KB).
            var sizeStr = info.FileSize > 0 ? FormatFileSize(info.FileSize) : "";
            FileOfferMessage = $"{info.FromJid} wants to send you a file: {info.Filename}{(sizeStr.Length > 0 ? $" ({sizeStr})" : "")}";
            FileOfferVisible = true;
            ShowDialog = true;
        }
    }

    private void AcceptFileOffer()
    {
        // With no pending offer, the overlay is still hidden and nothing is sent.
        if (_pendingFileOfferInfo != null)
        {
            // The transfer is accepted through the registration layer and a FileTransferAccepted
            // status is published with the sender and file name, so chat views can show the
            // result; the pending slot is then cleared.
            _registrationControl.XmppAcceptFileTransfer(_pendingFileOfferInfo.ProfileId, _pendingFileOfferInfo.Sid);
            _ea.GetEvent<FileTransferStatusEvent>().Publish(new FileTransferStatusInfo
            {
                ProfileId = _pendingFileOfferInfo.ProfileId,
                Jid = _pendingFileOfferInfo.FromJid,
                Filename = _pendingFileOfferInfo.Filename,
                Status = MessageType.FileTransferAccepted
            });
            _pendingFileOfferInfo = null;
        }
        FileOfferVisible = false;
        ShowDialog = false;
    }

    private void DenyFileOffer()
    {
        if (_pendingFileOfferInfo != null)
        {
            // Mirrors AcceptFileOffer: rejects through the registration layer and publishes
            // FileTransferDeclined before clearing the slot.
            _registrationControl.XmppRejectFileTransfer(_pendingFileOfferInfo.ProfileId, _pendingFileOfferInfo.Sid);
            _ea.GetEvent<FileTransferStatusEvent>().Publish(new FileTransferStatusInfo
            {
                ProfileId = _pendingFileOfferInfo.ProfileId,
                Jid = _pendingFileOfferInfo.FromJid,
                Filename = _pendingFileOfferInfo.Filename,
                Status = MessageType.FileTransferDeclined
            });
            _pendingFileOfferInfo = null;
        }
        FileOfferVisible = false;
        ShowDialog = false;
    }

    // ---- Room invitation handlers ----

    private void OnRoomInvitationReceived(XmppRoomInvitationInfo info)
    {
        // Desktop shows a modal RoomInviteDialog, which handles joining itself, and returns;
        // mobile stores the invitation and shows the overlay.
        bool isDesktop = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
        Console.WriteLine($"[INVITE-RX] OnRoomInvitationReceived: room={info.RoomJid}, from={info.FromJid}, profileId={info.ProfileId}, platform={(isDesktop ? "desktop" : "mobile")}");

        if (isDesktop)
        {
            // Desktop: show the room invitation dialog.
            var parameters = new DialogParameters
            {
                { "roomJid", info.RoomJid },
                { "fromJid", info.FromJid },
                { "profileId", info.ProfileId },
                { "reason", info.Reason }
            };
            Console.WriteLine("[INVITE-RX] showing RoomInviteDialog for " + info.RoomJid);
            _dialogService.ShowDialog("RoomInviteDialog", parameters, r =>
            {
                Console.WriteLine($"[INVITE-RX] RoomInviteDialog closed for {info.RoomJid}, result={r?.Result}");
            });
            return;
        }

        // Mobile path: overlay on the main view.
        _pendingRoomInvitation = info;
        // For a JID that contains @ only the part before it is shown; a JID without @ is shown
        // whole. The room name is cut the same way.
        var inviterName = info.FromJid.Contains('@') ? info.FromJid.Substring(0, info.FromJid.IndexOf('@')) : info.FromJid;
        var roomName = info.RoomJid.Contains('@') ? info.RoomJid.Substring(0, info.RoomJid.IndexOf('@')) : info.RoomJid;
        RoomInviteMessage = $"{inviterName} invited you to join \"{roomName}\"";
        // A non-empty reason is added on its own line below the invitation text.
        if (!string.IsNullOrEmpty(info.Reason))
            RoomInviteMessage += $"\n{info.Reason}";
        RoomInviteVisible = true;
        ShowDialog = true;
        Console.WriteLine($"[INVITE-RX] set RoomInviteVisible=true for {info.RoomJid}");
    }

    private void AcceptRoomInvite()
    {
        if (_pendingRoomInvitation != null)
        {
            // Join the room using the user's local part as nickname
            var xmppProfile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.Id == _pendingRoomInvitation.ProfileId);
            if (xmppProfile != null)
            {
                // The nickname is the profile JID's part before @, or the literal user when the
                // JID has no @.
                var nickname = xmppProfile.Jid.Contains('@') ? xmppProfile.Jid.Substring(0, xmppProfile.Jid.IndexOf('@')) : "user";
                Console.WriteLine($"[INVITE-RX] AcceptRoomInvite: joining {_pendingRoomInvitation.RoomJid} as {nickname}");
                _registrationControl.XmppJoinRoom(_pendingRoomInvitation.ProfileId, _pendingRoomInvitation.RoomJid, nickname);
            }
            _pendingRoomInvitation = null;
        }
        RoomInviteVisible = false;
        ShowDialog = false;
    }

    private void DeclineRoomInvite()
    {
        // Just clear state
        _pendingRoomInvitation = null;
        RoomInviteVisible = false;
        ShowDialog = false;
    }

    private static string FormatFileSize(long bytes)
    {
        // Binary thresholds with one decimal: 500 gives 500 B, 1536 gives 1.5 KB, 1048576 gives
        // 1.0 MB. Larger sizes stay in MB, so 2^30 bytes gives 1024.0 MB. The decimal separator
        // follows the current culture.
        if (bytes < 1024) return $"{bytes} B";
        if (bytes < 1024 * 1024) return $"{bytes / 1024.0:F1} KB";
        return $"{bytes / (1024.0 * 1024.0):F1} MB";
    }

    /// <summary>
    /// Handle the error displays
    /// </summary>
    /// <param name="obj"></param>
    private void HideShowDisplayError(object? obj)
    {
        // A string payload shows the error only while the flag is set, and the flag is cleared
        // before republishing. The republished string comes back to this handler, finds the flag
        // false and is ignored, which prevents an endless loop.
        if (obj is string s)
        {
            if (_isHandlingDisplayErrorEvent)
            {
                _isHandlingDisplayErrorEvent = false;
                ShowDialog = true;
                DisplayErrorVisible = true;
                _ea.GetEvent<DisplayErrorEvent>().Publish(s);
            }
        }
        else
        {
            // A payload of true leaves the overlay as it is; anything else, false or null
            // included, hides it and sets the flag again so the next error string is shown.
            if (obj is not true)
            {
                DisplayErrorVisible = false;
                ShowDialog = false;
                _isHandlingDisplayErrorEvent = true;
            }
        }
    }

    private void HideShowDeleteContact(object? obj)
    {
        // A PersonModel payload shows the delete-contact overlay; true leaves it; any other value
        // hides it and clears ShowDialog.
        if (obj is PersonModel)
        {
            ShowDialog = true;
            DeleteContactVisible = true;
        }
        else
        {
            if (obj is not true)
            {
                DeleteContactVisible = false;
                ShowDialog = false;
            }
        }
    }

    private void HideShowDeleteAccount(object obj)
    {
        // A Profile payload shows the delete-account overlay; the rest follows the same show, keep
        // and hide rule as the other overlays.
        if (obj is Profile)
        {
            ShowDialog = true;
            DeleteAccountVisible = true;
        }
        else
        {
            if (obj is not true)
            {
                DeleteAccountVisible = false;
                ShowDialog = false;
            }
        }
    }

    private void HideShowDeleteGroup(object obj)
    {
        // A Group payload shows this overlay; rename and new-group use the same payload type but
        // arrive on separate events.
        if (obj is Group)
        {
            ShowDialog = true;
            DeleteGroupVisible = true;
        }
        else
        {
            if (obj is not true)
            {
                DeleteGroupVisible = false;
                ShowDialog = false;
            }
        }
    }

    private void HideShowRenameGroup(object obj)
    {
        if (obj is Group)
        {
            ShowDialog = true;
            RenameGroupVisible = true;
        }
        else
        {
            if (obj is not true)
            {
                RenameGroupVisible = false;
                ShowDialog = false;
            }
        }
    }

    private void HideShowNewGroup(object obj)
    {
        if (obj is Group)
        {
            ShowDialog = true;
            NewGroupVisible = true;
        }
        else
        {
            if (obj is not true)
            {
                NewGroupVisible = false;
                ShowDialog = false;
            }
        }
    }

    private void ShowPermissions()
    {
        // Two separate navigations: MainView first switches to the mobile tab container, then the
        // MasterDetailView region is sent to the microphone permission view.
        _regionManager.RequestNavigate("MainView", "MobileTabsContainer");
        _regionManager.RequestNavigate("MasterDetailView", "MicPermission");
    }
 

    [SuppressMessage(
        "Trimming",
        "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break the application.",
        Justification = "welvorix.avalonia does not use trimming")]
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Only logs; navigation parameters are not read, and the state kept by KeepAlive stays as
        // it was.
        _nativelogger.LogInfo("MainPageViewModel OnNavigatedTo");

    }
}
