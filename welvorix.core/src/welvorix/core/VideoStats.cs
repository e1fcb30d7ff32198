/*
 * Holds video figures for one call: frame width and height, network frame rate, render rate and
 * the call id.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace welvorix.core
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
