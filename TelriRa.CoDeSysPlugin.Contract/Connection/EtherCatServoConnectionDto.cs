using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  /// Represents a connection between CODESYS ITF and CODESYS GenericDevice.
  /// CODESYS GenericDevice represents a generic EtherCAT servo which may contain information about the axis type (modulo/finite)
  /// </summary>
  [DataContract]
  public class EtherCatServoConnectionDto : EtherCatSlaveConnectionDto
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="EtherCatServoConnectionDto"/> class
    /// </summary>
    public EtherCatServoConnectionDto()
    {
      // Only instances built through this constructor start with an empty list.
      // DataContractSerializer skips constructors, so a deserialized instance lacking this member
      // holds null. FiniteAxisType defaults to false, which means modulo.
      CoDeSysDevicePropertyDtos = new List<CoDeSysDevicePropertyDto>();
    }

    /// <summary>
    /// Gets or sets a value indicating whether the axis type is finite or not. If false it is treated as modulo axis
    /// </summary>
    /// <value><c>true</c> if finite axis type; otherwise, <c>false</c>.</value>
    [DataMember]
    public bool FiniteAxisType { get; set; }

    /// <summary>
    /// Gets or sets the CoDeSys device properties
    /// </summary>
    /// <value>
    /// The CoDeSys device properties.
    /// </value>
    [DataMember]
    public List<CoDeSysDevicePropertyDto> CoDeSysDevicePropertyDtos { get; set; }
  }
}
