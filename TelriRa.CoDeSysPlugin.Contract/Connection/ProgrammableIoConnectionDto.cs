using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  ///   Programmable IO connection data transfer object.
  /// </summary>
  [DataContract]
  public class ProgrammableIoConnectionDto : ConnectionDto
  {
    /// <summary>
    ///   Gets or sets the struct definition.
    /// </summary>
    /// <value>
    ///   The struct definition.
    /// </value>
    [DataMember]
    public SlotStructDefinition StructDefinition { get; set; }
  }
}
