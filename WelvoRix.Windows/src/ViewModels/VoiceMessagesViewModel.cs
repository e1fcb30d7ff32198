/*
 * Drives the voicemail screen for the active profile. Message counts are copied from the
 * registration control's AccountInfo entry for that profile, both when the screen is navigated to
 * and whenever a registration update for the same profile arrives. VoicemailCommand dials the
 * profile's configured voicemail number and falls back to the voicemail URI reported with the
 * account. DismissCommand navigates the tab region back to the tab screen.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Voicemail screen showing message counts for the active profile.
    /// </summary>
    public class VoiceMessagesViewModel : BindableBase, INavigationAware
    {
        IRegistrationControl _registrationControl;
        IMakeCall _makecall;
        IRegionManager _regionManager;
        IEventAggregator _ea;
        ISettingsService _settingsService;
        ILogger<VoiceMessagesViewModel> _log;


        private Config _config;
        public Config Config
        {
            get => _config;
            set => SetProperty(ref _config, value);
        }

        private String _title;
        public String Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// The counts are held as the strings supplied in voicemail_info, not as parsed numbers.
        /// </summary>
        private String _newmessages;
        public String NewMessages
        {
            get => _newmessages;
            set => SetProperty(ref _newmessages, value);
        }

        private String _oldmessages;
        public String OldMessages
        {
            get => _oldmessages;
            set => SetProperty(ref _oldmessages, value);
        }

        public DelegateCommand CancelCommand { get; private set; }
        /// <summary>
        /// Command to dismiss the voicemail screen and return to the main screen
        /// </summary>
        public DelegateCommand DismissCommand { get; private set; }

        public DelegateCommand VoicemailCommand { get; private set; }

        public VoiceMessagesViewModel(ISettingsService settingsService,  IRegionManager regionManager, IRegistrationControl registrationControl, IMakeCall makecall, IEventAggregator ea, ILogger<VoiceMessagesViewModel> log
            , IStringResource stringResource)
        {
            _registrationControl = registrationControl;
            _ea = ea;
            
            _log = log;

            _makecall = makecall;

            _regionManager = regionManager;
            _settingsService = settingsService;

            // The title is looked up in the string resources under the "Voicemail" key.
            Title = stringResource.GetString("Voicemail");

            Config = settingsService.Config.FirstOrDefault();

            // This is delivered on the UI thread because UpdateRegStatus sets bound count
            // properties.
            ea.GetEvent<RegStateNotification>().Subscribe(UpdateRegStatus, ThreadOption.UIThread);

            VoicemailCommand = new DelegateCommand(CallVoicemail);
            DismissCommand = new DelegateCommand(DismissVoicemailDialog);
        }

        private void DismissVoicemailDialog()
        {
            // Leaves the screen by navigating TabRegion to TabScreen.
            _regionManager.RequestNavigate("TabRegion", "TabScreen");
        }

        /// <summary>
        /// Needs an active profile and an AccountInfo with voicemail_info. A non-empty VoicemailNo
        /// is dialled first; if it is null or empty, voicemail_uri is dialled instead, and nothing
        /// happens when that is null too. SingleOrDefault expects at most one entry per profile id,
        /// and a duplicate throws; that exception, like any other here, is caught and ignored.
        /// </summary>
        private void CallVoicemail()
        {
            try
            {
                var profile = _settingsService.ActiveProfile();
                if (profile != null)
                {
                    AccountInfo i = _registrationControl.DisplayState.SingleOrDefault(i => i.profileId == profile.ProfileId);
                    if (i != null && i.voicemail_info != null)
                    {
                        string num = profile.VoicemailNo;
                        // For a string, default is null, so this tests for a number that is
                        // neither null nor empty.
                        if (num != default && num.Length > 0)
                        {
                            _makecall.DialNumber(num, num, default, num, false, false);
                        }
                        else
                        {
                            if (i.voicemail_info.voicemail_uri != null)
                            {
                                num = i.voicemail_info.voicemail_uri;
                                _makecall.DialNumber(num, num, default, num, false, false);
                            }
                        }

                    }
                }
            }
            catch (Exception )
            {

            }
        }

        /// <summary>
        /// Ignores updates whose _profile differs from the active profile's id. When the account
        /// has no voicemail_info, the previous counts are kept.
        /// </summary>
        private void UpdateRegStatus(UpdateReg re)
        {
            var profile = _settingsService.ActiveProfile();
            if (profile != null)
            {
                if (profile.ProfileId == re._profile)
                {
                    _log.LogInformation("Updating voicemail stats: " + profile.AccountName);
                    AccountInfo i = _registrationControl.DisplayState.SingleOrDefault(i => i.profileId == profile.ProfileId);
                    if (i != null && i.voicemail_info != null)
                    {
                        NewMessages = i.voicemail_info.new_messages;
                        OldMessages = i.voicemail_info.old_messages; 
                    }
                }
            }
        }
        /// <summary>
        /// Returning true lets navigation reuse this instance, so OnNavigatedTo refreshes its
        /// counts on each visit.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// With no active profile, both counts are set to "0". With a profile but no matching
        /// voicemail_info, they keep their last values.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                var profile = _settingsService.ActiveProfile();
                if (profile != null)
                {
                    _log.LogInformation("Updating voicemail stats: " + profile.AccountName);
                    AccountInfo i = _registrationControl.DisplayState.SingleOrDefault(i => i.profileId == profile.ProfileId);
                    if (i != null && i.voicemail_info != null)
                    {
                        _log.LogInformation("Voicemail new messages " + i.voicemail_info.new_messages);
                        NewMessages = i.voicemail_info.new_messages;
                        OldMessages = i.voicemail_info.old_messages;
                    }
                }
                else
                {
                    NewMessages = "0";
                    OldMessages = "0";
                }
            }
            catch (Exception )
            {
            }
        }
    }
}
