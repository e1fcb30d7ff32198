/*
 * Runs the video settings dialog opened from a call's video controls. It lists cameras from the
 * settings service, builds the resolution list for the selected camera and writes choices back
 * into the first stored Preferences entry. The constructor loads preferences, fills CameraDevices
 * and picks the saved camera; the CameraDeviceSelectedItem setter then rebuilds
 * VideoQualitySettings. OnDialogOpened then supplies CallId and the pause state. A camera change
 * during a call pauses outgoing video, saves preferences and reapplies the video device on a
 * background task. It then resumes if video was flowing, publishing VideoPauseEvent at each step
 * so the controls dialog stays in step.
 */
using Prism.Mvvm;
using Prism.Commands;
using Prism.Dialogs;

using System.Collections.ObjectModel;
using System;
using Prism.Events;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System.Linq;

namespace welvorix.avalonia
{
    /// <summary>
    /// Implements IDialogAware, so it is opened through Prism's dialog service with the
    /// "VideoPause" and "CallId" parameters.
    /// </summary>
    public class VideoSettingsViewModel : BindableBase, IDialogAware
    {
        private ICallControl _callcontrol;

        private IAudioService _audioService;

        private ISettingsService _settingsService;

        private IAudioDetector _audioDetector;

        private IBackgroundService _backgroundService;

        private String _title;

        public DelegateCommand DismissCommand { get; private set; }

        public DelegateCommand SaveCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public DelegateCommand VolumeCommand { get; private set; }

        public DelegateCommand CameraChangedCommand { get; set; }

        public DelegateCommand<VideoQuality> VideoQualityCommand { get; set; }
        /// <summary>
        /// Created up front because GetCameraDevices fills this collection in place rather than
        /// returning a new one.
        /// </summary>
        public ObservableCollection<MediaDeviceInfo> CameraDevices { get; set; } = new();

        public string Title 
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private ObservableCollection<VideoQuality> _videoqualitysettings = new ObservableCollection<VideoQuality>();

        public ObservableCollection<VideoQuality> VideoQualitySettings
        {
            get { return _videoqualitysettings; }
            set { SetProperty(ref _videoqualitysettings, value); }
        }

        private MediaDeviceInfo _cameraDeviceSelectedItem;
        public MediaDeviceInfo CameraDeviceSelectedItem
        {
            get { return _cameraDeviceSelectedItem; }
            set
            {
                // SetProperty returns false when the same item is set again, so the quality list
                // is rebuilt only on a real camera change.
                if (SetProperty(ref _cameraDeviceSelectedItem, value))
                {
                    RebuildVideoQualityList();
                }
            }
        }

        private int _volume;
        public int Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        VideoQuality _videoQualitySelectedItem;

        public VideoQuality VideoQualitySelectedItem
        {
            get { return _videoQualitySelectedItem; }
            set { SetProperty(ref _videoQualitySelectedItem, value); }
        }

        /// <summary>
        /// Holds the first entry of the settings service's preferences. RebuildVideoQualityList and
        /// SavePreferences read and write it directly.
        /// </summary>
        public Preferences UserPreferences { get; set; }

        private bool _videoPaused;
        public bool VideoPaused
        {
            get { return _videoPaused; }

            set { SetProperty(ref _videoPaused, value); }

        }

        /// <summary>
        /// Stays 0 until OnDialogOpened runs. CameraChanged treats 0 as having no call and sends
        /// nothing.
        /// </summary>
        public int CallId { get; set; }

        public Prism.Dialogs.DialogCloseListener RequestClose { get; } = new Prism.Dialogs.DialogCloseListener();

        private IEventAggregator _ea = null;

