using System;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Connection
{
    [Serializable]
    public class Connector : ModelBase, IConnector
    {
        /// <summary>
        /// XmlSerializer requires this public parameterless constructor.
        /// </summary>
        public Connector()
        {
        }

        public string Name
        {
            get { return GetValue<string>("Name"); }
            set { SetValue(value, "Name"); }
        }

        /// <summary>
        /// XML skips Type; it is written and read through TypeSerialized under the element "Type".
        /// The stored key stays lowercase "type".
        /// </summary>
        [XmlIgnore]
        public string Type
        {
            get { return GetValue<string>("type"); }
            set { SetValue(value, "type"); }
        }

        /// <summary>
        /// The variable used for serialization. To not break existing implementation, it is called "type" with an 
        /// uppercase. That means:
        ///     1. Old connectors will try and find Type using the correct path.
        ///     2. New connectors will correctly read "Type" instead of "FullType" like previously done.
        /// </summary>
        [XmlElement("Type")]
        public string TypeSerialized
        {
            get { return Type; }
            // Every value read from XML passes through MapTypeName, so an unrecognised name is
            // stored as an empty string.
            set { Type = MapTypeName(value); }
        }

        public Point RelativePositionToDevice
        {
            get { return GetValue<Point>("RelativePositionToDevice"); }
            set { SetValue(value, "RelativePositionToDevice"); }
        }

        private string MapTypeName(string typeName)
        {
            if (!string.IsNullOrEmpty(typeName))
            {
                // This matches case-insensitively against the public static field names of
                // ConnectorTypes and returns the field's own spelling; "plug" becomes "Plug" if a
                // field Plug exists.
                var type = typeof(ConnectorTypes).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).Select(c => c.Name).FirstOrDefault(c => c.Equals(typeName, StringComparison.OrdinalIgnoreCase));
                return type ?? string.Empty;
            }

            return string.Empty;
        }

        Guid IConnector.Id
        {
            get { return base.Id; }
        }

        IPortalObject IConnector.PortalObject
        {
            get { return base.PortalObject; }
        }
    }
}
