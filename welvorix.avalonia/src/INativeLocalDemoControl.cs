using System;
using Avalonia.Platform;

namespace welvorix.avalonia
{
    /// <summary>
    /// Supplies the native local (camera preview) view embedded by <see cref="LocalRenderVideo"/>.
    /// </summary>
    public interface INativeLocalDemoControl
    {
        /// <summary>
        /// Creates the native view as a child of <paramref name="parent"/>; isSecond marks the
        /// second preview; <paramref name="createDefault"/> creates the host's default control.
        /// </summary>
        IPlatformHandle CreateControl(bool isSecond, IPlatformHandle parent, Func<IPlatformHandle> createDefault);
    }
}
