using System;
using System.Linq;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// View model of About: a dialog on the desktop, a settings page with a back button on mobile.
    /// Settings is the first stored configuration (its AboutImage is shown).
    /// </summary>
    public class AboutScreenViewModel : ViewModelBase, IDialogAware
    {
        private readonly IRegionManager _regionManager;
        private Config _settings;
        private bool _isHeaderVisible;

        public Config Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value);
        }

        /// <summary>The page header with its back button shows on mobile only.</summary>
        public bool IsHeaderVisible
        {
            get => _isHeaderVisible;
            set => SetProperty(ref _isHeaderVisible, value);
        }

        public DelegateCommand BackCommand { get; private set; }

        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

        public AboutScreenViewModel(ISettingsService settingsService, IStringResource stringResource, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            Title = stringResource.GetString("About");
            Settings = settingsService.Config.FirstOrDefault();
            IsHeaderVisible = OperatingSystem.IsAndroid() || OperatingSystem.IsIOS();
            BackCommand = new DelegateCommand(Back);
        }

        private void Back()
        {
            if (IsHeaderVisible)
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen");
            else
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters) { }
    }
}
