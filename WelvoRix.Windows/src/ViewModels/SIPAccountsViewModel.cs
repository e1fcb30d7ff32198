/*
 * Lists the SIP account profiles in a dialog and opens child dialogs to create, edit and confirm
 * deletion of them. SIPProfiles is bound to the settings service's account list and sorted by
 * AccountName through its default collection view. Saving and deleting are registered with shared
 * composite commands, so code that executes those commands, such as the detail dialog's
 * SaveProfile, reaches SaveProfiles and DeleteSIPAccount here; OnDialogClosed removes both
 * registrations. Choosing an account makes it the only active one, publishes a settings save, and
 * announces its registration state and the default-profile change through the event aggregator.
 * After each child dialog closes, the list is reloaded and re-sorted one second later on the UI
 * thread.
 */
#nullable enable
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Microsoft.Extensions.Logging;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace WelvoRix.Windows.ViewModels
{
    public class SIPAccountsViewModel : BindableBase, IDialogAware
    {
        private IDialogService _dialogService;
        private ISettingsService _settingsService;
        private IRegistrationControl _regControl;
        private readonly IEventAggregator _ea;
        private readonly ILogger<SIPAccountsViewModel> _log;
        /// <summary>
        /// Sorting is applied to this view rather than to the collection, so the order of the
        /// settings service's list itself is left unchanged.
        /// </summary>
        private ICollectionView _profilesView;
        private ISaveAllProfilesCommands _saveProfilesCommands;
        private IDeleteProfileCommands _deleteProfileCommands;

        public ObservableCollection<Profile> SIPProfiles
        {
            get { return _sipProfiles; }
            set { SetProperty(ref _sipProfiles, value); }
        }

        public DelegateCommand<Profile> EditSIPAccountCommand { get; private set; }
        public DelegateCommand<Profile> DeleteSIPAccountCommand { get; private set; }
        public DelegateCommand<Profile> ShowDeleteSIPCommand { get; private set; }
        public DelegateCommand NewSIPAccountCommand { get; private set; }

        public DelegateCommand<Profile> AccountEnabledCommand { get; private set; }

        public DelegateCommand<Profile> SaveProfilesCommand { get; private set; }
        public DelegateCommand<Profile> SelectedCommand { get; private set; }

        private string _title;
        private ObservableCollection<Profile> _sipProfiles;

        public SIPAccountsViewModel(IDialogService dialogService, IStringResource stringResource, ISettingsService settingsService, ISaveAllProfilesCommands saveProfilesCommands, IDeleteProfileCommands deleteProfileCommands, IRegistrationControl regControl, IEventAggregator ea, ILogger<SIPAccountsViewModel> log)
        {
            _dialogService = dialogService;
            _settingsService = settingsService;
            _regControl = regControl;
            _ea = ea;
            _log = log;
            SelectedCommand = new DelegateCommand<Profile>(SetSIPAccountActive);
            NewSIPAccountCommand = new DelegateCommand(NewSIPAccount);
            EditSIPAccountCommand = new DelegateCommand<Profile>(EditSIPAccount);
            DeleteSIPAccountCommand = new DelegateCommand<Profile>(DeleteSIPAccount);
            ShowDeleteSIPCommand = new DelegateCommand<Profile>(ShowDeleteSIPAccount);
            AccountEnabledCommand = new DelegateCommand<Profile>(AccountEnabled);
            SIPProfiles = _settingsService.SIPAccounts;
            _profilesView = CollectionViewSource.GetDefaultView(SIPProfiles);

            SaveProfilesCommand = new DelegateCommand<Profile>(SaveProfiles);
            // These two registrations tie this instance to the shared commands until
            // OnDialogClosed removes them.
            saveProfilesCommands.SaveProfilesCommand.RegisterCommand(SaveProfilesCommand);
            deleteProfileCommands.DeleteProfileCommand.RegisterCommand(DeleteSIPAccountCommand);
            _saveProfilesCommands = saveProfilesCommands;
            _deleteProfileCommands = deleteProfileCommands;
         
            // Sort
            _profilesView = CollectionViewSource.GetDefaultView(SIPProfiles);
            // GetDefaultView returns the same view for the same collection, so the sort added here
            // is the one the Refresh below and the bound list use.
            _profilesView.SortDescriptions.Add(new SortDescription("AccountName", ListSortDirection.Ascending));
            CollectionViewSource.GetDefaultView(SIPProfiles).Refresh();
            // ThreadOption.UIThread makes the aggregator call UpdateRegStatus on the UI thread,
            // whichever thread publishes; the handler only logs the profile and the state.
            ea.GetEvent<RegStateNotification>().Subscribe(UpdateRegStatus, ThreadOption.UIThread);
            Title = stringResource.GetString("SIPAccounts");
        }

        private void UpdateRegStatus(UpdateReg re)
        {
            _log.LogInformation("update to reg status  Profile: " + re._profile.ToString() + " status: " + re._state.ToString());
        }

        // sets the active SIP account for the app ie when the app is registered this is the active account
        private void SetSIPAccountActive(Profile p)
        {
            // A null profile does nothing.
            if (p != null)
            {
                // Every profile is visited, so only the one with the matching ProfileId ends
                // active and all others inactive, and each is passed to the settings service
                // whether it changed or not. Example: with ids 1, 2 and 3, choosing 2 sets 2
                // active, sets 1 and 3 inactive, and makes three updates.
                foreach (Profile pr in SIPProfiles)
                {
                    if (pr.ProfileId == p.ProfileId)
                    {
                        pr.active = true;
                        _settingsService.UpdateSIPAccount(pr);
                    }
                    else
                    {
                        pr.active = false;
                        _settingsService.UpdateSIPAccount(pr);
                    }
                }

                // Force profile to be saved to disk
                _ea.GetEvent<SaveSettingsEvent>().Publish();

                // Generate Registration Change for UI

                AccountInfo currentreg = _regControl?.DisplayState?.Single(x => x.profileId == p.ProfileId);

                // The update carries the account's current registration state and id, so listeners
                // can refresh their display for the newly active account.
                UpdateReg toupdate = new UpdateReg(currentreg.state,p.ProfileId,-1);

                _ea.GetEvent<RegStateNotification>().Publish(toupdate);

                // and tell everyone else :)

                _ea.GetEvent<DefaultProfileEvent>().Publish(currentreg);
            }
        }
    

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }


        private void SaveProfiles(Profile p)
        {
            try
            {
                // The profile, for example one sent from the detail dialog through the shared save
                // command, is handed to the registration control.
                _regControl.SaveProfiles(p);

            }
            catch (Exception e)
            {
                // Any failure is swallowed after only its stack trace is logged at information
                // level, so the caller, including the shared composite command, sees no error.
                _log.LogInformation(e.StackTrace);
            }
        }

        private void SendAccountEnabledNotification(Profile p)
        {
            _regControl.SendAccountEnabledNotification(p);
        }

        private void SendAccountDisabledNotification(Profile p)
        {
            _regControl.SendAccountDisabledNotification(p);
        }

        // initialize a new SIP configuration
        private void InitNewSIPAccount(Profile p)
        {
            _regControl.InitNewSIPAccount(p);
        }

        // delete a SIP account
        private void DeleteSIPAccount(Profile p)
        {
            _regControl.DeleteSIPAccount(p);
            // The removal is only staged in the database until the settings are saved.
            _ea.GetEvent<SaveSettingsEvent>().Publish();
        }

        // enabled allows a user to disable a SIP account at anytime without impacting the settings of the account

        private void AccountEnabled(Profile p)
        {
            // Enabling or disabling an account is saved through the same SaveProfiles path as any
            // other change to the profile.
            SaveProfiles(p);
        }

        // Show the UI for editing a SIP account. Update the UI after a change

        private void EditSIPAccount(Profile p)
        {
            // The profile is passed by reference under "profile", so the detail dialog works on
            // this same instance.
            DialogParameters parameters = new DialogParameters { { "profile", p } };
            _dialogService.ShowDialog("SIPDetail", parameters, r =>
            {
                // This callback runs when the detail dialog closes. The delayed reload is started
                // without being awaited, so the callback returns at once and the list refreshes a
                // second later.
                var sipTask = Task.Run(async () =>
                {
                    //executes 1 second after updated
                    await Task.Delay(1000);
                    // Dispatcher.Invoke moves the collection swap and view changes onto the UI
                    // thread, where WPF bindings and collection views must be updated.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                   
                        // Setting SIPProfiles raises a property change, so bindings pick up
                        // whatever collection the settings service now returns, and the sort is
                        // applied to that collection's default view.
                        SIPProfiles = _settingsService.SIPAccounts;
                        _profilesView = CollectionViewSource.GetDefaultView(SIPProfiles);
                        _profilesView.SortDescriptions.Add(new SortDescription("AccountName", ListSortDirection.Ascending));
                        CollectionViewSource.GetDefaultView(SIPProfiles).Refresh();
                    });
                });
                // Every result takes the same path, so the reload above runs whether the dialog
                // ended with OK, Cancel or None.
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

        // delete confirmation

        private void ShowDeleteSIPAccount(Profile p)
        {
            // The account under "profile" is the one the confirmation dialog acts on.
            DialogParameters parameters = new DialogParameters { { "profile", p } };
            _dialogService.ShowDialog("DeleteSIPAccount", parameters, r =>
            {
                // As in the edit path, this reload runs on the UI thread through the
                // dispatcher.
                var sipTask = Task.Run(async () =>
                {
                    // executes 1 second after deletion
                    await Task.Delay(1000);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                    

                    SIPProfiles = _settingsService.SIPAccounts;
                    _profilesView = CollectionViewSource.GetDefaultView(SIPProfiles);
                    _profilesView.SortDescriptions.Add(new SortDescription("AccountName", ListSortDirection.Ascending));
                    CollectionViewSource.GetDefaultView(SIPProfiles).Refresh();
                    });
                });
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
            // ShowDialog is modal, so this runs after the confirmation dialog has closed. If no
            // accounts remain, this accounts dialog closes itself with Cancel, while the delayed
            // reload still runs a second later.
            if (_settingsService.SIPAccounts.Count == 0)
            {
                CancelEditDialog();

            }
        }

        // New SIP account

        private void NewSIPAccount()
        {
            Profile newProfile = null;
            // With the "sessioncloud" setting on, the new account is built from the profile of the
            // first Config entry; otherwise it starts as a default Profile.
            if (AppSettings.Get<bool>("sessioncloud"))
            {
                newProfile = new Profile(_settingsService.Config.FirstOrDefault().GetProfile());
            }
            else
            {
                newProfile = new Profile();
            }
            DialogParameters parameters = new DialogParameters { { "profile", newProfile } };
                // Cancelling also triggers the reload, which just shows whatever the settings
                // service holds at that point.
                _dialogService.ShowDialog("SIPDetail", parameters, r =>
                 {
                     // Waits one second and then reloads and re-sorts the list on the UI thread,
                     // as in the delete path.
                     var sipTask = Task.Run(async () =>
                     {
                         // execute 1 second after edit completion
                         await Task.Delay(1000);
                         Application.Current.Dispatcher.Invoke(() =>
                         {
                    
                         SIPProfiles = _settingsService.SIPAccounts;
                         _profilesView = CollectionViewSource.GetDefaultView(SIPProfiles);
                         _profilesView.SortDescriptions.Add(new SortDescription("AccountName", ListSortDirection.Ascending));
                         CollectionViewSource.GetDefaultView(SIPProfiles).Refresh();
                         });
                     });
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
  
        public event Action<IDialogResult> RequestClose;

        

        private void CancelEditDialog()
        {
            CloseDialog("false");
        }

        

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // The comparison ignores case; any other string, or null, closes with
            // ButtonResult.None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            // The Prism dialog service closes the window when this event is raised; with no
            // subscriber nothing closes.
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            // Closing is never vetoed.
            return true;
        }

        /// <summary>
        /// The shared commands outlive this dialog: left registered, each later save or delete
        /// would run once more for every accounts dialog ever opened.
        /// </summary>
        public virtual void OnDialogClosed()
        {
            _saveProfilesCommands.SaveProfilesCommand.UnregisterCommand(SaveProfilesCommand);
            _deleteProfileCommands.DeleteProfileCommand.UnregisterCommand(DeleteSIPAccountCommand);
        }

        /// <summary>
        /// No parameters are read; all data comes from the injected services.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
