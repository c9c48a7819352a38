/*
 * A serializable reference to one end of a connection, naming a portal object and a port. Id
 * follows the attached PortalObject when there is one and otherwise a stored value, which XML
 * serialization keeps because PortalObject is ignored.
 */
using System;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.Common.Assertion;

namespace TelriRa.AutomationPortal.Api.Connection
{
    [System.Serializable]
    public sealed class ConnectedObject : IConnectedObject
    {
        private Guid m_Id;

        /// <summary>
        /// The parameterless constructor is for XML deserialization, which sets Id while
        /// PortalObject is still null.
        /// </summary>
        public ConnectedObject()
        {
        }

        public ConnectedObject(IPortalObject portalObject, string portName)
        {
            Assert.IsNotNull(portalObject);
            Assert.IsNotNullOrWhiteSpace(portName);

            PortalObject = portalObject;
            PortName = portName;
        }

        public Guid Id
        {
            get => PortalObject?.Id ?? m_Id;
            set
            {
                Assert.IsNull(PortalObject, "Id cannot be set if PortalObject exists.");
                m_Id = value;
            }
        }

        [XmlIgnore]
        public IPortalObject PortalObject { get; set; }

        public string PortName { get; set; }

        public string ConnectorType { get; set; }
    }
}
