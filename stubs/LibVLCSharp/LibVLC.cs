// Stands in for LibVLCSharp.Shared (Core, LibVLC, Media, MediaPlayer): a thin binding to the native
// libvlc, with the members the program calls. Without libvlc on the machine Core.Initialize throws.
using System.Runtime.InteropServices;

namespace LibVLCSharp.Shared;

public class VLCException : Exception
{
    public VLCException(string message) : base(message) { }
}

public enum FromType
{
    FromPath,
    FromLocation
}

public static class Core
{
    internal const string Lib = "libvlc";

    /// <summary>Loads the native libvlc from the given folder, or from the system's library path.</summary>
    public static void Initialize(string libvlcDirectoryPath = null)
    {
        var name = libvlcDirectoryPath == null ? Lib : Path.Combine(libvlcDirectoryPath, Lib);
        if (!NativeLibrary.TryLoad(name, typeof(Core).Assembly, null, out _))
            throw new VLCException("Failed to load the native libvlc library " + name);
    }
}

public class LibVLC : IDisposable
{
    [DllImport(Core.Lib)] static extern IntPtr libvlc_new(int argc, IntPtr argv);
    [DllImport(Core.Lib)] static extern void libvlc_release(IntPtr instance);

    internal IntPtr Handle;

    public LibVLC()
    {
        // No options are passed to libvlc_new here, while LibVLCSharp's LibVLC constructor takes
        // option strings and passes them on to libvlc.
        Handle = libvlc_new(0, IntPtr.Zero);
        if (Handle == IntPtr.Zero)
            throw new VLCException("libvlc_new failed");
    }

    public void Dispose()
    {
        if (Handle != IntPtr.Zero) libvlc_release(Handle);
        Handle = IntPtr.Zero;
    }
}

public class Media : IDisposable
{
    [DllImport(Core.Lib)] static extern IntPtr libvlc_media_new_path(IntPtr instance, [MarshalAs(UnmanagedType.LPUTF8Str)] string path);
    [DllImport(Core.Lib)] static extern IntPtr libvlc_media_new_location(IntPtr instance, [MarshalAs(UnmanagedType.LPUTF8Str)] string mrl);
    [DllImport(Core.Lib)] static extern void libvlc_media_release(IntPtr media);

    internal IntPtr Handle;

    public Media(LibVLC libVLC, string mrl, FromType type = FromType.FromPath)
    {
        // Only the path or location is used in this stub, while LibVLCSharp's Media constructor
        // also takes media option strings.
        Handle = type == FromType.FromPath
            ? libvlc_media_new_path(libVLC.Handle, mrl)
            : libvlc_media_new_location(libVLC.Handle, mrl);
        if (Handle == IntPtr.Zero)
            throw new VLCException("Failed to create media " + mrl);
    }

    public void Dispose()
    {
        if (Handle != IntPtr.Zero) libvlc_media_release(Handle);
        Handle = IntPtr.Zero;
    }
}

public class MediaPlayer : IDisposable
{
    [DllImport(Core.Lib)] static extern IntPtr libvlc_media_player_new_from_media(IntPtr media);
    [DllImport(Core.Lib)] static extern void libvlc_media_player_set_hwnd(IntPtr player, IntPtr drawable);
    [DllImport(Core.Lib)] static extern IntPtr libvlc_media_player_get_hwnd(IntPtr player);
    [DllImport(Core.Lib)] static extern int libvlc_media_player_play(IntPtr player);
    [DllImport(Core.Lib)] static extern void libvlc_media_player_stop(IntPtr player);
    [DllImport(Core.Lib)] static extern void libvlc_media_player_release(IntPtr player);

    IntPtr _handle;

    public MediaPlayer(Media media)
    {
        _handle = libvlc_media_player_new_from_media(media.Handle);
        if (_handle == IntPtr.Zero)
            throw new VLCException("Failed to create the media player");
    }

    /// <summary>The Win32 window the video is drawn into.</summary>
    public IntPtr Hwnd
    {
        get => libvlc_media_player_get_hwnd(_handle);
        set => libvlc_media_player_set_hwnd(_handle, value);
    }

    public bool Play() => libvlc_media_player_play(_handle) == 0;

    public void Stop() => libvlc_media_player_stop(_handle);

    public void Dispose()
    {
        if (_handle != IntPtr.Zero) libvlc_media_player_release(_handle);
        _handle = IntPtr.Zero;
    }
}
