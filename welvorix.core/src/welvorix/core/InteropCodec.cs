using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// This struct is used to transfer information about codecs the user
/// can chose for audio. The codec names and the indexes for their
/// display order are provided by the C media library in resiplib,
/// and converted to arrays of this data type in WelvoRixManager.cs.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct InteropCodec
{
    /// <summary>
    /// Struct layout must match the native codec record; the bool is one byte to match it.
    /// </summary>
    [MarshalAs(UnmanagedType.U1)] public bool enabled;
    public string codecname;
    /// <summary>
    /// seqno sets the display order of the codec in the list.
    /// </summary>
    public int seqno;
}
