/*
 * Data contract pairing a log message text with its LogLevel.
 */
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract
{
  [DataContract]
  public class LogMessage
  {
    [DataMember]
    public string Message { get; set; }
    [DataMember]
    public LogLevel LogLevel { get; set; }
  }
}
