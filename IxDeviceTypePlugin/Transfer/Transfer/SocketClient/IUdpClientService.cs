/*
 * Declares a UDP client for terminals: open or close it, broadcast commands or send them to one IP
 * address, and get events for terminal replies and failures.
 */
using System;
using System.Threading;

namespace TelriRa.IxDeviceTypePlugin.Transfer.Transfer.SocketClient
{
    public interface IUdpClientService
    {
        bool IsOpen { get; }

        event EventHandler ConnectedTerminalReply;

        /// <summary>
        /// Because Failed is a ThreadExceptionEventHandler, handlers read the exception from
        /// ThreadExceptionEventArgs.Exception.
        /// </summary>
        event ThreadExceptionEventHandler Failed;

        void BroadcastCommand(string command);

        void RequestConnectedTerminals();

        void Close();

        void Open();

        void SendCloseProject(string ipAddress);

        void SendCommand(string command, string ipAddress);

        void SendDateTime(string ipAddress, DateTime dateTime);

        void SendIMEFontFileName(string ipAddress, string fontFileName);

        void SendIsUnicodeProjectNameSupported(string ipAddress);

        /// <summary>
        /// The default of true is an optional parameter, so callers compile it into their own code.
        /// </summary>
        void SendRebootTerminal(string ipAddress, bool startProject = true);

        void SendStartCommunicationServer(string ipAddress);

        void SendStartProject(string ipAddress, string path);

        void SendStartProjectUnicode(string ipAddress, string path);

        void SendStopCommunicationServer(string ipAddress);
    }
}
