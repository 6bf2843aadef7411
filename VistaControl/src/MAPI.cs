/*
 * Builds a Simple MAPI message from the collected recipients and attachments and passes it to
 * MAPISendMail with flags that let the mail program log on and show its own send window. ToArray
 * copies each recipient or attachment into one unmanaged block of marshalled structures.
 * SendMailPopup releases both blocks in a finally, so they are freed whether the call returns or
 * throws. TextFile writes the report text to a file.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PeldaRa
{
    /// <summary>
    /// An e-mail through the Windows Simple MAPI (MAPI32.DLL): recipients and attachments are
    /// collected, SendMailPopup opens the mail program's window to send it.
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// Standard Simple MAPI values: logon UI and dialog flags for the call, the
        /// primary-recipient class, and the return code of a user abort.
        /// </summary>
        const int MAPI_LOGON_UI = 0x1;
        const int MAPI_DIALOG = 0x8;
        const int MAPI_TO = 1;
        const int MAPI_USER_ABORT = 1;

        readonly List<string> recipients = new List<string>();
        readonly List<string> attachments = new List<string>();

        public void AddRecipientTo(string address)
        {
            recipients.Add(address);
        }

        public void AddAttachment(string filename)
        {
            attachments.Add(filename);
        }

        /// <summary>
        /// Throws when MAPI reports an error; the user closing the window is none.
        /// </summary>
        public void SendMailPopup(string subject, string body)
        {
            MapiMessage message = new MapiMessage { subject = subject, noteText = body };
            message.recipCount = recipients.Count;
            // The "SMTP:" prefix gives MAPI the address type together with the address, so it
            // needs no address book lookup.
            message.recips = ToArray(recipients, address => new MapiRecipDesc { recipClass = MAPI_TO, name = address, address = "SMTP:" + address });
            message.fileCount = attachments.Count;
            // Position -1 keeps the attachment out of the body text; the name shown is the file
            // name without its folder.
            message.files = ToArray(attachments, file => new MapiFileDesc { position = -1, path = file, name = System.IO.Path.GetFileName(file) });
            try
            {
                int error = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                // MAPISendMail returns 0 on success and 1 when the user aborts, so only codes of 2
                // and up throw; for example 1 returns quietly, 2 throws.
                if (error > MAPI_USER_ABORT)
                    throw new Exception("MAPISendMail failed with error " + error);
            }
            finally
            {
                // The counts passed here must be the ones ToArray used, so that every marshalled
                // element is destroyed.
                Free<MapiRecipDesc>(message.recips, recipients.Count);
                Free<MapiFileDesc>(message.files, attachments.Count);
            }
        }

        /// <summary>
        /// For an empty list no memory is taken and IntPtr.Zero is returned; otherwise element i
        /// lands at offset i * size, e.g. two recipients sit at 0 and size. The last argument is
        /// false because the new block holds no old structures to free.
        /// </summary>
        static IntPtr ToArray<T>(List<string> items, Func<string, T> create)
        {
            if (items.Count == 0)
                return IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(T));
            IntPtr array = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; i++)
                Marshal.StructureToPtr(create(items[i]), array + i * size, false);
            return array;
        }

        /// <summary>
        /// DestroyStructure frees the strings marshalled into each element before FreeHGlobal
        /// releases the block itself; IntPtr.Zero from an empty list is skipped.
        /// </summary>
        static void Free<T>(IntPtr array, int count)
        {
            if (array == IntPtr.Zero)
                return;
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
                Marshal.DestroyStructure(array + i * size, typeof(T));
            Marshal.FreeHGlobal(array);
        }

        /// <summary>
        /// CharSet.Ansi marshals all strings of the call and its structures as ANSI text.
        /// </summary>
        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Being a class, MapiMessage is passed to MAPISendMail as a pointer to its fields, whose
        /// order must match the native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        class MapiMessage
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
        struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }

    /// <summary>
    /// Text files of the exception report.
    /// </summary>
    public static class TextFile
    {
        /// <summary>
        /// An existing file of that name is overwritten.
        /// </summary>
        public static void SaveStringToFile(string filename, string text)
        {
            System.IO.File.WriteAllText(filename, text);
        }
    }
}
