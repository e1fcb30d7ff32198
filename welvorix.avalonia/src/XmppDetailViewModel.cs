/*
 * Backs the XMPP account detail screen, where one profile is loaded and edited and then saved,
 * deleted or made the active account. OnNavigatedTo takes the profile from the navigation
 * parameters, or creates a new one, and fills Username with the local part of its JID. The bound
 * commands act on that XmppProfile, so they rely on navigation having run first. Saving turns
 * Username into a full JID and fills an empty Domain and Server, then stores the profile through
 * the settings service, asks the registration control for an XMPP connection and returns to the
 * accounts list.
 */
using welvorix.core;
using welvorix.services.interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using System;
using System.Linq;
using Serilog;

namespace welvorix.avalonia
{
    class XmppDetailViewModel : ViewModelBase
    {
        private ISettingsService _settingsService;
        private IRegionManager _regionManager;
        private IEventAggregator _ea;
        private IRegistrationControl _regControl;
        private IAppConfiguration _appConfig;
        private XmppProfile _xmppProfile;
        private bool _isNewProfile;
        private bool _sessionCloud;
        /// <summary>
        /// Starts as an empty string so that SaveProfile leaves the existing Jid alone when nothing
        /// has been typed.
        /// </summary>
        private string _username = "";
        private string _title;

        public XmppProfile XmppProfile
        {
            get { return _xmppProfile; }
            set { SetProperty(ref _xmppProfile, value); }
        }

        public bool IsNewProfile
        {
            get { return _isNewProfile; }
            set { SetProperty(ref _isNewProfile, value); }
        }

        public bool SessionCloud
        {
            get { return _sessionCloud; }
            set { SetProperty(ref _sessionCloud, value); }
        }

