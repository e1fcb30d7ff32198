/*
 * Implements the Windows audio service. Ringtones and tones play through System.Media.SoundPlayer,
 * microphone and playback tests run through NAudio WASAPI, and device choices are pushed to the
 * SIP layer. The constructor pulls its collaborators from the Prism container, subscribes to
 * AudioDeviceChanged, and registers with registration control and with the background service for
 * Control messages. It then creates the media device module and applies the camera setting. Audio
 * devices are resolved from the first user preferences entry, by unique ID, into media indices;
 * this happens both on device-change events and on Control messages. The ringing sound, the
 * ringtone and their stop methods all share the _sp player.
 */
using System.IO;
using System.Reflection;
using Microsoft.Extensions.Logging;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Prism.Ioc;
using welvorix.business;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System.Collections.ObjectModel;
using Identifiers = welvorix.core.ConcurrentMessage.MessageId;
using DTMFDigit = welvorix.core.DTMFDigit;
namespace welvorix.services.windows
{
    using Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Service to play audio and record audio
    /// </summary>
    public class WindowsMediaService : IAudioService, IConcurrentMessageHandler
    {

        /// <summary>
        /// Looping player shared by the local ringing sound and the ringtone. While it is non-null,
        /// PlayRingtone starts nothing new.
        /// </summary>
        private System.Media.SoundPlayer _sp;
        /// <summary>
        /// PlayDTMFTone plays a tone only while this field is null.
        /// </summary>
        private System.Media.SoundPlayer _dtmfsp;
        private ISettingsService _settings;
        private IEventAggregator _ea;
        private ISipControl _sipControl;
        private IBackgroundService _backgroundService;

        /// <summary>
        /// Backing field for SelectedCaptureDevice. Setting it through the property also reads the
        /// device's default recording format.
        /// </summary>
        private MMDevice selectedCaptureDevice;
        private int sampleRate;
        private int bitDepth;
        private int channelCount;
        private int sampleTypeIndex;
        private WasapiCapture _capture;
        private WasapiOut _playback;
        private AudioFileReader _audioFile;
        private SynchronizationContext synchronizationContext;

        private MMDevice _defaultCaptureDevice;
        private MMDevice _defaultOutputDevice;
        private int selectedSpeaker;
        private int selectedMicrophone;
        private IAudioDetector _audioDetector;
        private IRegistrationControl _regcontrol;
        /// <summary>
        /// When TestMicrophone opens a capture, 0 selects WASAPI shared mode and any other value
        /// selects exclusive mode.
        /// </summary>
        private int shareModeIndex;
        private ILogger<WindowsMediaService> _log;
        private IAppConfiguration _appConfig;

        /// <summary>
        /// Output device for the playback test. SetTestingPlayoutDevice chooses it, and the
        /// playback thread reads it for meter values.
        /// </summary>
        public MMDevice SelectedOutputDevice;
        public float RecordLevel;
        public float OutputLevel;
        public float Peak = 0f;

        public ISettingsService Settings { get {  return _settings; } }

        public IEnumerable<MMDevice> CaptureDevices
        {
            get;
        }
        public IEnumerable<MMDevice> OutputDevices
        {
            get;
        }
        private string message = string.Empty;
        private string selectedFile = string.Empty;

        public WindowsMediaService()
        {
            // All setup sits in one try block. A failure at any step skips every step after it,
            // yet the object is still constructed.
            try
            {

                var container = ContainerLocator.Container;
                _appConfig = container.Resolve<IAppConfiguration>();
                _ea = container.Resolve<IEventAggregator>();
                _regcontrol = container.Resolve<IRegistrationControl>();
                _sipControl = container.Resolve<ISipControl>();
                _backgroundService = container.Resolve<IBackgroundService>();
                _settings = container.Resolve<ISettingsService>();
                _log = container.Resolve<ILogger<WindowsMediaService>>();

                // ReInitMedia runs on the UI thread each time the audio devices change.
                _ea.GetEvent<AudioDeviceChanged>().Subscribe(ReInitMedia, ThreadOption.UIThread);

                _regcontrol.SetAudioService(this);
                InitAudioDevices();
                SetVideoDevice();

                // Routes Control messages from the background service to ProcessEventHandler.
                _backgroundService.RegisterMessageHandler( [ Identifiers.Control], this); 
            }
            catch (Exception ex)
            {
            }
        }

