/*
 * Holds a video width and height, optionally with the Avalonia Window showing the video. The
 * window is null when no window is passed.
 */
using Avalonia.Controls;

namespace welvorix.core
{
    public class VideoSize
    {

        public VideoSize(int width, int height, Window window = null)
        {
            Width = width;
            Height = height;
            VideoWindow = window;

        }

        public int Width { get; set; }
        public int Height { get; set; }
        public Window VideoWindow { get; set; }

    }
}
