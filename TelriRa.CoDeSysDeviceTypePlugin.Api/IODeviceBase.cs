using System;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    /// Defines base class for  CoDeSys IODevice
    /// </summary>
    [Serializable]
    public class IODeviceBase : CodeSysSlaveDevice
    {
        /// <summary>
        /// Gets or sets how many power IODevice needs 
        /// </summary>
        public int Power { get; set; }

        /// <summary>
        /// Gets or sets ProductFamily based on PropertyStructure name from IODeviceId programm parameter
        /// </summary>
        public string ProductFamily { get; set; }

        /// <summary>
        /// Gets or sets parameter support bits 
        /// </summary>
        public ParameterSupport ParameterSupport { get; set; }
    }
}
