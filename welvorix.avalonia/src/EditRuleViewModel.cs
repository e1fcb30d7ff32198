/*
 * Backs the page that adds or edits a single dial plan rule for a SIP profile. OnNavigatedTo reads
 * the profile and, when given, the rule from the navigation parameters, and sets the title and
 * RuleExists to match. The save command passes the rule and then the profile to the shared save
 * commands, and the delete command publishes the rule on DeleteRuleEvent. Every exit goes through
 * NavigateBack, which sends the profile back to the dial plan view.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.avalonia;
using welvorix.core;

namespace welvorix.avalonia
{
    public class EditRuleViewModel : ViewModelBase
    {
        IRegionManager _regionManager;
        ISaveAllRulesCommands _saveAllRulesCommands;
        ISaveAllProfilesCommands _saveProfileCommands;
        IStringResource _stringResource;
        IEventAggregator _ea;
    
        public DelegateCommand SaveEditedRuleCommand { get; private set; }
        public DelegateCommand NavigatebackCommand { get; private set; }
        public DelegateCommand OpenHelpCommand { get; private set; }
        public DelegateCommand SendDeleteRuleCommand { get; private set; }

        public EditRuleViewModel(IRegionManager regionManager, ISaveAllProfilesCommands saveProfileCommands, IEventAggregator ea, ISaveAllRulesCommands saveAllRulesCommands, IStringResource stringResource) {
            _regionManager = regionManager;
            _saveAllRulesCommands = saveAllRulesCommands;
            _saveProfileCommands = saveProfileCommands;
            _stringResource = stringResource;
            _ea = ea;

            SaveEditedRuleCommand = new DelegateCommand(SaveEditedRule);
            NavigatebackCommand = new DelegateCommand(NavigateBack);
            OpenHelpCommand = new DelegateCommand(OpenHelp);
            SendDeleteRuleCommand = new DelegateCommand(SendDeleteRule);

            // Starts with an empty rule so bindings have an object to read before any navigation
            // parameters arrive.
            DialPlanRule = new DialRule();
        }
    
        /// <summary>
        /// Saves in a fixed order (the rule through the rules command, then its profile through the
        /// profiles command) and only then leaves the page.
        /// </summary>
        void SaveEditedRule() {
            _saveAllRulesCommands.SaveRulesCommand.Execute(DialPlanRule);
            _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);
            NavigateBack();
        }
        
        Profile _profile;
        public Profile SIPProfile {
            get { return _profile; }
            set { SetProperty(ref _profile, value); }
        }

        bool _ruleExists;
        public bool RuleExists {
            get { return _ruleExists; }
            set { SetProperty(ref _ruleExists, value); }
        }

        DialRule _dialPlanRule;
        public DialRule DialPlanRule {
            set { SetProperty(ref _dialPlanRule, value); }
            get { return _dialPlanRule; }
        }

        string _title = string.Empty;
        public string Title {
            set { SetProperty(ref _title, value); }
            get { return _title; }
        }
        
        /// <summary>
        /// Desktop systems (Windows, macOS, Linux) return to the tablet dial plan layout inside the
        /// settings region, and any other system returns to the dial plan page in the master detail
        /// region. Both pass the current profile under "profile" and "DialPlan" under "viewtype".
        /// </summary>
        void NavigateBack() {
            NavigationParameters param = new NavigationParameters();
                        
            param.Add("profile", SIPProfile);
            param.Add("viewtype", "DialPlan");

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("SettingsDetailView", "DialPlanTablet", param);
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "DialPlan", param);
            }
        }


        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The profile has to be read before the rule branch below, because a new rule copies
            // SIPProfile. Without a "profile" parameter, SIPProfile keeps whatever value it
            // already had.
            if (navigationContext.Parameters.ContainsKey("profile")) {
                SIPProfile = navigationContext.Parameters.GetValue<Profile>("profile");
            }

            // A "rule" parameter means edit mode. Without one, a fresh rule is made and RuleExists
            // is false. Both titles fall back to English text when the string resource returns
            // null.
            if (navigationContext.Parameters.ContainsKey("rule")) {
                DialPlanRule = navigationContext.Parameters.GetValue<DialRule>("rule");
                Title = (_stringResource.GetString("EditRule") ?? "Edit Rule");
                RuleExists = true;
            }
            else {
                DialPlanRule = new DialRule();
                // Need to add it to the profile, just so we know it's selected.
                DialPlanRule.DialRuleProfile = SIPProfile;
                Title = (_stringResource.GetString("AddRule") ?? "Add Rule");
                RuleExists = false;
            }
        }

        /// <summary>
        /// Opens the vendor help page with the system shell, and any exception from starting the
        /// process is caught so the command never throws.
        /// </summary>
        void OpenHelp() {
            try {                
                System.Diagnostics.Process.Start(
                    new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/")
                    { UseShellExecute = true });
            }
            catch (Exception) {
                
            }
        }

        /// <summary>
        /// Navigation is requested first, and then the current rule is published on DeleteRuleEvent
        /// for its subscribers to act on.
        /// </summary>
        void SendDeleteRule() {
            NavigateBack();
            _ea.GetEvent<DeleteRuleEvent>().Publish(DialPlanRule);
        }

    }
}
