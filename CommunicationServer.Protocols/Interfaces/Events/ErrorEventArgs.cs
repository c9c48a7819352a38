/*
 * Event data that carries the Exception for an error event; the property is settable.
 */
using System;

namespace CommunicationServer.Protocols.Interfaces.Events
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception error)
        {
            this.Error = error;
        }

        public Exception Error { get; set; }
    }
}
