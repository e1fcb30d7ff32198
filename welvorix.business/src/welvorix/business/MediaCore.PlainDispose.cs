using System;

namespace welvorix.business
{
	/// <summary>
	/// Owns a native media core handle; Dispose destroys it once and zeroes it so repeat calls do
	/// nothing.
	/// </summary>
	public class  MediaCore : IDisposable
	{
		IntPtr handle;

		public IntPtr Handle() {
			return handle;
		}

    		// Specific cleanup for derived class
    		protected virtual void Dispose(bool disposing){
			if (handle != IntPtr.Zero) {
				MediaCoreNative.DestroyMediaCore(handle);
				handle = IntPtr.Zero;
			}
		}

    		// Public Dispose method
    		public void Dispose(){
			Dispose(true);
			// There is no finalizer, so an undisposed instance never destroys its handle.
			GC.SuppressFinalize(this); // Prevent finalizer from running
		}


		public MediaCore()
		{
			handle = MediaCoreNative.CreateMediaCore();
		}
	}
}
