/*
 * Describes a text message as eight raw pointers, not marshaled strings. A reader converts each
 * one itself with a Marshal.PtrToString method, checking for IntPtr.Zero first.
 */
using System;
using System.Runtime.InteropServices;

namespace welvorix.core;

    [StructLayout(LayoutKind.Sequential, Pack = 1)] public struct InteropTextMessageInfo
    {
        public IntPtr mText;
        public IntPtr mRemoteAor;
        public IntPtr mRemoteUser;
        public IntPtr mRemoteDisplayName;
        public IntPtr mLocalAor;
        public IntPtr mLocalUser;
        public IntPtr mLocalDisplayName;
        public IntPtr mContentType;
    }
