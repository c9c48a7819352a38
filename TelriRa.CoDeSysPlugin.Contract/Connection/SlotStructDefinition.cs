using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  /// Slot struct definition.
  /// </summary>
  public class SlotStructDefinition
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SlotStructDefinition"/> class.
    /// </summary>
    public SlotStructDefinition()
    {
      // Only StructEntries is created here. Protocols and Channels remain null until assigned, so
      // check them before enumerating. XmlArrayItem sets the element name written for each item.
      StructEntries = new List<SlotStructEntry>();
    }

    /// <summary>
    /// Gets or sets the protocols.
    /// </summary>
    /// <value>
    /// The protocols.
    /// </value>
    [XmlArrayItem("ProtocolName")]
    public List<string> Protocols { get; set; }

    /// <summary>
    /// Gets or sets the channels.
    /// </summary>
    /// <value>
    /// The channels.
    /// </value>
    public List<ChannelConfiguration> Channels { get; set; }

    /// <summary>
    /// Gets or sets the struct entries.
    /// </summary>
    /// <value>
    /// The struct entries.
    /// </value>
    [XmlArrayItem("SlotStructEntry")]
    public List<SlotStructEntry> StructEntries { get; set; }
  }
}
