using System.Runtime.Serialization;

namespace Portal.Api.Contract;

[DataContract]
public enum Level
{
    [EnumMember]
    NotSet,
    [EnumMember]
    Top,
    [EnumMember]
    Master,
    [EnumMember]
    Slave
}
