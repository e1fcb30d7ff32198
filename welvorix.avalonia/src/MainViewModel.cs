using System;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// View model of the tab shell (MainView with FlyoutTabs on the desktop, MobileTabsContainer
    /// with MobileTabs on mobile): each tab navigates the MasterDetailView region to its screen.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly IRegionManager _regionManager;
        private readonly ICallControl _callControl;
        private readonly ISettingsService _settingsService;
        private string _currentScreen = string.Empty;
        private int _missedCallCount;
        private bool _messagingEnabled;

        public DelegateCommand<string> NavigateCommand { get; private set; }

        /// <summary>Name of the view last shown through NavigateCommand.</summary>
        public string CurrentScreen
        {
            get => _currentScreen;
            set => SetProperty(ref _currentScreen, value);
        }

        public int MissedCallCount
        {
            get => _missedCallCount;
            set => SetProperty(ref _missedCallCount, value);
        }

        /// <summary>Messaging needs a SIP account; saving one (EnableMessagingEvent) or provisioning one (SignInResultEvent) enables it.</summary>
        public bool MessagingEnabled
        {
            get => _messagingEnabled;
            set => SetProperty(ref _messagingEnabled, value);
        }

        public CustomTabInfo CustomTab { get; }

        public MainViewModel(IRegionManager regionManager, IEventAggregator ea, ISettingsService settingsService, ICallControl callControl)
        {
            _regionManager = regionManager;
            _callControl = callControl;
            _settingsService = settingsService;
            NavigateCommand = new DelegateCommand<string>(Navigate);

            MessagingEnabled = settingsService.SIPAccounts.Count > 0;
            MissedCallCount = callControl.MissedCallCount();

            var config = settingsService.Config?.FirstOrDefault();
            CustomTab = new CustomTabInfo(config?.CustomTabEnabled == true, config?.CustomTabTitle, config?.CustomTabIcon);

            ea.GetEvent<EnableMessagingEvent>().Subscribe(() => MessagingEnabled = true, ThreadOption.UIThread);
            // Provisioning saves its accounts after this view model is built; it signals the sign-in.
            ea.GetEvent<SignInResultEvent>().Subscribe(ok => MessagingEnabled = _settingsService.SIPAccounts.Count > 0, ThreadOption.UIThread);
            ea.GetEvent<MissedCallNotification>().Subscribe(_ => MissedCallCount = _callControl.MissedCallCount(), ThreadOption.UIThread);
            ea.GetEvent<ClearMissedCallCount>().Subscribe(() => MissedCallCount = 0, ThreadOption.UIThread);
        }

        private void Navigate(string screen)
        {
            if (string.IsNullOrEmpty(screen))
                return;
            CurrentScreen = screen;
            _regionManager.RequestNavigate("MasterDetailView", screen);
        }

        /// <summary>The configured extra tab (Config.CustomTab*).</summary>
        public class CustomTabInfo
        {
            public CustomTabInfo(bool isEnabled, string label, string icon)
            {
                IsEnabled = isEnabled;
                Label = label ?? string.Empty;
                Icon = icon ?? string.Empty;
            }

            public bool IsEnabled { get; }
            public string Label { get; }
            public string Icon { get; }
        }
    }
}
