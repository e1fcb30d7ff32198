/*
 * Backs the help screen. On each navigation to it, it fills HelpLinks from the first settings
 * config entry on SessionCloud deployments, or from two built-in links everywhere else. Windows,
 * macOS and Linux count as desktop, where a chosen link opens through the operating system shell
 * and going back shows the tablet settings layout. Any other platform counts as mobile, and the
 * "MasterDetailView" region shows the link in an in-app web view or returns to the phone settings
 * layout.
 */
using CsvHelper.Configuration.Attributes;
using Microsoft.Extensions.Configuration;
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services;
using welvorix.services.interfaces;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace welvorix.avalonia
{
    public class HelpViewModel : ViewModelBase
    {
        private ISettingsService _settingsService;
        private IStringResource _stringResource;
        private IRegionManager _regionManager;
        private IAppConfiguration _appConfig;
        /// <summary>
        /// Starts empty so bindings have a list before the first navigation; OnNavigatedTo replaces
        /// the whole instance, and the setter raises change notification.
        /// </summary>
        private ObservableCollection<HelpLink> _helpLinks = new ObservableCollection<HelpLink>();
        private Config _config;
        public DelegateCommand NavigatebackCommand { get; set; }
        public DelegateCommand<HelpLink> OpenHelpLinkCommand { get; private set; }
        public DelegateCommand NavigateBackToMasterCommand { get; private set; }

        private bool _isMobile;

        public ObservableCollection<HelpLink> HelpLinks { get { return _helpLinks; } set { this.SetProperty<ObservableCollection<HelpLink>>(ref _helpLinks, value); } }

        public Config Config { get { return _config; } set { this.SetProperty(ref _config, value); } }

        public bool IsMobile { get { return _isMobile; } set { this.SetProperty(ref _isMobile, value); } }

        public HelpViewModel(ISettingsService settingsService, IRegionManager regionManager, IStringResource stringResource, IAppConfiguration appConfig)
        {
            _settingsService = settingsService;
            _stringResource = stringResource;
            _regionManager = regionManager;
            _appConfig = appConfig;

            OpenHelpLinkCommand = new DelegateCommand<HelpLink>(OpenHelpLink);
            NavigatebackCommand = new DelegateCommand(NavigateBack);
            NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
            
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                IsMobile = false;
                _appConfig = appConfig;
            }
            else //must be mobile
            {
                IsMobile = true;
            }
        }

        private void OpenHelpLink(HelpLink helplink)
        {
            try
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    // UseShellExecute makes the operating system open the URL with its default
                    // handler instead of running it as an executable.
                    Process.Start(new ProcessStartInfo(helplink.Link)
                    {
                        UseShellExecute = true
                    });
                }
                else
                {
                    // The WebHelp view receives the link under the key "url" and its caption under
                    // the key "title".
                    _regionManager.RequestNavigate("MasterDetailView", "WebHelp", new NavigationParameters { { "url", helplink.Link }, { "title", helplink.Title } });
                }
            }
            catch (Exception ex)
            {

            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Only the first config entry is used; a null or empty list gives null, which leads to
            // the built-in links below.
            Config = _settingsService.Config?.FirstOrDefault();

            // Custom help links only apply to SessionCloud (hosted) deployments; all other
            // clients always see the built-in help page links regardless of what's in config.
            var sc = _appConfig.SessionCloud();
            // A link count of -1 means Config or its helplinks list is null.
            Console.WriteLine($"[HelpLinks] HelpVM.OnNavigatedTo sessioncloud={sc} Config={(Config != null ? "set" : "null")} helplinks.Count={Config?.helplinks?.Count ?? -1}");
            // Both conditions must hold, so a SessionCloud deployment with an empty config list
            // still gets the two built-in links.
            if (sc && Config != null)
            {
                // The config's own list object becomes the bound collection, and the cast succeeds
                // only if that object is an ObservableCollection<HelpLink> at runtime.
                HelpLinks = (ObservableCollection<HelpLink>)Config.helplinks;
            }
            else
            {
                HelpLinks = new ObservableCollection<HelpLink>();
                HelpLinks.Add(new HelpLink { Title = "SIP Settings", Link = "https://support.example/help-articles/iphone-sip-client-settings" });
                HelpLinks.Add(new HelpLink { Title = "Support", Link = "https://support.example/help-articles/iphone-sip-client-settings" });
            }
        }

        private void NavigateBack()
        {

        }

        private void NavigateBackToMaster()
        {
            // The view name goes both into the navigation target and into the "viewtype"
            // parameter.
            NavigationParameters navigationParameters = new NavigationParameters();
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                navigationParameters.Add("viewtype", "SettingsScreenTablet");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet", navigationParameters);
            }
            else
            {
                navigationParameters.Add("viewtype", "SettingsScreen");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", navigationParameters);
            }
        }
    }
}
