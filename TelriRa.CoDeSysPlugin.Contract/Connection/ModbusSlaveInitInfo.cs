using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  ///   Provides resource to modbusSlave init infos.
  /// </summary>
  [DataContract]
  public class ModbusSlaveInitInfo
  {
    /// <summary>
    ///   Gets or sets the write offset.
    /// </summary>
    /// <value>
    ///   The write offset.
    /// </value>
    [DataMember]
    public int WriteOffset { get; set; }

    /// <summary>
    ///   Gets or sets the bit.
    /// </summary>
    /// <value>
    ///   The bit.
    /// </value>
    [DataMember]
    public int Bit { get; set; }

    /// <summary>
    ///   Gets or sets the value.
    /// </summary>
    /// <value>
    ///   The value.
    /// </value>
    [DataMember]
    public ulong Value { get; set; }

    /// <summary>
    ///   Gets or sets the default value.
    /// </summary>
    /// <value>
    ///   The default value.
    /// </value>
    [DataMember]
    public ulong DefaultValue { get; set; }

    /// <summary>
    ///   Gets or sets the length.
    /// </summary>
    /// <value>
    ///   The length.
    /// </value>
    [DataMember]
    public int Length { get; set; }

    /// <summary>
    ///   Gets or sets the name.
    /// </summary>
    /// <value>
    ///   The name.
    /// </value>
    [DataMember]
    public string Name { get; set; }

    /// <summary>
    ///   Gets or sets the description.
    /// </summary>
    /// <value>
    ///   The description.
    /// </value>
    [DataMember]
    public string Description { get; set; }
  }
}
