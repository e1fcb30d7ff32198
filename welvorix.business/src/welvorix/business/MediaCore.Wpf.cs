/*
 * Owns one native media core handle: the constructor creates it, Dispose destroys it, and Handle
 * exposes the raw pointer so other wrappers such as MediaDeviceModule can be built on it.
 */
using System;



using System.Runtime.Versioning;
using WelvoRix.Core;

namespace WelvoRix.Business
{
    public class MediaCore : IDisposable
    {

        private IntPtr handle;

        public IntPtr Handle()
        {
            return handle;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The handle is destroyed once and then cleared, so later calls do nothing.
            if (handle != IntPtr.Zero)
            {
                MediaCoreNative.DestroyMediaCore(handle);
                handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public MediaCore()
        {
            handle = MediaCoreNative.CreateMediaCore();
        }


    }
}
