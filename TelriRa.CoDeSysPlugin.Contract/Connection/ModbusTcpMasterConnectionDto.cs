using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  ///   Modbus/TCP Master settings.
  /// </summary>
  [DataContract]
  public class ModbusTcpMasterConnectionDto : ModbusMasterConnectionDto
  {
    /// <summary>
    ///   Gets or sets the slave IP address.
    /// </summary>
    /// <value>
    /// The slave IP address.
    /// </value>
    [DataMember]
    public string SlaveIpAddress { get; set; }

    /// <summary>
    /// Gets or sets the size of the input occupied by the slave on the master.
    /// </summary>
    /// <value>
    /// The size of the input.
    /// </value>
    [DataMember]
    public int InputSize { get; set; }

    /// <summary>
    /// Gets or sets the size of the output occupied by the slave on the master.
    /// </summary>
    /// <value>
    /// The size of the output.
    /// </value>
    [DataMember]
    public int OutputSize { get; set; }

    /// <summary>
    /// Gets or sets the master IP address.
    /// </summary>
    /// <value>
    /// The master IP address.
    /// </value>
    [DataMember]
    public string MasterIpAddress { get; set; }
  }
}
