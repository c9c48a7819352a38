/*
 * Holds a channel configuration type compared by value, and the abstract base contract for Modbus
 * master connections. ChannelConfiguration compares all eleven properties in Equals and mixes the
 * same eleven into its hash, so equal instances collide correctly in hash sets and dictionaries.
 * ModbusMasterConnectionDto adds read and write offsets, a slot struct definition, a station
 * number and a list of slave init infos.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
    using System.Runtime.Serialization;

    public class ChannelConfiguration
    {
        public string Name { get; set; }
        public int AccessType { get; set; }
        public string AccessRight { get; set; }
        public int ReadOffset { get; set; }
        public int ReadLength { get; set; }
        public long WriteOffset { get; set; }
        public int WriteLength { get; set; }
        public Trigger Trigger { get; set; }
        public int CyclicTime { get; set; }
        public bool ErrorHandling { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Checks run in this order: null gives false, the same reference gives true, and a
        /// different runtime type gives false. Only after these does the field-by-field overload
        /// run, which never sees a null or mismatched argument.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
                return true;
            // Exact type match, so a subclass instance never equals a base instance even when
            // their fields agree.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ChannelConfiguration)obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiplications wrap around instead of throwing in a checked
            // build.
            unchecked
            {
                // Null strings contribute 0. For example, an instance with every property at its
                // default hashes to 0, because each step computes 0 * 397 ^ 0.
                int hashCode = (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ AccessType;
                hashCode = (hashCode * 397) ^ (AccessRight != null ? AccessRight.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ReadOffset;
                hashCode = (hashCode * 397) ^ ReadLength;
                // WriteOffset is a long, so it goes through GetHashCode to fold it into an int.
                hashCode = (hashCode * 397) ^ WriteOffset.GetHashCode();
                hashCode = (hashCode * 397) ^ WriteLength;
                // Uses the enum's underlying value, matching the Trigger comparison in Equals.
                hashCode = (hashCode * 397) ^ (int)Trigger;
                hashCode = (hashCode * 397) ^ CyclicTime;
                hashCode = (hashCode * 397) ^ ErrorHandling.GetHashCode();
                hashCode = (hashCode * 397) ^ (Comment != null ? Comment.GetHashCode() : 0);
                return hashCode;
            }
        }

        private bool Equals(ChannelConfiguration other)
        {
            return string.Equals(Name, other.Name) && AccessType == other.AccessType && string.Equals(AccessRight, other.AccessRight) && ReadOffset == other.ReadOffset && ReadLength == other.ReadLength && WriteOffset == other.WriteOffset && WriteLength == other.WriteLength && Trigger == other.Trigger && CyclicTime == other.CyclicTime && ErrorHandling == other.ErrorHandling && string.Equals(Comment, other.Comment);
        }
    }
	[DataContract]
	public abstract class ModbusMasterConnectionDto: ConnectionDto
	{
	  /// <summary>
	  /// Only derived constructors call this. It starts the slave list empty for instances built in
	  /// code.
	  /// </summary>
	  protected ModbusMasterConnectionDto()
	  {
	    ModbusSlaveInitInfos = new List<ModbusSlaveInitInfo>();
	  }

	  [DataMember]
	  public int ReadOffset { get; set; }
	  [DataMember]
	  public int WriteOffset { get; set; }
	  [DataMember]
	  public SlotStructDefinition StructDefinition { get; set; }
	  [DataMember]
	  public string StationNumber { get; set; }
		[DataMember]
	  public List<ModbusSlaveInitInfo> ModbusSlaveInitInfos { get; set; }
	}
}
