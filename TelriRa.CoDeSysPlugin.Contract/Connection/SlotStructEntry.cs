using System.Collections.Generic;
using System.Linq;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  /// Slot struct entry.
  /// </summary>
  public class SlotStructEntry
  {
    private int _bitLen;
    private bool _isInput;

    /// <summary>
    /// Initializes a new instance of the <see cref="SlotStructEntry"/> class.
    /// </summary>
    public SlotStructEntry()
    {
      // The BitLen and IsInput getters enumerate StructEntries, so assigning null here makes both
      // throw ArgumentNullException.
      StructEntries = new List<SlotStructEntry>();
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the type of the data.
    /// </summary>
    /// <value>The type of the data.</value>
    public string DataType { get; set; }

    /// <summary>
    /// Gets or sets length of the bit.
    /// </summary>
    /// <value>The length of the bit.</value>
    public int BitLen
    {
      get
      {
        // An unnamed entry with children acts as a group whose length is the recursive sum of its
        // children's. For example, children of 8 and 16 bits give 24, and the stored value is
        // ignored.
        if (string.IsNullOrEmpty(Name) && StructEntries.Any())
        {
          return StructEntries.Sum(s => s.BitLen);
        }

        return _bitLen;
      }

      set => _bitLen = value;
    }

    /// <summary>
    /// Gets or sets the index.
    /// </summary>
    /// <value>The index.</value>
    public string Index { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this entry is input.
    /// </summary>
    /// <value><c>true</c> if this entry is input; otherwise, <c>false</c>.</value>
    public bool IsInput
    {
      // True when this entry or any nested child is marked input. Setting false cannot clear it
      // while a child is input.
      get => StructEntries.Any(s => s.IsInput) || _isInput;
      set => _isInput = value;
    }

    /// <summary>
    /// Gets or sets the sub index.
    /// </summary>
    /// <value>The sub index.</value>
    public string SubIndex { get; set; }

    /// <summary>
    /// Gets or sets the index of the PDO.
    /// </summary>
    /// <value>The index of the PDO.</value>
    public string PdoIndex { get; set; }

    /// <summary>
    /// Gets or sets the comment.
    /// </summary>
    /// <value>The comment.</value>
    public string Comment { get; set; }

    /// <summary>
    /// Gets or sets the struct entries.
    /// </summary>
    /// <value>The struct entries.</value>
    public List<SlotStructEntry> StructEntries { get; set; }
  }
}
