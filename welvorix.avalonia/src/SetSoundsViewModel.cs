/*
 * Backs a Prism dialog for choosing headset, speaker, ring and camera devices and a volume level.
 * InitialiseMediaDevices runs at construction and again each time the dialog opens. It refills
 * every device list from the settings service, then selects in each list the device whose id
 * matches the stored preference, or else the first one. Playout and record change commands wait
 * briefly, copy the current selections into the shared preferences object, and publish save
 * events. They then ask the audio service to apply the devices, while Cancel closes the dialog
 * through RequestClose with a Cancel result.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using NAudio.Wave;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace welvorix.avalonia
{
    /// <summary>
    /// Implements IDialogAware, so the Prism dialog service calls OnDialogOpened when it shows the
    /// dialog and closes it when RequestClose is invoked. CanCloseDialog never blocks closing.
    /// </summary>
    public class SetSoundsViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Only its CallDisplayList count is read, to gate playout changes: with no entries, a
        /// playout change is neither saved nor applied.
        /// </summary>
        private readonly ICallControl _callcontrol;
        private readonly IAudioService _audioService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Receives Volume changes only while its GetStatus reports true.
        /// </summary>
        private readonly IAudioDetector _audioDetector;
        private string _title;
        public DelegateCommand RingPlayoutDeviceChangedCommand { get; set; }
        public DelegateCommand PlayoutDeviceChangedCommand { get; set; }
        public DelegateCommand RecordDeviceChangedCommand { get; set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand VolumeCommand { get; private set; }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        private MediaDeviceInfo _headsetPlayoutSelectedItem;

        public MediaDeviceInfo HeadsetPlayoutSelectedItem
        {
            get { return _headsetPlayoutSelectedItem; }
            set { SetProperty(ref _headsetPlayoutSelectedItem, value); }
        }
        private MediaDeviceInfo _headsetRecordSelectedItem;

        public MediaDeviceInfo HeadsetRecordSelectedItem
        {
            get { return _headsetRecordSelectedItem; }
            set { SetProperty(ref _headsetRecordSelectedItem, value); }
        }
        private MediaDeviceInfo? _speakerPlayoutSelectedItem;

        public MediaDeviceInfo? SpeakerPlayoutSelectedItem
        {
            get { return _speakerPlayoutSelectedItem; }
            set { SetProperty(ref _speakerPlayoutSelectedItem, value); }
        }
        private MediaDeviceInfo? _speakerRecordSelectedItem;

        public MediaDeviceInfo? SpeakerRecordSelectedItem
        {
            get { return _speakerRecordSelectedItem; }
            set { SetProperty(ref _speakerRecordSelectedItem, value); }
        }
        private MediaDeviceInfo? _onRingPlayoutSelectedItem;

        public MediaDeviceInfo? OnRingPlayoutSelectedItem
        {
            get { return _onRingPlayoutSelectedItem; }
            set { SetProperty(ref _onRingPlayoutSelectedItem, value); }
        }

        private MediaDeviceInfo? _cameraDeviceSelectedItem;
        public MediaDeviceInfo? CameraDeviceSelectedItem
        {
            get { return _cameraDeviceSelectedItem; }
            set { SetProperty(ref _cameraDeviceSelectedItem, value); }
        }

        private int _volume;
        public int Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        /// <summary>
        /// Each bound list is cleared and refilled on every InitialiseMediaDevices call, and the
        /// matching SelectedItem property is then set to one of its entries.
        /// </summary>
        public ObservableCollection<MediaDeviceInfo> HeadsetPlayoutDevices { get; set; } = [];
        public ObservableCollection<MediaDeviceInfo> HeadsetRecordDevices { get; set; } = [];
        public ObservableCollection<MediaDeviceInfo> SpeakerPlayoutDevices { get; set; } = [];
        public ObservableCollection<MediaDeviceInfo> SpeakerRecordDevices { get; set; } = [];
        public ObservableCollection<MediaDeviceInfo> OnRingPlayoutDevices { get; set; } = [];
        public ObservableCollection<MediaDeviceInfo> CameraDevices { get; set; } = [];

        /// <summary>
        /// The first preferences entry from the settings service, or null when there is none.
        /// SavePreferences writes the selections into this object and hands it to
        /// UpdatePreferences.
        /// </summary>
        public Preferences UserPreferences { get; set; }
        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

        private IEventAggregator _ea;
        public SetSoundsViewModel(ICallControl callcontrol, IAudioService audioService, ISettingsService settingsService, IAudioDetector audioDetector, IEventAggregator ea)
        {
            _callcontrol = callcontrol;
            _settingsService = settingsService;
            _audioDetector = audioDetector;
            _audioService = audioService;
            _ea = ea;

            RingPlayoutDeviceChangedCommand = new DelegateCommand(RingPlayoutDeviceChanged);
            PlayoutDeviceChangedCommand = new DelegateCommand(PlayoutDeviceChanged);
            RecordDeviceChangedCommand = new DelegateCommand(RecordDeviceChanged);
            SaveCommand = new DelegateCommand(SetDevices);
            CancelCommand = new DelegateCommand(CancelDialog);
            VolumeCommand = new DelegateCommand(VolumeChanged);

            // The constructor only stores this starting value; it reaches the detector only when
            // VolumeCommand runs.
            Volume = 50;

            // Must be set before InitialiseMediaDevices runs, because that method reads the stored
            // ids from this reference before reloading it.
            UserPreferences = settingsService.UserPreferences.FirstOrDefault();

            InitialiseMediaDevices();
        }

        private void PlayoutDeviceChanged()
        {
            if (_callcontrol.CallDisplayList.Count != 0)
            {
                // The command returns at once, and the two 500 ms waits happen on a thread-pool
                // thread rather than the UI thread.
                _ = Task.Run(async () =>
                {                    
                    await Task.Delay(500);
                    SavePreferences();

                    // SetAudioDevice is called only after UpdatePreferences has run, so the whole
                    // sequence takes at least one second.
                    await Task.Delay(500);
                    _audioService.SetAudioDevice();
                });
            }
        }

        private void RingPlayoutDeviceChanged()
        {

        }

        private void RecordDeviceChanged()
        {
            // Unlike playout changes, this runs whether or not any call is listed in
            // CallDisplayList.
            _ = Task.Run(async () =>
            {
                
                await Task.Delay(500);
                SavePreferences();
                await Task.Delay(500);
                _audioService.SetAudioDevice();
            });
        }

        /// <summary>
        /// Any exception is caught and only its stack trace printed, leaving whatever selections
        /// were set before it. For example, an empty headset, speaker or ring list makes First
        /// throw.
        /// </summary>
        public void InitialiseMediaDevices()
        {
            try
            {
                // The stored ids come from the currently held UserPreferences, before it is
                // reloaded below. If that reference is null, this access throws and no list is
                // cleared or refilled.
                var HeadsetPlayoutSelectionMedia = UserPreferences.HeadsetPlayoutSelection.UniqueId;
                var HeadsetRecordSelectionMedia = UserPreferences.HeadsetRecordSelection.UniqueId;
                var SpeakerRecordSelectionMedia = UserPreferences.SpeakerRecordSelection.UniqueId;
                var SpeakerPlayoutSelectionMedia = UserPreferences.SpeakerPlayoutSelection.UniqueId;
                var OnRingSelectionMedia = UserPreferences.OnRingPlayoutSelection.UniqueId;
                var CameraPlayoutSelectionMedia = UserPreferences.CameraDeviceSelection.UniqueId;

                if (HeadsetPlayoutDevices != null)
                { 
                    HeadsetPlayoutDevices.Clear();
                }

                if (HeadsetRecordDevices != null)
                {
                    HeadsetRecordDevices.Clear();
                }

                if (SpeakerPlayoutDevices != null)
                {
                    SpeakerPlayoutDevices.Clear();
                }

                if (SpeakerRecordDevices != null)
                {
                    SpeakerRecordDevices.Clear();
                }

                if (OnRingPlayoutDevices != null)
                {
                    OnRingPlayoutDevices.Clear();
                }

                if (CameraDevices != null)
                {
                    CameraDevices.Clear();
                }

                // Reloads the preferences object that SavePreferences will later write into. The
                // ids compared below still come from the earlier reference.
                UserPreferences = _settingsService.UserPreferences.FirstOrDefault();

                // Headset and speaker lists are filled by the same playout and record getters, so
                // both can offer the same devices. The ring list also uses the playout getter, and
                // the camera list has its own getter.
                _settingsService.GetPlayoutDevices(HeadsetPlayoutDevices);
                _settingsService.GetRecordDevices(HeadsetRecordDevices);
                _settingsService.GetPlayoutDevices(SpeakerPlayoutDevices);
                _settingsService.GetRecordDevices(SpeakerRecordDevices);
                _settingsService.GetPlayoutDevices(OnRingPlayoutDevices);
                _settingsService.GetCameraDevices(CameraDevices);

                {
                    // Overwrites a text file under the user's application-data folder with the
                    // four headset and speaker list counts. If this write throws, the catch below
                    // skips every selection step.
                    var f = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorriNix", "device_debug.txt");
                    File.WriteAllText(f, $"HeadsetPlayout={HeadsetPlayoutDevices?.Count}\nHeadsetRecord={HeadsetRecordDevices?.Count}\nSpeakerPlayout={SpeakerPlayoutDevices?.Count}\nSpeakerRecord={SpeakerRecordDevices?.Count}\n");
                }

                // Picks the device whose UniqueId equals the stored one; an empty stored id, or
                // one no longer listed, falls back to the first entry. For example, stored id B
                // with listed ids A and B selects B, while stored id C selects A.
                if (HeadsetPlayoutSelectionMedia != "" && HeadsetPlayoutDevices.Any(i => i.UniqueId == HeadsetPlayoutSelectionMedia))
                {
                    HeadsetPlayoutSelectedItem = HeadsetPlayoutDevices.First(i => i.UniqueId == HeadsetPlayoutSelectionMedia);
                }
                else
                {
                    HeadsetPlayoutSelectedItem = HeadsetPlayoutDevices.First();
                }

                // The same matching rule applies to the headset record list, and an empty list
                // makes First throw into the catch.
                if (HeadsetRecordSelectionMedia != "" && HeadsetRecordDevices.Any(i => i.UniqueId == HeadsetRecordSelectionMedia))
                {
                    HeadsetRecordSelectedItem = HeadsetRecordDevices.First(i => i.UniqueId == HeadsetRecordSelectionMedia);
                }
                else
                {
                    HeadsetRecordSelectedItem = HeadsetRecordDevices.First();
                }

                // Same rule for speaker playout.
                if (SpeakerPlayoutSelectionMedia != "" && SpeakerPlayoutDevices.Any(i => i.UniqueId == SpeakerPlayoutSelectionMedia))
                {
                    SpeakerPlayoutSelectedItem = SpeakerPlayoutDevices.First(i => i.UniqueId == SpeakerPlayoutSelectionMedia);
                }
                else
                {
                    SpeakerPlayoutSelectedItem = SpeakerPlayoutDevices.First();
                }

                // Same rule for speaker record.
                if (SpeakerRecordSelectionMedia != "" && SpeakerRecordDevices.Any(i => i.UniqueId == SpeakerRecordSelectionMedia))
                {
                    SpeakerRecordSelectedItem = SpeakerRecordDevices.First(i => i.UniqueId == SpeakerRecordSelectionMedia);
                }
                else
                {
                    SpeakerRecordSelectedItem = SpeakerRecordDevices.First();
                }

                // Same rule for the ring playout list.
                if (OnRingSelectionMedia != "" && OnRingPlayoutDevices.Any(i => i.UniqueId == OnRingSelectionMedia))
                {
                    OnRingPlayoutSelectedItem = OnRingPlayoutDevices.First(i => i.UniqueId == OnRingSelectionMedia);
                }
                else
                {
                    OnRingPlayoutSelectedItem = OnRingPlayoutDevices.First();
                }

                // Camera uses FirstOrDefault, so an empty camera list leaves
                // CameraDeviceSelectedItem null instead of throwing.
                if (CameraPlayoutSelectionMedia != "" && CameraDevices.Any(i => i.UniqueId == CameraPlayoutSelectionMedia))
                {
                    CameraDeviceSelectedItem = CameraDevices.FirstOrDefault(i => i.UniqueId == CameraPlayoutSelectionMedia);
                }
                else
                {
                    CameraDeviceSelectedItem = CameraDevices.FirstOrDefault();
                }

            }
            catch (Exception e)
            {
                // Only the stack trace reaches the console; the exception message itself is not
                // printed.
                Console.WriteLine(e.StackTrace);
            }
        }
        /// <summary>
        /// Publishes SavePreferences and copies each selected device's index, id and name into the
        /// matching preference slot. It then passes UserPreferences to UpdatePreferences and
        /// publishes SaveSettingsEvent; an exception from any step ends the method silently.
        /// </summary>
        private void SavePreferences()
        {
            try
            {
                _ea.GetEvent<SavePreferences>().Publish();

                try
                {
                    // The Windows and macOS branches copy the same fields. On any other OS nothing
                    // is copied, yet the unchanged preferences are still saved below.
                    if (OperatingSystem.IsWindows())
                    {
                        // Copying stops at the first null selection or null preference slot. The
                        // inner catch then lets the save go ahead with only the fields copied
                        // before that point.
                        UserPreferences.HeadsetPlayoutSelection.MediaIndex = HeadsetPlayoutSelectedItem.MediaIndex;
                        UserPreferences.HeadsetPlayoutSelection.UniqueId = HeadsetPlayoutSelectedItem.UniqueId;
                        UserPreferences.HeadsetPlayoutSelection.DeviceName = HeadsetPlayoutSelectedItem.DeviceName;
                        UserPreferences.HeadsetRecordSelection.MediaIndex = HeadsetRecordSelectedItem.MediaIndex;
                        UserPreferences.HeadsetRecordSelection.UniqueId = HeadsetRecordSelectedItem.UniqueId;
                        UserPreferences.HeadsetRecordSelection.DeviceName = HeadsetRecordSelectedItem.DeviceName;
                        UserPreferences.SpeakerPlayoutSelection.MediaIndex = SpeakerPlayoutSelectedItem.MediaIndex;
                        UserPreferences.SpeakerPlayoutSelection.UniqueId = SpeakerPlayoutSelectedItem.UniqueId;
                        UserPreferences.SpeakerPlayoutSelection.DeviceName = SpeakerPlayoutSelectedItem.DeviceName;
                        UserPreferences.SpeakerRecordSelection.MediaIndex = SpeakerRecordSelectedItem.MediaIndex;
                        UserPreferences.SpeakerRecordSelection.UniqueId = SpeakerRecordSelectedItem.UniqueId;
                        UserPreferences.SpeakerRecordSelection.DeviceName = SpeakerRecordSelectedItem.DeviceName;
                        UserPreferences.OnRingPlayoutSelection.MediaIndex = OnRingPlayoutSelectedItem.MediaIndex;
                        UserPreferences.OnRingPlayoutSelection.UniqueId = OnRingPlayoutSelectedItem.UniqueId;
                        UserPreferences.OnRingPlayoutSelection.DeviceName = OnRingPlayoutSelectedItem.DeviceName;
                        // The camera index is read before the count check, so a null camera
                        // selection throws here, and its id and name are not copied.
                        UserPreferences.CameraDeviceSelection.MediaIndex = CameraDeviceSelectedItem.MediaIndex;

                        // With no cameras listed, the stored camera id and name are left as they
                        // were.
                        if (CameraDevices.Count != 0)
                        {
                            UserPreferences.CameraDeviceSelection.UniqueId = CameraDeviceSelectedItem.UniqueId;
                            UserPreferences.CameraDeviceSelection.DeviceName = CameraDeviceSelectedItem.DeviceName;
                        }


                    }
                    else if (OperatingSystem.IsMacOS())
                    {
                        UserPreferences.HeadsetPlayoutSelection.MediaIndex = HeadsetPlayoutSelectedItem.MediaIndex;
                        UserPreferences.HeadsetPlayoutSelection.UniqueId = HeadsetPlayoutSelectedItem.UniqueId;
                        UserPreferences.HeadsetPlayoutSelection.DeviceName = HeadsetPlayoutSelectedItem.DeviceName;
                        UserPreferences.HeadsetRecordSelection.MediaIndex = HeadsetRecordSelectedItem.MediaIndex;
                        UserPreferences.HeadsetRecordSelection.UniqueId = HeadsetRecordSelectedItem.UniqueId;
                        UserPreferences.HeadsetRecordSelection.DeviceName = HeadsetRecordSelectedItem.DeviceName;
                        UserPreferences.SpeakerPlayoutSelection.MediaIndex = SpeakerPlayoutSelectedItem.MediaIndex;
                        UserPreferences.SpeakerPlayoutSelection.UniqueId = SpeakerPlayoutSelectedItem.UniqueId;
                        UserPreferences.SpeakerPlayoutSelection.DeviceName = SpeakerPlayoutSelectedItem.DeviceName;
                        UserPreferences.SpeakerRecordSelection.MediaIndex = SpeakerRecordSelectedItem.MediaIndex;
                        UserPreferences.SpeakerRecordSelection.UniqueId = SpeakerRecordSelectedItem.UniqueId;
                        UserPreferences.SpeakerRecordSelection.DeviceName = SpeakerRecordSelectedItem.DeviceName;
                        UserPreferences.OnRingPlayoutSelection.MediaIndex = OnRingPlayoutSelectedItem.MediaIndex;
                        UserPreferences.OnRingPlayoutSelection.UniqueId = OnRingPlayoutSelectedItem.UniqueId;
                        UserPreferences.OnRingPlayoutSelection.DeviceName = OnRingPlayoutSelectedItem.DeviceName;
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

                // Reached even after the inner catch, so a partly copied set of selections is
                // still stored.
                _settingsService.UpdatePreferences(UserPreferences);
                _ea.GetEvent<SaveSettingsEvent>().Publish();

            }
            catch (Exception)
            {
                
            }
        }

        private void CancelDialog()
        {
            // CloseDialog maps "false" to ButtonResult.Cancel.
            CloseDialog("false");
        }

        /// <summary>
        /// Compares case-insensitively: "True" gives OK, "FALSE" gives Cancel, and null or any
        /// other text gives None. Whatever the result, it is delivered through RequestClose.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            var result = ButtonResult.None;

            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            // Invoking the listener is what tells the dialog service to close with this result.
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
        /// Re-enumerates the devices each time the dialog opens, so devices added after
        /// construction appear and the selections are matched again to the saved ids.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            InitialiseMediaDevices();
        }

        private void SetDevices()
        {

        }

        private void VolumeChanged()
        {
            // Volume is forwarded only while the detector reports true. Otherwise the new value
            // stays only in this view model.
            if(_audioDetector.GetStatus())
            {
                _audioDetector.SetVolume(Volume);
            }
        }
    }
}
