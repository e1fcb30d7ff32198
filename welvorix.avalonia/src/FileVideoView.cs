/*
 * Hosts a native control whose creation and Play/Stop calls go to one static player implementation
 * shared by every instance; without one, default creation is used and playback calls do nothing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;

namespace welvorix.avalonia;



public class FileVideoView
    : NativeControlHost
{
    private bool _created;

    public static IFileVideoPlayer? Implementation { get; set; }

    protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
    {
        _created = true;
        // The implementation receives default creation as a callback it may use; a null result
        // also falls back to the default.
        return Implementation?.CreateControl(parent, () => { return
                base.CreateNativeControlCore(parent);
            }) 
               ?? base.CreateNativeControlCore(parent);
    }
    
    public void Play(string localPath) => Implementation?.Play(localPath);
    public void Stop() => Implementation?.Stop();
}
