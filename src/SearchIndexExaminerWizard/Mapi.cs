/*
 * Sends a mail through Simple MAPI with entry points resolved at run time. The static init loads
 * the library and binds logon, send and logoff delegates that every instance shares, and uninit
 * frees the library again. An instance then calls Logon, adds recipients with AddRecip, calls Send
 * and finally Logoff. Each of these calls except Logoff stores its return code in lastError, which
 * Error turns into text such as "MAPI_E_FAILURE (2)".
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// Sends mail through Simple MAPI. MAPI32.DLL is loaded at run time through NativeMethods, so
    /// the program also starts where no mail client is installed.
    /// </summary>
    internal class Mapi
    {
        /// <summary>
        /// Signatures of the three Simple MAPI calls, stdcall like the library's exports; init
        /// builds the delegates from raw addresses.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint MAPILogon(IntPtr uiParam, string profileName, string password, uint flags, uint reserved, out IntPtr session);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint MAPISendMail(IntPtr session, IntPtr uiParam, ref MapiMessage message, uint flags, uint reserved);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint MAPILogoff(IntPtr session, IntPtr uiParam, uint flags, uint reserved);

        /// <summary>
        /// Mirrors the Simple MAPI message layout field by field, with ANSI strings. Send fills
        /// only subject, note text and recipients, leaving originator and files empty.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiMessage
        {
            public uint reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public uint flags;
            public IntPtr originator;
            public uint recipCount;
            public IntPtr recips;
            public uint fileCount;
            public IntPtr files;
        }

        /// <summary>
        /// One recipient entry. Send copies these into a contiguous native block, so field order
        /// and sizes must match MAPI's layout: 40 bytes with padding in a 64-bit process, 24 in a
        /// 32-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public uint reserved;
            public uint recipClass;
            public string name;
            public string address;
            public uint entryIdSize;
            public IntPtr entryId;
        }

        private const uint MAPI_TO = 1;
        private const uint MAPI_CC = 2;
        private const uint MAPI_LOGON_UI = 0x1;

        /// <summary>
        /// Simple MAPI's return codes, indexed by their value.
        /// </summary>
        private static readonly string[] errorNames = new string[]
        {
            "SUCCESS_SUCCESS", "MAPI_USER_ABORT", "MAPI_E_FAILURE", "MAPI_E_LOGIN_FAILURE",
            "MAPI_E_DISK_FULL", "MAPI_E_INSUFFICIENT_MEMORY", "MAPI_E_ACCESS_DENIED", "",
            "MAPI_E_TOO_MANY_SESSIONS", "MAPI_E_TOO_MANY_FILES", "MAPI_E_TOO_MANY_RECIPIENTS",
            "MAPI_E_ATTACHMENT_NOT_FOUND", "MAPI_E_ATTACHMENT_OPEN_FAILURE",
            "MAPI_E_ATTACHMENT_WRITE_FAILURE", "MAPI_E_UNKNOWN_RECIPIENT", "MAPI_E_BAD_RECIPTYPE",
            "MAPI_E_NO_MESSAGES", "MAPI_E_INVALID_MESSAGE", "MAPI_E_TEXT_TOO_LARGE",
            "MAPI_E_INVALID_SESSION", "MAPI_E_TYPE_NOT_SUPPORTED", "MAPI_E_AMBIGUOUS_RECIPIENT",
            "MAPI_E_MESSAGE_IN_USE", "MAPI_E_NETWORK_FAILURE", "MAPI_E_INVALID_EDITFIELDS",
            "MAPI_E_INVALID_RECIPS", "MAPI_E_NOT_SUPPORTED"
        };

        /// <summary>
        /// One loaded library and one set of delegates for the whole process; Logon, Send and
        /// Logoff on any instance need init to have returned true first.
        /// </summary>
        private static IntPtr library = IntPtr.Zero;
        private static MAPILogon logon;
        private static MAPISendMail sendMail;
        private static MAPILogoff logoff;

        private IntPtr session = IntPtr.Zero;
        private List<MapiRecipDesc> recipients = new List<MapiRecipDesc>();
        private uint lastError = 0;

        /// <summary>
        /// Loads MAPI32.DLL and resolves its three calls; false when any of them is missing.
        /// </summary>
        public static bool init()
        {
            library = NativeMethods.LoadLibrary("MAPI32.DLL");
            if (library == IntPtr.Zero)
            {
                return false;
            }
            IntPtr logonAddress = NativeMethods.GetProcAddress(library, "MAPILogon");
            IntPtr sendMailAddress = NativeMethods.GetProcAddress(library, "MAPISendMail");
            IntPtr logoffAddress = NativeMethods.GetProcAddress(library, "MAPILogoff");
            // With an export missing, the library is freed at once, so a false result leaves
            // nothing loaded.
            if (logonAddress == IntPtr.Zero || sendMailAddress == IntPtr.Zero || logoffAddress == IntPtr.Zero)
            {
                uninit();
                return false;
            }
            logon = (MAPILogon)Marshal.GetDelegateForFunctionPointer(logonAddress, typeof(MAPILogon));
            sendMail = (MAPISendMail)Marshal.GetDelegateForFunctionPointer(sendMailAddress, typeof(MAPISendMail));
            logoff = (MAPILogoff)Marshal.GetDelegateForFunctionPointer(logoffAddress, typeof(MAPILogoff));
            return true;
        }

        public static void uninit()
        {
            if (library != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(library);
                library = IntPtr.Zero;
            }
        }

        public bool Logon(IntPtr window)
        {
            // A null profile and password with MAPI_LOGON_UI let MAPI pick the profile or ask the
            // user; the session handle is kept for Send and Logoff.
            lastError = logon(window, null, null, MAPI_LOGON_UI, 0, out session);
            return lastError == 0;
        }

        public void AddRecip(string name, string address, bool cc)
        {
            MapiRecipDesc recipient = new MapiRecipDesc();
            recipient.recipClass = cc ? MAPI_CC : MAPI_TO;
            recipient.name = name;
            recipient.address = address;
            recipients.Add(recipient);
        }

        public bool Send(string subject, string body)
        {
            MapiMessage message = new MapiMessage();
            message.subject = subject;
            message.noteText = body;

            // The recipients go to MAPI as one native array.
            int size = Marshal.SizeOf(typeof(MapiRecipDesc));
            message.recipCount = (uint)recipients.Count;
            // Recipient n goes at recips + n * size; with two recipients in a 64-bit process, the
            // second starts 40 bytes in.
            message.recips = Marshal.AllocHGlobal(size * recipients.Count);
            for (int n = 0; n < recipients.Count; n++)
            {
                // The block is freshly allocated, so there is no old content for StructureToPtr to
                // free.
                Marshal.StructureToPtr(recipients[n], new IntPtr(message.recips.ToInt64() + n * size), false);
            }

            // Flags of zero send without showing any dialog.
            lastError = sendMail(session, IntPtr.Zero, ref message, 0, 0);

            for (int n = 0; n < recipients.Count; n++)
            {
                // DestroyStructure frees the ANSI string copies made for each name and address;
                // freeing only the block would leave them allocated.
                Marshal.DestroyStructure(new IntPtr(message.recips.ToInt64() + n * size), typeof(MapiRecipDesc));
            }
            Marshal.FreeHGlobal(message.recips);
            // The recipient list is not cleared, so a later Send on the same instance goes to the
            // same recipients again.
            return lastError == 0;
        }

        public void Logoff()
        {
            logoff(session, IntPtr.Zero, 0, 0);
            // Cleared so the instance no longer holds the ended session's handle.
            session = IntPtr.Zero;
        }

        /// <summary>
        /// Describes the return code of the last MAPI call.
        /// </summary>
        public string Error()
        {
            // Codes past the table get the generic name: 2 gives "MAPI_E_FAILURE (2)", 40 gives
            // "MAPI error (40)".
            string name = lastError < errorNames.Length ? errorNames[lastError] : "MAPI error";
            return name + " (" + lastError + ")";
        }
    }
}
