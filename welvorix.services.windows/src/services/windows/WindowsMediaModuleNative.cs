/*
 * Declares the cdecl entry points of the native engine library that select, and read the names of,
 * audio playout, recording and camera devices. Each function takes an engine pointer first and
 * then a device index. The name functions fill in a WindowsDeviceInfo passed by reference.
 */
using welvorix.core;
using System;
using System.Runtime.InteropServices;

namespace welvorix.services.windows;

internal static class WindowsMediaModuleNative
{
    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetPlayoutDevice(IntPtr ptr, int index);

    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetRecordingDevice(IntPtr ptr, int index);

    /// <summary>
    /// Sets the capture and playout indices in one call, where SetRecordingDevice and
    /// SetPlayoutDevice each set only one.
    /// </summary>
    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetAudioDevices(IntPtr ptr, int captureIndex, int playoutIndex);

    /// <summary>
    /// The quality value comes before the device index here, unlike in the other setters.
    /// </summary>
    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetCameraDevice(IntPtr ptr, int quality, int index);

    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PlayoutDeviceName(IntPtr ptr, int index, ref WindowsDeviceInfo info);

    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
    public static extern void CameraDeviceName(IntPtr ptr, int index, ref WindowsDeviceInfo info);

    [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
    public static extern void RecordingDeviceName(IntPtr ptr, int index, ref WindowsDeviceInfo info);
}
