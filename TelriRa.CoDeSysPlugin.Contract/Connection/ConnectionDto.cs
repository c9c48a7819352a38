/*
 * Base data contract for a device connection: name, device type and id, slots, device infos, a
 * generated GUID, and property and init-parameter lists. The KnownType list names nine subclasses
 * so they can be serialized where ConnectionDto is declared.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  [DataContract]
  [KnownType(typeof(EtherCatMasterConnectionDto))]
  [KnownType(typeof(EtherCatBFIConnectionDto))]
  [KnownType(typeof(EtherCatSlaveConnectionDto))]
  [KnownType(typeof(EtherCatServoConnectionDto))]
  [KnownType(typeof(ModbusTcpMasterConnectionDto))]
  [KnownType(typeof(ModbusTcpMasterBFIConnectionDto))]
  [KnownType(typeof(ModbusSerialMasterConnectionDto))]
  [KnownType(typeof(ModbusSerialMasterBfiConnectionDto))]
  [KnownType(typeof(ProgrammableIoConnectionDto))]
  public class ConnectionDto
  {
    /// <summary>
    /// DataContractSerializer does not run constructors when it deserializes. Lists missing from
    /// the data therefore stay null, and GenerateIoMapping is true by default only for objects
    /// built in code.
    /// </summary>
    public ConnectionDto()
    {
      Slots = new List<Slot>();
      CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>();
      PropertyDtos = new List<PropertyDto>();
      CoDeSysDeviceInitParameterDtos = new List<CoDeSysDeviceBfiInitParameterDto>();
      GenerateIoMapping = true;
    }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int DeviceType { get; set; }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public List<Slot> Slots { get; set; }
        [DataMember]
        public List<CoDeSysDeviceInfo> CoDeSysDeviceInfos { get; set; }
        /// <summary>
        /// Stays Guid.Empty until something assigns it.
        /// </summary>
        [DataMember]
        public Guid GeneratedCoDeSysGuid { get; set; }
        [DataMember]
        public List<PropertyDto> PropertyDtos { get; set; }

    [DataMember]
    public List<CoDeSysDeviceBfiInitParameterDto> CoDeSysDeviceInitParameterDtos { get; set; }

	  [DataMember]
	  public bool GenerateIoMapping { get; set; }
	  [DataMember]
	  public ParameterSupport ParameterSupport { get; set; }
  }
}
