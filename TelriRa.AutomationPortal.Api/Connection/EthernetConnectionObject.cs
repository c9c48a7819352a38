/*
 * Tags a connection between two connected objects as Ethernet, and all of its state and behaviour
 * come from ConnectionObject.
 */
using System;
using TelriRa.AutomationPortal.Api.Connection;


namespace TelriRa.AutomationPortal.Api.Connection
{
    [Serializable]
    public class EthernetConnectionObject : ConnectionObject
    {
        protected EthernetConnectionObject()
        {
        }

        public EthernetConnectionObject(ConnectedObject source, ConnectedObject destination)
            : base(source, destination)
        {
        }
    }
}
