/*
 * Wraps an engine pointer in a SafeHandle where 0 and -1 count as invalid.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace WelvoRix.Business;

internal class SipEngineSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    public SipEngineSafeHandle() : base(true)
    {
    }

    public IntPtr Ptr => handle;

    protected override bool ReleaseHandle()
    {
        return true;
    }
}
