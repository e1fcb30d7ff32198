/*
 * Audio operations for calls and the UI: ringtones, DTMF tones, message and call-waiting sounds,
 * device selection, speaker and in-call mode, and microphone tests with chosen record and playout
 * devices. It also extends IConcurrentMessageHandler.
 */
using welvorix.core;

namespace welvorix.services.interfaces;

public interface IAudioService : IConcurrentMessageHandler
{
    void SelectMediaFile(PersonModel contact);
    void PlayDTMFTone(char digit);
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
