/*
 * Declares cdecl imports from the native "engine" library that create a media core, returned as a
 * raw pointer, and destroy it.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace WelvoRix.Business
{
    internal static class MediaCoreNative
    {
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr CreateMediaCore();

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DestroyMediaCore(IntPtr ptr);
    }
}
