namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  using System.Runtime.Serialization;

  /// <summary>
  ///   ModbusTcpMaster BFI DTO class.
  /// </summary>
  [DataContract]
  public class ModbusTcpMasterBFIConnectionDto : ModbusTcpMasterConnectionDto
  {
    /// <summary>
    ///   Gets or sets the cycle time.
    /// </summary>
    /// <value>
    ///   The cycle time.
    /// </value>
    [DataMember]
    public int CycleTime { get; set; }
  }
}
