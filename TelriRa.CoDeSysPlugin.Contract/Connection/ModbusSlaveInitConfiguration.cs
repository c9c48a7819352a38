using System;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
  /// <summary>
  ///   This structure defines the access to a device.
  /// </summary>
  public struct ModbusSlaveInitConfiguration
  {
    /// <summary>
    ///   Gets or sets the type of access to the device.
    /// </summary>
    /// <value>
    ///   The type of access to the device 
    /// </value>
    public int AccessType { get; set; }

    /// <summary>
    ///   Gets or sets the write offset.
    /// </summary>
    /// <value>
    ///   The write offset.
    /// </value>
    public long WriteOffset { get; set; }

    /// <summary>
    ///   Gets or sets the default value of the variable.
    /// </summary>
    /// <value>
    ///   The default value.
    /// </value>
    public ulong DefaultValue { get; set; }

    /// <summary>
    ///   Gets or sets the length.
    /// </summary>
    /// <value>
    ///   The length.
    /// </value>
    public int Length { get; set; }

    /// <summary>
    ///   Gets or sets the access right.
    /// </summary>
    /// <value>
    ///   The access right.
    /// </value>
    public string AccessRight { get; set; }

    /// <summary>
    ///   Gets or sets the comment.
    /// </summary>
    /// <value>
    ///   The comment.
    /// </value>
    public string Comment { get; set; }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      // The boxed argument must be exactly this struct type. Null or any other type returns false
      // before the cast.
      return obj != null && obj.GetType() == GetType() && Equals((ModbusSlaveInitConfiguration)obj);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // With unchecked, the multiply by 397 wraps on overflow instead of throwing when the build
      // enables overflow checking.
      unchecked
      {
        int hashCode = AccessType;
        hashCode = (hashCode * 397) ^ WriteOffset.GetHashCode();
        hashCode = (hashCode * 397) ^ DefaultValue.GetHashCode();
        hashCode = (hashCode * 397) ^ Length;
        // Strings hash case-insensitively while Equals compares them ordinally. Equal values
        // therefore always hash alike, and values differing only in case collide but stay unequal.
        // A null string hashes as 0.
        hashCode = (hashCode * 397) ^ (AccessRight != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(AccessRight) : 0);
        hashCode = (hashCode * 397) ^ (Comment != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Comment) : 0);
        return hashCode;
      }
    }

    private bool Equals(ModbusSlaveInitConfiguration other)
    {
      return AccessType == other.AccessType && 
             Length == other.Length && 
             string.Equals(AccessRight, other.AccessRight) &&
             DefaultValue == other.DefaultValue && 
             WriteOffset == other.WriteOffset &&
             string.Equals(Comment, other.Comment);
    }
  }
}
