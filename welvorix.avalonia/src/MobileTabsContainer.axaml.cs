/*
 * Runs the mobile tab shell. It shows or hides a drawer pane and a dismiss overlay when
 * DrawerViewModel.IsDrawerOpen changes, and it toggles a presence overlay from
 * ShowPresenceScreenEvent. On each load it wires the view models, registers the tab views with the
 * "MasterDetailView" region if the static MobileTabsLoaded flag is still false, and then navigates
 * to the call screen or DialPad. On Android the first shell row is pinned to 56 units, and this is
 * applied again with a layout refresh when the app returns to the foreground.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public partial class MobileTabsContainer : UserControl
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        private readonly INativeLogger _nativeLogger;
        /// <summary>
        /// Resolved from the container rather than injected. The same instance is given to
        /// DrawerView on load, so the drawer's toggles reach this control's handler.
        /// </summary>
        private DrawerViewModel _drawerVm;
        /// <summary>
        /// These four parts are nullable because FindControl may return null. Every use checks them
        /// first.
        /// </summary>
        private Grid? _shellGrid;
        private Border? _drawerPane;
        private Border? _dismissOverlay;
        private PresenceStatusScreen? _presenceOverlay;

        /// <summary>
        /// Shared by all instances and set after the first registration, so a later load that finds
        /// it true skips registering views again.
        /// </summary>
        public static bool MobileTabsLoaded = false;

        public MobileTabsContainer(IRegionManager regionManager, IEventAggregator ea, INativeLogger nativeLogger)
        {
            InitializeComponent();
            _ea = ea;
            _nativeLogger = nativeLogger;
            _regionManager = regionManager;
            _drawerVm = ContainerLocator.Container.Resolve<DrawerViewModel>();
            // The handler reads IsDrawerOpen when the posted work runs, not when the change was
            // raised. Posting keeps all control updates on the UI thread.
            _drawerVm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(DrawerViewModel.IsDrawerOpen))
                    Dispatcher.UIThread.Post(() => SetDrawerOpen(_drawerVm.IsDrawerOpen));
            };
            // The payload sets the overlay's visibility directly. If PresenceOverlay was not found
            // in the XAML, the event is ignored.
            _ea.GetEvent<ShowPresenceScreenEvent>().Subscribe(show =>
            {
                Dispatcher.UIThread.Post(() =>
                {
                    if (_presenceOverlay != null)
                        _presenceOverlay.IsVisible = show;
                });
            }, ThreadOption.UIThread);
            Loaded += MobileTabsContainer_Loaded;
            Unloaded += MobileTabsContainer_Unloaded;
            _ea.GetEvent<AppInForeground>().Subscribe(OnAppInForeground, ThreadOption.UIThread);
            _nativeLogger.LogInfo("MobileTabsContainer ...constructor");
        }

        /// <summary>
        /// Loads the XAML before caching the named parts. The constructor calls it first because
        /// the fields are null until it has run.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            _shellGrid = this.FindControl<Grid>("ShellGrid");
            _drawerPane = this.FindControl<Border>("DrawerPane");
            _dismissOverlay = this.FindControl<Border>("DismissOverlay");
            _presenceOverlay = this.FindControl<PresenceStatusScreen>("PresenceOverlay");
        }

        /// <summary>
        /// The pane and the overlay always change together, so the overlay only covers the shell
        /// while the drawer is shown.
        /// </summary>
        private void SetDrawerOpen(bool isOpen)
        {
            if (_drawerPane != null)
                _drawerPane.IsVisible = isOpen;
            if (_dismissOverlay != null)
                _dismissOverlay.IsVisible = isOpen;
        }

        private void MobileTabsContainer_Loaded(object? sender, EventArgs e)
        {
            _nativeLogger.LogInfo("MobileTabsContainer_Loaded ");
            ApplyAndroidShellMetrics();
            var drawerView = this.FindControl<DrawerView>("DrawerViewControl");
            if (drawerView != null)
                drawerView.DataContext = _drawerVm;
            // Brings the visuals in line with the current view-model state when the control loads.
            SetDrawerOpen(_drawerVm.IsDrawerOpen);
            if (_presenceOverlay != null)
                _presenceOverlay.DataContext = ContainerLocator.Container.Resolve<PresenceStatusViewModel>();
            if (!MobileTabsLoaded)
            {
                // These two are registered at once, before the navigation at the end of this
                // handler. The other four are deferred.
                _regionManager.RegisterViewWithRegion("MasterDetailView", "DialPad");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "SettingsScreen");
                // Fire-and-forget. After 500 ms the registrations run on the UI thread, each
                // inside its own try, so one failed view is logged and the rest are still
                // registered. The flag is set before they run.
                _ = Task.Run(async () =>
                {
                    await Task.Delay(500);
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        var viewNames = new[] { "FavoritesScreen", "ContactsScreen", "RecentsScreen", "Messaging" };
                        foreach (var viewName in viewNames)
                        {
                            try { _regionManager.RegisterViewWithRegion("MasterDetailView", viewName); }
                            catch (Exception ex) { _nativeLogger.LogInfo($"MobileTabsContainer: Failed to register {viewName}: {ex.Message}"); }
                        }
                    });
                });
                MobileTabsLoaded = true;
            }
            var callControl = ContainerLocator.Container.Resolve<ICallControl>();
            var platfNav = ContainerLocator.Container.Resolve<IPlatformNavigation>();
            CheckNavigateCallScreen(callControl, platfNav);
            // MainWindowsLoaded is published only when the call control does not report being in
            // the background.
            if (!callControl.GetInBackground())
                _ea.GetEvent<MainWindowsLoaded>().Publish();
        }

        /// <summary>
        /// Example: with one entry in CallDisplayList and no manual tab navigation, it goes to the
        /// call screen. With zero calls, or after a manual switch to tabs, it goes to DialPad.
        /// </summary>
        private void CheckNavigateCallScreen(ICallControl callControl, IPlatformNavigation platformNavigation)
        {
            _nativeLogger.LogInfo("MobileTabsContainer ...call count" + callControl.CallDisplayList.Count.ToString());
            if ((callControl.CallDisplayList.Count > 0) && !(platformNavigation.IsNavigatedToTabsManual()))
            {
                _nativeLogger.LogInfo("MobileTabsContainer_Loaded  RequestNavigate NavigateToCallScreen");
                platformNavigation.NavigateToCallScreen();
            }
            else
            {
                _nativeLogger.LogInfo("MobileTabsContainer_Loaded  RequestNavigate DialPad");
                _regionManager.RequestNavigate("MasterDetailView", "DialPad");
            }
        }

        /// <summary>
        /// Closes the drawer through the view model, and the PropertyChanged handler then hides
        /// both panes. Handled stops the press from reaching the controls underneath.
        /// </summary>
        private void DismissOverlay_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            _drawerVm.IsDrawerOpen = false;
            e.Handled = true;
        }

        private void MobileTabsContainer_Unloaded(object? sender, EventArgs e)
        {
            // Hides the panes directly and also resets the view model, so the next load starts
            // with the drawer closed.
            SetDrawerOpen(false);
            _drawerVm.IsDrawerOpen = false;
        }

        private void OnAppInForeground()
        {
            ApplyAndroidShellMetrics();
            RefreshForegroundLayout("immediate");
            // The layout is refreshed twice: once right away, and once more at Render priority
            // after pending UI work.
            Dispatcher.UIThread.Post(() => RefreshForegroundLayout("render"), DispatcherPriority.Render);
        }

        private void ApplyAndroidShellMetrics()
        {
            var shellGrid = _shellGrid;
            // Returns without changes off Android, when ShellGrid is missing, or when the grid has
            // no rows.
            if (!OperatingSystem.IsAndroid() || shellGrid == null ||
                shellGrid.RowDefinitions.Count < 1)
                return;
            SetAbsoluteRowHeight(shellGrid.RowDefinitions[0], 56);
        }

        private static void SetAbsoluteRowHeight(RowDefinition row, double height)
        {
            var current = row.Height;
            // Only reassigns the height when needed. Example: an absolute 56 is left alone, while
            // Auto or an absolute 48 becomes 56.
            if (!current.IsAbsolute || Math.Abs(current.Value - height) > 0.5)
                row.Height = new GridLength(height);
        }

        /// <summary>
        /// reason is only logged. Any exception is logged and swallowed, so foreground handling
        /// carries on.
        /// </summary>
        private void RefreshForegroundLayout(string reason)
        {
            try
            {
                InvalidateMeasure();
                InvalidateArrange();
                _nativeLogger.LogInfo($"MobileTabsContainer foreground layout refresh: {reason}");
            }
            catch (Exception ex)
            {
                _nativeLogger.LogInfo($"MobileTabsContainer foreground layout refresh failed: {ex.Message}");
            }
        }
    }
}
