/*
 * Contract for playing, positioning, sending and disposing a call detail's recorded audio.
 * Playback start, stop and position are reported through callback interfaces.
 */
namespace welvorix.services.interfaces;

using welvorix.core;

public interface IRecordAudioService
{
    void UpdateSliderPosition(CallDetail detail, double data, IRecordPlayStoppedCallBack playStoppedCallback);
    double GetSliderPosition( CallDetail detail);
    double UpdateSliderCount(object state, double count);
    void SendRecordedFile(CallDetail detail);
    /// <summary>
    /// This is the only member keyed by a file path rather than a CallDetail.
    /// </summary>
    void SendLogFile(string logFilePath);
    void StopAudioPlayer(CallDetail detail);
    void DisposeAudioFile(CallDetail detail);
    void PlayPauseAudio(
        CallDetail detail,
        IRecordPlayStartCallBack playStartCallback,
        IRecordPlayStoppedCallBack playStoppedCallback,
        IRecordGetPositionCallBack positionCallBack);
}
