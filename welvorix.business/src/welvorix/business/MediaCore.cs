/*
 * Owns one native media core, created in the constructor and destroyed at most once by Dispose.
 * Handle exposes the raw pointer so other native wrappers can use it, such as the SipEngine
 * constructor; after disposal it returns IntPtr.Zero.
 */
using welvorix.core;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace welvorix.business
{
	public class MediaCore : IDisposable
	{
		private IntPtr handle;

		protected virtual void Dispose(Boolean disposing)
		{
			// Swapping in zero atomically means only one Dispose call, even on two threads, gets
			// the live pointer to destroy.
			var mediacore = Interlocked.Exchange(ref handle, IntPtr.Zero);

			if (mediacore != IntPtr.Zero)
				MediaCoreNative.DestroyMediaCore(mediacore);
		}

		public IntPtr Handle()
		{
			return handle;
		}

		// Implement IDisposable.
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

	internal static class MediaCoreNative
	{
		[DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr CreateMediaCore();

		[DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyMediaCore(IntPtr ptr);
	}
}
