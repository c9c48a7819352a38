using System;
using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// Information about a HMI protocol target
    /// </summary>
    [Serializable]
    public class HmiProtocolTarget : Protocols.ProtocolTarget
    {
        /// <summary>
        /// The driver prog id
        /// </summary>
        public string DriverProgId { get; set; }

        /// <summary>
        /// The absolute path where the configuration source file is located
        /// </summary>
        [XmlIgnore]
        public string AbsoluteCfgFileTemplatePath { get; set; }

        /// <summary>
        /// The path where the configuration source file is located relative to some root path
        /// </summary>
        public string RelativeCfgFileTemplatePath { get; set; }
    }
}
