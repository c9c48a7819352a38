using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  /// Provides metadata about a device property.
  /// </summary>
  [DataContract]
  [KnownType(typeof(CoDeSysDevicePropertyDto))]
  [KnownType(typeof(ServoScalingPropertyDto))]
  public class PropertyDto
  {
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>
    /// The value.
    /// </value>
    [DataMember]
    public string Value { get; set; }
  }
}
