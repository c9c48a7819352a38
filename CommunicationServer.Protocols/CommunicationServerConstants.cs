/*
 * Shared string constants: the database file extension, given without its dot, and a keyboard
 * marker. The nested Texts class holds status and error messages.
 */
using System;

namespace CommunicationServer.Protocols
{
    public class CommunicationServerConstants
    {
        /// <summary>
        /// Has no leading dot; IsDatabaseFile passes it through a resource format string before
        /// comparing it with Path.GetExtension.
        /// </summary>
        public const string DatabaseFileExtension = "sdf";
        public const string NoKeyboardInstalled = "NoKeyboardInstalled";

        public class Texts
        {
            public const string SendingTerminalInfo = "Sending terminal info";
            public const string DeletingFiles = "Deleting files";
            /// <summary>
            /// Composite format string: {0} and {1} must be supplied through string.Format.
            /// </summary>
            public const string ErrorDeleting = "Error deleting {0} ({1}).";
            public const string SendingFiles = "Sending files";
            public const string TransferReady = "Transfer Ready";
            public const string CorruptDocument = "Corrupt document";
            public const string UnknownCommand = "Unknown command";
            public const string MemoryCardNotFound = "Memory card not found!";
            public const string TerminalOutOfDiskSpace = "Terminal out of disk space!";
            /// <summary>
            /// Ends with a space, so whatever follows is appended directly after it.
            /// </summary>
            public const string ErrorWriting = "Error writing ";
        }
    }
}