        public string Username
        {
            get { return _username; }
            set { SetProperty(ref _username, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public DelegateCommand SaveProfileCommand { get; private set; }
        public DelegateCommand NavigateAccountsCommand { get; private set; }
        public DelegateCommand SendDeleteAccountCommand { get; private set; }
        public DelegateCommand SendDefaultAccountCommand { get; private set; }

        public XmppDetailViewModel(ISettingsService settingsService, IRegionManager regionManager,
                                   IEventAggregator ea, IRegistrationControl regControl, IAppConfiguration appConfig)
        {
            _settingsService = settingsService;
            _regionManager = regionManager;
            _ea = ea;
            _regControl = regControl;
            _appConfig = appConfig;
            // Read once when the view model is built; it is not read again on later navigation.
            SessionCloud = _appConfig.SessionCloud();

            SaveProfileCommand = new DelegateCommand(SaveProfile);
            NavigateAccountsCommand = new DelegateCommand(NavigateBack);
            SendDeleteAccountCommand = new DelegateCommand(DeleteProfile);
            SendDefaultAccountCommand = new DelegateCommand(SetDefaultAccount);

            Title = "XMPP Account";
        }

        private void SaveProfile()
        {
            try
            {
                if (!string.IsNullOrEmpty(Username))
                {
                    if (!Username.Contains('@'))
                    {
                        string domain = XmppProfile.Domain ?? "";

                        // If no domain in current profile, check all configs and XMPP profiles
                        if (string.IsNullOrEmpty(domain))
                        {
                            // First try to get from config settings
                            var config = _settingsService.Config?.FirstOrDefault();
                            
                            // Only the first config entry is checked. If Config is null or has no
                            // xmppDomain, the search moves on to the stored profiles.
                            if (config != null && !string.IsNullOrEmpty(config.xmppDomain))
                            {
                                domain = config.xmppDomain;
                                XmppProfile.Domain = domain;
                                
                                // Set server to domain if no server is set
                                if (string.IsNullOrEmpty(XmppProfile.Server))
                                {
                                    XmppProfile.Server = domain;
                                }
                            }
                            else
                            {
                                // Fall back to other existing XMPP profiles
                                var existingProfile = _settingsService.XmppProfiles
                                    .FirstOrDefault(p => p.Id != XmppProfile.Id && !string.IsNullOrEmpty(p.Domain));
                                
                                // The profile being edited is left out by Id, and the first other
                                // profile with a domain is used. Its Server is copied only when
                                // this profile has none, and that copied value may itself be
                                // empty.
                                if (existingProfile != null)
                                {
                                    domain = existingProfile.Domain;
                                    XmppProfile.Domain = domain;
                                    
                                    // Set server if not already set
                                    if (string.IsNullOrEmpty(XmppProfile.Server))
                                    {
                                        XmppProfile.Server = existingProfile.Server;
                                    }
                                }
                            }
                        }

                        // Construct JID with domain from profile, config, or actual XMPP profiles
                        if (!string.IsNullOrEmpty(domain))
                        {
                            // If no domain was found anywhere, the else branch stores the bare
                            // username as the JID, and the Domain and Server fill-in below then
                            // finds no '@' to split on.
                            XmppProfile.Jid = Username + "@" + domain;
                        }
                        else
                        {
                            // Last resort - use plain username
                            XmppProfile.Jid = Username;
                        }
                    }
                    else
                    {
                        // The whole typed value is the JID here, and the step below derives Domain
                        // from it.
                        XmppProfile.Jid = Username;
                    }
                }

                // Ensure Domain and Server are extracted from JID if they are empty
                if (!string.IsNullOrEmpty(XmppProfile.Jid) && XmppProfile.Jid.Contains('@'))
                {
                    // The count of 2 splits only at the first '@', so "a@b@c" gives "b@c" as the
                    // domain part, and "alice@" gives an empty one.
                    var jidParts = XmppProfile.Jid.Split('@', 2);
                    
                    if (string.IsNullOrEmpty(XmppProfile.Domain))
                    {
                        XmppProfile.Domain = jidParts[1];
                    }
                    
                    if (string.IsNullOrEmpty(XmppProfile.Server))
                    {
                        // Default server to JID domain if not specified
                        XmppProfile.Server = jidParts[1];
                    }
                }

                // The same update call is made for new and existing profiles; IsNewProfile is not
                // checked here.
                _settingsService.UpdateXmppProfile(XmppProfile);

                // The connection is requested only after the profile has been stored. If either
                // call throws, the view does not navigate back.
                _regControl.CreateXmppConnection();
                NavigateBack();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void DeleteProfile()
        {
            try
            {
                // A profile with Id 0 or less is treated as never stored: nothing is stopped or
                // removed, and the view just navigates back. For a stored profile the connection
                // is stopped before the profile is removed.
                if (XmppProfile != null && XmppProfile.Id > 0)
                {
                    _regControl.StopXmppConnection();
                    _settingsService.RemoveXmppProfile(XmppProfile);
                }

                NavigateBack();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Every stored profile is rewritten, and Active is true only where its Id matches the
        /// edited profile. If that Id matches none of them, every profile ends up inactive. This
        /// command neither catches exceptions nor navigates.
        /// </summary>
        private void SetDefaultAccount()
        {
            if (XmppProfile != null)
            {
                foreach (var profile in _settingsService.XmppProfiles)
                {
                    profile.Active = (profile.Id == XmppProfile.Id) ? true : false;
                    _settingsService.UpdateXmppProfile(profile);
                }
            }
        }

        private void NavigateBack()
        {
            // The three desktop systems go to the tablet accounts view in the settings region;
            // every other platform goes to the accounts view in the master-detail region.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "SIPAccountsTablet");
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts");
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("xmppprofile"))
            {
                XmppProfile = navigationContext.Parameters.GetValue<XmppProfile>("xmppprofile");
                IsNewProfile = navigationContext.Parameters.GetValue<bool>("NewProfile");
                Title = IsNewProfile ? "New XMPP Account" : "XMPP Account";
            }
            else
            {
                // With no profile parameter, a fresh profile is treated as new.
                XmppProfile = new XmppProfile();
                IsNewProfile = true;
                Title = "New XMPP Account";
            }

            // Extract username from JID for display
            if (!string.IsNullOrEmpty(XmppProfile.Jid) && XmppProfile.Jid.Contains('@'))
            {
                Username = XmppProfile.Jid.Split('@', 2)[0];
            }
            else
            {
                // A JID without '@' is shown whole, and a null JID shows as empty, so saving
                // without typing leaves Jid as it was.
                Username = XmppProfile.Jid ?? "";
            }
        }
    }
}
