/*
 * Contract for native video windows: setting parent and button handles, resizing to a size and
 * aspect ratio, and adding child windows.
 */
using System;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface INativeVideoService
    {
        void SetVideoHandles(nint parentHandle, nint buttonsHandle);

        void InitiateResize(IntPtr handle, VideoSize size, double aspectRatio);

        void AddChildWindow(IntPtr parentHandle, IntPtr buttonsHandle);
    }
}
