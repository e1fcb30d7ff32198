/*
 * Carries one XMPP account's connection settings to native code in a packed sequential layout,
 * with strings as ANSI pointers and bools as one byte. Port, ProfileId and Priority are 32-bit
 * ints, and field order must stay identical to the native struct so every offset matches.
 */
using System.Runtime.InteropServices;

namespace welvorix.core;

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct InteropXmppProfile
	{
		[MarshalAs(UnmanagedType.U1)]
		public bool active;
		[MarshalAs(UnmanagedType.LPStr)]
		public string AccountName;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Jid;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Password;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Domain;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Resource;
		[MarshalAs(UnmanagedType.LPStr)]
		public string DisplayName;
		[MarshalAs(UnmanagedType.LPStr)]
		public string Server;
		public int Port;
		public int ProfileId;
		[MarshalAs(UnmanagedType.U1)]
		public bool UseTLS;
		[MarshalAs(UnmanagedType.U1)]
		public bool VerifyCert;
		public int Priority;
	}
