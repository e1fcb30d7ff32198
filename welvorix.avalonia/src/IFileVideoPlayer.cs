/*
 * Lets a platform supply a native video control that plays a local file and stops.
 */
using System;
using Avalonia.Platform;

namespace welvorix.avalonia
{
    public interface IFileVideoPlayer
    {
        IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault);

        void Play(string localFilePath);
        void Stop();
    }
}
