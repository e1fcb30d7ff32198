/*
 * Manages native video windows through raw handles: it sets parent and button handles, adds child
 * windows, and resizes them to a size and aspect ratio.
 */
using System;
using welvorix.core;

namespace welvorix.services.interfaces
{
public interface INativeVideoService
{
    void SetVideoHandles(IntPtr parentHandle, IntPtr buttonsHandle);
    void InitiateResize(IntPtr handle, VideoSize size, double aspectRatio);
    void AddChildWindow(IntPtr parentHandle, IntPtr buttonsHandle);
}
}
