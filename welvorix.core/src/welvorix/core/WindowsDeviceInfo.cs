/*
 * Holds a device entry whose four text fields are all raw pointers, followed by a one-byte flag.
 * With Pack = 1 it is 33 bytes in a 64-bit process and 17 in a 32-bit one.
 */
using System;
using System.Runtime.InteropServices;

namespace welvorix.core;

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct WindowsDeviceInfo : DeviceInfo
	{
		public IntPtr ReceivedUniqueId;
		public IntPtr ReceivedDeviceName;
		public IntPtr UniqueId;
		public IntPtr DeviceName;
		[MarshalAs(UnmanagedType.U1)] public bool DefaultDevice;
	}
