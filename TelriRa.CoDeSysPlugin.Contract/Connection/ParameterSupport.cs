/*
 * Declares the serializable levels of parameter support; Disabled and IndirectComplexAccess are
 * extra names for existing values.
 */
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
    [DataContract]
    public enum ParameterSupport
    {
        [EnumMember]
        TwoBytes,
        [EnumMember]
        MoreThanTwoBytes,
        [EnumMember]
        None,
        /// <summary>
        /// Both aliases share a value with a member, so Disabled == None and IndirectComplexAccess
        /// == MoreThanTwoBytes.
        /// </summary>
        Disabled = None,
        IndirectComplexAccess = MoreThanTwoBytes
    }
}
