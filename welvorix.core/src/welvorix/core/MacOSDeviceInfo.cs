/*
 * Holds a device entry made of two raw pointers, two marshaled ANSI strings and a one-byte flag.
 * With Pack = 1 it is 33 bytes in a 64-bit process.
 */
using System;
using System.Runtime.InteropServices;

namespace welvorix.core;

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct MacOSDeviceInfo : DeviceInfo
	{
		public IntPtr ReceivedUniqueId;
		public IntPtr ReceivedDeviceName;
		[MarshalAs(UnmanagedType.LPStr)] public string UniqueId;
		[MarshalAs(UnmanagedType.LPStr)] public string DeviceName;
		[MarshalAs(UnmanagedType.U1)] public bool DefaultDevice;
	}