        public void SetAudioModeInCall(IncallMode mode)
        {
        }

        public void SetSpeaker(bool on)
        {
        }

        public void SelectMediaFile(PersonModel contact)
        {

        }

        /// <summary>
        /// Re-applies the preferred audio devices; the AudioDeviceChanged subscription calls this
        /// method.
        /// </summary>
        public void ReInitMedia()
        {
            SetAudioDeviceInternal();
        }


        /// <summary>
        /// Only Control messages are acted on; all other identifiers are ignored.
        /// </summary>
        public void ProcessEventHandler(ConcurrentMessage msg)
        {
            if (msg.MessageIdentifier == Identifiers.Control)
            {
                ProcessControl();
            }
        }

        public void ProcessControl()
        {
            SetAudioDeviceInternal();
        }

        public void SetTestingPlayoutDevice(string deviceId)
        {
            try
            {
                // FirstOrDefault gives null for an unknown ID. If the lookup throws, the catch
                // tries the default output device's ID instead.
                SelectedOutputDevice = OutputDevices.FirstOrDefault(c => c.ID == deviceId);
            }
            catch (Exception ex)
            {
                SelectedOutputDevice = OutputDevices.FirstOrDefault(c => c.ID == _defaultOutputDevice?.ID);
            }
        }

        public void SetTestingRecordDevice(string deviceId)
        {
            try
            {
                // Assigning through SelectedCaptureDevice also opens the device to read its
                // format. If anything here throws, the catch selects the default capture device
                // instead.
                SelectedCaptureDevice = CaptureDevices.FirstOrDefault(c => c.ID == deviceId);
            }
            catch (Exception ex)
            {
                SelectedCaptureDevice = CaptureDevices.FirstOrDefault(c => c.ID == _defaultCaptureDevice?.ID);
            }
        }

        public int SampleRate
        {
            get { return sampleRate; }
            set
            {
                if (sampleRate != value)
                {
                    sampleRate = value;
                }
            }
        }

        public int BitDepth
        {
            get { return bitDepth; }
            set
            {
                if (bitDepth != value)
                {
                    bitDepth = value;
                }
            }
        }

        public int ChannelCount
        {
            get { return channelCount; }
            set
            {
                if (channelCount != value)
                {
                    channelCount = value;
                }
            }
        }

        /// <summary>
        /// Bit depth can be configured only for PCM, because choosing float in SampleTypeIndex
        /// fixes the depth at 32.
        /// </summary>
        public bool IsBitDepthConfigurable
        {
            // 0 = IeeeFloat, 1 = PCM
            get { return SampleTypeIndex == 1; }
        }

        public int SampleTypeIndex
        {
            get { return sampleTypeIndex; }
            set
            {
                if (sampleTypeIndex != value)
                {
                    sampleTypeIndex = value;
                    // Changing the sample type resets the depth: PCM gets 16 and float gets 32.
                    // For example, going from 0 to 1 sets BitDepth to 16. Setting the same index
                    // again leaves BitDepth alone.
                    BitDepth = sampleTypeIndex == 1 ? 16 : 32;
                }
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                }
            }
        }

        public int ShareModeIndex
        {
            get { return shareModeIndex; }
            set
            {
                if (shareModeIndex != value)
                {
                    shareModeIndex = value;
                }
            }
        }

        private void SetSpeaker(int selectedPreferencesSpeaker)
        {
            selectedSpeaker = selectedPreferencesSpeaker;
        }

        private void SetMicrophone(int selectedPreferencesMic)
        {
            selectedMicrophone = selectedPreferencesMic;
        }

        /// <summary>
        /// Any sound already in _sp, including a ringtone, is stopped and replaced, so the ringing
        /// asset loops on its own.
        /// </summary>
        public void PlayLocalRingingSound()
        {
            try
            {
                if (_sp != null)
                {
                    _sp.Stop();
                    _sp.Dispose();
                    _sp = null;
                }

                // Loads the ringing sound from the Avalonia application assets, and SoundPlayer
                // reads from that stream.
                var stream = Avalonia.Platform.AssetLoader.Open(new Uri("avares://welvorix.avalonia/Assets/ringing.wav"));
                _sp = new System.Media.SoundPlayer(stream);
                _sp.PlayLooping();
                Console.WriteLine("PlayLocalRingingSound: started");
            }
            catch (Exception ex)
            {
                Console.WriteLine("PlayLocalRingingSound error: " + ex.Message);
            }

        }

