/*
 * Drives the page that edits one keyboard shortcut. The key being edited arrives as the "key"
 * navigation parameter. Saving builds the combination, stores the key and the preferences through
 * the settings service, publishes UpdateShortcutEvent, and returns to the shortcut key list.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System.Linq;

namespace welvorix.avalonia
{
    public class EditShortcutKeyViewModel : ViewModelBase
    {
        ISettingsService _settingsService;
        IEventAggregator _ea;
        IRegionManager _regionManager;

        public DelegateCommand SaveKeyCommand { get; private set; }
        public DelegateCommand NavigatebackCommand { get; set; }

        string _title = string.Empty;
        public string Title {
            get => _title;
            set { SetProperty(ref _title, value); }
        }
        
        ShortcutKey _shortcutKey;
        public ShortcutKey ShortcutKey        {
            get => _shortcutKey;
            set { SetProperty(ref _shortcutKey, value); }
        }
        

    
        public EditShortcutKeyViewModel(ISettingsService settingsService, IEventAggregator ea, IStringResource stringResource, IRegionManager regionManager) {
            _settingsService = settingsService;
            _ea = ea;
            _regionManager = regionManager;
            // The title is set once, here, with English text as the fallback when the resource
            // lookup returns null.
            Title = stringResource.GetString("ShortcutKey") ?? "Shortcut Key";
            SaveKeyCommand = new DelegateCommand(SaveCombination);
            NavigatebackCommand = new DelegateCommand(NavigateBack);
        }


        void NavigateBack() {
            NavigationParameters param = new NavigationParameters();
                        
            param.Add("viewtype", "ShortcutKeys");

            _regionManager.RequestNavigate("SettingsDetailView", "ShortcutKeys", param);
        }

        /// <summary>
        /// This needs ShortcutKey to have been set by navigating with a "key" parameter.
        /// CreateCombination runs before UpdateShortcutKey so the stored key includes the
        /// combination. The first entry of UserPreferences is then passed to UpdatePreferences, or
        /// null if the list is empty.
        /// </summary>
        public void SaveCombination() {
            ShortcutKey.CreateCombination();

            _settingsService.UpdateShortcutKey(ShortcutKey);

            _settingsService.UpdatePreferences(_settingsService.UserPreferences.FirstOrDefault());
            
            _ea.GetEvent<UpdateShortcutEvent>().Publish();

            NavigateBack();
        }


        public override void OnNavigatedFrom(NavigationContext navigationContext) {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext) {
            if (navigationContext.Parameters.ContainsKey("key")) {
                ShortcutKey = navigationContext.Parameters.GetValue<ShortcutKey>("key");                
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for each navigation to the view.
        /// OnNavigatedTo replaces ShortcutKey only when a "key" parameter is present, and otherwise
        /// the previous key stays.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext) {
            return true;
        }


    }
}
