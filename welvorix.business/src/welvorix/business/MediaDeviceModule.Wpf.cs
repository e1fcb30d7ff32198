/*
 * Wraps a native media device module created on a MediaCore handle, with a callback for device
 * changes. Device counts and the test renderer call the native library with this handle, and
 * Dispose destroys it once and clears it.
 */
using System;

using System.Runtime.Versioning;
using WelvoRix.Core;


namespace WelvoRix.Business
{
    public class MediaDeviceModule : IDisposable
    {
        /// <summary>
        /// Protected, so derived classes can read and replace the native handle.
        /// </summary>
        protected IntPtr handle;

        public IntPtr Handle()
        {
            return handle;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The handle is destroyed on the first Dispose call and cleared afterwards.
            if (handle != IntPtr.Zero)
            {
                MediaModuleNative.DestroyMediaDeviceModule(handle);
                handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public MediaDeviceModule(MediaCore mediaCore, DeviceChangedDelegate deviceChangedfunc )
        {
            // The core handle is read only here, so a MediaCore that was already disposed would
            // pass IntPtr.Zero.
            handle = MediaModuleNative.CreateMediaDeviceModule(mediaCore.Handle(), deviceChangedfunc );
        }

        /// <summary>
        /// These counts pass the current handle, which is IntPtr.Zero after Dispose.
        /// </summary>
        public Int32 NumPlayoutDevices()
        {
            return MediaModuleNative.NumPlayoutDevices(handle);
        }

        public Int32 NumCameraDevices()
        {
            return MediaModuleNative.NumCameraDevices(handle);
        }

        public Int32 NumRecordDevices()
        {
            return MediaModuleNative.NumRecordDevices(handle);
        }


        public void SetTestLocalRenderer(IntPtr localwindow, int width, int height)
        {
            
            // Passes a native window handle and its pixel size for local preview rendering.
            MediaModuleNative.SetTestLocalRenderer(handle, localwindow, width, height);

        }
    }
}
