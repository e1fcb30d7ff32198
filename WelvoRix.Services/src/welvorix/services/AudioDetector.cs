/*
 * Watches the Windows playback endpoints through NAudio's Core Audio wrapper and turns device
 * notifications into AudioDetectEvent publications on the Prism event aggregator. The constructor
 * captures the default render device, writes the active and unplugged endpoints to the console,
 * wires the notification events and publishes Volume through GetSpeaker. Volume reads and writes
 * go through PlaybackDevice, which fetches the default device again if the constructor failed to
 * get one. The class also converts raw PCM files to WAV and reports how long a WAV file plays.
 */
using System;
using NAudio.CoreAudioApi;
using WelvoRix.Services.Interfaces;
using NAudio.CoreAudioApi.Interfaces;
using Prism.Events;
using WelvoRix.Core;
using NAudio.Wave;
using System.IO;

namespace WelvoRix.Services
{
    public class AudioDetector : IAudioDetector
    {
        private MMDeviceEnumerator _enumerator;
        private MMDeviceNotificationClient _notificationClient;
        private IEventAggregator _ea;

        /// <summary>
        /// Any failure here is swallowed, leaving _playbackDevice possibly null; GetVolume and
        /// SetVolume then look up the default device again before use.
        /// </summary>
        public AudioDetector(IEventAggregator ea)
        {
            try
            {
                _ea = ea;
                _enumerator = new MMDeviceEnumerator();
                _playbackDevice = _enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                foreach (var endPoint in _enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active | DeviceState.Unplugged))
                {
                    Console.WriteLine("{0} - {1}", endPoint.DeviceFriendlyName, endPoint.State);
                }
                // Registration happens after the default device is captured; from here on, device
                // add, remove and state changes publish AudioDetectEvent.
                // NAudio 3 keeps the notification callback interface internal; its notification
                // client raises the same callbacks as events, on the audio threads.
                _notificationClient = _enumerator.CreateNotificationClient(false);
                _notificationClient.DeviceStateChanged += (s, e) => OnDeviceStateChanged(e.DeviceId, e.NewState);
                _notificationClient.DeviceAdded += (s, e) => OnDeviceAdded(e.DeviceId);
                _notificationClient.DeviceRemoved += (s, e) => OnDeviceRemoved(e.DeviceId);
                _notificationClient.DefaultDeviceChanged += (s, e) => OnDefaultDeviceChanged(e.Flow, e.Role, e.DeviceId);
                _notificationClient.PropertyValueChanged += (s, e) => OnPropertyValueChanged(e.DeviceId, e.PropertyKey);

                // Nothing has assigned _volume before this point, so the value published here is
                // 0. Only PublishVolume loads the real device level into Volume.
                _ea.GetEvent<GetSpeaker>().Publish(Volume); 
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// State changes, additions and removals all publish a MediaDeviceInfo that carries only
        /// the device id. Subscribers therefore cannot tell which of the three happened, and the
        /// new state is only written to the console.
        /// </summary>
        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            Console.WriteLine("OnDeviceStateChanged\n Device Id -->{0} : Device State {1}", deviceId, newState);

            var dev = new MediaDeviceInfo();
            dev.UniqueId = deviceId;

            _ea.GetEvent<AudioDetectEvent>().Publish(dev);
        }

        public void OnDeviceAdded(string deviceId)
        {
            var dev = new MediaDeviceInfo();
            dev.UniqueId = deviceId;

            _ea.GetEvent<AudioDetectEvent>().Publish(dev);
        }

        public void OnDeviceRemoved(string deviceId)
        {
            var dev = new MediaDeviceInfo();
            dev.UniqueId = deviceId;

            _ea.GetEvent<AudioDetectEvent>().Publish(dev);
        }

        /// <summary>
        /// Default-device and property changes are subscribed to in the constructor but publish
        /// nothing.
        /// </summary>
        public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {
            
        }

        public void OnPropertyValueChanged(string deviceId, PropertyKey key)
        {
            
        }

        private int _volume;

        public int Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        private void SetProperty(ref int volume, int value)
        {
            volume = value;
        }

        /// <summary>
        /// Reads the device level and stores it in Volume. Nothing is sent on the event aggregator
        /// here.
        /// </summary>
        public void PublishVolume()
        {
            Volume = GetVolume();
        }

        public int GetVolume() 
        {      
            // MasterVolumeLevelScalar runs from 0.0 to 1.0. The cast truncates the scaled value,
            // so 0.456 becomes 45.6, which becomes 45.
            return (int)(PlaybackDevice().AudioEndpointVolume.MasterVolumeLevelScalar * 100);
        }

        public void SetVolume(int volumeLevel)
        {
            // The bounds are inclusive, so both 0 and 100 are accepted.
            if (volumeLevel < 0 || volumeLevel > 100) 
            {
                throw new ArgumentException("Volume must be between 0 and 100!");
            }

            // The 100f divisor forces float division, so 50 gives 0.5f. Integer division would
            // give 0 for every level below 100.
            PlaybackDevice().AudioEndpointVolume.MasterVolumeLevelScalar = (volumeLevel / 100f);
        }

        private MMDevice _playbackDevice;

        /// <summary>
        /// Once a device is cached, later changes of the default device are not picked up, because
        /// the lookup runs only while _playbackDevice is null.
        /// </summary>
        private MMDevice PlaybackDevice()
        {
            if (_playbackDevice == null)
            {
                if (_enumerator == null)
                {
                    _enumerator = new MMDeviceEnumerator();
                }
                _playbackDevice = _enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            }
            return _playbackDevice;
        }

        /// <summary>
        /// True once a default playback device was found.
        /// </summary>
        public bool GetStatus()
        {
            return _playbackDevice != null;
        }

        /// <summary>
        /// The input is treated as headerless PCM at 16 kHz, 16-bit, mono. Data in any other format
        /// is still wrapped with this header. The outputfile parameter is passed by ref but never
        /// reassigned.
        /// </summary>
        public void ConvertPCMToWav(string inputfile, ref string outputfile)
        {
            using (FileStream s = File.OpenRead(inputfile))
            {
                RawSourceWaveStream pcm = new RawSourceWaveStream(s, new WaveFormat(16000, 16, 1));
                WaveFileWriter.CreateWaveFile(outputfile, pcm);
            }
        }

        public TimeSpan GetWavDuration(string inputfile)
        {
            // The duration comes from the WAV header, taken from WaveFileReader.TotalTime. Both
            // the reader and the file stream are disposed before the method returns.
            using (FileStream s = File.OpenRead(inputfile))
            {
                using (WaveFileReader wav = new WaveFileReader(s))
                {
                    return wav.TotalTime;
                }
            }
        }
    }
}
