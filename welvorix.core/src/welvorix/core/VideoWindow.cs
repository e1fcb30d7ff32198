/*
 * Declares the video interop types. InteropVideoStats is a packed struct of five ints, 20 bytes in
 * total. RenderInfo is a plain struct with default layout and padding. The three cdecl delegate
 * types are called back by native code, so their instances must stay referenced while native code
 * holds them.
 */
using System;
using System.Runtime.InteropServices;

namespace welvorix.core;

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InteropVideoStats
    {
        public int width;
        public int height;
        public int render_rate;
        public int network_frame_rate;
        public int callId;
    }

    public struct RenderInfo { public int CallId; public IntPtr handle; public IntPtr localhandle; public IntPtr buttonshandle; public int width; public int height; }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoResizeDelegate(int width, int height);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoWindowClosedDelegate(int callId);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoButtonDelegate(int callId, int buttonId);
