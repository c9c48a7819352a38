/*
 * Event data that hands a received or sent ITransferObject to message event handlers through a
 * public field.
 */
using System;

namespace CommunicationServer.Protocols.Interfaces.Events
{
    public class MessageEventArgs : EventArgs
    {
        public ITransferObject transferObject;

        public MessageEventArgs(ITransferObject transferObject)
        {
            this.transferObject=transferObject;
        }
    }
}
