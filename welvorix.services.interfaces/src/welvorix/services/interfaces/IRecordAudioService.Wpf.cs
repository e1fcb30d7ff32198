/*
 * Contract for playback and sharing of recorded calls: play and pause with start, stop and
 * position callbacks, slider position reads and updates, stopping and disposing players, and
 * sending recordings or log files.
 */
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IRecordAudioService
    {
        void UpdateSliderPosition(CallDetail detail, double data, IRecordPlayStoppedCallBack playStoppedCallback);

        double GetSliderPosition(CallDetail detail);

        double UpdateSliderCount(object state, double count);

        void SendRecordedFile(CallDetail detail);

        void SendLogFile(string logFilePath);

        void StopAudioPlayer(CallDetail detail);

        void DisposeAudioFile(CallDetail detail);

        void PlayPauseAudio(CallDetail detail, IRecordPlayStartCallBack playStartCallback, IRecordPlayStoppedCallBack playStoppedCallback, IRecordGetPositionCallBack positionCallBack);
    }
}
