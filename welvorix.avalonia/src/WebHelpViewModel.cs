/*
 * Backs a help page that shows one web link and its title, both taken from the navigation
 * parameters "url" and "title". Setting Weblink parses it into an absolute Uri and sets HasLink to
 * show whether parsing succeeded. The back-to-master command moves the "MasterDetailView" region
 * to the tablet settings screen on Windows, macOS and Linux, and to the Help view on other
 * platforms.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services;
using welvorix.services.interfaces;
using System;
using System.Linq;

namespace welvorix.avalonia
{
    public class WebHelpViewModel : ViewModelBase
    {
        ISettingsService _settingsService;
        IStringResource _stringResource;
        IRegionManager _regionManager;
        IAppConfiguration _appConfig;

        public DelegateCommand NavigatebackCommand { get; set; }

        public DelegateCommand<HelpLink> OpenHelpLinkCommand { get; private set; }
        public DelegateCommand NavigateBackToMasterCommand { get; private set; }

        /// <summary>
        /// Reloaded from the first stored Config on every navigation to this view, so it is null
        /// until then.
        /// </summary>
        public Config Config
        {
            get { return _config; }
            set
            {
                SetProperty(ref _config, value);
            }
        }

        /// <summary>
        /// True on any OS other than Windows, macOS or Linux; set once in the constructor.
        /// </summary>
        private bool _isMobile;
        public bool IsMobile
        {
            get
            {
                return _isMobile;
            }
            set
            {
                SetProperty(ref _isMobile, value);
            }
        }

        private Config _config;

        private string _weblink;
        /// <summary>
        /// WeblinkSource and HasLink are derived only when the value actually changes. A string
        /// such as "help/index.html" is not absolute, so TryCreate fails, WeblinkSource becomes
        /// null and HasLink false. Null behaves the same way.
        /// </summary>
        public string Weblink
        {
            get
            {
                return _weblink;
            }
            set
            {
                if (SetProperty(ref _weblink, value))
                {
                    WeblinkSource = Uri.TryCreate(value, UriKind.Absolute, out Uri parsed) ? parsed : null;
                    HasLink = WeblinkSource != null;
                }
            }
        }

        private Uri? _weblinkSource;
        /// <summary>
        /// Its setter is private, so it can only change through Weblink and always matches it.
        /// </summary>
        public Uri? WeblinkSource
        {
            get => _weblinkSource;
            private set
            {
                SetProperty(ref _weblinkSource, value);
            }
        }

        private bool _hasLink;
        public bool HasLink
        {
            get => _hasLink;
            private set
            {
                SetProperty(ref _hasLink, value);
            }
        }

        private string _linktitle;

        public string LinkTitle
        {
            get
            {
                return _linktitle;
            }
            set
            {
                SetProperty(ref _linktitle, value);
            }
        }

        public WebHelpViewModel(ISettingsService settingsService, IRegionManager regionManager, IStringResource stringResource, IAppConfiguration appConfig)
        {
            _settingsService = settingsService;
            _stringResource = stringResource;
            _regionManager = regionManager;
            _appConfig = appConfig;
            
            NavigatebackCommand = new DelegateCommand(NavigateBack);
            NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);

            
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                IsMobile = false;
                _appConfig = appConfig;
            }
            else
            {
                IsMobile = true;
            }
        }

        /// <summary>
        /// Config is refreshed and SessionCloud is called on each arrival, before the parameters
        /// are read. A missing "url" or "title" parameter leaves the previous link or title in
        /// place.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            Config = _settingsService.Config.FirstOrDefault();
            _appConfig.SessionCloud();

            if (navigationContext.Parameters.ContainsKey("url"))
            {
                Weblink = navigationContext.Parameters.GetValue<string>("url");
            }

            // Display title of the web page
            if (navigationContext.Parameters.ContainsKey("title"))
            {
                string param = navigationContext.Parameters.GetValue<string>("title");

                LinkTitle = param;
            }
        }

        void NavigateBack()
        {
        }

        /// <summary>
        /// The "viewtype" parameter carries the same name as the target view on each branch.
        /// </summary>
        void NavigateBackToMaster()
        {
            
            NavigationParameters viewparam = new NavigationParameters();
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                viewparam.Add("viewtype", "SettingsScreenTablet");
                _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet", viewparam);
            }
            else
            {
                viewparam.Add("viewtype", "Help");
                _regionManager.RequestNavigate("MasterDetailView", "Help", viewparam);
            }
                        

        }

    }
}
