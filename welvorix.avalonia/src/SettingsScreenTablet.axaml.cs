/*
 * Code-behind for a tablet settings screen that hosts a detail region and routes taps on settings
 * entries. On load it switches to master view mode, binds the SettingsDetailView region to the
 * injected region manager and registers the settings views. When no SIP accounts exist, it also
 * picks a first-run destination from the cloud session and external provisioning settings. List
 * selections and button clicks both go through NavigateSettingsItem, which handles a few Uri
 * values itself and passes the rest to the view model's NavigateCommand.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Styling;
using Prism.Dialogs;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using Avalonia.Interactivity;
using Avalonia;
using System.Text.Json;
using Avalonia.Layout;

namespace welvorix.avalonia;

public partial class SettingsScreenTablet : UserControl
    {
        private IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        private ISettingsService _settingsService;
        private IPlatformNavigation _platformNavigation;
        private IAppConfiguration _appConfig;

        public SettingsScreenTablet(IRegionManager regionManager, IDialogService dialogService, ISettingsService settingsService,
            IPlatformNavigation platformNavigation, IEventAggregator ea)
        {
            InitializeComponent();
            _regionManager = regionManager;
            _settingsService = settingsService;
            _platformNavigation = platformNavigation;
            _appConfig = settingsService.AppConfig();
            _ea = ea;
            
            AttachedToVisualTree += VlcPreviewWindow_AttachedToVisualTree;
            
            Loaded += SettingsScreenTablet_Loaded;
            // Delivered on the UI thread, so HandleViewMode can change the grid's controls
            // directly.
            _ea.GetEvent<ViewModeNotification>().Subscribe(UpdateViewMode, ThreadOption.UIThread);
        }

        
        private Window? importWindow;

        private void VlcPreviewWindow_AttachedToVisualTree(object? sender, global::Avalonia.VisualTreeAttachmentEventArgs e)
        {
            // Cached as the owner for the contact import dialog; it stays null when the top level
            // is not a Window.
            importWindow = TopLevel.GetTopLevel(this) as Window;
        }
        
        private void UpdateViewMode(string mode)
        {
            ViewModeChange.HandleViewMode(SettingsScreenGrid, mode);
        }

        private void SettingsScreenTablet_Loaded(object? sender, EventArgs e)
        {
            // Publishing informs other subscribers, and the direct call applies the master layout
            // to this grid as well.
            _ea.GetEvent<ViewModeNotification>().Publish("MasterMode");  
            UpdateViewMode("MasterMode");
            
            if (SettingsDetailView != null)
            {
                RegionManager.SetRegionManager(SettingsDetailView, _regionManager);
                RegionManager.SetRegionName(SettingsDetailView, "SettingsDetailView");
                _platformNavigation.RegisterSettingsViews();

                bool sessionCloud = _settingsService.AppConfig().SessionCloud();
                string sessionCloudType = _settingsService.AppConfig().SessionCloudType();
                bool enableExternalProvisioning = false;
                
                Config? config = _settingsService.Config?.FirstOrDefault();
                
                // For the Whitelabel cloud type, the provisioning flag comes from app config;
                // otherwise it comes from the first Config entry, and false is used when there is
                // none.
                if (sessionCloudType == "Whitelabel")
                {
                    enableExternalProvisioning = _settingsService.AppConfig().ExternalProvisioning();
                }
                else
                {
                    enableExternalProvisioning = config?.externalProvisioning ?? false;
                }

                // First-run routing happens only with zero SIP accounts. Under external
                // provisioning the login screen fills MainView. Otherwise a cloud session opens
                // SIP login with a new profile, and a non-cloud session opens a blank SIP detail
                // in the detail region.
                if (_settingsService.SIPAccounts.Count == 0)
                {
                    if (!enableExternalProvisioning)
                    {
                        NavigationParameters parameters = new NavigationParameters();
                        Profile? profile = null;
                        if (sessionCloud)
                        {
                            if (config != null && config.initialised)
                            {
                                // Seeds the profile from the first brand profile, so brandProfile
                                // must hold at least one entry or First throws.
                                profile = new Profile(config.brandProfile.First());
                            }
                            else
                            {
                                // An uninitialised cloud config leaves the screen without any
                                // first-run navigation.
                                return;
                            }
                            parameters.Add("profile", profile);
                            parameters.Add("NewProfile", true);
                            // Registers the login view with MainView before the navigation request
                            // that targets it.
                            _regionManager.RegisterViewWithRegion("MainView", "SIPLoginTablet");
                            _regionManager.RequestNavigate("MainView", "SIPLoginTablet", parameters);
                        }
                        else
                        {
                            profile = new Profile();
                            parameters.Add("profile", profile);
                            parameters.Add("NewProfile", true);

                            _regionManager.RequestNavigate("SettingsDetailView", "SIPDetailTablet", parameters);
                        }
                    }
                    else
                    {
                        _regionManager.RequestNavigate("MainView", "LoginScreenTablet");
                    }
                }
            }
        }

        private void SettingsItemButton_OnClick(object? sender, RoutedEventArgs e)
        {
            try
            {
                // Only buttons whose DataContext is a SettingsItem trigger navigation; clicks from
                // other senders do nothing.
                if (sender is Button button && button.DataContext is SettingsItem item)
                {
                    NavigateSettingsItem(item);
                }
            }
            catch (Exception)
            {
            }
        }
        
        private void NavigateSettingsItem(SettingsItem item)
        {
            if (item.Uri == "Reset")
            {
                _ea.GetEvent<ResetAppEvent>().Publish();
            }
            else if (item.Uri == "ImportContacts")
            {
                // Assumes the DataContext is a SettingsScreenViewModel; any other type makes the
                // cast throw, which the calling handlers catch.
                var viewModel = (SettingsScreenViewModel)DataContext!;

                // Falls back to a lookup at click time when the attach handler did not capture a
                // window; with no window at all, the import is skipped.
                var owner = importWindow ?? TopLevel.GetTopLevel(this) as Window;
                if (owner != null)
                {
                    viewModel.ShowImportContactsCommand.Execute(owner);
                }
            }
            else if (item.Uri == "About")
            {
                var viewModel = (SettingsScreenViewModel)DataContext!;
                viewModel.ShowAboutCommand.Execute();
            }
            else
            {
                var viewModel = (SettingsScreenViewModel)DataContext!;
                viewModel.NavigateCommand.Execute(item.Uri);
            }
        }

        private void SettingsList_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    if (e.AddedItems[0] is SettingsItem item)
                    {
                        NavigateSettingsItem(item);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Clearing the selection lets the same entry be chosen again. The SelectionChanged
                // raised by clearing has no added items, so the Count check above ignores it.
                if (sender is ListBox listBox)
                {
                    listBox.SelectedItem = null;
                }
            }
        }
    }
