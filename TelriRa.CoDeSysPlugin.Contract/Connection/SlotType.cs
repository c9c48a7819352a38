/*
 * Declares the slot kinds exchanged as data contract members, and a Trigger enum with fixed
 * numeric values where Cycle and OnChange are alternative names.
 */
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
    /// <summary>
    /// Members take implicit sequential values starting at DigitalIn = 0.
    /// </summary>
    [DataContract][System.Flags]
    public enum SlotType
    {
        [EnumMember]
        DigitalIn,
        [EnumMember]
        DigitalOut,
        [EnumMember]
        AnalogIn,
        [EnumMember]
        AnalogOut,
        [EnumMember]
        Power,
        [EnumMember]
        Special,
        [EnumMember]
        IntelligentPower,
        [EnumMember]
        ModbusInputHolding,
        [EnumMember]
        ModbusOutputHolding,
        [EnumMember]
        CoDeSysParameterSet,
        [EnumMember]
        SoftMotionParameterSet,
        [EnumMember]
        Input,
        [EnumMember]
        Output,
    }

    public enum Trigger
    {
        /// <summary>
        /// Values start at 5, so default(Trigger), which is 0, matches no named member.
        /// </summary>
        Cyclic = 5,
        RisingEdge = 6,
        Startup = 7,
        /// <summary>
        /// Cycle equals Cyclic (5) and OnChange equals RisingEdge (6).
        /// </summary>
        Cycle = Cyclic,
        OnChange = RisingEdge
    }
}
