/*
 * Lets the user fill in a SIP profile passed in by navigation, then saves it and moves to the tab
 * screen. The profile arrives in OnNavigatedTo under the "profile" key, where empty codec lists
 * are filled and both lists are ordered; SaveProfile later hands that same object to the
 * registration control. Navigation after saving waits half a second and then runs back on the UI
 * thread. ExitCommand sends an AppExit event through the background service, and the session-cloud
 * flag is read once from app settings in the constructor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using static System.Net.Mime.MediaTypeNames;
using Serilog.Debugging;
using Prism;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services;
using WelvoRix.Services.Interfaces;
using WelvoRix.Business;
using System.Text.Json;
using System.Security.Policy;
using Prism.Regions;
using Microsoft.Extensions.Logging;

namespace WelvoRix.Windows.ViewModels
{
    class SIPLoginViewModel : BindableBase, INavigationAware
    {
        private ISaveAllProfilesCommands _saveProfileCommands;
        private IRegionManager _regionManager;
        private ISettingsService _settingsService;
        private IRegistrationControl _regControl;
        private IBackgroundService _backgroundservice;
        private Profile _profile;
        private Config _config;
        /// <summary>
        /// Mirrors the "sessioncloud" app setting as read at construction; it is not read again
        /// later.
        /// </summary>
        private bool _sessioncloud;

        public Config Config
        {
            get { return _config; }
            set
            {
                SetProperty(ref _config, value);
            }

        }
        public bool SessionCloud
        {
            get { return _sessioncloud; }
            set
            {
                SetProperty(ref _sessioncloud, value);
            }

        }


        public Profile SIPProfile 
        { 
            get { return _profile; } 
            set
            {
                SetProperty(ref _profile, value);
            }
        }
        public DelegateCommand SaveProfileCommand { get; private set; }
        public DelegateCommand ExitCommand {  get; private set; }
        public DelegateCommand CancelCommand {  get; private set; }

        public SIPLoginViewModel(IRegionManager regionManager, ISettingsService settingsService, IBackgroundService backgroundService, ISaveAllProfilesCommands saveProfileCommands, IRegistrationControl regControl)
        {
            _saveProfileCommands = saveProfileCommands;
            _regionManager = regionManager;
            _settingsService = settingsService;
            _regControl = regControl;
            _backgroundservice = backgroundService;
            // First configuration entry, or null when the settings service holds none.
            Config = _settingsService.Config.FirstOrDefault();
            
            SaveProfileCommand = new DelegateCommand(SaveProfile);
            ExitCommand = new DelegateCommand(ExitApp);
            
            // The if/else copies the boolean setting into SessionCloud so that bindings get a
            // change notification.
            if (AppSettings.Get<bool>("sessioncloud"))
            {
                SessionCloud = true;
            }
            else
            {
                SessionCloud = false;
            }
        }
        public IBackgroundService Service
        {
            get { return _backgroundservice; }
        }

        /// <summary>
        /// Hands an AppExit event to the background service, which receives every exit request made
        /// from this view.
        /// </summary>
        private void ExitApp()
        {
            AppExit exit = new AppExit();
            Service.SendConnectionEvent(exit);
        }

        private void SaveProfile()
        {
            try
            {
                // Both fields must differ from the empty string before anything is saved;
                // otherwise the command does nothing.
                if (SIPProfile.Username != "" && SIPProfile.Password != "")
                {
                    _regControl.SaveProfiles(SIPProfile);

                    // Taken here, on the thread running the command, so that the continuation
                    // below runs on the UI thread, where region navigation happens.
                    TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();

                    // The 500 ms delay runs on the thread pool; only after it completes does the
                    // continuation switch TabRegion to TabScreen.
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                    }).ContinueWith((Task cw) =>
                    {
                        _regionManager.RequestNavigate("TabRegion", "TabScreen");
                    }, scheduler);
                }
            }
            catch (Exception)
            {

            }
        }

        private string _title = "SIP Detail";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                // The caller must put a Profile under "profile"; a missing or wrong-typed value
                // gives null, the next line throws, and the catch ends the method.
                SIPProfile = navigationContext.Parameters["profile"] as Profile;
                // Defaults are loaded only when the audio list is empty, and the video list is
                // filled under that same test, so a profile with audio codecs but no video codecs
                // keeps an empty video list.
                if (SIPProfile.CodecsWifiArray.Count == 0)
                {
                    Profile.LoadAudioCodecs(SIPProfile.CodecsWifiArray);

                    Profile.LoadVideoCodecs(SIPProfile.VideoCodecsWifiArray);
                }
                // Both lists are ordered ascending by SequenceNo, so the view lists codecs in
                // their sequence order.
                SIPProfile.CodecsWifiArray.Sort(x => x.SequenceNo, ListSortDirection.Ascending);
                SIPProfile.VideoCodecsWifiArray.Sort(x => x.SequenceNo, ListSortDirection.Ascending);
            }
            catch (Exception)
            {

            }
        }


    }
}
