/*
 * Defines a data-contract enum whose members serialize by name, so renaming a member changes the
 * value sent over the wire.
 */
using System.Runtime.Serialization;

namespace Portal.Api.Contract;

[DataContract]
public enum Level
{
    /// <summary>
    /// NotSet comes first, so it is the zero default of any unassigned Level.
    /// </summary>
    [EnumMember]
    NotSet,
    [EnumMember]
    Top,
    [EnumMember]
    Master,
    [EnumMember]
    Slave,
    [EnumMember]
    Device,
    [EnumMember]
    SubDevice,
    [EnumMember]
    Controller,
    [EnumMember]
    BeckhoffCoupler,
    [EnumMember]
    Firmware,
    [EnumMember]
    InApp,
    [EnumMember]
    Information,
    [EnumMember]
    Success,
    [EnumMember]
    Warning
}
