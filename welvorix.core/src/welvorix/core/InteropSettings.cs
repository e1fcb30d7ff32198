/*
 * Passes global stack settings to native code in one packed struct, with strings as ANSI pointers
 * and bools as single bytes. With Pack = 1, sipport starts at the byte right after IPV6, so the
 * field order must mirror the native struct exactly.
 */
using System.Runtime.InteropServices;

namespace welvorix.core;

	[StructLayout(LayoutKind.Sequential, Pack = 1)] public struct InteropSettings
	{
		[MarshalAs(UnmanagedType.LPStr)] public string dns1;
		[MarshalAs(UnmanagedType.LPStr)] public string dns2;
		[MarshalAs(UnmanagedType.LPStr)] public string useragent;
		[MarshalAs(UnmanagedType.U1)] public bool forwardEnable;
		[MarshalAs(UnmanagedType.LPStr)] public string forwardNumber;
		[MarshalAs(UnmanagedType.U1)] public bool verifytls;
		[MarshalAs(UnmanagedType.U1)] public bool IPV6;
		public int sipport;
		public int defaultProfile;
		public int videoQuality;
		[MarshalAs(UnmanagedType.U1)] public bool videoEnable;
		[MarshalAs(UnmanagedType.LPStr)] public string remoteip;
		[MarshalAs(UnmanagedType.U1)] public bool enableSipLog;
	}
