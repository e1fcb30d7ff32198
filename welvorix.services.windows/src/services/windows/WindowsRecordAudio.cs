/*
 * Plays back a recorded call file with NAudio. One WaveOutEvent player is shared across calls, and
 * each CallDetail keeps its open AudioFileReader in AudioFile. PlayPauseAudio opens the player and
 * reader when either is missing, toggles play and pause, and on reaching the end notifies the
 * stopped callback and releases the reader. UpdateSliderPosition seeks by setting CurrentTime on
 * that reader, and GetSliderPosition reads it back in seconds. Every accessor casts AudioFile to
 * AudioFileReader.
 */
using NAudio.Wave;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.services.windows
{
    public class WindowsRecordAudio : IRecordAudioService
    {
        IWavePlayer? _audioPlayer;
        /// <summary>
        /// Returns 0 when detail is null and when AudioFile is null or of another type, because the
        /// failing cast or dereference is caught.
        /// </summary>
        public double GetSliderPosition(CallDetail? detail)
        {
            try
            {
                if (detail != null)
                {
                    var currentTime = ((AudioFileReader)detail.AudioFile!).CurrentTime;
                    return currentTime.TotalSeconds;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        public void SendLogFile(string logFilePath)
        {
        }

        /// <summary>
        /// Positions are in seconds: data 12.5 seeks to 00:00:12.5. If no reader is open, one is
        /// created and the player is initialized with it before seeking.
        /// </summary>
        public void UpdateSliderPosition(CallDetail detail, double data, IRecordPlayStoppedCallBack playStoppedCallback)
        {
            if (_audioPlayer == null) {
                _audioPlayer = new WaveOutEvent();
            }
            if (detail.AudioFile == null)
            {
                detail.AudioFile = new AudioFileReader(detail.recordFileName);
                var track = (AudioFileReader)detail.AudioFile;
                _audioPlayer.Init(track);
            }

            var cTime = TimeSpan.FromSeconds(data);
			((AudioFileReader)detail.AudioFile).CurrentTime = cTime;
        }
        /// <summary>
        /// While playing, this adds one to count and blocks the calling thread for 500 ms, so
        /// repeated calls advance about two steps per second. Returning 0 when not playing resets
        /// the counter.
        /// </summary>
        public double UpdateSliderCount(object state, double count)
        {
            if ((_audioPlayer != null) && (_audioPlayer.PlaybackState == PlaybackState.Playing)) {
                
                count++;
                Thread.Sleep(500);
                return count;
			}
            return 0;
        }
        /// <summary>
        /// Pause keeps the reader's position, so the next PlayPauseAudio resumes from the same
        /// point.
        /// </summary>
        public void StopAudioPlayer(CallDetail detail)
        {
            if ((_audioPlayer != null) && (_audioPlayer!.PlaybackState == PlaybackState.Playing))
            {
                _audioPlayer.Pause();
            }
        }

        /// <summary>
        /// The reader is disposed, but the reference on detail is left in place.
        /// </summary>
        public void DisposeAudioFile(CallDetail detail)
        {
            if (detail.AudioFile != null)
            {
                ((AudioFileReader)detail.AudioFile).Dispose();
            }
        }

        public void SendRecordedFile(CallDetail? detail)
        {

        }

        public void PlayPauseAudio(CallDetail detail, IRecordPlayStartCallBack playStartCallback, IRecordPlayStoppedCallBack playStoppedCallback, IRecordGetPositionCallBack positionCallBack)
        {
            try
            {
                // Any previous player is disposed before a fresh one is bound to a newly opened
                // reader for this detail.
                if ((_audioPlayer == null) || (detail.AudioFile == null)) {
			        _audioPlayer?.Dispose();
			        _audioPlayer = new WaveOutEvent();
                    var track = new AudioFileReader(detail.recordFileName);
                    detail.AudioFile = track;
			        _audioPlayer.Init(track);
                }
                if (_audioPlayer.PlaybackState == PlaybackState.Playing)
                {
                    _audioPlayer.Pause();
                    detail.filePlaying = false;
                }
                else
                {
                    detail.filePlaying = true;
                    _audioPlayer.Play();
                    playStartCallback.OnRecordPlayStart();
                }
                // Only a stop at end of file, with the reader position at or past its length,
                // clears filePlaying and disposes the reader. AudioFile is then set to null so the
                // next play reopens the file from the start.
                _audioPlayer.PlaybackStopped += (sender, e) =>
                {
                    if (e.Exception == null && (detail.AudioFile != null))
                    {
                        var reader = (AudioFileReader)detail.AudioFile;
                        if (reader.Position >= reader.Length)
                        {
                            playStoppedCallback.OnRecordPlayStopped(detail);
                            detail.filePlaying = false;
                            reader.Dispose();
                            detail.AudioFile = null;
                        }
                    }
                };
            }
            catch (Exception)
            {
            }
        }
    }
}
