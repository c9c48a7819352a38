/*
 * Data contract identifying a device by string id, integer type and version string.
 */
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Device
{
    [DataContract]
    public class DeviceIdentificationDto
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public int   Type { get; set; }
        [DataMember]
        public string Version { get; set; }
    }
}
