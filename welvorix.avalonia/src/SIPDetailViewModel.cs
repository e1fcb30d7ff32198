/*
 * Backs the screen that edits one SIP account profile. It receives the Profile through Prism
 * navigation parameters in OnNavigatedTo and exposes its fields, option lists, codec lists and
 * dial rules for binding. Changes are written back through the shared save-profiles command. Most
 * commands act on what OnNavigatedTo sets up: it replaces the placeholder profile, fills empty
 * codec lists from the first brand profile or from defaults, sorts every codec list by SequenceNo
 * and binds the profile's own collections. Navigation methods pass the profile and a viewtype
 * string onward, choosing the SettingsDetailView region and tablet views on Windows, macOS and
 * Linux and the MasterDetailView region elsewhere. NavigateBack reads that viewtype back to pick
 * the parent screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using Prism.Navigation;

using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// View model for a single SIP account; one Profile instance is shared by reference with the views
/// it navigates to, so edits made there land on the same object.
/// </summary>
class SIPDetailViewModel : ViewModelBase
{
    /// <summary>
    /// Source of the stored configuration, dial rule removal and account updates used when codecs
    /// are filled from the brand profile.
    /// </summary>
    private ISettingsService _settingsService;
    private ISaveAllProfilesCommands _saveProfileCommands;
    private ISaveAllRulesCommands _saveAllRulesCommands;
    /// <summary>
    /// Read once in the constructor; only its SessionCloud flag is consulted here.
    /// </summary>
    private IAppConfiguration _appConfig;
    private IRegionManager _regionManager;
    private IStringResource _stringResource;
    /// <summary>
    /// Event aggregator used both to publish account events and to subscribe to DeleteRuleEvent.
    /// </summary>
    private IEventAggregator _ea;
    private INativeLogger _nativeLogger;

    /// <summary>
    /// Reloaded from the first entry of the settings service's Config list on every navigation;
    /// TryHydrateCodecsFromBrandProfile reads its brand profiles.
    /// </summary>
    Config? _config;
    public Config? Config
    {
        get { return _config; }
        set { SetProperty(ref _config, value); }
    }

    /// <summary>
    /// After navigation this holds the profile's own DialRules collection, not a copy, so adding or
    /// removing here changes the profile.
    /// </summary>
    public ObservableCollection<DialRule> DialRules 
    { 
        get => _dialRules;
        set => SetProperty(ref _dialRules, value);
    }

    private ObservableCollection<DialRule> _dialRules = new ObservableCollection<DialRule>();

    /// <summary>
    /// Set from the incoming "viewtype" parameter; NavigateBack compares it against fixed names to
    /// decide where back leads.
    /// </summary>
    private string _viewType = string.Empty;
    public string ViewType
    {
        get { return _viewType; }
        set { SetProperty(ref _viewType, value); }
    }

	private bool _sessioncloud;

	/// <summary>
	/// Mirrors the app configuration flag at construction and is not updated afterwards.
	/// </summary>
	public bool SessionCloud 
	{
		get { return _sessioncloud; }
		set { SetProperty(ref _sessioncloud, value); }
	}

    /// <summary>
    /// IP version choices shown to the user; SetIPVersion maps stored values such as "IPV4Only"
    /// onto these names.
    /// </summary>
    public const string PreferIPV4 = "PreferIPV4";
    public const string PreferIPV6 = "PreferIPV6";
    public const string IPV4 = "IPV4";
    public const string IPV6 = "IPV6";

    /// <summary>
    /// DTMF choices; SetIPVersion also accepts the lower-case "rfc2833" and the spaced "SIP INFO"
    /// stored forms.
    /// </summary>
    public const string rfc2833 = "RFC2833";
    public const string Inband = "Inband";
    public const string SIPINFO = "SIPINFO";

    public const string UDP = "UDP";
    public const string TCP = "TCP";
    public const string TLS = "TLS";

    /// <summary>
    /// Encryption option names; SaveProfile writes the chosen one into Profile.EncryptAudio and
    /// OnNavigatedTo looks it up again by the same string.
    /// </summary>
    public const string Disabled = "Disabled";
    public const string Always = "Always";

    /// <summary>
    /// Starts as an empty Profile from the constructor and is replaced when a "profile" navigation
    /// parameter arrives.
    /// </summary>
    private Profile _profile;
    public Profile SIPProfile
    {
        get { return _profile; }
        set { SetProperty(ref _profile, value); }
    }
    
    /// <summary>
    /// Display value derived from the profile by SetIPVersion; an unrecognised stored value leaves
    /// the previous value in place.
    /// </summary>
    private string _iPVersion = string.Empty;
    public string IPVersion
    {
        get { return _iPVersion; }
        set { SetProperty(ref _iPVersion, value); }
    }

    /// <summary>
    /// Rebuilt in the constructor with localized labels, so the initializer's empty list is only
    /// briefly in place.
    /// </summary>
    public ObservableCollection<EncryptionOptions> EncryptAudioOptions 
    { 
        get; 
        set; 
    }
    = new ObservableCollection<EncryptionOptions>(); 

    /// <summary>
    /// Transport choices offered for binding; the outbound list below holds the same three names in
    /// a separate collection.
    /// </summary>
    public ObservableCollection<string> TransportOptions { get; set; }
    = new ObservableCollection<string>() { UDP, TCP, TLS }; 

    public ObservableCollection<string> DTMFOptions { get; set; }
    = new ObservableCollection<string>() { Inband, rfc2833, SIPINFO}; 

    public ObservableCollection<string> IPVersionOptions { get; set; }
    = new ObservableCollection<string>() { PreferIPV4,PreferIPV6, IPV4, IPV6}; 

    public ObservableCollection<string> OutboundTransportOptions { get; set; }
    = new ObservableCollection<string>() {UDP, TCP, TLS}; 

    public ObservableCollection<string> IncomingCallerIDOptions { get; set; }
    = new ObservableCollection<string>() { "FromUsername", "PAssertedIdentity", "RemotePartyId", "PPreferredIdentity" }; 

    public ObservableCollection<string> SIPTraversalOptions { get; set; }
    = new ObservableCollection<string>() { "Private", "Static", "Global"}; 

    private string _dTMFMode = string.Empty;
    public string DTMFMode
    {
        get { return _dTMFMode; }
        set { SetProperty(ref _dTMFMode, value); }
    }

    /// <summary>
    /// Bound to the profile's Wi-Fi audio codec collection in OnNavigatedTo and RefreshCodecs; the
    /// up and down commands also use its count.
    /// </summary>
    public ObservableCollection<AudioCodecView> AudioCodecs 
    { 
        get => _audioCodecs; 
        set => SetProperty(ref _audioCodecs, value); 
    }
    private ObservableCollection<AudioCodecView> _audioCodecs = new ObservableCollection<AudioCodecView>(); 

    public ObservableCollection<VideoCodecView> VideoCodecs 
    { 
        get => _videoCodecs; 
        set => SetProperty(ref _videoCodecs, value); 
    }
    private ObservableCollection<VideoCodecView> _videoCodecs = new ObservableCollection<VideoCodecView>(); 

    /// <summary>
    /// False on Windows, macOS and Linux, true on any other platform, using the same test the
    /// navigation methods use to choose a region.
    /// </summary>
    bool _isMobile;
    public bool IsMobile 
    { 
        get => _isMobile ; 
        set => SetProperty(ref _isMobile, value); 
    }

    /// <summary>
    /// Formats codecs for trace lines as sequence, name and enabled flag; for example two codecs
    /// give "0:A:True, 1:B:False".
    /// </summary>
    private static string DescribeCodecs<T>(IEnumerable<T> codecs) where T : CodecView
    {
        return string.Join(", ", codecs.Select(c => $"{c.SequenceNo}:{c.CodecName}:{c.CodecEnabled}"));
    }

    private bool _saveEnabled;
    /// <summary>
    /// Computed on every read from the current profile; the backing field is never read here.
    /// </summary>
    public bool SaveEnabled
    {
        get 
        {
            // Requires a profile with a non-empty account name; a null profile or a null-free
            // empty name returns false.
            if((SIPProfile!= null) && (SIPProfile.AccountName != "") )
            {
                // Either a domain or a subdomain suffices, so a profile with only a subdomain
                // still enables saving.
                if((SIPProfile.Domain != "") || (SIPProfile.Subdomain != ""))
                {
                    if((SIPProfile.Username != "") && (SIPProfile.Password != ""))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        // Assigning stores the field and, through SetProperty, raises a change notification when
        // the value differs, which makes bindings re-read the computed getter.
        set { SetProperty(ref _saveEnabled, value); }
    }

    /// <summary>
    /// Chosen from EncryptAudioOptions in OnNavigatedTo; SaveProfile reads its Name, so it must be
    /// set before saving.
    /// </summary>
    private EncryptionOptions? _selectedEncryptionOption;
    public EncryptionOptions? SelectedEncryptionOption 
    {
        get { return  _selectedEncryptionOption; }
        set 
        {
            SetProperty(ref _selectedEncryptionOption,value); 
        }
    }

    /// <summary>
    /// Localized "CreateAccount" or "EditAccount" text picked in OnNavigatedTo from the
    /// "NewProfile" parameter.
    /// </summary>
    private string _title = string.Empty;
    public string Title
    {
        get { return _title; }
        set { SetProperty(ref _title, value); }
    }

    /// <summary>
    /// Bindable commands; each wraps one private or public method below and takes the bound item as
    /// its parameter where typed.
    /// </summary>
    public DelegateCommand<DialRule> SelectRuleCommand { get; private set; } 
    public DelegateCommand SaveProfileCommand { get; private set; }
    public DelegateCommand CancelCommand { get; private set; }
    public DelegateCommand CreateRuleCommand { get; private set; }
    public DelegateCommand NavigateToAdvancedCommand { get; private set; }
    public DelegateCommand NavigateToDialPlanCommand { get; private set; }
    public DelegateCommand WiFiCodecsCommand { get; private set; }
    public DelegateCommand WiFiVideoCodecsCommand { get; private set; }
    public DelegateCommand MobileAudioCodecsCommand { get; private set; }
    public DelegateCommand MobileVideoCodecsCommand { get; private set; }
    public DelegateCommand<AudioCodecView> AudioCodecUpCommand { get; private set; }
    public DelegateCommand<AudioCodecView> AudioCodecDownCommand { get; private set; }
    public DelegateCommand<AudioMobileCodecView> MobileAudioCodecUpCommand { get; private set; }
    public DelegateCommand<AudioMobileCodecView> MobileAudioCodecDownCommand { get; private set; }
    public DelegateCommand<VideoCodecView> VideoCodecUpCommand { get; private set; }
    public DelegateCommand<VideoCodecView> VideoCodecDownCommand { get; private set; }
    public DelegateCommand<VideoMobileCodecView> MobileVideoCodecUpCommand { get; private set; }
    public DelegateCommand<VideoMobileCodecView> MobileVideoCodecDownCommand { get; private set; }
    public DelegateCommand NavigatebackCommand { get; private set; }
    public DelegateCommand NavigateAccountsCommand { get; private set; }
    public DelegateCommand NavigateBackToMasterCommand { get; set; }
    public DelegateCommand SendDefaultAccountCommand { get; private set; }
    public DelegateCommand SendDeleteAccountCommand { get; private set; }
    public DelegateCommand ToggleAccountEnabledCommand { get; private set; }
    public DelegateCommand<DialRule> SaveRulesCommand { get; private set; }
    public DelegateCommand<DialRule> ShowDeleteRuleCommand { get; private set; }
    public DelegateCommand<DialRule> EditRuleCommand { get; private set; }
    public DelegateCommand<DialRule> DeleteDialRuleCommand { get; private set; } 
    /// <summary>
    /// Static, so it is shared by every instance: only the first instance created subscribes to
    /// DeleteRuleEvent, and later instances skip the subscription.
    /// </summary>
    static bool _dialRulesInitialised = false;

    /// <summary>
    /// Stores the services, builds every command, and sets defaults so bindings have valid targets
    /// before the first navigation supplies a real profile.
    /// </summary>
    public SIPDetailViewModel(IRegionManager regionManager, ISaveAllProfilesCommands saveProfileCommands, IStringResource stringResource, IEventAggregator ea,ISaveAllRulesCommands saveAllRulesCommands, IDeleteRuleCommands deleteRuleCommand, ISettingsService settingsService, INativeLogger nativeLogger )
    {
        _settingsService = settingsService;
        // Configuration is fetched once here; later changes to the app configuration are not
        // reflected in SessionCloud.
        _appConfig = settingsService.AppConfig();
        _saveProfileCommands = saveProfileCommands;
        _saveAllRulesCommands = saveAllRulesCommands;
        _regionManager = regionManager;
        _stringResource = stringResource;
        _ea = ea;
        _nativeLogger = nativeLogger;

        // Placeholder profile so SIPProfile is non-null before OnNavigatedTo runs.
        SIPProfile  = new Profile();

        SaveProfileCommand 		        = new DelegateCommand(SaveProfile);
        CreateRuleCommand               = new DelegateCommand(NewDialRule);
        SaveRulesCommand           = new DelegateCommand<DialRule>(SaveRules);
		EditRuleCommand			   = new DelegateCommand<DialRule>(EditDialRule);
        ShowDeleteRuleCommand           = new DelegateCommand<DialRule>(ShowDeleteDialRule);
        // Registers this instance's SaveRulesCommand with the shared save-all-rules command, so
        // rules are saved through that shared command as well as directly.
        _saveAllRulesCommands.SaveRulesCommand.RegisterCommand(SaveRulesCommand);
		DeleteDialRuleCommand			= new DelegateCommand<DialRule>(DeleteDialRule);			
        NavigateToAdvancedCommand       = new DelegateCommand(NavigateToAdvanced);
        NavigateToDialPlanCommand       = new DelegateCommand(NavigateToDialPlan);
        WiFiCodecsCommand               = new DelegateCommand(NavigateToWiFiCodecs);
        WiFiVideoCodecsCommand          = new DelegateCommand(NavigateToWiFiVideoCodecs);
        MobileAudioCodecsCommand        = new DelegateCommand(NavigateToMobileAudioCodecs);
        MobileVideoCodecsCommand        = new DelegateCommand(NavigateToMobileVideoCodecs);
        SendDefaultAccountCommand       = new DelegateCommand(SendDefaultAccount);
		SendDeleteAccountCommand		= new DelegateCommand(SendDeleteAccount);
		ToggleAccountEnabledCommand		= new DelegateCommand(ToggleAccountEnabled);
        AudioCodecUpCommand 	        = new DelegateCommand<AudioCodecView>(AudioCodecUp);
        AudioCodecDownCommand	        = new DelegateCommand<AudioCodecView>(AudioCodecDown);
        MobileAudioCodecUpCommand       = new DelegateCommand<AudioMobileCodecView>(MobileAudioCodecUp);
        MobileAudioCodecDownCommand     = new DelegateCommand<AudioMobileCodecView>(MobileAudioCodecDown);
        VideoCodecUpCommand 	        = new DelegateCommand<VideoCodecView>(VideoCodecUp);
        VideoCodecDownCommand	        = new DelegateCommand<VideoCodecView>(VideoCodecDown);
        MobileVideoCodecUpCommand       = new DelegateCommand<VideoMobileCodecView>(MobileVideoCodecUp);
        MobileVideoCodecDownCommand     = new DelegateCommand<VideoMobileCodecView>(MobileVideoCodecDown);
        NavigatebackCommand	            = new DelegateCommand(NavigateBack);
        NavigateAccountsCommand	        = new DelegateCommand(NavigateBackToAccounts);
        NavigateBackToMasterCommand	    = new DelegateCommand(NavigateBackToMaster);
        // FirstOrDefault gives null when the settings service holds no Config entries, which is
        // why Config is nullable.
        Config = settingsService.Config.FirstOrDefault();
        // Each option pairs the fixed name used for storage with the localized text from the
        // string resource.
        EncryptAudioOptions  = new ObservableCollection<EncryptionOptions>() { new EncryptionOptions(Disabled, _stringResource.GetString(Disabled)), new EncryptionOptions(Always, _stringResource.GetString(Always)) };
        
        if(_appConfig.SessionCloud())
        {
            SessionCloud = true;
        }
        else
        {
            SessionCloud = false;
        }

        // Unlike the getter, this check needs a non-empty Domain; the value stored only triggers a
        // notification, since the getter recomputes from the profile.
        if((SIPProfile!= null) && (SIPProfile.AccountName != "") && (SIPProfile.Domain != "") && (SIPProfile.Username != "") && (SIPProfile.Password != ""))
            {
                SaveEnabled = true;
            }
        else
        {
            SaveEnabled = false;
        }
        
        // Replaced by the profile's own collection in OnNavigatedTo.
        DialRules = new ObservableCollection<DialRule>();

        // Desktop platforms count as not mobile; every other platform, such as Android or iOS,
        // counts as mobile.
        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            IsMobile = false;
        }
        else
        {
            IsMobile = true;
        }
        
        // The static flag makes the subscription happen once per process; the handler belongs to
        // the instance that subscribed.
        if( _dialRulesInitialised == false)
        {
            _dialRulesInitialised = true;
            // ThreadOption.UIThread makes Prism deliver the event on the UI thread, so the
            // profile's bound collection is changed there.
            ea.GetEvent<DeleteRuleEvent>().Subscribe(DeleteDialRule, ThreadOption.UIThread);
        }
    }

    /// <summary>
    /// Returns to the accounts list without passing any parameters: the tablet view on desktop, the
    /// phone view elsewhere.
    /// </summary>
    private void NavigateBackToAccounts() 
    {
        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", "SIPAccountsTablet");
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", "SIPAccounts");
        }
    }

    /// <summary>
    /// Chooses the parent from ViewType: Advanced and DialPlan return to the account detail, the
    /// Wi-Fi codec views return to Advanced, and any other value does nothing.
    /// </summary>
    private void NavigateBack()
    {
        // Passing the same profile back keeps unsaved edits made in the child view visible in the
        // detail view.
        if( (ViewType == "Advanced") || (ViewType == "DialPlan"))
        {
            NavigationParameters p = new NavigationParameters();
            p.Add("profile", SIPProfile);
            p.Add("viewtype", "SIPDetail");

            if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "SIPDetailTablet", p);     
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "SIPDetail",p);    
            }
        }
        else if( (ViewType == "WiFiAudioCodecs") || (ViewType == "WiFiVideoCodecs"))
        {
            // Going back from a codec list sets viewtype to Advanced so a further back from there
            // reaches the account detail.
            NavigationParameters p = new NavigationParameters();
            p.Add("profile", SIPProfile);
            p.Add("viewtype", "Advanced");

            if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "AdvancedTablet", p);     
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "Advanced",p);     
            }
        }
    }

    /// <summary>
    /// Opens the advanced settings with this profile; viewtype "Advanced" makes a later back return
    /// to the account detail.
    /// </summary>
    private void NavigateToAdvanced()
    {   
        NavigationParameters p = new NavigationParameters();
        p.Add("profile", SIPProfile);
        p.Add("viewtype", "Advanced");

        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", "AdvancedTablet", p);     
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", "Advanced", p);    
        }
    }

    /// <summary>
    /// Opens the dial plan view with this profile; viewtype "DialPlan" makes a later back return to
    /// the account detail.
    /// </summary>
    private void NavigateToDialPlan()
    {   
        NavigationParameters p = new NavigationParameters();
        p.Add("profile", SIPProfile);
        p.Add("viewtype", "DialPlan");

        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", "DialPlanTablet", p);     
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", "DialPlan", p);     
        }
    }

    /// <summary>
    /// Both regions use the same "AudioCodecs" view name; only the target region differs between
    /// desktop and mobile.
    /// </summary>
    private void NavigateToWiFiCodecs()
    {   
        NavigationParameters p = new NavigationParameters();
        p.Add("profile", SIPProfile);
        p.Add("viewtype", "WiFiAudioCodecs");

        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", "AudioCodecs", p);     
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", "AudioCodecs", p);     
        }
    }

    /// <summary>
    /// Always uses the MasterDetailView region, and reuses the "WiFiAudioCodecs" viewtype so back
    /// from this view leads to Advanced.
    /// </summary>
    private void NavigateToMobileAudioCodecs()
    {   
        NavigationParameters p = new NavigationParameters();
        p.Add("profile", SIPProfile);
        p.Add("viewtype", "WiFiAudioCodecs");

        _regionManager.RequestNavigate("MasterDetailView", "MobileAudioCodecs", p);     
    }
            
    /// <summary>
    /// Same pattern as the audio codec view, with viewtype "WiFiVideoCodecs" so back leads to
    /// Advanced.
    /// </summary>
    private void NavigateToWiFiVideoCodecs()
    {   
        NavigationParameters p = new NavigationParameters();
        p.Add("profile", SIPProfile);
        p.Add("viewtype", "WiFiVideoCodecs");


        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", "VideoCodecs", p);     
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", "VideoCodecs", p);     
        }
    }

    /// <summary>
    /// Mobile-only path into the mobile video codec view, sharing the Wi-Fi video viewtype for back
    /// navigation.
    /// </summary>
    private void NavigateToMobileVideoCodecs()
    {   
        NavigationParameters p = new NavigationParameters();
        p.Add("profile", SIPProfile);
        p.Add("viewtype", "WiFiVideoCodecs");

        _regionManager.RequestNavigate("MasterDetailView", "MobileVideoCodecs", p);  
    }

    /// <summary>
    /// Both branches target the MasterDetailView region; only the settings view name and the
    /// viewtype passed with it differ.
    /// </summary>
    private void NavigateBackToMaster()
    {   
        NavigationParameters p = new NavigationParameters();
        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            p.Add("viewtype", "SettingsScreenTablet");   
            _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet", p);     
        }
        else
        {
            p.Add("viewtype", "SettingsScreen");   
            _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", p);     
        }
        
    }

    /// <summary>
    /// Publishes the current profile; whoever subscribes to the event decides how it becomes the
    /// default account.
    /// </summary>
    private void SendDefaultAccount()
    {
        _ea.GetEvent<SetDefautAccountEvent>().Publish(SIPProfile);
    }

    /// <summary>
    /// Publishes the profile for deletion, then leaves the detail screen, since the account being
    /// shown is about to go away.
    /// </summary>
    private void SendDeleteAccount()
    {
        _ea.GetEvent<DeleteAccountEvent>().Publish(SIPProfile);
		NavigateBackToMaster();
    }

    /// <summary>
    /// Changes no field itself; it only saves SIPProfile as currently bound, so the enabled state
    /// must already be on the profile.
    /// </summary>
    private void ToggleAccountEnabled()
    {
        if(SIPProfile==null)
            return;
		
		_saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
    }

    /// <summary>
    /// The parameter hides the SIPProfile property, so every read in this method is of the argument
    /// passed in.
    /// </summary>
    private void SetIPVersion(Profile SIPProfile)
    {
        var dmode = SIPProfile.DTMFMode;

        // Stored "IPV4Only" and "IPV6Only" become the shorter display names IPV4 and IPV6; the two
        // prefer values pass through unchanged.
        if(SIPProfile.IPVersion == "IPV4Only")
        {
            IPVersion = IPV4;
        }

        if(SIPProfile.IPVersion == "IPV6Only")
        {
            IPVersion = IPV6;
        }

        if(SIPProfile.IPVersion == PreferIPV6)
        {
            IPVersion = PreferIPV6;
        }
        if(SIPProfile.IPVersion == PreferIPV4)
        {
            IPVersion = PreferIPV4;
        }

        // Both the upper-case constant and the lower-case stored form map to "RFC2833".
        if((SIPProfile.DTMFMode == rfc2833)|| (SIPProfile.DTMFMode == "rfc2833"))
        {
            DTMFMode = rfc2833;
        }

        if(SIPProfile.DTMFMode == Inband)
        {
            DTMFMode = Inband;
        }

        // The stored value "SIP INFO" has a space; the display option "SIPINFO" does not.
        if(SIPProfile.DTMFMode == "SIP INFO")
        {
            DTMFMode = SIPINFO;
        }
   }

    /// <summary>
    /// Reached both from DeleteDialRuleCommand and from DeleteRuleEvent; a null rule or missing
    /// profile does nothing.
    /// </summary>
    private void DeleteDialRule(DialRule dr)
    {
        if( dr != null && (SIPProfile != null))
        {
            SIPProfile.DialRules.Remove(dr);
            // The rule is removed from the profile and from the settings service before the
            // profile is saved, so both stores drop it.
            _settingsService.RemoveDialRule(dr);
            _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);   
        }
					
    }

    /// <summary>
    /// Adds a rule marked new to its own profile, or re-saves an existing one; the profile comes
    /// from the rule, not from SIPProfile.
    /// </summary>
    private void SaveRules(DialRule dr )
    {
        if( dr != null)
        {
            // The flag is captured first because it is cleared just below, and the branch must
            // still know the rule was new.
            bool newRule = dr.NewRule;
            if(dr.NewRule == true)
            {
                dr.NewRule = false;
            }

            // A new rule is appended to its profile's list and the whole profile saved.
            if(newRule)
            {
                dr.DialRuleProfile.DialRules.Add(dr);
                _saveProfileCommands.SaveProfilesCommand.Execute(dr.DialRuleProfile);
            }
            else
            {
                // An existing rule is saved only if its profile still holds it; a rule no longer
                // in the list is not re-added.
                if(dr.DialRuleProfile.DialRules.Contains(dr))
                {
                    // Removing and re-adding the same object moves it to the end of the list and
                    // raises collection change notifications for it.
                    dr.DialRuleProfile.DialRules.Remove(dr);
                    dr.DialRuleProfile.DialRules.Add(dr);
                    _saveProfileCommands.SaveProfilesCommand.Execute(dr.DialRuleProfile);
                }
            }
            // Rebinds DialRules to the rule's profile collection whether or not anything was
            // saved.
            RefreshRules(dr.DialRuleProfile);
        }

    }

    /// <summary>
    /// Opens the rule editor for a new rule on this profile; no rule object is passed, only the
    /// profile and viewtype "NewRule".
    /// </summary>
    public void NewDialRule()
    {
        NavigationParameters p = new NavigationParameters();
        p.Add("profile", SIPProfile);
        p.Add("viewtype", "NewRule");

        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", "EditRuleTablet", p);     
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", "EditRule", p);     
        }
    }

    /// <summary>
    /// Passes the existing rule object itself, so edits in the editor change this rule in place
    /// until it is saved.
    /// </summary>
    public void EditDialRule(DialRule dr)
    {
        NavigationParameters p = new NavigationParameters();
        // The editor receives the rule, its profile and viewtype "EditRule" to tell it apart from
        // creating a new rule.
        p.Add("rule", dr);
		p.Add("profile", SIPProfile);
        p.Add("viewtype", "EditRule");

        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", "EditRuleTablet", p);     
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", "EditRule", p);     
        }
    }
	
	/// <summary>
	/// Binds DialRules to the given profile's own collection.
	/// </summary>
	public void RefreshRules(Profile profile)
    {
        // An empty collection is assigned first, so bindings see a change even when the next line
        // assigns the instance already held.
        DialRules = new ObservableCollection<DialRule>();
        // The cast throws InvalidCastException if the profile's DialRules is not an
        // ObservableCollection of DialRule.
        DialRules = (ObservableCollection<DialRule>)profile.DialRules;
    }

    private void ShowDeleteDialRule(DialRule dr)
    {
    }

    /// <summary>
    /// Saves the account, then leaves the screen: the accounts list on desktop, the dial pad
    /// elsewhere.
    /// </summary>
    private void SaveProfile()
    {
        // An account without name, user, password and a domain or subdomain is not saved.
        if (!SaveEnabled)
            return;
        // Copies the chosen option's stored name, "Disabled" or "Always", into the profile; a null
        // selection throws here.
        SIPProfile.EncryptAudio = SelectedEncryptionOption.Name;  
        // The profile is saved before navigating, so the next view reads the updated account.
        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);

        if(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            _regionManager.RequestNavigate("SettingsDetailView", "SIPAccountsTablet");
        }
        else
        {
            _regionManager.RequestNavigate("MasterDetailView", "DialPad");
        }
        // Published after a successful save only; the early return above skips it when saving is
        // not enabled.
        _ea.GetEvent<EnableMessagingEvent>().Publish();     
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Prepares the screen from the navigation parameters; every step after the profile is chosen
    /// assumes SIPProfile is non-null.
    /// </summary>
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Reloaded on each visit so the brand profile used below reflects the current settings.
        Config = _settingsService.Config.FirstOrDefault();
        
        bool NewProfile = false;

        // A missing "NewProfile" parameter counts as editing an existing account.
        if(navigationContext.Parameters.ContainsKey("NewProfile"))
        {
            NewProfile = navigationContext.Parameters.GetValue<bool>("NewProfile");
        }
        
        if(NewProfile == true)
        {   
            Title = _stringResource.GetString("CreateAccount");
        }
        else
        {
            Title = _stringResource.GetString("EditAccount");
        }

        if(navigationContext.Parameters.ContainsKey("viewtype"))
        {
            ViewType = navigationContext.Parameters.GetValue<string>("viewtype");
        }

        // Without a "profile" parameter the previous profile, or the constructor's empty
        // placeholder, stays in use.
        if(navigationContext.Parameters.ContainsKey("profile"))
        {
            SIPProfile = navigationContext.Parameters.GetValue<Profile>("profile");
            // Records the incoming codec lists before any defaults or sorting, to compare with the
            // bound trace further down.
            var traceIncoming = $"CODEC_TRACE SIPDetail.OnNavigatedTo incoming profile={SIPProfile.ProfileId} wifiCount={SIPProfile.CodecsWifiArray.Count} mobileCount={SIPProfile.CodecsMobileArray.Count} wifi=[{DescribeCodecs(SIPProfile.CodecsWifiArray.Cast<AudioCodecView>())}] mobile=[{DescribeCodecs(SIPProfile.CodecsMobileArray.Cast<AudioMobileCodecView>())}]";
            _nativeLogger.LogInfo(traceIncoming);
            Console.WriteLine(traceIncoming);
        }

        // Only the Wi-Fi audio list is checked; when it is empty, all four codec lists are
        // refilled from the brand profile, or default audio and video Wi-Fi codecs are loaded.
        if(SIPProfile.CodecsWifiArray.Count == 0)
        {
            if(!TryHydrateCodecsFromBrandProfile())
            {
            var traceDefaults = $"CODEC_TRACE SIPDetail.OnNavigatedTo applying defaults profile={SIPProfile.ProfileId}";
            _nativeLogger.LogInfo(traceDefaults);
            Console.WriteLine(traceDefaults);
            // Defaults are loaded only when no brand profile with Wi-Fi audio codecs exists.
            Profile.LoadAudioCodecs(SIPProfile.CodecsWifiArray, SIPProfile);
            Profile.LoadVideoCodecs(SIPProfile.VideoCodecsWifiArray, SIPProfile);
            }
        }

        ((SortableObservableCollection<AudioCodecView>)SIPProfile.CodecsWifiArray).Sort(x => x.SequenceNo,System.ComponentModel.ListSortDirection.Ascending);
        ((SortableObservableCollection<VideoCodecView>)SIPProfile.VideoCodecsWifiArray).Sort(x => x.SequenceNo,System.ComponentModel.ListSortDirection.Ascending);
        ((SortableObservableCollection<AudioMobileCodecView>)SIPProfile.CodecsMobileArray).Sort(x => x.SequenceNo,System.ComponentModel.ListSortDirection.Ascending);
        ((SortableObservableCollection<VideoMobileCodecView>)SIPProfile.VideoCodecsMobileArray).Sort(x => x.SequenceNo,System.ComponentModel.ListSortDirection.Ascending);

        // After the four sorts above, list position matches SequenceNo, which the up and down
        // commands rely on; the casts require SortableObservableCollection instances.
        AudioCodecs = (ObservableCollection<AudioCodecView>)SIPProfile.CodecsWifiArray;
        VideoCodecs = (ObservableCollection<VideoCodecView>)SIPProfile.VideoCodecsWifiArray;

        // Trace of the lists as bound after sorting, written to the native log and the console.
        var traceBound = $"CODEC_TRACE SIPDetail.OnNavigatedTo bound profile={SIPProfile.ProfileId} wifi=[{DescribeCodecs(AudioCodecs)}] mobile=[{DescribeCodecs(SIPProfile.CodecsMobileArray.Cast<AudioMobileCodecView>())}]";
        _nativeLogger.LogInfo(traceBound);
        Console.WriteLine(traceBound);
        // Binds the profile's own rule collection; the cast fails if it is any other collection
        // type.
        DialRules = (ObservableCollection<DialRule>)SIPProfile.DialRules;
        // Derives the IPVersion and DTMFMode display values from the newly set profile.
        SetIPVersion(SIPProfile);
        // Same notification step as in the constructor; the getter still recomputes the real
        // value.
        if((SIPProfile!= null) && (SIPProfile.AccountName != "") && (SIPProfile.Domain != "") && (SIPProfile.Username != "") && (SIPProfile.Password != ""))
        {
            SaveEnabled = true;
        }
        else
        {
            SaveEnabled = false;
        }
        // First throws InvalidOperationException when EncryptAudio matches neither "Disabled" nor
        // "Always", for example an empty string.
        SelectedEncryptionOption = EncryptAudioOptions.First( i => i.Name == SIPProfile.EncryptAudio);
    }

    /// <summary>
    /// Re-sorts all four codec lists by SequenceNo and rebinds the Wi-Fi lists after a swap.
    /// </summary>
    private void RefreshCodecs()
    {
        ((SortableObservableCollection<AudioCodecView>)SIPProfile.CodecsWifiArray).Sort(x => x.SequenceNo,System.ComponentModel.ListSortDirection.Ascending);
        ((SortableObservableCollection<VideoCodecView>)SIPProfile.VideoCodecsWifiArray).Sort(x => x.SequenceNo,System.ComponentModel.ListSortDirection.Ascending);
        ((SortableObservableCollection<AudioMobileCodecView>)SIPProfile.CodecsMobileArray).Sort(x => x.SequenceNo,System.ComponentModel.ListSortDirection.Ascending);
        ((SortableObservableCollection<VideoMobileCodecView>)SIPProfile.VideoCodecsMobileArray).Sort(x => x.SequenceNo,System.ComponentModel.ListSortDirection.Ascending);
        // Reassigns the same instances held by the profile, keeping the bound lists and the saved
        // profile one and the same.
        AudioCodecs = (ObservableCollection<AudioCodecView>)SIPProfile.CodecsWifiArray;
        VideoCodecs = (ObservableCollection<VideoCodecView>)SIPProfile.VideoCodecsWifiArray; 
    }

    /// <summary>
    /// Copies the first brand profile's codec lists into the account and saves it; returns false
    /// without changing anything when there is no usable brand profile.
    /// </summary>
    private bool TryHydrateCodecsFromBrandProfile()
    {
        // Null when Config, its brand profile list, or its first entry is missing.
        var brandProfile = Config?.brandProfile?.FirstOrDefault();
        // A brand profile with no Wi-Fi audio codecs counts as unusable, even if its other lists
        // have entries.
        if(brandProfile == null || brandProfile.CodecsWifiArray.Count == 0)
        {
            return false;
        }

        // Each list is cleared and rebuilt with new view objects, so later edits to the account do
        // not touch the brand profile's codecs.
        SIPProfile.CodecsWifiArray.Clear();
        foreach(var codec in brandProfile.CodecsWifiArray)
        {
            // Name, enabled flag and sequence number are copied as they are; ordering is applied
            // later by the sort in OnNavigatedTo.
            SIPProfile.CodecsWifiArray.Add(new AudioCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
        }

        SIPProfile.CodecsMobileArray.Clear();
        foreach(var codec in brandProfile.CodecsMobileArray)
        {
            SIPProfile.CodecsMobileArray.Add(new AudioMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
        }

        SIPProfile.VideoCodecsWifiArray.Clear();
        foreach(var codec in brandProfile.VideoCodecsWifiArray)
        {
            SIPProfile.VideoCodecsWifiArray.Add(new VideoCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
        }

        SIPProfile.VideoCodecsMobileArray.Clear();
        foreach(var codec in brandProfile.VideoCodecsMobileArray)
        {
            SIPProfile.VideoCodecsMobileArray.Add(new VideoMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo));
        }

        // Persists the filled lists so the account keeps them on the next load.
        _settingsService.UpdateSIPAccount(SIPProfile);
        return true;
    }
    
    /// <summary>
    /// Moves a codec one place up by swapping name and enabled flag with the item at SequenceNo
    /// minus one; sequence numbers stay where they are.
    /// </summary>
    public void AudioCodecUp(AudioCodecView codec)
    {
        // Sequence number 0 is the first position, so there is nothing above it.
        if(codec.SequenceNo == 0)   // at top of list
            return;
        
        // The count check reads the bound Wi-Fi list, which is the same instance as the profile's
        // after navigation.
        if(AudioCodecs.Count < 2)    // list has less than 2 items
            return;

        // A copy of the moving codec is kept because its fields are overwritten before the
        // neighbour receives them.
        AudioCodecView clistCodec = new AudioCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo);
        // Uses SequenceNo as a list index, so the list must be sorted with numbers 0 to Count
        // minus 1; with [0:A, 1:B, 2:C], moving C up swaps with B giving [0:A, 1:C, 2:B].
        AudioCodecView  incomingCodec = SIPProfile.CodecsWifiArray.ElementAt((codec.SequenceNo-1));
        
        // The clicked item takes the neighbour's content, then the neighbour takes the saved copy,
        // completing the swap.
        codec.CodecName = incomingCodec.CodecName;
        codec.CodecEnabled = incomingCodec.CodecEnabled;

        incomingCodec.CodecName = clistCodec.CodecName;
        incomingCodec.CodecEnabled = clistCodec.CodecEnabled;

        // Saves before re-sorting; since sequence numbers did not change, the sort keeps the same
        // order and only rebinds.
        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
        RefreshCodecs();
    }

    /// <summary>
    /// Mirror of AudioCodecUp, swapping with the item at SequenceNo plus one.
    /// </summary>
    public void AudioCodecDown(AudioCodecView codec)
    {
        // With three codecs numbered 0 to 2, sequence number 2 is last and cannot move down.
        if(codec.SequenceNo == (SIPProfile.CodecsWifiArray.Count - 1 ))   // at bottom of list
            return;
        
        if(AudioCodecs.Count < 2)    // list has less than 2 items
            return;

        AudioCodecView clistCodec = new AudioCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo);
        // Moving B down in [0:A, 1:B, 2:C] takes index 2, so the list becomes [0:A, 1:C, 2:B].
        AudioCodecView  incomingCodec = SIPProfile.CodecsWifiArray.ElementAt((codec.SequenceNo+1));
        
        codec.CodecName = incomingCodec.CodecName;
        codec.CodecEnabled = incomingCodec.CodecEnabled;

        incomingCodec.CodecName = clistCodec.CodecName;
        incomingCodec.CodecEnabled = clistCodec.CodecEnabled;

        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
        RefreshCodecs();
   }

    /// <summary>
    /// Same swap as AudioCodecUp, applied to the Wi-Fi video list.
    /// </summary>
    public void VideoCodecUp(VideoCodecView codec)
    {
        if(codec.SequenceNo == 0)   // at top of list
            return;
        
        if(VideoCodecs.Count < 2)    // list has less than 2 items
            return;

        VideoCodecView clistCodec = new VideoCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo);
        VideoCodecView  incomingCodec = SIPProfile.VideoCodecsWifiArray.ElementAt((codec.SequenceNo-1));
        
        codec.CodecName = incomingCodec.CodecName;
        codec.CodecEnabled = incomingCodec.CodecEnabled;

        incomingCodec.CodecName = clistCodec.CodecName;
        incomingCodec.CodecEnabled = clistCodec.CodecEnabled;

        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
        RefreshCodecs();
    }

    /// <summary>
    /// Same swap as AudioCodecDown, applied to the Wi-Fi video list.
    /// </summary>
    public void VideoCodecDown(VideoCodecView codec)
    {
        if(codec.SequenceNo == (SIPProfile.VideoCodecsWifiArray.Count - 1 ))   // at bottom of list
            return;
        
        if(VideoCodecs.Count < 2)    // list has less than 2 items
            return;

        VideoCodecView clistCodec = new VideoCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo);
        VideoCodecView  incomingCodec = SIPProfile.VideoCodecsWifiArray.ElementAt((codec.SequenceNo+1));
        
        codec.CodecName = incomingCodec.CodecName;
        codec.CodecEnabled = incomingCodec.CodecEnabled;

        incomingCodec.CodecName = clistCodec.CodecName;
        incomingCodec.CodecEnabled = clistCodec.CodecEnabled;

        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
        RefreshCodecs();
   }

   /// <summary>
   /// Same swap on the mobile audio list, which has no bound property, so the profile's list is
   /// read directly.
   /// </summary>
   public void MobileAudioCodecUp(AudioMobileCodecView codec)
    {
        if(codec.SequenceNo == 0)   // at top of list
            return;
        
        // The count is taken from the profile's mobile list, since AudioCodecs holds only the
        // Wi-Fi codecs.
        if(SIPProfile.CodecsMobileArray.Count < 2)    // list has less than 2 items
            return;

        AudioMobileCodecView clistCodec = new AudioMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo);
        AudioMobileCodecView  incomingCodec = SIPProfile.CodecsMobileArray.ElementAt((codec.SequenceNo-1));
        
        codec.CodecName = incomingCodec.CodecName;
        codec.CodecEnabled = incomingCodec.CodecEnabled;

        incomingCodec.CodecName = clistCodec.CodecName;
        incomingCodec.CodecEnabled = clistCodec.CodecEnabled;

        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
        RefreshCodecs();
    }

    /// <summary>
    /// Moves a mobile audio codec one place down, using SequenceNo plus one as the neighbour's
    /// index.
    /// </summary>
    public void MobileAudioCodecDown(AudioMobileCodecView codec)
    {
        if(codec.SequenceNo == (SIPProfile.CodecsMobileArray.Count - 1 ))   // at bottom of list
            return;
        
        if(SIPProfile.CodecsMobileArray.Count < 2)    // list has less than 2 items
            return;

        AudioMobileCodecView clistCodec = new AudioMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo);
        AudioMobileCodecView  incomingCodec = SIPProfile.CodecsMobileArray.ElementAt((codec.SequenceNo+1));
        
        codec.CodecName = incomingCodec.CodecName;
        codec.CodecEnabled = incomingCodec.CodecEnabled;

        incomingCodec.CodecName = clistCodec.CodecName;
        incomingCodec.CodecEnabled = clistCodec.CodecEnabled;

        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
        RefreshCodecs();
   }

   /// <summary>
   /// Same swap on the mobile video list, read directly from the profile.
   /// </summary>
   public void MobileVideoCodecUp(VideoMobileCodecView codec)
    {
        if(codec.SequenceNo == 0)   // at top of list
            return;
        
        if(SIPProfile.VideoCodecsMobileArray.Count < 2)    // list has less than 2 items
            return;

        VideoMobileCodecView clistCodec = new VideoMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo);
        VideoMobileCodecView  incomingCodec = SIPProfile.VideoCodecsMobileArray.ElementAt((codec.SequenceNo-1));
        
        codec.CodecName = incomingCodec.CodecName;
        codec.CodecEnabled = incomingCodec.CodecEnabled;

        incomingCodec.CodecName = clistCodec.CodecName;
        incomingCodec.CodecEnabled = clistCodec.CodecEnabled;

        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
        RefreshCodecs();
    }

    /// <summary>
    /// Moves a mobile video codec one place down; the last position, Count minus one, returns
    /// early.
    /// </summary>
    public void MobileVideoCodecDown(VideoMobileCodecView codec)
    {
        if(codec.SequenceNo == (SIPProfile.VideoCodecsMobileArray.Count - 1 ))   // at bottom of list
            return;
        
        if(SIPProfile.VideoCodecsMobileArray.Count < 2)    // list has less than 2 items
            return;

        VideoMobileCodecView clistCodec = new VideoMobileCodecView(codec.CodecName, codec.CodecEnabled, codec.SequenceNo);
        VideoMobileCodecView  incomingCodec = SIPProfile.VideoCodecsMobileArray.ElementAt((codec.SequenceNo+1));
        
        codec.CodecName = incomingCodec.CodecName;
        codec.CodecEnabled = incomingCodec.CodecEnabled;

        incomingCodec.CodecName = clistCodec.CodecName;
        incomingCodec.CodecEnabled = clistCodec.CodecEnabled;

        _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
        RefreshCodecs();
   }
}
