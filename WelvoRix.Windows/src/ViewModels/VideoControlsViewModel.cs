/*
 * Backs the in-call video controls. The mute, pause-video and full-screen commands each flip a
 * bound flag and forward the new state through the background service, the event aggregator, or
 * both. The current call id is read from the call control each time a command runs, while CallId
 * itself only filters incoming video statistics. Camera choices come from the settings service,
 * and a change is written into the shared Preferences object and saved before the video device is
 * switched. Mute state is kept in step through MuteSyncEvent, which this instance both publishes
 * and receives.
 */
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Timer = System.Timers.Timer;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Controls shown during a video call: mute, pause video, camera selection and full screen.
    /// </summary>
    class VideoControlsViewModel: BindableBase
    {
        IEventAggregator _ea;
        ITabScreenCommands _tabScreenCommands;
        ICallControl _callcontrol;
        IBackgroundService _backgroundService;
        ISettingsService _settingsService;
        IAudioService _audioService;

        /// <summary>
        /// Command to end the current call
        /// </summary>
        public DelegateCommand<string> EndCallCommnad { get; private set; }


        public DelegateCommand MuteBtnCommand { get; private set; }
        public DelegateCommand FullScreenCommand { get; private set; }
        public DelegateCommand CameraChangedCommand { get; set; }
        public DelegateCommand PauseVideoCommand { get; set; }

        /// <summary>
        /// InitialiseMediaDevices clears and refills this same instance, so the bound list updates
        /// without the property being replaced.
        /// </summary>
        public ObservableCollection<MediaDeviceInfo> CameraDevices { get; set; } = new ObservableCollection<MediaDeviceInfo>();
        /// <summary>
        /// This is the settings service's Preferences object; SavePreferences edits its camera
        /// fields in place and then passes it to UpdatePreferences.
        /// </summary>
        public Preferences UserPreferences { get; set; }

        private Config _config;
        public Config Config
        {
            get => _config;
            set => SetProperty(ref _config, value);
        }

        private VideoStats _callstats;
        public VideoStats CallStats
        {
            get => _callstats;
            set => SetProperty(ref _callstats, value);
        }


        private int _callId;
        /// <summary>
        /// This setter raises no change notification. The value only picks which
        /// VideoStatsNotification messages belong to this call, and it stays 0 until something
        /// assigns it.
        /// </summary>
        public int CallId
        {
            get { return _callId; }
            set { _callId = value; }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }


        private bool _mutestate;
        public bool MuteState
        {
            get => _mutestate;
            set => SetProperty(ref _mutestate, value);
        }
        
        private bool _videoPaused;
        public bool VideoPaused
        {
            get => _videoPaused;
            set => SetProperty(ref _videoPaused, value);
        }

        /// <summary>
        /// The same number is used as the position in CameraDevices and as the stored MediaIndex.
        /// </summary>
        private int _cameraDeviceSelectedItem;

        public int CameraDeviceSelectedItem
        {
            get => _cameraDeviceSelectedItem;
            set => SetProperty(ref _cameraDeviceSelectedItem, value);
        }

        private bool _maximised;
        public bool Maximised
        {
            get => _maximised;
            set => SetProperty(ref _maximised, value);
        }

        public VideoControlsViewModel(ITabScreenCommands tabScreenCommands, IBackgroundService backgroundService, ICallControl callcontrol, ISettingsService settingsService,
            IEventAggregator ea, IAudioService audioService)
        {
            _tabScreenCommands = tabScreenCommands;
            _callcontrol = callcontrol;
            _backgroundService = backgroundService;
            _settingsService = settingsService;
            _ea = ea;
            _audioService = audioService;
            Config = settingsService.Config.FirstOrDefault();
            EndCallCommnad = new DelegateCommand<string>(EndCall);
            MuteBtnCommand = new DelegateCommand(MuteAudio);
            FullScreenCommand = new DelegateCommand(FullScreenVideo);
            CameraChangedCommand = new DelegateCommand(CameraChanged);
            PauseVideoCommand = new DelegateCommand(PauseVideo);

            MuteState = false;
            Maximised = false;

            CallStats = new VideoStats();

            UserPreferences = settingsService.UserPreferences.FirstOrDefault();

            // Both subscriptions deliver on the UI thread because their handlers set bound
            // properties.
            ea.GetEvent<MuteSyncEvent>().Subscribe(MuteSync, ThreadOption.UIThread);

            _ea.GetEvent<VideoStatsNotification>().Subscribe(HandleVideoStats, ThreadOption.UIThread);

            // The check below reads UserPreferences directly, so at least one Preferences entry is
            // expected. An empty video quality is set to Medium on the shared object but is not
            // saved here.
            if (UserPreferences.videoQuality == "")
            {
                UserPreferences.videoQuality = "Medium";
            }
            InitialiseMediaDevices();
            VideoPaused = false;
        }

        /// <summary>
        /// Reloads preferences and the camera list, then reselects the saved camera if a device
        /// with that MediaIndex is still present. Example: a saved MediaIndex of 2 with cameras 0
        /// and 1 selects 0, and a saved -1 also selects 0. Any exception is swallowed, which can
        /// leave the list partly filled.
        /// </summary>
        public void InitialiseMediaDevices()
        {
            try
            {

                if (CameraDevices != null)
                {
                    CameraDevices.Clear();
                }
                UserPreferences = _settingsService.UserPreferences.FirstOrDefault();

                _settingsService.GetCameraDevices(CameraDevices);

                if (UserPreferences.CameraDeviceSelection.MediaIndex != -1 
                    && CameraDevices.Any(i=> i.MediaIndex == UserPreferences.CameraDeviceSelection.MediaIndex))
                {
                    CameraDeviceSelectedItem = UserPreferences.CameraDeviceSelection.MediaIndex;
                }
                else
                {
                    CameraDeviceSelectedItem = 0;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stats for other calls are dropped. The four fields are copied into a new VideoStats and
        /// assigned through CallStats so that SetProperty can notify bindings.
        /// </summary>
        private void HandleVideoStats(InteropVideoStats stats)
        {
            if (stats.callId == CallId)
            {
                VideoStats s = new VideoStats();
                s.height = stats.height;
                s.width = stats.width;
                s.render_rate = stats.render_rate;
                s.network_frame_rate = stats.network_frame_rate;
                CallStats = s;
            }
        }
        /// <summary>
        /// This also receives the events that MuteAudio publishes on this instance. Because the
        /// value is already set, SetProperty raises nothing in that case.
        /// </summary>
        private void MuteSync(bool muteaudio)
        {
            MuteState = muteaudio;
        }

        /// <summary>
        /// A current call id of 0 or -1 means there is no call, so nothing is published. Otherwise
        /// the display entry for that id is sent with EndCallNotification, and any exception is
        /// swallowed.
        /// </summary>
        private void EndCall(string navigatePath)
        {
            try
            {
                int ccallid = _callcontrol.GetCurrentCallId();
                if (ccallid != 0 && ccallid != -1)
                {
                    CallDisplayInfo c = _callcontrol.CallDisplayList.FindItem(ccallid);
                    _ea.GetEvent<EndCallNotification>().Publish(c);
                }
            }
            catch { }
        }

        /// <summary>
        /// SavePreferences catches its own exceptions, so the device switch still runs when saving
        /// fails.
        /// </summary>
        private void CameraChanged()
        {
            SavePreferences();

            _audioService.SetVideoDevice();
        }

        /// <summary>
        /// Publishes SavePreferences before the camera fields change. It then copies the selection
        /// into Preferences, hands it to the settings service and publishes SaveSettingsEvent.
        /// Example: CameraDeviceSelectedItem 1 stores MediaIndex 1 along with the UniqueId and
        /// DeviceName of CameraDevices[1]. An index outside CameraDevices throws, and the catch
        /// then skips the update and the final event.
        /// </summary>
        private void SavePreferences()
        {
            try
            {
                _ea.GetEvent<SavePreferences>().Publish();

                UserPreferences.CameraDeviceSelection.MediaIndex = CameraDeviceSelectedItem;
                UserPreferences.CameraDeviceSelection.UniqueId = CameraDevices[CameraDeviceSelectedItem].UniqueId;
                UserPreferences.CameraDeviceSelection.DeviceName = CameraDevices[CameraDeviceSelectedItem].DeviceName;
                _settingsService.UpdatePreferences(UserPreferences);
                _ea.GetEvent<SaveSettingsEvent>().Publish();

            }
            catch (Exception )
            {

            }


        }
        /// <summary>
        /// Toggles Maximised and publishes the new value: true for full screen, false to restore.
        /// </summary>
        private void FullScreenVideo()
        {
            if (!Maximised)
            {
                Maximised = true;
                _ea.GetEvent<VideoResizeNotification>().Publish(Maximised);
            }
            else
            {
                Maximised = false;
                _ea.GetEvent<VideoResizeNotification>().Publish(Maximised);
            }
        }

        /// <summary>
        /// Sends MuteEvent or UnMuteEvent for the current call, flips MuteState, then republishes
        /// it so other MuteSyncEvent subscribers show the same state.
        /// </summary>
        private void MuteAudio()
        {
            if (!MuteState)
            {
                var mute = new MuteEvent(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(mute);
                MuteState = true;
                _ea.GetEvent<MuteSyncEvent>().Publish(MuteState);

            }
            else
            {
                var mute = new UnMuteEvent(_callcontrol.GetCurrentCallId());
                _backgroundService.SendCallEvent(mute);
                MuteState = false;
                _ea.GetEvent<MuteSyncEvent>().Publish(MuteState);
            }

        }

        /// <summary>
        /// The SendVideoEvent flag says whether video should be sent. Pausing sends false and
        /// resuming sends true, so VideoPaused is always the opposite of the last flag sent.
        /// </summary>
        private void PauseVideo()
        {
            if (!VideoPaused)
            {
                var sendingVideo = new SendVideoEvent(_callcontrol.GetCurrentCallId(), false);
                _backgroundService.SendCallEvent(sendingVideo);
                VideoPaused = true;
            }
            else
            {
                var sendingVideo = new SendVideoEvent(_callcontrol.GetCurrentCallId(), true);
                _backgroundService.SendCallEvent(sendingVideo);
                VideoPaused = false;
            }

        }



    }

}
