/*
 * Plays the app's ring, call-waiting, message and DTMF tones, runs microphone and speaker tests,
 * and applies stored device choices through the settings service. Ring-type tones share one
 * SoundPlayer in _sp, so only one loops at a time, and a new one starts only after StopRingtone
 * clears it. Device choice follows two paths. SetAudioDevice and SetVideoDevice hand preference
 * indices to ISettingsService, and SetAudioDevice runs again on each AudioConfigChange message
 * through ProcessEventHandler. The test methods use NAudio MMDevice endpoints from the WASAPI
 * enumerator instead. Test meter levels reach the UI thread through the dispatcher and are
 * published as Prism events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Media;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using WelvoRix.Core;
using WelvoRix.Windows.Properties;
using WelvoRix.Services.Interfaces;
using Prism.Events;
using System.CodeDom;

namespace WelvoRix.Windows
    {
    class AudioService : IAudioService, IConcurrentMessageHandler
        {
        /// <summary>
        /// Shared player for every looping tone. While it is non-null, the Play* methods do not
        /// start another tone, and only StopRingtone sets it back to null.
        /// </summary>
        SoundPlayer _sp = null;

        private ISettingsService _settings;
        public ISettingsService Settings
            {
            get { return _settings; }
            }

        private IEventAggregator _ea;


        private MMDevice selectedCaptureDevice;
        private int sampleRate;
        private int bitDepth;
        private int channelCount;
        /// <summary>
        /// 0 means IEEE float capture and 1 means PCM; see SampleTypeIndex.
        /// </summary>
        private int sampleTypeIndex;
        /// <summary>
        /// NAudio objects for the microphone test, the speaker test and the file the speaker test
        /// plays. Each one is disposed and set to null when its test ends.
        /// </summary>
        WasapiCapture _capture;
        WasapiOut _playback;
        AudioFileReader _audioFile;
        private string currentFileName;
        private string message;
        private float peak;
        private float recordLevel;
        private SynchronizationContext synchronizationContext;
        private MMDevice selectedOutputDevice;
        /// <summary>
        /// Endpoints that were the system default console devices when the service was built; the
        /// testing setters fall back to them.
        /// </summary>
        private MMDevice _defaultCaptureDevice;
        private MMDevice _defaultOutputDevice;


        private int selectedSpeaker;
        private int selectedMicrophone;
        private readonly AudioPlayback audioPlayback;
        private string selectedFile;
        private IAudioDetector _audioDetector;
        private IRegistrationControl _regcontrol;

        /// <summary>
        /// Snapshots of active endpoints, taken once in the constructor. Either one stays null if
        /// its enumeration threw, and devices plugged in later do not appear.
        /// </summary>
        public IEnumerable<MMDevice> CaptureDevices { get; }
        public IEnumerable<MMDevice> OutputDevices { get; }
        /// <summary>
        /// Endpoint used by the speaker test and its output level meter.
        /// </summary>
        public MMDevice SelectedOutputDevice;

        /// <summary>
        /// Order matters here: the device module and stored audio and video choices are applied
        /// first, then the endpoints are listed, and the message handler is registered last. An
        /// exception anywhere in the outer try skips the later steps, so the service can exist
        /// without being registered for AudioConfigChange.
        /// </summary>
        public AudioService(ISettingsService settings, IBackgroundService backgroundService, IRegistrationControl regcontrol, IEventAggregator ea, IAudioDetector audioDetector)
            {

            try
                {

                _audioDetector = audioDetector;
                _settings = settings;
                _regcontrol = regcontrol;
                _ea = ea;
                // Swallows its own errors, so missing audio devices do not stop construction.
                InitAudioDevices();
                // Also publishes RestartVideoNotification during construction.
                SetVideoDevice();

                var enumerator = new MMDeviceEnumerator();

                try
                    {
                    OutputDevices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).ToArray();
                    var _selecteddevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
                    _defaultOutputDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
                    // Matched by ID against the enumerated array, so the selection is an element
                    // of OutputDevices rather than the separate default-endpoint object.
                    SelectedOutputDevice = OutputDevices.FirstOrDefault(c => c.ID == _defaultOutputDevice.ID);

                    var enumerator1 = new MMDeviceEnumerator();
                    CaptureDevices = enumerator1.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();
                    _defaultCaptureDevice = enumerator1.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
                    // This assigns the property, not the field. The setter opens a WasapiCapture
                    // once to load SampleRate, BitDepth, ChannelCount and SampleTypeIndex from the
                    // device's default format.
                    SelectedCaptureDevice = CaptureDevices.FirstOrDefault(c => c.ID == _defaultCaptureDevice.ID);
                    }
                catch (Exception ex)
                    {
                    }

                // Built even when enumeration failed, because that inner catch is empty.
                audioPlayback = new AudioPlayback(_audioDetector, _ea);

                // Only AudioConfigChange is subscribed, so this registration delivers no other ids
                // to ProcessEventHandler.
                backgroundService.RegisterMessageHandler(new[] { ConcurrentMessage.MessageId.AudioConfigChange }, this);
                }
            catch(Exception ex)
                {
                }
            }

        /// <summary>
        /// SetAudioDevice throws when a device list is empty, and that exception is not caught
        /// here.
        /// </summary>
        public void ProcessEventHandler(ConcurrentMessage msg)
            {
            if(msg.MessageIdentifier == ConcurrentMessage.MessageId.AudioConfigChange)
                {
                ProcessControl();
                }
            }

        public void ProcessControl()
            {
            SetAudioDevice();
            }

        /// <summary>
        /// An unknown id sets SelectedOutputDevice to null, because FirstOrDefault returns null
        /// instead of throwing. The default-device fallback runs only when the lookup itself
        /// throws.
        /// </summary>
        public void SetTestingPlayoutDevice(string deviceId)
            {
            try
                {
                SelectedOutputDevice = OutputDevices.FirstOrDefault(c => c.ID == deviceId);
                }
            catch(Exception e)
                {
                SelectedOutputDevice = OutputDevices.FirstOrDefault(c => c.ID == _defaultOutputDevice.ID);
                }
            }


        /// <summary>
        /// Same lookup as SetTestingPlayoutDevice, except that assigning SelectedCaptureDevice also
        /// reloads the recording format from the new device.
        /// </summary>
        public void SetTestingRecordDevice(string deviceId)
            {
            try
                {
                SelectedCaptureDevice = CaptureDevices.FirstOrDefault(c => c.ID == deviceId);
                }
            catch (Exception e)
                {
                SelectedCaptureDevice = CaptureDevices.FirstOrDefault(c => c.ID == _defaultCaptureDevice.ID);
                }
            }



        /// <summary>
        /// Format values are filled from the selected capture device and read by TestMicrophone to
        /// build the capture WaveFormat. The setters only store changed values and raise no
        /// notification.
        /// </summary>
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
        /// True only for PCM capture; float capture is fixed at 32 bits.
        /// </summary>
        public bool IsBitDepthConfigurable => SampleTypeIndex == 1;

        public int SampleTypeIndex
            {
            get { return sampleTypeIndex; }
            set
                {
                if (sampleTypeIndex != value)
                    {
                    sampleTypeIndex = value;
                    // Keeps BitDepth tied to the sample type: index 1 (PCM) gives 16 bits and any
                    // other index gives 32. GetDefaultRecordingFormat then overwrites it with the
                    // device's real bits per sample.
                    BitDepth = sampleTypeIndex == 1 ? 16 : 32;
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

        /// <summary>
        /// Starts the looping ringback tone only when no tone is held in _sp.
        /// </summary>
        public void PlayLocalRingingSound()
            {
            if (_sp == null)
                {
                _sp = new SoundPlayer(Resources.ringing);
                _sp.PlayLooping();
                }
            }

        /// <summary>
        /// Stops playback but leaves _sp set, so later Play* calls do nothing until StopRingtone
        /// clears it.
        /// </summary>
        public void StopLocalRingingSound()
            {
            if (_sp != null)
                {
                _sp.Stop();
                }
            }

        /// <summary>
        /// Reads the first preferences record. With usecustomringtone set, it loops
        /// CustomRingtone.wav from the roaming AppData folder; otherwise it loops the embedded
        /// incoming sound.
        /// </summary>
        public void PlayRingtone()
            {
            if (_settings.UserPreferences.FirstOrDefault().usecustomringtone)
                {
                var soundFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\CustomRingtone.wav";
                if (_sp == null)
                    {
                    _sp = new SoundPlayer(soundFile);
                    _sp.PlayLooping();
                    }
                }
            else
                {
                // play the standard ringtone

                if (_sp == null)
                    {
                    _sp = new SoundPlayer(Resources.incoming);
                    _sp.PlayLooping();
                    }
                }
            }

        /// <summary>
        /// Shares _sp with the ring tones, so the call does nothing while another tone is held.
        /// </summary>
        public void PlayCallWaitingSound()
            {
            if (_sp == null)
                {
                _sp = new SoundPlayer(Resources.CallWaitingTone);
                _sp.PlayLooping();
                }
            }


        /// <summary>
        /// System sounds that do not touch _sp, so they can overlap a looping tone.
        /// </summary>
        public void PlayMessageSendTone()
            {
            SystemSounds.Asterisk.Play();
            }

        public void PlayMessageReceiveTone()
            {
            SystemSounds.Beep.Play();
            }

        /// <summary>
        /// The only method that resets _sp, which lets every Play* method start a tone again.
        /// </summary>
        public void StopRingtone()
            {
            if (_sp != null)
                {
                _sp.Stop();
                _sp = null;
                }
            }


        /// <summary>
        /// Throws when the settings service reports no playout devices.
        /// </summary>
        public void SetRingtoneDevice()
            {
            var pref = _settings.UserPreferences.FirstOrDefault();
            var pdevices = new ObservableCollection<MediaDeviceInfo>();
            Settings.GetPlayoutDevices(pdevices );
            if(pdevices.Count == 0)
                {
                throw new Exception("No Ringing playout device available");
                }
            var ringindex = pref.OnRingPlayoutSelection.MediaIndex;
            var device = pdevices.Any(i => i.MediaIndex == ringindex);
            }

        /// <summary>
        /// Both device lists must be non-empty or this throws before anything is set. A stored
        /// index missing from its list, or held there by a device with another UniqueId, falls back
        /// to device 0. For example, a saved headset playout index of 3 with only indices 0–2
        /// present selects 0.
        /// </summary>
        public void SetAudioDevice()
            {
            // The first preferences record supplies both the mode and the stored device indices.
            var pref = _settings.UserPreferences.FirstOrDefault();
            var devices = new ObservableCollection<MediaDeviceInfo>();
            Settings.GetRecordDevices(devices);
            if(devices.Count == 0)
                {
                throw new Exception("No Recording device available");
                }


            var rdevices = new ObservableCollection<MediaDeviceInfo>();
            Settings.GetPlayoutDevices(rdevices);
            if (rdevices.Count == 0)
                {
                throw new Exception("No Ringing playout device available");
                }

            // SpeakerMode picks the speaker or headset selection pair. Playout and recording are
            // checked separately within the pair, so one can fall back to 0 while the other keeps
            // its stored index.
            if (pref.SpeakerMode == true)
                {
                var index = pref.SpeakerPlayoutSelection.MediaIndex;
                var device = rdevices.Any(i => i.MediaIndex == index && i.UniqueId == pref.SpeakerPlayoutSelection.UniqueId);
                if (device)
                    {
                    Settings.SetPlayoutDevice(index);
                    }
                else
                    {
                    Settings.SetPlayoutDevice(0);
                    }

                var recordindex = pref.SpeakerRecordSelection.MediaIndex;
                var recorddevice = devices.Any(i => i.MediaIndex == recordindex && i.UniqueId == pref.SpeakerRecordSelection.UniqueId);
                if (recorddevice)
                    {
                    Settings.SetRecordingDevice(recordindex);
                    }
                else
                    {
                    Settings.SetRecordingDevice(0);
                    }
                }
            else
                {
                var index = pref.HeadsetPlayoutSelection.MediaIndex;
                var device = rdevices.Any(i => i.MediaIndex == index && i.UniqueId == pref.HeadsetPlayoutSelection.UniqueId);
                if (device)
                    {
                    Settings.SetPlayoutDevice(index);
                    }
                else
                    {
                    Settings.SetPlayoutDevice(0);
                    }

                var recordindex = pref.HeadsetRecordSelection.MediaIndex;
                var recorddevice = devices.Any(i => i.MediaIndex == recordindex && i.UniqueId == pref.HeadsetRecordSelection.UniqueId);
                if (recorddevice)
                    {
                    Settings.SetRecordingDevice(recordindex);
                    }
                else
                    {
                    Settings.SetRecordingDevice(0);
                    }
                }
            }

        public void SetVideoDevice()
            {
            var pref = _settings.UserPreferences.FirstOrDefault();
            var devices = new ObservableCollection<MediaDeviceInfo>();
            Settings.GetCameraDevices(devices);

            var index = pref.CameraDeviceSelection.MediaIndex;
            // Quality maps Low to 0, Medium to 1, HD720 to 2 and HD1080 to 3. Any other string,
            // including a different casing, keeps the default of 1.
            var qindex = 1;
            if(pref.videoQuality == "Low")
                {
                qindex = 0;
                }
            else if(pref.videoQuality == "Medium")
                {
                qindex = 1;
                }
            else if (pref.videoQuality == "HD720")
                {
                qindex = 2;
                }
            else if (pref.videoQuality == "HD1080")
                {
                qindex = 3;
                }


            // The device must match on both index and UniqueId. With no cameras listed, Any is
            // false and index 0 is set.
            var device = devices.Any(i => i.MediaIndex == index && i.UniqueId == pref.CameraDeviceSelection.UniqueId);
            if (device)
                {
                Settings.SetCameraDevice( qindex,  index);
                }
            else
                {
                Settings.SetCameraDevice(qindex, 0);
                }
            // Published on every call, whether or not the selection changed.
            _ea.GetEvent<RestartVideoNotification>().Publish();
            }

        /// <summary>
        /// CreateMediaDeviceModule runs before SetAudioDevice. Any exception from either call,
        /// including SetAudioDevice's empty-list exceptions, is swallowed and leaves the stored
        /// devices unapplied.
        /// </summary>
        public void InitAudioDevices()
            {
            try
                {
                _regcontrol.CreateMediaDeviceModule();
                SetAudioDevice();
                }
            catch (Exception ex)
                {
                }
            }


        /// <summary>
        /// Captures from SelectedCaptureDevice using the format values loaded when that device was
        /// selected. The meter reads the device's own peak value rather than the captured bytes.
        /// StopMicrophoneTest ends the test, and OnRecordingStopped disposes the capture.
        /// </summary>
        public void TestMicrophone()
            {

            synchronizationContext = SynchronizationContext.Current;  //Capture the current synchronization context. 

            _capture = new WasapiCapture(SelectedCaptureDevice);
            // ShareModeIndex 0 means shared mode; any other value requests exclusive mode.
            _capture.ShareMode = this.ShareModeIndex == 0 ? AudioClientShareMode.Shared : AudioClientShareMode.Exclusive;
            // Derived again from the device's current format. For a PCM device the index becomes
            // 1, which sets BitDepth to 16 and builds a WaveFormat of (SampleRate, 16,
            // ChannelCount).
            SampleTypeIndex = _capture.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat ? 0 : 1;
            _capture.WaveFormat = SampleTypeIndex == 0 ? WaveFormat.CreateIeeeFloatWaveFormat(SampleRate, ChannelCount)
                                                      : new WaveFormat(SampleRate, BitDepth, ChannelCount);
            // The endpoint master volume as a scalar from 0 to 1.
            RecordLevel = SelectedCaptureDevice.AudioEndpointVolume.MasterVolumeLevelScalar;
            _capture.StartRecording();
            _capture.RecordingStopped += OnRecordingStopped;
            _capture.DataAvailable += CaptureOnDataAvailable;
            }

        /// <summary>
        /// Sets Message to report either a clean stop or the error, then releases the capture so a
        /// new test can create one.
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
            _capture.Dispose();
            _capture = null;
            }

        /// <summary>
        /// Ignores the buffer; each data event only triggers a meter update.
        /// </summary>
        private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
            {
            UpdatePeakMeter();
            }


        void UpdatePeakMeter()
            {
            try
                {
                // Invoke blocks the capture callback until the UI thread has read the peak and
                // published GetPeakValue. Any exception is only written to the console.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Peak = SelectedCaptureDevice.AudioMeterInformation.MasterPeakValue;
                    _ea.GetEvent<GetPeakValue>().Publish(Peak);
                    
                });
                }
            catch (Exception e)
                {
                Console.WriteLine(e.Message);
                }
            }

        /// <summary>
        /// Null-conditional, so calling it with no test running does nothing. Cleanup happens in
        /// OnRecordingStopped.
        /// </summary>
        public void StopMicrophoneTest()
            {
            _capture?.StopRecording();
            }

        /// <summary>
        /// Plays the two tones of a DTMF key (0-9, *, #, A-D) for 150 ms; other characters play
        /// nothing.
        /// </summary>
        public void PlayDTMFTone(char digit)
            {
            // Row-major keypad layout: position at maps to row at / 4 and column at % 4. For '5',
            // at is 5, which gives 770 Hz and 1336 Hz. Lowercase a to d are matched through
            // ToUpperInvariant.
            const string keys = "123A456B789C*0#D";
            int[] rows = { 697, 770, 852, 941 };
            int[] columns = { 1209, 1336, 1477, 1633 };
            var at = keys.IndexOf(char.ToUpperInvariant(digit));
            if (at < 0)
                {
                return;
                }
            const int rate = 8000;
            // 150 ms at 8000 Hz is 1200 samples, which is 2400 bytes of 16-bit mono data.
            var samples = rate * 150 / 1000;
            var wav = new System.IO.MemoryStream();
            var writer = new System.IO.BinaryWriter(wav);
            // Writes a 44-byte PCM WAV header. The RIFF size is 36 plus the data bytes (2436 for
            // 1200 samples). The fmt chunk is 16 bytes: format 1, one channel, 8000 Hz, 16000
            // bytes per second, 2-byte blocks and 16 bits per sample.
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + samples * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(rate);
            writer.Write(rate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples * 2);
            for (var i = 0; i < samples; i++)
                {
                var t = (double)i / rate;
                // Each sine is scaled by 8000, so their sum stays within ±16000 and fits in a
                // short.
                writer.Write((short)(8000 * (Math.Sin(2 * Math.PI * rows[at / 4] * t) + Math.Sin(2 * Math.PI * columns[at % 4] * t))));
                }
            writer.Flush();
            // Rewound so SoundPlayer reads from the header. Play returns at once and the tone
            // plays asynchronously.
            wav.Position = 0;
            new SoundPlayer(wav).Play();
            }

        // Speakerphone, in-call audio modes and per-contact ring tones belong to the phone
        // versions of this service; on the desktop the selected devices already decide.
        public void SetSpeaker(bool on)
            {
            }

        public void SetAudioModeInCall(IncallMode mode)
            {
            }

        public void SelectMediaFile(PersonModel contact)
            {
            }

        /// <summary>
        /// Stopping the WasapiOut ends the polling loop in PlayWsapi. Exceptions during stop or
        /// dispose are swallowed.
        /// </summary>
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
            catch (Exception e)
                {
                }
            }

        /// <summary>
        /// Changing the device reloads the format values; assigning the same device does nothing.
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
        /// Opens a short-lived WasapiCapture only to read the device's default WaveFormat, then
        /// disposes it. SampleTypeIndex is set first because its setter overwrites BitDepth, which
        /// the next line replaces with the real bits per sample.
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
        /// async void, so callers cannot await it, and its exceptions are swallowed here. An
        /// already open _audioFile is reused, so the file argument is ignored while an earlier
        /// reader is still held. Playback runs on a pool thread through PlayWsapi, and the reader
        /// is disposed once that loop exits.
        /// </summary>
        async void PlaySound(string file)
            {
            try
                {
                if (_audioFile == null)
                    {
                    _audioFile = new AudioFileReader(file);
                    }
                // Shared mode, event-driven, with 10 ms latency on SelectedOutputDevice.
                _playback = new WasapiOut(SelectedOutputDevice, AudioClientShareMode.Shared, true, 10);
                _playback.Init(_audioFile);

                await Task.Run(() => PlayWsapi());
                _audioFile.Dispose();
                _audioFile = null;
                }
            catch (Exception ex)
                {
                }
            }

        /// <summary>
        /// Polls every 100 ms while playing: it reads the output endpoint's peak on the UI thread
        /// and publishes it as GetSoundOutputValue. The loop ends when the file finishes or
        /// StopPlayingSound stops playback, and any exception also just ends it.
        /// </summary>
        void PlayWsapi()
            {
            try
                {
                _playback.Play();
                while (_playback.PlaybackState == PlaybackState.Playing)
                    {
                    Thread.Sleep(100);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        OutputLevel = SelectedOutputDevice.AudioMeterInformation.MasterPeakValue;
                        _ea.GetEvent<GetSoundOutputValue>().Publish(OutputLevel);
                    });
                    }
                }
            catch (Exception e)
                {
                }
            }


        /// <summary>
        /// Picks the speaker-test file. With the custom-ringtone preference on, it uses
        /// CustomRingtone.wav. Otherwise it uses WelvoRix.incomingLong.wav in AppData, extracted
        /// from the embedded resource on first use. If extraction leaves no file, the previous
        /// selectedFile is played.
        /// </summary>
        public void OpenFile()
            {
            Preferences pref = _settings.UserPreferences.FirstOrDefault();
            string _defaultringfile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\CustomRingtone.wav";
            string _defaultslientringfile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\WelvoRix" + "\\incomingLong.wav";
            if ((_defaultringfile != null) && (pref.usecustomringtone == true))
                {
                selectedFile = _defaultringfile;
                }
            else
                {
                if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + "WelvoRix.incomingLong.wav") == true)
                    {
                    selectedFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + "WelvoRix.incomingLong.wav";
                    }
                else
                    {
                    var file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + "WelvoRix.incomingLong.wav";
                    var resourcePath = "WelvoRix.Windows.Sounds.incomingLong.wav";
                    ExtractEmbeddedResource(resourcePath, file);
                    if (System.IO.File.Exists(file))
                        selectedFile = file;
                    }
                }
            PlaySound(selectedFile);
            }





        /// <summary>
        /// Copies the resource one byte at a time into filepath, overwriting any existing file.
        /// </summary>
        private static void ExtractEmbeddedResource(string resourceLocation, string filepath)
            {
            using (var ResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceLocation))
                {
                using (System.IO.FileStream fileStream = new System.IO.FileStream(filepath, System.IO.FileMode.Create))
                    {
                    for (var i = 0; i < ResourceStream.Length; i++)
                        fileStream.WriteByte((byte)ResourceStream.ReadByte());
                    fileStream.Close();
                    }
                }
            }

        /// <summary>
        /// Public fields written by TestMicrophone and the meter callbacks; no change notification
        /// is raised.
        /// </summary>
        public float RecordLevel;
        public float OutputLevel;
        public float Peak;

        private int shareModeIndex;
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

        }


    }
