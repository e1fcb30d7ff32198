using System;
using Avalonia.Platform;

namespace welvorix.avalonia
{
    /// <summary>
    /// Supplies the native video view embedded by <see cref="MobileRenderVideo"/>.
    /// </summary>
    public interface INativeVideoControl
    {
        /// <summary>
        /// Creates the native view as a child of <paramref name="parent"/>;
        /// <paramref name="createDefault"/> creates the host's default platform control.
        /// </summary>
        IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault);

        /// <summary>Sets up the native call controls over the video of the given call.</summary>
        void SetupControls(int callId);
    }
}
