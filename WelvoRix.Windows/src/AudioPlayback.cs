using Prism.Events;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Playback helper of AudioService, given the audio detector and the event aggregator.
    /// </summary>
    public class AudioPlayback
    {
        private readonly IAudioDetector _audioDetector;
        private readonly IEventAggregator _ea;

        public AudioPlayback(IAudioDetector audioDetector, IEventAggregator ea)
        {
            _audioDetector = audioDetector;
            _ea = ea;
        }
    }
}
