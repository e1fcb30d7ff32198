using System;



using System.Runtime.Versioning;
using WelvoRix.Core;

namespace WelvoRix.Business
{
    /// <summary>
    /// Owns a native media core handle that is created in the constructor and destroyed on Dispose.
    /// </summary>
    public class MediaCore : IDisposable
    {

        private IntPtr handle;

        public IntPtr Handle()
        {
            return handle;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The handle is destroyed unconditionally, so calling Dispose twice destroys it twice.
            MediaCoreNative.DestroyMediaCore(handle);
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
