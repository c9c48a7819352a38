using System;
using System.Runtime.Serialization;

namespace Portal.Api.Contract
{
    /// <summary>
    /// Stores the device information to create a new CoDeSys project.
    /// </summary>
    [DataContract]
    [Serializable]
    public class CoDeSysDeviceInfo
    {
        /// <summary>
        /// The type of the device e.g. UM2350 = 322.
        /// </summary>
        [DataMember]
        public int Type { get; set; }

        /// <summary>
        /// The id of the device e.g. UM2350 = 0000 0140 1A3C 0000.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// The version of the device in the format: xx.xx.xx.xx e.g. UM2350= 01.01.00.00.
        /// </summary>
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// The connector of device. Alternativ Ethernet = 0 or Serial RS 232 = 16.
        /// </summary>
        [DataMember]
        public CoDeSysConnector Connector { get; set; }

        /// <summary>
        /// Gets or sets the access level.
        /// </summary>
        [DataMember]
        public Level Level { get; set; }

        /// <summary>
        /// Gets or sets the device description path.
        /// </summary>
        [DataMember]
        [Obsolete("Possibly obsolete, not used anywhere. Remove this if needed.")]
        public string DeviceDescriptionPath { get; set; }

        /// <summary>
        /// The device name for the project.
        /// </summary>
        [DataMember]
        public string DeviceName { get; set; }
    }
}
