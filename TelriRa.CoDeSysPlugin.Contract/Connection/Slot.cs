using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  ///   Describes the rack slot.
  /// </summary>
  [DataContract]
  public class Slot
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Slot"/> class.
    /// </summary>
    public Slot()
    {
      // StructName starts empty rather than null. Name, StructDefinition and CodesysDeviceInfo
      // stay null, and ValidParameterLength stays 0, until set.
      StructName = string.Empty;
      // A new slot counts as a digital input with no pins until configured, so IsDigital and IsIn
      // both report true for it.
      Type = SlotType.DigitalIn;
      // The list exists only for constructed instances. DataContractSerializer does not run this
      // constructor, so a deserialized slot without this member holds null.
      ModbusSlaveInitInfos = new List<ModbusSlaveInitInfo>();
      NumberOfPins = 0;
    }

    /// <summary>
    ///   Gets or sets the name.
    /// </summary>
    /// <value>
    ///   The name.
    /// </value>
    [DataMember]
    public string Name { get; set; }

    /// <summary>
    ///   Gets or sets the name of the struct.
    /// </summary>
    /// <value>
    ///   The name of the struct.
    /// </value>
    [DataMember]
    public string StructName { get; set; }

    /// <summary>
    ///   Gets or sets the type.
    /// </summary>
    /// <value>
    ///   The type.
    /// </value>
    [DataMember]
    public SlotType Type { get; set; }

    /// <summary>
    ///   Gets or sets the pins count.
    /// </summary>
    /// <value>
    ///   The pins count.
    /// </value>
    [DataMember]
    public int NumberOfPins { get; set; }

    /// <summary>
    /// Gets or sets the length of the valid parameter.
    /// </summary>
    /// <value>
    /// The length of the valid parameter.
    /// </value>
    [DataMember]
    public int ValidParameterLength { get; set; }

    /// <summary>
    /// Gets or sets the modbus slave infos.
    /// </summary>
    /// <value>
    /// The modbus slave infos.
    /// </value>
    [DataMember]
    public List<ModbusSlaveInitInfo> ModbusSlaveInitInfos { get; set; }

    /// <summary>
    ///   Gets or sets the struct definition.
    /// </summary>
    /// <value>
    ///   The struct definition.
    /// </value>
    [DataMember]
    public SlotStructDefinition StructDefinition { get; set; }

    /// <summary>
    ///   Gets or sets the codesys device information.
    /// </summary>
    /// <value>
    ///   The codesys device information.
    /// </value>
    [DataMember]
    public global::Portal.Api.Contract.CoDeSysDeviceInfo CodesysDeviceInfo { get; set; }
  }
}
