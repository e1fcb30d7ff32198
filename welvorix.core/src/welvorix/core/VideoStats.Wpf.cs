/*
 * Carries per-call video statistics: frame size, network frame rate and render rate, tagged with
 * the call id.
 */
namespace WelvoRix.Core
{
    public class VideoStats
    {
        public int width { get; set; }

        public int height { get; set; }

        public int network_frame_rate { get; set; }

        public int render_rate { get; set; }
        public int callId { get; set; }
    }
}
