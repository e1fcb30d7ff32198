/*
 * Backs a voicemail screen that shows the new and old message counts for the active profile's
 * account and lets the user dial voicemail or dismiss the screen. The counts come from the
 * voicemail_info of the registration control's DisplayState entry whose profileId matches the
 * active profile. They are read when the dialog opens or the view is navigated to, and refreshed
 * whenever a RegStateNotification arrives for that profile. On Windows, macOS and Linux the screen
 * is a Prism dialog that closes through RequestClose. On any other OS, dismissing it navigates to
 * the dial pad instead.
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.dbcontext;
using welvorix.services.interfaces;
using welvorix.services;
using System;
using System.Linq;

namespace welvorix.avalonia
{
    public class VoiceMessagesViewModel : ViewModelBase, IDialogAware 
    {
        IRegistrationControl _registrationControl;
        IMakeCall _makecall;
        IRegionManager _regionManager;
        IEventAggregator _ea;
        ISettingsService _settingsService;
        IPlatformNavigation _platformNavigation;

        public DelegateCommand DismissCommand { get; private set; }
        public DelegateCommand VoicemailCommand { get; private set; }

        private string _newmessages;
        public string NewMessages
        {
            get
            {
                return _newmessages;
            }
            set
            {
                SetProperty(ref _newmessages, value);
            }
        }

        private string _oldmessages;
        public string OldMessages
        {
            get
            {
                return _oldmessages;
            }
            set
            {
                SetProperty(ref _oldmessages, value);
            }
        }

        /// <summary>
        /// True on any OS other than Windows, macOS or Linux; set once in the constructor and never
        /// changed afterwards.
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
        public Config Config
        {
            get { return _config; }
            set
            {
                SetProperty(ref _config, value);
            }
        }

        public VoiceMessagesViewModel(ISettingsService settingsService, IRegionManager regionManager, IRegistrationControl registrationControl, IMakeCall makecall, IEventAggregator ea, IStringResource stringResource, IPlatformNavigation platformNavigation)
        {
            _registrationControl = registrationControl;
            _ea = ea;
            _makecall = makecall;
            _regionManager = regionManager;
            _settingsService = settingsService;
            _platformNavigation = platformNavigation;

            // Only the first stored Config is taken, once at construction, and it is null if the
            // collection is empty.
            Config = _settingsService.Config.FirstOrDefault();
            VoicemailCommand = new DelegateCommand(CallVoicemail);
            DismissCommand = new DelegateCommand(DismissVoicemail);
            // ThreadOption.UIThread makes UpdateRegStatus run on the UI thread, so the bound
            // NewMessages and OldMessages can be set directly.
            _ea.GetEvent<RegStateNotification>().Subscribe(UpdateRegStatus, ThreadOption.UIThread);

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                IsMobile = false;
            }
            else
            {
                IsMobile = true;
            }
        }

        /// <summary>
        /// Dials only if the account has voicemail_info, even when the profile has its own
        /// VoicemailNo. A non-empty VoicemailNo takes priority over the server's voicemail_uri, and
        /// if both are missing nothing is dialled. Any exception skips the remaining steps,
        /// including closing the dialog.
        /// </summary>
        void CallVoicemail()
        {
            try
            {
                Profile p = _settingsService.ActiveProfile();
                if (p != null)
                {
                    // SingleOrDefault throws if two DisplayState entries share this profileId,
                    // which the catch below absorbs.
                    AccountInfo ai = _registrationControl.DisplayState.SingleOrDefault(i => i.profileId == p.ProfileId);
                    var vm = ai?.voicemail_info;
                    if (vm != null)
                    {
                        string tocall = p.VoicemailNo;
                        if (tocall != null && tocall.Length > 0)
                        {
                            _makecall.DialNumber(tocall, tocall, Guid.Empty, tocall); // dial set voicemail number
                        }
                        else if (vm.voicemail_uri != null)
                        {
                            tocall = vm.voicemail_uri;
                            _makecall.DialNumber(tocall, tocall, Guid.Empty, tocall);  // dial voicemail uri from server
                        }
                    }
                }

                // On other platforms the screen stays where it is after dialling.
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    CloseDialog(false.ToString());
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// On desktop this closes the dialog. Elsewhere the screen is a navigated view, so leaving
        /// it means navigating to the dial pad.
        /// </summary>
        void DismissVoicemail()
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                CloseDialog(false.ToString());
            }
            else
            {
                _platformNavigation.NavigateToDialPad();
            }
        }

        /// <summary>
        /// Events for any profile other than the active one are ignored. If the account has no
        /// voicemail_info, the displayed counts keep their previous values.
        /// </summary>
        void UpdateRegStatus(UpdateReg re)
        {
            Profile p = _settingsService.ActiveProfile();
            if (p != null)
            {
                if (p.ProfileId == re._profile)
                {
                    AccountInfo ai = _registrationControl.DisplayState.SingleOrDefault(i => i.profileId == p.ProfileId);
                    var vm = ai?.voicemail_info;
                    if (vm != null)
                    {
                        NewMessages = vm.new_messages;
                        OldMessages = vm.old_messages;
                    }
                }
            }
        }

        /// <summary>
        /// Matches the parameter case-insensitively: "true" gives OK, "false" gives Cancel, and
        /// anything else, including null, gives None. For example, false.ToString() yields "False",
        /// which lowercases to "false" and maps to Cancel.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            try
            {
                ButtonResult result = ButtonResult.None;

                if (parameter?.ToLower() == "true")
                    result = ButtonResult.OK;
                else if (parameter?.ToLower() == "false")
                    result = ButtonResult.Cancel;

                RaiseRequestClose(new DialogResult(result));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Prism's dialog service listens on this listener, and invoking it closes the dialog with
        /// the given result.
        /// </summary>
        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {

        }

        /// <summary>
        /// Without an active profile, or when the account lacks voicemail_info, both counts show
        /// "0". If the active profile has no DisplayState entry, the counts are left as they were.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                Profile p = _settingsService.ActiveProfile();

                if (p != null)  // have active account
                {
                    AccountInfo ai = _registrationControl.DisplayState.SingleOrDefault(i => i.profileId == p.ProfileId);
                    if (ai != null)  // have registered account
                    {
                        var vm = ai.voicemail_info;
                        if (vm != null)
                        {
                            NewMessages = vm.new_messages;
                            OldMessages = vm.old_messages;
                        }
                        else
                        {
                            NewMessages = "0";
                            OldMessages = "0";
                        }
                    }
                }
                else
                {
                    NewMessages = "0";
                    OldMessages = "0";
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Unlike OnDialogOpened, an account without voicemail_info leaves the earlier counts in
        /// place here rather than resetting them to "0".
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                Profile p = _settingsService.ActiveProfile();
                if (p != null)  // have active account
                {
                    AccountInfo ai = _registrationControl.DisplayState.SingleOrDefault(i => i.profileId == p.ProfileId);
                    if (ai != null)  // have registered account
                    {
                        var vm = ai.voicemail_info;
                        if (vm != null)
                        {
                            NewMessages = vm.new_messages;
                            OldMessages = vm.old_messages;
                        }
                    }
                }
                else
                {
                    NewMessages = "0";
                    OldMessages = "0";
                }
            }
            catch (Exception)
            {

            }
        }

    }
}