        /// <summary>
        /// constructor
        /// </summary>
        public VideoSettingsViewModel(IBackgroundService backgroundService,
            ICallControl callcontrol, IAudioService audioService, ISettingsService settingsService,
            IAudioDetector audioDetector, IEventAggregator ea,
            IStringResource stringResource)
        {

            _backgroundService = backgroundService;

            _callcontrol = callcontrol;

            _settingsService = settingsService;

            _audioDetector = audioDetector;

            _audioService = audioService;

            _ea = ea;

            // Subscribed without a thread option, so the handler runs on the publisher's thread.
            // That includes this view model's own publishes from CameraChanged, which set the same
            // value again.
            _ea.GetEvent<VideoPauseEvent>()
                .Subscribe(VideoPausedHandler);

            DismissCommand = new DelegateCommand(DismissVoicemail);
            SaveCommand = new DelegateCommand(SetDevices);
            CancelCommand = new DelegateCommand(CancelDialog);
            VolumeCommand = new DelegateCommand(VolumeChanged);
            CameraChangedCommand = new DelegateCommand(CameraChanged);
            VideoQualityCommand = new DelegateCommand<VideoQuality>(VideoQualityChanged);

            // Starting volume. It reaches the audio detector only when VolumeCommand runs.
            Volume = 50;

            // Must be set before InitialiseMediaDevices, which reads the saved camera id from it.
            UserPreferences = settingsService.UserPreferences.FirstOrDefault();

            // May set CameraDeviceSelectedItem, which already triggers one rebuild of the quality
            // list.
            InitialiseMediaDevices();

            // Diagnostic: write device info to file so we can verify camera detection
            try
            {
                System.IO.File.WriteAllText("C:\\avalonia\\vsvm_debug.txt",
                    $"Constructor at {System.DateTime.Now}\nCameras={CameraDevices?.Count}: {string.Join(", ", CameraDevices?.Select(d => d.DeviceName) ?? Array.Empty<string>())}\n");
            }
            catch (System.Exception dex)
            {
                try
                {
                    System.IO.File.WriteAllText("C:\\avalonia\\vsvm_error.txt", dex.ToString());
                }
                catch (System.Exception)
                {
                }
            }

            // Also called directly because the setter never fires when no camera is found, which
            // would leave the list empty.
            RebuildVideoQualityList();

        }

        /// <summary>
        /// Clears the list, then fills it from the selected camera's supported resolutions, looked
        /// up by MediaIndex. It uses four standard entries when there is no camera or it reports
        /// none.
        /// </summary>
        private void RebuildVideoQualityList()
        {
            VideoQualitySettings.Clear();

            // Fall back to standard list so the combo is never empty.
            var caps = new System.Collections.Generic.List<welvorix.core.VideoResolution>();
            if (CameraDeviceSelectedItem != null)
                caps = _settingsService.GetCameraSupportedResolutions(CameraDeviceSelectedItem.MediaIndex);

            if (caps.Count > 0)
            {
                foreach (var reso in caps)
                    VideoQualitySettings.Add(new VideoQuality(reso.DisplayName, reso.Tag));
            }
            else
            {
                // Fallback: standard resolution set
                VideoQualitySettings.Add(new VideoQuality("VGA",   "VGA"));
                VideoQualitySettings.Add(new VideoQuality("480P",  "480P"));
                VideoQualitySettings.Add(new VideoQuality("HD720", "HD720"));
                VideoQualitySettings.Add(new VideoQuality("HD1080","HD1080"));
            }

            // An empty or "Low" preference is replaced by the first entry's tag. With the fallback
            // list it becomes "VGA". The "480P" default only applies if the list is empty.
            if (UserPreferences.videoQuality == "" || UserPreferences.videoQuality == "Low")
                UserPreferences.videoQuality = VideoQualitySettings.FirstOrDefault()?.Tag ?? "480P";

            // A stored tag not in the list selects the first entry without changing the
            // preference. For example, "HD1080" on a camera without it shows the first resolution,
            // but "HD1080" stays stored.
            VideoQualitySelectedItem = VideoQualitySettings.FirstOrDefault(vq => vq.Tag == UserPreferences.videoQuality)
                                    ?? VideoQualitySettings.FirstOrDefault();
        }
        private void VideoPausedHandler(bool pauseState)
        {
            VideoPaused = pauseState;
        }

        /// <summary>
        /// Closes with ButtonResult.Cancel through the "false" mapping.
        /// </summary>
        private void DismissVoicemail()
        {
            CloseDialog("false");
        }

        private void CameraChanged()
        {
            // Outside a call, a new selection is kept only in the view model; nothing is saved or
            // applied here.
            if (CallId != 0)
            {
                // Records whether video was flowing before the forced pause, so it is resumed only
                // in that case.
                bool requireVideoSend = !VideoPaused;

                // Stops sending and publishes the new state so the controls dialog shows video as
                // paused during the switch.
                if (VideoPaused == false)
                {
                    SendVideoEvent sendvideoevent = new SendVideoEvent(CallId, false);
                    _backgroundService.SendCallEvent(sendvideoevent);
                    VideoPaused = true;
                    _ea.GetEvent<VideoPauseEvent>()
                        .Publish(VideoPaused);
                }

                // Runs off the calling thread. The two 500 ms waits space out the stop, the save
                // and the device switch, so video resumes about one second after the change.
                Task.Run(async () =>
                {
                    await Task.Delay(500);

                    SavePreferences();

                    await Task.Delay(500);

                    // Called after SavePreferences has written the new camera into
                    // UserPreferences.
                    _audioService.SetVideoDevice();

                    // A call that was already paused stays paused after the switch.
                    if (requireVideoSend == true)
                    {
                        SendVideoEvent sendvideoevent = new SendVideoEvent(CallId, true);
                        _backgroundService.SendCallEvent(sendvideoevent);
                        VideoPaused = false;
                        _ea.GetEvent<VideoPauseEvent>()
                            .Publish(VideoPaused);
                    }

                });
            }
        }

