/*
 * Wraps the default multimedia playback endpoint, found once in the constructor, and exposes its
 * master volume as an integer from 0 to 100. The device-state, added and removed callbacks each
 * publish an AudioDetectEvent on the Prism aggregator that carries only the device id;
 * default-device and property changes are ignored. It also turns headerless PCM files into WAV
 * files and reads WAV durations. If the device lookup fails, the device stays null: GetVolume
 * returns -1, SetVolume does nothing after its range check, and GetStatus returns false.
 */
using System;
using System.IO;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// Takes device notifications (the calls of NAudio's notification client, whose interface
    /// NAudio 3 keeps internal) and republishes them on the Prism event aggregator, and also
    /// reads and sets playback volume.
    /// </summary>
    public class AudioDetector : IAudioDetector
    {
        IEventAggregator _ea;
        MMDevice _playbackDevice;
        int _volume = 0;
        public AudioDetector(IEventAggregator ea)
        {

            // The aggregator is stored before the device lookup, so a failed lookup leaves
            // _playbackDevice null, with its exception swallowed, while event publishing still
            // works.
            try
            {
                _ea = ea;
                _playbackDevice = new MMDeviceEnumerator().GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            }
            catch (Exception e)
            {
            }
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            // The new state is only logged, and the published event holds just the id, so
            // subscribers cannot tell a state change from an addition or a removal.
            Console.WriteLine("OnDeviceStateChanged\n Device Id -->{0} : Device State {1}", deviceId, newState);
            var temp = new MediaDeviceInfo
            {
                UniqueId = deviceId
            };
            _ea.GetEvent<AudioDetectEvent>().Publish(temp);
        }

        public void OnDeviceAdded(string deviceId)
        {
            var temp = new MediaDeviceInfo
            {
                UniqueId = deviceId
            };
            _ea.GetEvent<AudioDetectEvent>().Publish(temp);
        }

        public void OnDeviceRemoved(string deviceId)
        {
            var temp = new MediaDeviceInfo
            {
                UniqueId = deviceId
            };
            _ea.GetEvent<AudioDetectEvent>().Publish(temp);
        }

        public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {
        }

        public void OnPropertyValueChanged(string deviceId, PropertyKey key)
        {
        }

        public int Volume
        {
            get => _volume;
            set => _volume = value;
        }

        public void PublishVolume()
        {
            // Only refreshes the cached Volume from the device and publishes nothing on the
            // aggregator; with no device the cached value becomes -1.
            Volume = GetVolume();
        }
        public int GetVolume()
        {
            if (_playbackDevice != null)
                return (int)(_playbackDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
            else
                return -1;
        }
        public void SetVolume(int volumeLevel)
        {
            // Checked before the device, so an out-of-range value throws even when no device was
            // found; 50 is written as 0.5.
            if (volumeLevel < 0 || volumeLevel > 100)
            {
                throw new ArgumentException("Volume must be between 0 and 100!");
            }
            if (_playbackDevice != null)
            {
                _playbackDevice.AudioEndpointVolume.MasterVolumeLevelScalar = (float)(volumeLevel / 100.0);
            }
        }
        public void ConvertPCMToWav(string inputfile, ref string outputfile)
        {
            try
            {
                using (var waveStream = File.OpenRead(inputfile))
                {
                    // The input must be headerless samples at 16000 Hz, 16 bits, one channel;
                    // outputfile is only read, and any failure is swallowed, leaving no WAV file.
                    var pcm = new RawSourceWaveStream(waveStream, new WaveFormat(16000, 16, 1)); //Raw source stream

                    WaveFileWriter.CreateWaveFile(outputfile, pcm); //Creating the wav file from the PCM file in disk
                }
            }
            catch (Exception e)
            {
            }
        }

        public TimeSpan GetWavDuration(string inputfile)
        {
            // Starts as TimeSpan.Zero, which is what callers get when the file is missing or is
            // not a readable WAV.
            TimeSpan result = new TimeSpan();
            try
            {
                using (var waveStream = File.OpenRead(inputfile))
                {
                    using (WaveFileReader reader = new WaveFileReader(waveStream))
                    {
                        result = reader.TotalTime;
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                return result;
            }

        }
        public bool GetStatus()
        {
            if (_playbackDevice == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
