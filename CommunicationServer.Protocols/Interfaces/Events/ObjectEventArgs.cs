/*
 * Event data that wraps one arbitrary object; here it carries progress text strings.
 */
using System;

namespace CommunicationServer.Protocols.Interfaces.Events
{
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(object obj)
        {
            this.Object = obj;
        }

        public object Object { get; private set; }
    }
}
