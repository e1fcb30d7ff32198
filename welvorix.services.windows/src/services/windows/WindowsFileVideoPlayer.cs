/*
 * Plays a local video file into a native child window created under a handle supplied by the host.
 * CreateControl has to run before Play, because Play hands the window handle stored by
 * CreateControl to each new media player. Play first tears down any previous player through Stop.
 * It then creates the LibVLC engine once, reuses it on later calls, and builds a fresh player for
 * each file. Errors in Play and Stop are written to the console instead of being thrown.
 */
using System;
using Avalonia.Platform;
using LibVLCSharp.Shared;
using welvorix.avalonia;

namespace welvorix.services.windows
{
    /// <summary>
    /// Windows implementation of IFileVideoPlayer.
    /// Uses LibVLCSharp for video playback into a child HWND
    /// created in CreateControl.
    /// </summary>
    public class WindowsFileVideoPlayer : IFileVideoPlayer
    {
        /// <summary>
        /// Child window from CreateControl. It stays zero until creation succeeds, and Play gives
        /// it to every new player.
        /// </summary>
        private IntPtr _hwnd = IntPtr.Zero;
        /// <summary>
        /// Created on the first Play and kept for later calls; Stop releases only the player, not
        /// this engine.
        /// </summary>
        private LibVLC _libVLC = null;
        /// <summary>
        /// Current player. It is null before the first Play and after Stop.
        /// </summary>
        private MediaPlayer _mediaPlayer = null;

        // Win32 constants
        private const uint WS_CHILD = 0x40000000;
        private const uint WS_VISIBLE = 0x10000000;
        private const uint WS_CLIPSIBLINGS = 0x04000000;

        /// <summary>
        /// SetLastError = true keeps the Win32 error code available after a call that returns a
        /// zero handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, uint style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        public IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault)
        {
            // Creates a visible child of the built-in Static window class at 0,0, sized 800 by 600
            // and clipped against sibling windows, so the video gets its own surface inside the
            // host.
            _hwnd = CreateWindowEx(0, "Static", "",
                WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS,
                0, 0, 800, 600,
                parent.Handle,
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

            // A zero handle means the window could not be created. In that case the host's default
            // control is returned and _hwnd stays zero.
            if (_hwnd == IntPtr.Zero)
                return createDefault(); // fallback

            return new PlatformHandle(_hwnd, "HWND");
        }

        public void Play(string localFilePath)
        {
            try
            {
                // Releases any earlier player so that only one player exists at a time.
                Stop();
                if (_libVLC == null)
                {
                    // Core.Initialize loads the native LibVLC libraries and must run before the
                    // first LibVLC instance is created.
                    Core.Initialize(null);
                    _libVLC = new LibVLC();
                }

                var media = new Media(_libVLC, localFilePath, FromType.FromPath);
                _mediaPlayer = new MediaPlayer(media);
                // The player keeps its own reference to the media, so the local Media can be
                // disposed right after the player is built.
                media.Dispose();

                // Set output window — VLC renders directly into our child HWND
                _mediaPlayer.Hwnd = _hwnd;
                // Hwnd is assigned before Play so that rendering targets the child window from the
                // first frame.
                _mediaPlayer.Play();

                System.Console.WriteLine($"[WinVideoPlayer] Playing: {localFilePath}");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[WinVideoPlayer] Error: {ex.Message}");
            }
        }

        public void Stop()
        {
            try
            {
                if (_mediaPlayer != null)
                {
                    // The player is stopped, disposed and then nulled, so the next Play builds a
                    // new player and a repeated Stop does nothing.
                    _mediaPlayer.Stop();
                    _mediaPlayer.Dispose();
                    _mediaPlayer = null;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[WinVideoPlayer] Stop error: {ex.Message}");
            }
        }
    }
}
