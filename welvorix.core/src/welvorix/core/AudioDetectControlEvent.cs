/*
 * Defines an event tagged with the audio-detect id that carries an optional media device info; the
 * info is fixed in the constructor and read back through Info().
 */
namespace welvorix.core;

public partial class Events
{
    public class AudioDetectControlEvent : WelvoRixEvent
    {
        MediaDeviceInfo? info_ = null;

        public MediaDeviceInfo? Info()
        {
            return info_;
        }

        public AudioDetectControlEvent(MediaDeviceInfo? info)
        : base(EventId.AUDIO_DETECT_EVENT_ID)
        {
            info_ = info;
        }
    }
}
