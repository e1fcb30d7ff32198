/*
 * Builds the settings list in code: a StackPanel is filled with AccessibleButton rows taken from
 * the view model's SettingsItems when that collection has items, or from a fixed fallback list
 * otherwise, and the rows are rebuilt whenever the data context or that collection changes.
 * Activating a row passes its URI to NavigateSettingsUri, which publishes an event for Reset,
 * defers to the view model's NavigateCommand when one exists, and otherwise requests region
 * navigation itself. Services come from the constructor or are resolved later from the Prism
 * container, and may stay null if resolution fails. On Android with touch exploration on, the
 * first activation of a row only selects it and a second activation of the same row navigates. On
 * load, if no SIP accounts exist, the user is sent to create a profile.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Automation;
using Prism.Events;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Avalonia.Input;
using System.Reflection;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using welvorix.avalonia.Resources.Languages;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace welvorix.avalonia;

/// <summary>
/// One row's label, icon resource and navigation key; the key becomes the row button's
/// CommandParameter and is what NavigateSettingsUri receives.
/// </summary>
public class SettingsItem
{
    public string Uri { get; set; }
    public string Name { get; set; }
    public object Icon { get; set; }

    public SettingsItem(string Name, object icon, string uri)
    {
        this.Name = Name;
        Icon = icon;
        Uri = uri;
    }

    /// <summary>
    /// Leaves Uri null, so a row built from this item has no string CommandParameter and activating
    /// it navigates nowhere.
    /// </summary>
    public SettingsItem(string Name, object icon)
    {
        this.Name = Name;
        Icon = icon;
    }

}

public partial class SettingsScreen : UserControl
{
    private IRegionManager _regionManager;
    private ISettingsService _settingsService;
    private IPlatformNavigation _platformNavigation;
    private IAppConfiguration _appConfig;
    private IEventAggregator _eventAggregator;
    private INativeLogger _nativeLogger;
    /// <summary>
    /// The collection currently subscribed to, kept so its handler can be detached before another
    /// view model's collection is attached.
    /// </summary>
    private INotifyCollectionChanged _settingsItemsSource;
    private StackPanel _settingsRows;
    /// <summary>
    /// Buttons currently shown, in display order; cleared and refilled together with the panel on
    /// each rebuild.
    /// </summary>
    private readonly List<AccessibleButton> _settingsButtons = new();
    /// <summary>
    /// Row that took the first activation under touch exploration; the next activation of this same
    /// row navigates.
    /// </summary>
    private AccessibleButton _touchExplorationSelectedRow;

    /// <summary>
    /// Leaves every service null; TryResolveServices fetches them from the container when they are
    /// first needed.
    /// </summary>
    private SettingsScreen()
    {
        InitializeSettingsScreen();
    }

    /// <summary>
    /// AppConfig is read at once, so settingsService must not be null here.
    /// </summary>
    public SettingsScreen(IRegionManager regionManager, ISettingsService settingsService, IPlatformNavigation platformNavigation)
    {
        _regionManager = regionManager;
        _settingsService = settingsService;
        _platformNavigation = platformNavigation;
        _appConfig = settingsService.AppConfig();
        InitializeSettingsScreen();
    }

    private void InitializeSettingsScreen()
    {
        InitializeComponent();
        _settingsRows = this.FindControl<StackPanel>("SettingsRows");

        DataContextChanged += SettingsScreen_DataContextChanged;
        Loaded += SettingsScreen_Loaded;

        // Renders rows immediately, using the fallback list when no view model with items is set
        // yet.
        ApplySettingsItems();
    }

    private void SettingsScreen_Loaded(object sender, System.EventArgs e)
    {
        TryResolveServices();

        _platformNavigation?.RegisterSettingsViews();

        AttachSettingsItems();

        // With no SIP accounts, the user goes straight to account creation. In cloud sessions this
        // needs the first config to be initialised with at least one brand profile, otherwise
        // nothing happens; other sessions open an empty profile in the SIPDetail view.
        if (_settingsService is not null && _appConfig is not null && _settingsService.SIPAccounts.Count == 0)
        {
            var navigationParams = new NavigationParameters();

            Profile newProfile = null;
            var config = _settingsService.Config?.FirstOrDefault();
            //get the config profile and then navigate
            if (_appConfig.SessionCloud())
            {
                if (config?.initialised != true || !config.brandProfile.Any())
                {
                    return;
                }

                newProfile = new Profile(config.brandProfile.First());
                navigationParams.Add("profile", newProfile);
                navigationParams.Add("NewProfile", true);

                _platformNavigation.NavigateToSipLogin(navigationParams);
            }
            else
            {
                newProfile = new Profile();
                navigationParams.Add("profile", newProfile);
                navigationParams.Add("NewProfile", true);

                _regionManager.RequestNavigate("MasterDetailView", "SIPDetail", navigationParams);
            }
        }
    }

    private void SettingsScreen_DataContextChanged(object sender, System.EventArgs e)
    {
        AttachSettingsItems();
    }

    /// <summary>
    /// Detaches the old collection before attaching the new one, so a replaced view model no longer
    /// triggers rebuilds and re-attaching the same collection, as happens on both Loaded and
    /// DataContextChanged, does not subscribe its handler twice.
    /// </summary>
    private void AttachSettingsItems()
    {
        if (_settingsItemsSource is not null)
        {
            _settingsItemsSource.CollectionChanged -= SettingsItems_CollectionChanged;
        }

        _settingsItemsSource = null;

        if (DataContext is SettingsScreenViewModel viewModel)
        {
            _settingsItemsSource = viewModel.SettingsItems;
            _settingsItemsSource.CollectionChanged += SettingsItems_CollectionChanged;
        }

        ApplySettingsItems();
    }

    private void SettingsItems_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        ApplySettingsItems();
    }

    /// <summary>
    /// Each call fully rebuilds the rows rather than applying the collection change incrementally.
    /// </summary>
    private void ApplySettingsItems()
    {
        var settingsRows = GetSettingsRows();
        if (settingsRows is null)
        {
            return;
        }

        settingsRows.Children.Clear();
        _settingsButtons.Clear();
        // The selected row would be one of the discarded buttons, so the selection is dropped with
        // them.
        ClearTouchExplorationSelection();

        // An empty SettingsItems counts as missing, for example a view model with zero items still
        // yields the eight fallback rows.
        IReadOnlyList<SettingsItem> settingsItems = DataContext is SettingsScreenViewModel viewModel && viewModel.SettingsItems.Count > 0
            ? viewModel.SettingsItems
            : CreateFallbackSettingsItems();

        foreach (var item in settingsItems)
        {
            var row = CreateSettingsRow(item);
            _settingsButtons.Add(row);
            settingsRows.Children.Add(row);
        }
    }

    private StackPanel GetSettingsRows()
    {
        return _settingsRows ?? (_settingsRows = this.FindControl<StackPanel>("SettingsRows"));
    }

    private static IReadOnlyList<SettingsItem> CreateFallbackSettingsItems()
    {
        // A missing resource gives a placeholder object, so a row's Tag is never null.
        static object FindIcon(string key) => Avalonia.Application.Current?.FindResource(key) ?? new object();

        return new[]
        {
            new SettingsItem(AppResources.Accounts, FindIcon("people_team_regular"), "SIPAccounts"),
            new SettingsItem(AppResources.Preferences, FindIcon("wrench_regular"), "PreferencesScreen"),
            new SettingsItem(AppResources.About, FindIcon("info_regular"), "About"),
            new SettingsItem(AppResources.Help, FindIcon("question_regular"), "Help"),
            new SettingsItem(AppResources.SIPLog, FindIcon("document_one_page_regular"), "SIPLog"),
            new SettingsItem(AppResources.Permissions, FindIcon("key_regular"), "PermissionsScreen"),
            new SettingsItem("Link Desktop", FindIcon("qr_code_regular"), "LinkDesktop"),
            new SettingsItem(AppResources.Reset, FindIcon("arrow_sync_circle_regular"), "Reset")
        };
    }

    /// <summary>
    /// The row is exposed to accessibility as one button named after the item, with its children
    /// hidden, so a screen reader announces a single element per row.
    /// </summary>
    private AccessibleButton CreateSettingsRow(SettingsItem item)
    {
        var row = new AccessibleButton
        {
            Content = item.Name,
            Tag = item.Icon,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center,
            MinHeight = 56,
            CommandParameter = item.Uri,
            DataContext = item,
            ExposeAutomationChildren = false
        };

        row.Classes.Add("AccessibleSettingsCell");
        row.Click += SettingsItemButton_OnActivated;

        AutomationProperties.SetName(row, item.Name);
        AutomationProperties.SetHelpText(row, string.Empty);
        AutomationProperties.SetAccessibilityView(row, AccessibilityView.Content);
        AutomationProperties.SetClassNameOverride(row, "android.widget.Button");
        AutomationProperties.SetControlTypeOverride(row, Avalonia.Automation.Peers.AutomationControlType.Button);
        AutomationProperties.SetIsControlElementOverride(row, true);

        return row;
    }

    /// <summary>
    /// Any exception during activation is caught and dropped, leaving the screen as it was.
    /// </summary>
    private void SettingsItemButton_OnActivated(object? sender, System.EventArgs e)
    {
        try
        {
            var uri = (sender as AccessibleButton)?.CommandParameter as string;
            System.Console.WriteLine($"[NavSettings] row activated uri='{uri}'");

            // TalkBack touch exploration: activation gesture selects the cell without invoking it.
            if (sender is AccessibleButton row && ShouldOnlySelectForTouchExploration(row))
            {
                System.Console.WriteLine($"[NavSettings] uri='{uri}' consumed by TalkBack touch-exploration select (no navigation)");
                return;
            }

            ClearTouchExplorationSelection();
            if (sender is AccessibleButton activeRow && activeRow.CommandParameter is string commandUri)
            {
                NavigateSettingsUri(commandUri);
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Returns true only for a user activation, not one invoked through automation, while touch
    /// exploration is on and the row is not already selected. Example: tapping A selects A and
    /// returns true; tapping A again returns false and navigates; tapping B after A moves the
    /// selection to B.
    /// </summary>
    private bool ShouldOnlySelectForTouchExploration(AccessibleButton row)
    {
        if (row.IsInvokingFromAutomation || !IsAndroidTouchExplorationEnabled())
        {
            return false;
        }

        if (ReferenceEquals(_touchExplorationSelectedRow, row))
        {
            return false;
        }

        ClearTouchExplorationSelection();
        _touchExplorationSelectedRow = row;
        row.Classes.Add("TalkBackSelected");
        row.Focus(NavigationMethod.Pointer);
        // Focus is set now and again once pending input has been processed, so a focus change made
        // later in the same input handling does not leave the row unfocused.
        Dispatcher.UIThread.Post(() => row.Focus(NavigationMethod.Pointer), DispatcherPriority.Input);
        return true;
    }

    private void ClearTouchExplorationSelection()
    {
        if (_touchExplorationSelectedRow is not null)
        {
            _touchExplorationSelectedRow.Classes.Remove("TalkBackSelected");
        }

        _touchExplorationSelectedRow = null;
    }

    /// <summary>
    /// Android types are reached by reflection, so this builds without a direct Mono.Android
    /// reference; any missing type, member or thrown exception yields false.
    /// </summary>
    private static bool IsAndroidTouchExplorationEnabled()
    {
        if (!OperatingSystem.IsAndroid())
        {
            return false;
        }

        try
        {
            var application = System.Type.GetType("Android.App.Application, Mono.Android")
                ?.GetProperty("Context", BindingFlags.Public | BindingFlags.Static)
                ?.GetValue(null);
            if (application is null)
            {
                return false;
            }

            // Falls back to the literal service name when the Context constant cannot be read.
            var accessibilityServiceName = System.Type.GetType("Android.Content.Context, Mono.Android")
                ?.GetField("AccessibilityService", BindingFlags.Public | BindingFlags.Static)
                ?.GetValue(null) as string ?? "accessibility";

            var manager = application.GetType()
                .GetMethod("GetSystemService", new[] { typeof(string) })
                ?.Invoke(application, new object[] { accessibilityServiceName });
            if (manager is null)
            {
                return false;
            }

            // Tries the property form first, then a parameterless method of the same name.
            var enabled = manager.GetType()
                .GetProperty("IsTouchExplorationEnabled", BindingFlags.Public | BindingFlags.Instance)?.GetValue(manager);
            if (enabled is bool propertyValue)
            {
                return propertyValue;
            }

            enabled = manager.GetType()
                .GetMethod("IsTouchExplorationEnabled", System.Type.EmptyTypes)
                ?.Invoke(manager, null);
            return enabled is bool methodValue && methodValue;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    private void NavigateSettingsUri(string uri)
    {
        System.Console.WriteLine($"[NavSettings] uri='{uri}' DataContext={DataContext?.GetType().Name ?? "<null>"}");

        // Blank URIs and ImportContacts are ignored before anything else.
        if (string.IsNullOrWhiteSpace(uri) || uri == "ImportContacts")
        {
            return;
        }

        // Reset ends here only when the event was published; otherwise it falls through to the
        // view model command, or without a view model, to the ignored URIs below.
        if (uri == "Reset" && PublishResetAppEvent())
        {
            return;
        }

        if (DataContext is SettingsScreenViewModel viewModel)
        {
            viewModel.NavigateCommand.Execute(uri);
            return;
        }

        // Without a view model, About opens only on Android and iOS, and is ignored on other
        // systems.
        if (uri == "About")
        {
            if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
            {
                TryResolveServices();
                _regionManager?.RequestNavigate("MasterDetailView", "About");
            }
            return;
        }

        // These URIs have no page of their own to open without a view model.
        if (uri == "CheckUpdates" || uri == "Exit" || uri == "Reset" || uri == "LinkDesktop")
        {
            return;
        }

        TryResolveServices();
        if (_platformNavigation is null || _regionManager is null)
        {
            return;
        }

        // Views are registered before each navigation so the target URI can be resolved by the
        // region manager.
        _platformNavigation.RegisterSettingsViews();
        var navigationParams = new NavigationParameters
        {
            { "viewtype", uri }
        };

        // Desktop systems show settings pages in the SettingsDetailView region; mobile systems
        // replace the MasterDetailView content.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", uri, navigationParams);
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", uri, navigationParams);
        }
    }

    /// <summary>
    /// True only when an event aggregator exists and publishing did not throw; false tells the
    /// caller to handle Reset some other way.
    /// </summary>
    private bool PublishResetAppEvent()
    {
        TryResolveServices();
        try
        {
            _nativeLogger?.LogInfo("SettingsScreen: reset selected; publishing ResetAppEvent");
            _eventAggregator?.GetEvent<ResetAppEvent>().Publish();
            return _eventAggregator is not null;
        }
        catch (System.Exception ex)
        {
            _nativeLogger?.LogInfo($"SettingsScreen: failed to publish ResetAppEvent: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Returns at once when every service is set; otherwise fills only the null ones. A failing
    /// resolve stops the sequence, leaving that service and the ones after it null, and AppConfig
    /// depends on the settings service having been resolved first.
    /// </summary>
    private void TryResolveServices()
    {
        if (_regionManager is not null && _settingsService is not null && _platformNavigation is not null &&
            _appConfig is not null && _eventAggregator is not null && _nativeLogger is not null)
        {
            return;
        }

        try
        {
            _regionManager ??= ContainerLocator.Container.Resolve<IRegionManager>();
            _settingsService ??= ContainerLocator.Container.Resolve<ISettingsService>();
            _platformNavigation ??= ContainerLocator.Container.Resolve<IPlatformNavigation>();
            _appConfig ??= _settingsService.AppConfig();
            _eventAggregator ??= ContainerLocator.Container.Resolve<IEventAggregator>();
            _nativeLogger ??= ContainerLocator.Container.Resolve<INativeLogger>();
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Navigates to the chosen item, then clears the list's selection so choosing the same item
    /// again raises another change.
    /// </summary>
    private void SelectingItemsControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is SettingsItem selected)
            {
                NavigateSettingsUri(selected.Uri);
            }

            if (sender is ListBox list)
            {
                list.SelectedItem = null;
            }
        }
        catch (System.Exception)
        {
        }
    }
}
