/*
 * Backs the dialog that edits one SIP account profile and its dial rules. The constructor creates
 * the commands and registers SaveRules and DeleteDialRule with shared composite rule commands, so
 * code that executes those commands changes this profile's DialRules; OnDialogClosed removes these
 * registrations. OnDialogOpened receives the profile, fills its codec lists when they are empty,
 * orders the codecs, and maps its IP version and DTMF strings to short keys for the view. Saving
 * executes the shared profile-save command with the edited profile and then closes the dialog.
 */
#nullable enable
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;


namespace WelvoRix.Windows.ViewModels
{
    internal class SIPDetailViewModel : BindableBase, IDialogAware
    {
        private IDialogService _dialogService;
        private ISaveAllProfilesCommands _saveProfileCommands;
        private ISaveAllRulesCommands _saveAllRulesCommands;
        private IDeleteRuleCommands _deleteRuleCommands;
        private Profile _profile;
        private ICollectionView _dialRulesView;
        

        public ObservableCollection<DialRule> DialRules { get; set; }
        public ObservableCollection<AudioCodecView> AudioCodecs { get; set; }
        public ObservableCollection<VideoCodecView> VideoCodecs { get; set; }

        private bool _sessioncloud;
        public bool SessionCloud
        {
            get { return _sessioncloud; }
            set { SetProperty(ref _sessioncloud, value); }
        }

       
        public int SelectedIndex { get; set; }
        private bool _hideUserDetails;
        public bool HideUserDetails {
            get { return _hideUserDetails; } 
            set { SetProperty(ref _hideUserDetails, value); } 
        }

