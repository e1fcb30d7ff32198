/*
 * Lets a platform supply its own native web control, with a fallback factory, and navigate it to a
 * URI.
 */
using System;
using Avalonia.Platform;

namespace welvorix.avalonia
{
    public interface ICustomTabWebViewImpl
    {
        IPlatformHandle? CreateControl(IPlatformHandle parent, Func<IPlatformHandle?> createDefault);
        void Navigate(IPlatformHandle handle, Uri uri);
    }
}
