/*
 * Owns a native media device module created from a MediaCore's native handle and a device-change
 * callback. Each count query and the test renderer pass the stored handle to MediaModuleNative,
 * and Dispose destroys the module.
 */
using System;
using welvorix.core;

namespace welvorix.business
{
	public class MediaDeviceModule : IDisposable
	{
		protected IntPtr handle;

		public IntPtr Handle() {
			return handle;
		}

    		// Specific cleanup for derived class
    		protected virtual void Dispose(bool disposing){
			// Zeroing the handle after destroying it makes a second Dispose call do nothing.
			if (handle != IntPtr.Zero) {
				MediaModuleNative.DestroyMediaDeviceModule(handle);
				handle = IntPtr.Zero;
			}
		}
    		
		// Public Dispose method
    		public void Dispose(){
			Dispose(true);
			System.GC.SuppressFinalize(this); // Prevent finalizer from running
		}

		public MediaDeviceModule(MediaCore mediaCore,DeviceChangedDelegate deviceChangedfunc)
		{
			handle = MediaModuleNative.CreateMediaDeviceModule(mediaCore.Handle(),deviceChangedfunc);
		}
		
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

		public void SetTestLocalRenderer(IntPtr localwindow,int width,int height)
		{
			MediaModuleNative.SetTestLocalRenderer(handle,localwindow,width,height);
		}

	}
}