        private Config _config;
        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }
        }

        

        public Profile SIPProfile
        {
            get { return _profile; }
            set { SetProperty(ref _profile, value); }
        }

     
        private string _iPVersion;

        public string IPVersion
        {
            get { return _iPVersion; }
            set { SetProperty(ref _iPVersion, value); }
        }

        private string _dTMFMode;

        public string DTMFMode
        {
            get { return _dTMFMode; }
            set { SetProperty(ref _dTMFMode, value); }
        }
        public DelegateCommand<DialRule> SelectRuleCommand { get; private set; }
        public DelegateCommand SaveProfileCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand CreateRuleCommand { get; private set; }
        public DelegateCommand<DialRule> SaveRulesCommand { get; private set; }
        public DelegateCommand<DialRule> ShowDeleteRuleCommand { get; private set; }
        public DelegateCommand<DialRule> EditRuleCommand { get; private set; }
        public DelegateCommand<DialRule> DeleteDialRuleCommand { get; private set; }

        /// <summary>
        /// The title is fixed English text and is not loaded from IStringResource.
        /// </summary>
        private string _title = "SIP Detail";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public SIPDetailViewModel(ISettingsService settingsService, ISaveAllProfilesCommands saveProfileCommands, IDialogService dialogService, ISaveAllRulesCommands saveAllRulesCommands, IDeleteRuleCommands deleteRuleCommand)
        {
            _saveProfileCommands = saveProfileCommands;
            _saveAllRulesCommands = saveAllRulesCommands;
            _dialogService = dialogService;
            SaveProfileCommand = new DelegateCommand(SaveProfile);
            CancelCommand = new DelegateCommand(CancelDialog);
            CreateRuleCommand = new DelegateCommand(NewDialRule);
            SaveRulesCommand = new DelegateCommand<DialRule>(SaveRules);
            EditRuleCommand = new DelegateCommand<DialRule>(EditDialRule);
            ShowDeleteRuleCommand = new DelegateCommand<DialRule>(ShowDeleteDialRule);
            _saveAllRulesCommands.SaveRulesCommand.RegisterCommand(SaveRulesCommand);
          
            DeleteDialRuleCommand = new DelegateCommand<DialRule>(DeleteDialRule);
            // Only the first Config entry is used; its externalProvisioning flag decides below
            // whether user details are hidden.
            Config = settingsService.Config.FirstOrDefault();
            HideUserDetails = false;
            SelectedIndex = 0;
            deleteRuleCommand.DeleteRuleCommand.RegisterCommand(DeleteDialRuleCommand);
            _deleteRuleCommands = deleteRuleCommand;
            bool sessioncloud = AppSettings.Get<bool>("sessioncloud");
            if (sessioncloud) {

                SessionCloud = true;
            } else
            {
                SessionCloud = false;
            }

           
            // User details are hidden and SelectedIndex moves to 2 only when both the
            // "sessioncloud" setting and the config's externalProvisioning flag are true;
            // otherwise details are shown and index 0 is selected.
            if (sessioncloud&&Config.externalProvisioning)
            {
                HideUserDetails = true;
                SelectedIndex = 2;


            } else
            {
                HideUserDetails = false;
                SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A value that matches none of the strings leaves IPVersion or DTMFMode as it was, which
        /// is null on first open. Example: "Prefer IPV6" becomes "PreferIPV6" and "SIP INFO"
        /// becomes "SIPINFO".
        /// </summary>
        private void SetIPVersion(Profile SIPProfile)
        {
             if (SIPProfile.IPVersion == "IPV4 Only")
            {
                IPVersion = "IPV4";
            }
            if (SIPProfile.IPVersion == "IPV6 Only")
            {
                IPVersion = "IPV6";
            }
            if (SIPProfile.IPVersion == "Prefer IPV6")
            {
                IPVersion = "PreferIPV6";
            }
            if (SIPProfile.IPVersion == "Prefer IPV4")
            {
                IPVersion = "PreferIPV4";
            }
            // DTMF accepts both spellings of RFC2833; the IP version strings must match exactly,
            // including case.
            if (SIPProfile.DTMFMode == "RFC2833"||SIPProfile.DTMFMode == "rfc2833")
            {
                DTMFMode = "RFC2833";
            }
            if (SIPProfile.DTMFMode == "Inband")
            {
                DTMFMode = "Audio";
            }
            if (SIPProfile.DTMFMode == "SIP INFO")
            {
                DTMFMode = "SIPINFO";
            }
        }

        private void DeleteDialRule(DialRule dr)
        {
            
            // A null rule is ignored. The rule is removed from the profile's own list, which is
            // the same collection as DialRules, so the profile and the bound list change together.
            if (dr != null)
            {
                SIPProfile.DialRules.Remove(dr);
                
            }
           
        }

        private void SaveRules(DialRule dr)
        {
            if (dr != null)
            {
                // The flag is read before it is cleared, so the branch below still knows the rule
                // was new; once cleared, a later save of the same rule only refreshes the view.
                bool newrule = dr.NewRule;
                if (dr.NewRule)
                {
                    dr.NewRule = false;

                }

                if (newrule)
                {
                    ((SIPProfile.DialRules as ObservableCollection<DialRule>)).Insert(0, dr);
                }
                else
                {
                    // An existing rule was edited in place, so the collection itself did not
                    // change and the view is refreshed to show the new field values.
                    CollectionViewSource.GetDefaultView(DialRules).Refresh();
                }
            }
           
            
        }

        public void NewDialRule()
        {

            // The fresh rule reaches the profile only through SaveRules, when the shared
            // save-rules command runs with it.
            DialogParameters parameters = new DialogParameters { { "dialrule", new DialRule() } };
            _dialogService.ShowDialog("EditRule", parameters, r =>
            {
                // Every result is handled alike; any change has already been made through the
                // shared rule commands.
                switch (r.Result)
                {
                    case ButtonResult.None:
                        break;
                    case ButtonResult.OK:
                        break;
                    default:
                        break;
                }
            }, "NoLogoWindow");
        }

        public void EditDialRule(DialRule dr)
        {
            // The same rule instance is passed, so the edit dialog changes it in place.
            DialogParameters parameters = new DialogParameters { { "dialrule", dr } };
            _dialogService.ShowDialog("EditRule", parameters, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.None:
                        break;
                    case ButtonResult.OK:
                        break;
                    default:
                        break;
                }
            }, "NoLogoWindow");
        }

        private void ShowDeleteDialRule(DialRule dr)
        {
            DialogParameters parameters = new DialogParameters { { "dialrule", dr } };
            _dialogService.ShowDialog("DeleteDialRule", parameters, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.None:
                        break;
                    case ButtonResult.OK:
                        break;
                    default:
                        break;
                }
            }, "NoLogoWindow");
        }


        private void SaveProfile()
        {
            // Executing the shared composite command runs every registered handler with this
            // profile, including SIPAccountsViewModel.SaveProfiles while the accounts dialog is
            // open.
            _saveProfileCommands.SaveProfilesCommand.Execute(SIPProfile);

            // Closes with Cancel even after saving; the accounts list reloads whatever the result
            // is.
            CloseDialog("false");
        }
        private void CancelDialog()
        {
            CloseDialog("false");
        }

        public event Action<IDialogResult> RequestClose;

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// The shared rule commands outlive this dialog: left registered, a rule saved or deleted
        /// in a later dialog would also be inserted into, or removed from, this dialog's account.
        /// </summary>
        public virtual void OnDialogClosed()
        {
            _saveAllRulesCommands.SaveRulesCommand.UnregisterCommand(SaveRulesCommand);
            _deleteRuleCommands.DeleteRuleCommand.UnregisterCommand(DeleteDialRuleCommand);
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            SIPProfile = parameters.GetValue<Profile>("profile");
            
            // When the Wi-Fi audio codec list is empty, both the audio and video lists are passed
            // to Profile's loaders; a non-empty audio list skips the video load as well.
            if(SIPProfile.CodecsWifiArray.Count == 0)
            {
              Profile.LoadAudioCodecs(SIPProfile.CodecsWifiArray);
              Profile.LoadVideoCodecs(SIPProfile.VideoCodecsWifiArray);
            }
            ((SIPProfile.CodecsWifiArray)).Sort(x => x.SequenceNo, ListSortDirection.Ascending);
            ((SIPProfile.VideoCodecsWifiArray)).Sort(x => x.SequenceNo, ListSortDirection.Ascending);
            // DialRules refers to the profile's own collection, so rule changes made through it
            // change the profile directly.
            DialRules = SIPProfile.DialRules;
               
             // The mapping runs last because it reads the strings of the profile that was just
             // set.
             SetIPVersion(SIPProfile);
        }
    }
}
