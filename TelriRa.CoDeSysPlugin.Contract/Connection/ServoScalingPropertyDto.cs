using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  /// Provides properties about a device absolute encoder scaling
  /// </summary>  
  [DataContract]
  public class ServoScalingPropertyDto : CoDeSysDevicePropertyDto
  {
  }
}
