// Added for the WPF program's business layer (WelvoRix.Business): device selection on Windows,
// written from the desktop program's WindowsMediaDeviceModule and WindowsMediaModuleNative (welvorix.services.windows).
using System;
using System.Runtime.InteropServices;
using WelvoRix.Core;

namespace WelvoRix.Business
{
    /// <summary>
    /// Media device module that passes device selection on to the native media module. Indexes
    /// are passed through without range checks.
    /// </summary>
    public class WindowsMediaDeviceModule : MediaDeviceModule
    {
        public WindowsMediaDeviceModule(MediaCore mediaCore, DeviceChangedDelegate deviceChangedfunc)
            : base(mediaCore, deviceChangedfunc)
        {
        }

        public void PlayoutDeviceName(int index, ref WindowsDeviceInfo info)
        {
            var native = new NativeDeviceInfo();
            WindowsMediaModuleNative.PlayoutDeviceName(handle, index, ref native);
            native.CopyTo(ref info);
        }

        public void CameraDeviceName(int index, ref WindowsDeviceInfo info)
        {
            var native = new NativeDeviceInfo();
            WindowsMediaModuleNative.CameraDeviceName(handle, index, ref native);
            native.CopyTo(ref info);
        }

        public void RecordDeviceName(int index, ref WindowsDeviceInfo info)
        {
            var native = new NativeDeviceInfo();
            WindowsMediaModuleNative.RecordingDeviceName(handle, index, ref native);
            native.CopyTo(ref info);
        }

        public void SetPlayoutDevice(int index)
        {
            WindowsMediaModuleNative.SetPlayoutDevice(handle, index);
        }

        public void SetRecordingDevice(int index)
        {
            WindowsMediaModuleNative.SetRecordingDevice(handle, index);
        }

        /// <summary>
        /// Quality comes before the device index.
        /// </summary>
        public void SetCameraDevice(int quality, int index)
        {
            WindowsMediaModuleNative.SetCameraDevice(handle, quality, index);
        }
    }

    /// <summary>
    /// The engine's device description: it fills the pointers with strings it keeps, so they are
    /// copied, never freed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct NativeDeviceInfo
    {
        public IntPtr ReceivedUniqueId;
        public IntPtr ReceivedDeviceName;
        public IntPtr UniqueId;
        public IntPtr DeviceName;
        [MarshalAs(UnmanagedType.U1)] public bool DefaultDevice;

        public void CopyTo(ref WindowsDeviceInfo info)
        {
            info.DeviceName = Marshal.PtrToStringAnsi(DeviceName) ?? string.Empty;
            info.UniqueId = Marshal.PtrToStringAnsi(UniqueId) ?? string.Empty;
        }
    }

    /// <summary>
    /// Interop with the native engine library; every call takes the module handle first and then
    /// zero-based device indexes.
    /// </summary>
    internal static class WindowsMediaModuleNative
    {
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPlayoutDevice(IntPtr ptr, int index);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRecordingDevice(IntPtr ptr, int index);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCameraDevice(IntPtr ptr, int quality, int index);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void PlayoutDeviceName(IntPtr ptr, int index, ref NativeDeviceInfo info);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CameraDeviceName(IntPtr ptr, int index, ref NativeDeviceInfo info);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RecordingDeviceName(IntPtr ptr, int index, ref NativeDeviceInfo info);
    }
}
