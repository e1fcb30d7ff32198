/*
 * Mirrors a native record of seven char pointers, laid out in order with one-byte packing; each
 * field stays a raw IntPtr and needs explicit conversion to a string.
 */
using System.Runtime.InteropServices;

namespace WelvoRix;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct InteropTextMessageInfo
{
    public IntPtr mText;                    // char*
    public IntPtr mRemoteAor;               // char*
    public IntPtr mRemoteUser;              // char*
    public IntPtr mRemoteDisplayName;       // char*
    public IntPtr mLocalAor;                // char*
    public IntPtr mLocalUser;               // char*
    public IntPtr mLocalDisplayName;        // char*
}
