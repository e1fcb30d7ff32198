/*
 * Exposes cdecl imports from the native "engine" library that create and destroy a media device
 * module, count its playout, camera and record devices, and attach a test renderer to a local
 * window handle.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using WelvoRix.Core;

namespace WelvoRix.Business
{
    public static class MediaModuleNative
    {
        /// <summary>
        /// The device-change delegate is turned into a native function pointer, so the managed
        /// delegate must stay referenced while the module can still call it, or the garbage
        /// collector may reclaim it.
        /// </summary>
        [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateMediaDeviceModule(IntPtr ptr, [MarshalAs( UnmanagedType.FunctionPtr)] DeviceChangedDelegate deviceChangedfunc);

        [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DestroyMediaDeviceModule(IntPtr ptr);

        [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NumPlayoutDevices(IntPtr ptr);
        [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NumCameraDevices(IntPtr ptr);
        [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NumRecordDevices(IntPtr ptr);

        [DllImport ("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTestLocalRenderer(IntPtr ptr, IntPtr localwindow, int width, int height);
    }
}
