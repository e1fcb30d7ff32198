// Added for the WPF program's core (WelvoRix.Core): a video size, published when a video window
// is resized.
namespace WelvoRix.Core;

public class VideoSize
{
    public VideoSize(int width, int height, object window)
    {
        Width = width;
        Height = height;
        VideoWindow = window;
    }

    public int Width { get; set; }
    public int Height { get; set; }
    public object VideoWindow { get; set; }
}
