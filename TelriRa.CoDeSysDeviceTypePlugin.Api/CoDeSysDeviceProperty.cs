using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    /// Property subtype whose three members are all held in the base value store and written as XML
    /// attributes, so ParameterId, Level and ProtocolType appear on the property's element.
    /// </summary>
    [System.Serializable]
    public class CoDeSysDeviceProperty : Property
    {
        /// <summary>
        /// Parameter Id for holding channel objects id in Device root
        /// </summary>
        [XmlAttribute]
        public long ParameterId { get { return GetValue<long>(); } set { SetValue(value); } }

        /// <summary>
        /// Level of the channel object in device tree
        /// </summary>
        [XmlAttribute]
        public Level Level { get { return GetValue<Level>(); } set { SetValue(value); } }

        /// <summary>
        /// Protocol type of the channel service for programming object
        /// </summary>
        [XmlAttribute]
        public ProtocolType ProtocolType { get { return GetValue<ProtocolType>(); } set { SetValue(value); } }
    }
}
