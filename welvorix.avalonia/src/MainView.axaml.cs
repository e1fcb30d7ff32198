/*
 * Sets up the app's main view: on first load it registers five tablet screens by name into the
 * "MasterDetailView" region, then announces each load through the event aggregator. The
 * constructor only stores the injected services and hooks Loaded.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace welvorix.avalonia
{
    public partial class MainView : UserControl
    {
        private IRegionManager _regionManager;

        private ISettingsService _settingsService;
        private IEventAggregator _ea;

        public MainView(ISettingsService settingsService, IEventAggregator ea)
        {
            InitializeComponent();

            _settingsService = settingsService;
            _ea = ea;

            Loaded += MainView_Loaded;
        }

        /// <summary>
        /// Static, so every MainView instance shares it. Registration runs only on the first
        /// Loaded, and later loads or instances skip it.
        /// </summary>
        private static bool MainWindowsLoaded = false;

        private void MainView_Loaded(object sender, EventArgs e)
        {
            if (!MainWindowsLoaded)
            {
                // Resolved from the global container at load time rather than injected through the
                // constructor.
                _regionManager = ContainerLocator.Container.Resolve<IRegionManager>();
                _regionManager.RegisterViewWithRegion("MasterDetailView", "DialPadTablet");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "ContactsScreenTablet");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "RecentsScreenTablet");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "MessagingTablet");
                _regionManager.RegisterViewWithRegion("MasterDetailView", "SettingsScreenTablet");

                MainWindowsLoaded = true;
            }

            // Published on every Loaded, not only the first, so subscribers hear each load.
            _ea.GetEvent<MainWindowsLoaded>().Publish();
        }
    }
}
