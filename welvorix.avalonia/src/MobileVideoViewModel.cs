/*
 * Drives an in-call video screen: its commands turn button presses into call events for the
 * background service, each tagged with the CallId that arrives through navigation parameters.
 * Navigating to the screen unlocks orientation and enters immersive mode, and navigating away
 * undoes both and removes the render view for that call. A VideoEndCallNotification returns the
 * MainView region to the in-call screen, but only while this video view is the one shown.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;

using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class MobileVideoViewModel : ViewModelBase
    {
        private IEventAggregator _ea;
        private ISettingsService _settingsService;
        private ISipControl _sipControl;
        /// <summary>
        /// Local record of the mute toggle; it is flipped after each event is sent and is never
        /// read back from the service.
        /// </summary>
        private bool _muteState;
        private IBackgroundService _backgroundservice;
        private IRegionManager _regionManager;
        private IStringResource _stringResource;
        public DelegateCommand SignInCommand { get; private set; }

        /// <summary>
        /// Defaults to 0 until OnNavigatedTo finds a "CallId" parameter, so events sent before that
        /// carry call 0.
        /// </summary>
        public int CallId { get; set; }

        public CallDisplayInfo Info { get; set; }
        public DelegateCommand ExitCommand { get; private set; }
        public DelegateCommand EndCallCommand { get; private set; }
        public DelegateCommand MuteBtnCommand { get; private set; }
        public DelegateCommand SpeakerBtnCommand { get; private set; }

        public bool MuteState
        {
            get => _muteState; set => SetProperty(ref _muteState, value);
        }

        public MobileVideoViewModel(ISettingsService settingsService,
            IBackgroundService backgroundService,
            ISipControl sipControl,
            IEventAggregator ea,
            IRegionManager regionManager,
            IPlatformNavigation platformNavigation,
            IStringResource stringResource)
        {

            _settingsService = settingsService;
            _ea = ea;
            _sipControl = sipControl;
            _regionManager = regionManager;
            _backgroundservice = backgroundService;
            _stringResource = stringResource;

            // Delivered on the UI thread because the handler navigates a region.
            _ea.GetEvent<VideoEndCallNotification>().Subscribe(CloseVideoWindow, ThreadOption.UIThread);
            
            EndCallCommand = new DelegateCommand(this.EndCall);
            MuteBtnCommand = new DelegateCommand(this.MuteAudio);
            SpeakerBtnCommand = new DelegateCommand(this.EnableSpeaker);
        }

        public IBackgroundService Service { get => _backgroundservice; }

        private void ExitApp()
        {
            var appExitEvent = new AppExit();
            Service.SendConnectionEvent(appExitEvent);
        }

        private void EndCall()
        {
            var call = new EndCallEvent(CallId);
            _backgroundservice.SendCallEvent(call);
        }

        /// <summary>
        /// Toggles: from false it sends MuteEvent and sets true, from true it sends UnMuteEvent and
        /// sets false, so two presses return to unmuted.
        /// </summary>
        private void MuteAudio()
        {
            if (MuteState == false)
            {
                var call = new MuteEvent(CallId);
                _backgroundservice.SendCallEvent(call);
                MuteState = true;
            }
            else
            {
                var call = new UnMuteEvent(CallId);
                _backgroundservice.SendCallEvent(call);
                MuteState = false;
            }
        }

        /// <summary>
        /// Flips SpeakerMode on the first stored preferences entry and writes it back, e.g. false
        /// becomes true.
        /// </summary>
        private void EnableSpeaker()
        {
            Preferences p = _settingsService.UserPreferences.FirstOrDefault();
            p.SpeakerMode = !p.SpeakerMode;
            _settingsService.UpdatePreferences(p);
        }

        private void CloseVideoWindow(CallDisplayInfo info)
        {
            // Only the first active view is checked, and it is matched by its type name, so the
            // end-call notification is ignored unless the MobileVideo view is showing.
            object i = _regionManager.Regions["MainView"].ActiveViews.FirstOrDefault();
            if (i != null && i.GetType().Name == "MobileVideo")
            {
                _regionManager.RequestNavigate("MainView", "MultiInCallScreen");
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance on every navigation to the view rather
        /// than create a new one.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Runs before the orientation reset so the video surface for this CallId is released
            // first.
            _sipControl.RemoveMobileRenderView(CallId, MobileRenderVideo.Handle);
            try
            {
                var provider = Prism.Ioc.ContainerLocator.Container.Resolve<IMainActivityProvider>();
                provider.ExitImmersiveMode();
                provider.LockOrientationPortrait();
            }
            catch { }
        }

        /// <summary>
        /// Both keys are optional; because the instance is reused, a missing key keeps the value
        /// from the previous visit.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("CallId"))
            {
                CallId = navigationContext.Parameters.GetValue<int>("CallId");
            }
            if (navigationContext.Parameters.ContainsKey("Info"))
            {
                Info = navigationContext.Parameters.GetValue<CallDisplayInfo>("Info");
            }
            try
            {
                var provider = Prism.Ioc.ContainerLocator.Container.Resolve<IMainActivityProvider>();
                provider.UnlockOrientation();
                provider.EnterImmersiveMode();
            }
            catch { }
        }
    }
}
