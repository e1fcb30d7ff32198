/*
 * Declares the raw entry points into the "engine" library for the media device module. The module
 * is created from an existing native pointer plus a device-change callback, and every other call
 * takes the module pointer that creation returned. The module can report counts of playout, camera
 * and record devices, set a test local renderer window, and be destroyed.
 */
using welvorix.core;
using System;
using System.Runtime.InteropServices;


namespace welvorix.business
{
	public static class MediaModuleNative
	{
		/// <summary>
		/// The callback is passed as a native function pointer, so the caller must keep the
		/// delegate referenced for as long as the module may call it; the marshaller does not keep
		/// it alive after this call returns.
		/// </summary>
		[DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr CreateMediaDeviceModule(
			System.IntPtr ptr,
			[MarshalAs(UnmanagedType.FunctionPtr)] DeviceChangedDelegate deviceChangedfunc);

		[DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern void DestroyMediaDeviceModule(System.IntPtr ptr);

		[DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NumPlayoutDevices(System.IntPtr ptr);

		[DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NumCameraDevices(System.IntPtr ptr);

		[DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NumRecordDevices(System.IntPtr ptr);

		[DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetTestLocalRenderer(System.IntPtr ptr, System.IntPtr localwindow, int width, int height);
	}
}
