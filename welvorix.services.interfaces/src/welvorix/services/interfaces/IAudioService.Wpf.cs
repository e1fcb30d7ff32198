/*
 * Contract for sound playback and audio device selection: ringtones, DTMF tones, message and
 * call-waiting tones, microphone testing, speaker and in-call modes, and media file selection for
 * a contact.
 */
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IAudioService : IConcurrentMessageHandler
    {
        void SelectMediaFile(PersonModel contact);

        void PlayDTMFTone(char digit);

        /// <summary>
        /// Several playback calls come in start/stop pairs: PlayRingtone/StopRingtone,
        /// TestMicrophone/StopMicrophoneTest and PlayLocalRingingSound/StopLocalRingingSound.
        /// </summary>
        void PlayRingtone();

        void StopRingtone();

        void InitAudioDevices();

        void SetAudioDevice();

        void SetAudioModeInCall(IncallMode mode);

        void SetSpeaker(bool on);

        void SetRingtoneDevice();

        void SetVideoDevice();

        void TestMicrophone();

        void StopPlayingSound();

        void OpenFile();

        void StopMicrophoneTest();

        void SetTestingRecordDevice(string deviceId);

        void SetTestingPlayoutDevice(string deviceId);

        void PlayCallWaitingSound();

        void PlayMessageSendTone();

        void PlayMessageReceiveTone();

        void PlayLocalRingingSound();

        void StopLocalRingingSound();
    }
}