        private void VideoQualityChanged(VideoQuality vq)
        {
            // The tag is stored before the device is reapplied and the preferences are saved.
            UserPreferences.videoQuality = vq.Tag;

            _audioService.SetVideoDevice();

            SavePreferences();
        }

        public void InitialiseMediaDevices()
        {
            try
            {
                // The saved camera id is read before UserPreferences is reloaded from the settings
                // service. Any exception here, such as missing preferences, is printed and leaves
                // the lists as they were.
                string CameraPlayoutSelectionMedia = UserPreferences.CameraDeviceSelection.UniqueId;

                if (CameraDevices != null)
                {
                    CameraDevices.Clear();
                }

                UserPreferences = _settingsService.UserPreferences.FirstOrDefault();

                _settingsService.GetCameraDevices(CameraDevices);

                // Reselects the saved camera only if it is still attached. Otherwise it picks the
                // first device, or null when there are none.
                if (CameraPlayoutSelectionMedia != "" && CameraDevices.Any(i => i.UniqueId == CameraPlayoutSelectionMedia))
                {
                    CameraDeviceSelectedItem = CameraDevices.FirstOrDefault(i => i.UniqueId == CameraPlayoutSelectionMedia);
                }
                else
                {
                    CameraDeviceSelectedItem = CameraDevices.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

        }

        private void SavePreferences()
        {
            try
            {
                // Publishes SavePreferences, copies the camera selection into UserPreferences,
                // stores it with UpdatePreferences and then publishes SaveSettingsEvent, in that
                // order.
                _ea.GetEvent<SavePreferences>()
                    .Publish();

                // save device selection only if we have a camera selected

                try
                {
                    // The camera selection is copied only on Windows and macOS. If no camera is
                    // selected, the dereference throws and the inner catch skips the copy, but
                    // UpdatePreferences still runs.
                    if (OperatingSystem.IsWindows())
                    {
                        UserPreferences.CameraDeviceSelection.MediaIndex = CameraDeviceSelectedItem.MediaIndex;

                        // The id and name are copied only when devices exist; MediaIndex is copied
                        // first regardless.
                        if (CameraDevices.Count != 0)
                        {
                            UserPreferences.CameraDeviceSelection.UniqueId = CameraDeviceSelectedItem.UniqueId;
                            UserPreferences.CameraDeviceSelection.DeviceName = CameraDeviceSelectedItem.DeviceName;
                        }
                    }
                    else if (OperatingSystem.IsMacOS())
                    {
                        UserPreferences.CameraDeviceSelection.MediaIndex = CameraDeviceSelectedItem.MediaIndex;

                        if (CameraDevices.Count != 0)
                        {
                            UserPreferences.CameraDeviceSelection.UniqueId = CameraDeviceSelectedItem.UniqueId;
                            UserPreferences.CameraDeviceSelection.DeviceName = CameraDeviceSelectedItem.DeviceName;
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Stores the possibly updated preferences, and SaveSettingsEvent then announces
                // the save.
                _settingsService.UpdatePreferences(UserPreferences);

                _ea.GetEvent<SaveSettingsEvent>()
                    .Publish();
            }
            catch (Exception)
            {
               
            }
        }

        private void CancelDialog()
        {
            CloseDialog("false");
        }

        /// <summary>
        /// Same mapping as the controls dialog: "true" gives OK, "false" gives Cancel, and anything
        /// else gives None.
        /// </summary>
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
            RequestClose.Invoke(dialogResult);
        }

        /// <summary>
        /// Determines if the dialog can be closed
        /// </summary>
        /// <returns></returns>
        public virtual bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Called when the dialog is closed
        /// </summary>
        public virtual void OnDialogClosed()
        {

        }

        /// <summary>
        /// Called when the dialog is opened
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // Reads the keys LaunchVideoSettings passes. CameraChanged uses both to decide whether
            // to pause and resume.
            VideoPaused = parameters.GetValue<bool>("VideoPause");
            CallId = parameters.GetValue<int>("CallId");
        }

        private void SetDevices()
        {
        }

        private void VolumeChanged()
        {
            // The volume is pushed only while the detector reports an active status; otherwise the
            // new value just stays in Volume.
            if (_audioDetector.GetStatus() == true)
            {
                _audioDetector.SetVolume(Volume);
            }
        }
    }
}
