using Avalonia.Platform;

namespace welvorix.avalonia;

/// <summary>
/// Supplies the browser control embedded by <see cref="CustomTabWebViewHost"/>.
/// An instance is registered with <see cref="CustomTabWebViewHost.Implementation"/>.
/// </summary>
public interface ICustomTabWebViewImpl
{
    /// <summary>
    /// Creates the concrete browser view as a child of <paramref name="parent"/>.
    /// <paramref name="createDefault"/> creates the host's default platform control.
    /// </summary>
    IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault);

    /// <summary>Loads a page into a control previously created by CreateControl.</summary>
    void Navigate(IPlatformHandle control, Uri uri);
}
