/*
 * Collects recipient addresses and attachment paths in two lists, which are never cleared, so a
 * later send repeats them. SendMailPopup copies each list into a block of unmanaged memory as an
 * array of native descriptors, hangs both blocks on a MapiMessage and calls MAPISendMail. A
 * finally block frees both blocks after the call, whether it returns or throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Opens a new mail in the user's mail program (Simple MAPI, mapi32.dll) with recipients and
    /// attachments added beforehand.
    /// </summary>
    public class MAPI
    {
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;

        private readonly List<string> _attachments = new List<string>();
        private readonly List<string> _recipients = new List<string>();

        public void AddAttachment(string path)
        {
            _attachments.Add(path);
        }

        public void AddRecipientTo(string email)
        {
            _recipients.Add(email);
        }

        /// <summary>
        /// Shows the new mail for the user to send; returns the MAPI result (0 on success).
        /// </summary>
        public int SendMailPopup(string subject, string body)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            var recipients = AllocArray(_recipients, email => new MapiRecipDesc { recipClass = MAPI_TO, name = email, address = "SMTP:" + email });
            // Position -1 places the attachment nowhere in the body text, and name is only the
            // file part of the path.
            var files = AllocArray(_attachments, path => new MapiFileDesc { position = -1, path = path, name = System.IO.Path.GetFileName(path) });
            try
            {
                // The counts must match the blocks, and an empty list pairs a count of 0 with
                // IntPtr.Zero from AllocArray.
                message.recipCount = _recipients.Count;
                message.recips = recipients;
                message.fileCount = _attachments.Count;
                message.files = files;
                // The flags combine to 0x1 | 0x8 = 0x9: a logon prompt if one is needed, and the
                // mail shown to the user rather than sent at once.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            finally
            {
                // Free is given the same counts the blocks were built from, so it destroys exactly
                // the structures written there.
                Free<MapiRecipDesc>(recipients, _recipients.Count);
                Free<MapiFileDesc>(files, _attachments.Count);
            }
        }

        /// <summary>
        /// Writes every item's structure into one block at offset i * size, so three recipients of
        /// size S sit at 0, S and 2S; an empty list allocates nothing and gives IntPtr.Zero.
        /// </summary>
        private static IntPtr AllocArray<TSource, T>(List<TSource> items, Func<TSource, T> make)
        {
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }
            var size = Marshal.SizeOf<T>();
            var block = Marshal.AllocHGlobal(size * items.Count);
            for (var i = 0; i < items.Count; i++)
            {
                Marshal.StructureToPtr(make(items[i]), block + i * size, false);
            }
            return block;
        }

        private static void Free<T>(IntPtr block, int count)
        {
            // This matches the IntPtr.Zero that AllocArray returns for an empty list.
            if (block == IntPtr.Zero)
            {
                return;
            }
            var size = Marshal.SizeOf<T>();
            for (var i = 0; i < count; i++)
            {
                // DestroyStructure releases the unmanaged strings that StructureToPtr made for
                // each entry before the block itself is freed.
                Marshal.DestroyStructure<T>(block + i * size);
            }
            Marshal.FreeHGlobal(block);
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// A class, so it reaches the native call as a pointer to the structure; the field order
        /// must stay as the native layout has it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