        public void StopLocalRingingSound()
        {
            if (_sp != null)
            {
                _sp.Stop();
                _sp.Dispose();
                _sp = null;
                Console.WriteLine("StopLocalRingingSound: stopped");
            }
        }

        /// <summary>
        /// Maps the character to a DTMFDigit and loads the asset file named after that enum value,
        /// with .wav appended.
        /// </summary>
        public void PlayDTMFTone(char digitstr)
        {
            DTMFDigit digit = DTMFUtils.ConvertDTMFEnum(digitstr);

            using (var sr = new StreamReader(Avalonia.Platform.AssetLoader.Open(new Uri("avares://welvorix.avalonia/Assets/" + digit + ".wav"))) )
            {
                if (_dtmfsp == null && sr != null)
                {
                    using (var sp = new System.Media.SoundPlayer(sr.BaseStream))
                    {
                        sp.Play();
                        sp.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the account's custom ringtone file when the first preferences entry enables it. If
        /// that attempt throws, it falls back to the built-in incoming asset. Nothing new starts
        /// while _sp already holds a player.
        /// </summary>
        public void PlayRingtone()
        {
            var mylog = _log;

            mylog.LogInformation($"PlayRingtone");

            var pref = _settings.UserPreferences?.FirstOrDefault();

            if (pref != null && pref.usecustomringtone )
            {
                mylog.LogInformation($"using custom ringtone");
                try
                {
                    // get the user's name
                    string account = _appConfig.AccountName();
                    // For example, account name main gives <folder>\mainCustomRingtone.wav.
                    string fname = EnvironmentUtils.GetFolderPath(false) + "\\" + account + "CustomRingtone.wav";

                    if (_sp == null)
                    {
                        var sp = new System.Media.SoundPlayer(fname);
                        // PlayLooping loads the file before it plays. A missing or unreadable file
                        // therefore throws here, before _sp is assigned, and the built-in sound
                        // below is used.
                        sp.PlayLooping();
                        _sp = sp;
                    }
                    // Returns both after a successful start and when _sp already held a player.
                    return;
                }
                catch (Exception ex)
                {
                    mylog.LogError(ex, "custom ringtone could not be played, using built-in sound");
                }
                // If the custom file fails to load, the built-in sound is used instead.
            }
            // Reached when custom ringtones are off, when there are no preferences, or when the
            // custom file failed to play.
            if (_sp == null)
                try
            {
                var sr = new StreamReader(Avalonia.Platform.AssetLoader.Open(new Uri("avares://welvorix.avalonia/Assets/incoming.wav")));
                if (sr != null)
                {
                    _sp = new System.Media.SoundPlayer(sr.BaseStream);
                    _sp.PlayLooping();
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void PlayCallWaitingSound()
        {
        }

        public void PlayMessageSendTone()
        {
            System.Media.SystemSounds.Asterisk.Play();
        }

        public void PlayMessageReceiveTone()
        {
            System.Media.SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Stops whatever _sp holds, including the local ringing sound, and clears it so a later
        /// PlayRingtone can start again.
        /// </summary>
        public void StopRingtone()
        {
            try
            {
                if (_sp != null)
                {
                    _sp.Stop();
                    _sp = null;
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void SetRingtoneDevice()
        {
        }

        /// <summary>
        /// This setter and the ones below need _sipControl to be a WindowsSipControl; otherwise the
        /// cast throws InvalidCastException.
        /// </summary>
        public void SetPlayoutDevice(int index)
        {
            ((WindowsSipControl)_sipControl).SetPlayoutDevice(index);
        }

        public void SetCameraDevice(int quality, int index)
        {
            ((WindowsSipControl)_sipControl).SetCameraDevice(quality, index);
        }

        public void SetRecordingDevice(int index)
        {
            ((WindowsSipControl)_sipControl).SetRecordingDevice(index);
        }

        /// <summary>
        /// Devices are not chosen here. Instead, an AudioDetectControlEvent with an empty
        /// MediaDeviceInfo is queued on the background service.
        /// </summary>
        public void SetAudioDevice()
        {
            // this gets called by aggregator event
            _backgroundService.SendControlEvent(new AudioDetectControlEvent(new MediaDeviceInfo() ));
        }

        internal void SetAudioDeviceInternal()
        {
            // this gets called from controlevent
            Preferences? prefs = Settings.UserPreferences?.FirstOrDefault();

            // Returns early, leaving the devices unchanged, when there are no preferences, no
            // record devices or no playout devices.
            if (prefs == null) return;

            ObservableCollection<MediaDeviceInfo> recdevs = new ObservableCollection<MediaDeviceInfo>();
            Settings.GetRecordDevices(recdevs);

            if (recdevs.Count == 0)
                return;

            ObservableCollection<MediaDeviceInfo> plays = new ObservableCollection<MediaDeviceInfo>();
            Settings.GetPlayoutDevices(plays);

            if (plays.Count == 0)
                return;

            int plidx;
            int recidx;

            // Speaker mode and headset mode each keep their own playout and record selections. The
            // active pair is matched by UniqueId against the current device lists, and a device
            // that is no longer present falls back to media index 0. For example, a headset
            // playout ID matching the device with MediaIndex 2 gives plidx 2, while an unplugged
            // headset gives 0.
            if ( prefs.SpeakerMode)
            {
                var play = plays.FirstOrDefault(d => d.UniqueId == prefs.SpeakerPlayoutSelection.UniqueId);

                plidx = play?.MediaIndex ?? 0;
                var rec = recdevs.FirstOrDefault(d => d.UniqueId == prefs.SpeakerRecordSelection.UniqueId);
                recidx = rec?.MediaIndex ?? 0;

            }
            else
            {
                var play = plays.FirstOrDefault(d => d.UniqueId == prefs.HeadsetPlayoutSelection.UniqueId);
                plidx = play?.MediaIndex ?? 0;

                var rec = recdevs.FirstOrDefault(d => d.UniqueId == prefs.HeadsetRecordSelection.UniqueId);
                recidx = rec?.MediaIndex ?? 0;

            }

            ((WindowsSipControl)_sipControl).SetAudioDevices(recidx, plidx);
        }


        /// <summary>
        /// Parses WIDTHxHEIGHT with a lowercase x, and both parts must be positive integers. For
        /// example, 1280x720 gives 1280 and 720 and returns true. HD720 and 1280X720 contain no
        /// lowercase x, so they return false with both outputs at 0.
        /// </summary>
        private bool TryParseResolution(string tag, out int w, out int h)
        {
            w = h = 0;
            if (string.IsNullOrEmpty(tag)) return false;
            int x = tag.IndexOf('x');
            if (x <= 0 || x >= tag.Length - 1) return false;
            return int.TryParse(tag.Substring(0, x), out w) &&
                   int.TryParse(tag.Substring(x + 1), out h) &&
                   w > 0 && h > 0;
        }

        /// <summary>
        /// Maps the legacy tags to quality buckets; any other string, null included, gives 1.
        /// </summary>
        private int LegacyQualityIndex(string q)
        {
            switch (q)
            {
                case "VGA": return 0;
                case "480P": return 1;
                case "HD720": return 2;
                case "HD1080": return 3;
                default: return 1;
            }
        }

        /// <summary>
        /// Only buckets 0, 2 and 3 have sizes of their own. Bucket 1 and any other value use 640 by
        /// 480, so the 480P tag also requests 640 by 480.
        /// </summary>
        private (int w, int h) LegacyQualitySize(int vq)
        {
            switch (vq)
            {
                case 0: return (640, 480);
                case 2: return (1280, 720);
                case 3: return (1920, 1080);
                default: return (640, 480);
            }
        }

        /// <summary>
        /// Buckets by total pixel count, not by exact size. For example, 1280x720 is 921,600
        /// pixels, which meets the 720 threshold and gives 2. 800x600 is 480,000 pixels and gives
        /// 0. 320x240 is 76,800 pixels and gives 1.
        /// </summary>
        private int ClassifyQuality(int w, int h)
        {
            int pixels = w * h;
            if (pixels >= 1920 * 1080) return 3;
            if (pixels >= 1280 * 720) return 2;
            if (pixels >= 640 * 480) return 0;
            return 1;            // below VGA → “480P”     
        }

        /// <summary>
        /// Sends nothing unless preferences exist and at least one camera is listed.
        /// </summary>
        public void SetVideoDevice()
        {
            // First check to see if we have any devices.
            var pref = Settings.UserPreferences?.FirstOrDefault();
            if (pref == null) return;
            // Load available devices

            bool deviceAvailable = false;
            var plays = new ObservableCollection<MediaDeviceInfo>();

            Settings.GetCameraDevices(plays);

            if (plays.Count != 0)
                deviceAvailable = true;

            if (deviceAvailable)
            {
                int seldeviceidx = pref.CameraDeviceSelection.MediaIndex;
                string seluniqueId = pref.CameraDeviceSelection.UniqueId;

                int vw, vh;
                int vq = -1;

                if (TryParseResolution(pref.videoQuality, out vw, out vh))
                {
                    // New-style requested resolution: map to quality bucket.
                    vq = ClassifyQuality(vw, vh);
                }
                else
                {
                    // Legacy "VGA" / "480P" / "HD720" / "HD1080" tag.
                    vq = LegacyQualityIndex(pref.videoQuality);
                    var sz = LegacyQualitySize(vq);
                    vw = sz.w; vh = sz.h;
                }

                // The saved camera index is kept only if some current camera has that MediaIndex;
                // otherwise 0 is used. The quality bucket goes to the camera setter, while the
                // exact width and height go to the SIP layer.
                int seldevice = plays.Any(i => i.MediaIndex == seldeviceidx) ? seldeviceidx : 0;
                SetCameraDevice(vq, seldevice);

                // Push the requested resolution to the SIP stack.
                _sipControl.SetVideoResolution(vw, vh);
            }
        }

        /// <summary>
        /// Failures are written to the console and swallowed, so the constructor still goes on to
        /// SetVideoDevice.
        /// </summary>
        public void InitAudioDevices()
        {
            try
            {
                CreateMediaDeviceModule(_regcontrol.GetDeviceChangedDelegate());
            }
            catch (Exception ex)
            {
                Console.WriteLine("InitAudioDevices EXCEPTION: " + ex.GetType().Name + ": " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        public bool CreateMediaDeviceModule(DeviceChangedDelegate deviceChangedfunc)
        {
            return ((WindowsSipControl)_sipControl).CreateMediaDeviceModule(deviceChangedfunc);
        }

        /// <summary>
        /// SelectedCaptureDevice must be set first. The share mode comes from ShareModeIndex and
        /// the sample type from the device's native format. Rate, depth and channel count come from
        /// the values read when the device was selected. RecordLevel takes the endpoint's master
        /// volume as a scalar from 0 to 1.
        /// </summary>
        public void TestMicrophone()
        {
            synchronizationContext = SynchronizationContext.Current;
            
            // setup capture
            _capture = new WasapiCapture(SelectedCaptureDevice);
            _capture.ShareMode = ShareModeIndex == 0 ? AudioClientShareMode.Shared : AudioClientShareMode.Exclusive;
            // Re-reads the sample type, which also resets BitDepth when the type differs from the
            // stored one.
            SampleTypeIndex = _capture.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat ? 0 : 1;
            _capture.WaveFormat = SampleTypeIndex == 0
                ? WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channelCount)
                : new WaveFormat(sampleRate, bitDepth, channelCount);

            RecordLevel = SelectedCaptureDevice.AudioEndpointVolume.MasterVolumeLevelScalar;
            _capture.StartRecording();
            _capture.RecordingStopped += OnRecordingStopped;
            _capture.DataAvailable += CaptureOnDataAvailable;
            
        }

        /// <summary>
        /// Message reports either a normal stop or the error. The capture is then disposed and
        /// cleared, so TestMicrophone can create a new one.
        /// </summary>
        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
            if (e.Exception == null)
            {
                Message = "Recording Stopped";
            }
            else
            {
                Message = "Recording Error: " + e.Exception.Message;
            }

            _capture?.Dispose();
            _capture = null;
        }

        /// <summary>
        /// The buffer contents are not used; each buffer only triggers a meter update.
        /// </summary>
        private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
        {
            UpdatePeakMeter();
        }

        /// <summary>
        /// The device's master peak, from 0 to 1, is read on the UI thread and published as
        /// GetPeakValue.
        /// </summary>
        private void UpdatePeakMeter()
        {
            try
            {
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    Peak = SelectedCaptureDevice.AudioMeterInformation.MasterPeakValue;

                    _ea.GetEvent<GetPeakValue>().Publish(Peak);
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Stopping raises RecordingStopped, and that handler disposes the capture.
        /// </summary>
        public void StopMicrophoneTest()
        {
            _capture?.StopRecording();
        }

        public void StopPlayingSound()
        {
            try
            {
                if (_playback != null)
                {
                    _playback.Stop();
                    _playback.Dispose();
                    _playback = null;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Setting a different device opens it briefly to read its default format; setting the same
        /// device again does nothing.
        /// </summary>
        public MMDevice SelectedCaptureDevice
        {
            get { return selectedCaptureDevice; }
            set
            {
                if (selectedCaptureDevice != value)
                {
                    selectedCaptureDevice = value;
                    GetDefaultRecordingFormat(value);
                }
            }
        }

        /// <summary>
        /// The order matters. SampleTypeIndex is set first because changing it overwrites BitDepth
        /// with 16 or 32, and the device's actual bits per sample then replace that value. Message
        /// is cleared for the new device.
        /// </summary>
        private void GetDefaultRecordingFormat(MMDevice value)
        {
            using (var c = new WasapiCapture(value))
            {
                SampleTypeIndex = c.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat ? 0 : 1;
                SampleRate = c.WaveFormat.SampleRate;
                BitDepth = c.WaveFormat.BitsPerSample;
                ChannelCount = c.WaveFormat.Channels;
                Message = "";
            }
        }

        /// <summary>
        /// Because this is async void, callers do not wait for it, and exceptions are swallowed
        /// here. A reader already in _audioFile is reused instead of opening the file. After the
        /// playback loop ends on a pool thread, the reader is disposed and cleared.
        /// </summary>
        private async void PlaySound(string file)
        {
            try
            {
                if (_audioFile == null)
                {
                    _audioFile = new AudioFileReader(file);
                }
                
                // Opens the selected output device in shared mode with event-driven sync and 10 ms
                // latency.
                _playback = new WasapiOut(SelectedOutputDevice, AudioClientShareMode.Shared, true, 10);
                _playback.Init(_audioFile);
                await Task.Run(() => PlayWsapi());

                _audioFile?.Dispose();
                _audioFile = null;
            }
            catch (Exception ex)
            {
            }
        }
        
         
        /// <summary>
        /// Polls every 100 ms until playback stops. Each time, it posts the output device's peak to
        /// the UI thread, where it is published as GetSoundOutputValue.
        /// </summary>
        private void PlayWsapi()
        {
            try
            {
                _playback.Play();

                while (_playback.PlaybackState == PlaybackState.Playing)
                {
                    Thread.Sleep(100);

                    Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                    {
                        OutputLevel = SelectedOutputDevice.AudioMeterInformation.MasterPeakValue;
                        _ea.GetEvent<GetSoundOutputValue>().Publish(OutputLevel);
                    });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// selectedFile becomes the custom ringtone path only when that preference is on; otherwise
        /// the earlier value of selectedFile is played.
        /// </summary>
        public void OpenFile()
        {
            try
            {
                var pref = _settings.UserPreferences?.FirstOrDefault();

                string account = _appConfig.AccountName();
                // The same file as PlayRingtone's: "<folder>\acctCustomRingtone.wav".
                string fname = EnvironmentUtils.GetFolderPath(false) + "\\" + account + "CustomRingtone.wav";

                if (fname != null && pref != null && pref.usecustomringtone )
                {
                    selectedFile = fname;
                }

                if (selectedFile != null)
                {
                    PlaySound(selectedFile);
                }
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Copies an embedded manifest resource to a file one byte at a time; FileMode.Create
        /// creates the file or overwrites an existing one.
        /// </summary>
        private static void ExtractEmbeddedResource(string resourceLocation, string filepath)
        {
            using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceLocation))
            using (var file = new FileStream(Path.Combine(filepath), FileMode.Create))
            {
                for (int i = 0; i < resource.Length; i++)
                {
                    file.WriteByte((byte)resource.ReadByte());
                }

                file.Close();
            }
        }
    }
}
