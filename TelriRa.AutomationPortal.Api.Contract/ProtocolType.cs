using System.Runtime.Serialization;

namespace Portal.Api.Contract;

/// <summary>
/// Serialized by member name. A new member needs [EnumMember] too, or serializing it fails.
/// </summary>
[DataContract]
public enum ProtocolType
{
    [EnumMember]
    NotSet,
    [EnumMember]
    Serial,     // Serial Protocols (RS232/422/485)
    [EnumMember]
    Ethernet,   // TCP/IP (Ethernet, WiFi, DSL, etc)
    [EnumMember]
    EtherCat,   // EtherCAT
    [EnumMember]
    ModbusTcp,
    [EnumMember]
    Mls3
}
