using System.Runtime.Serialization;

namespace Portal.Api.Contract
{
    /// <summary>
    /// StandardVariableType for retrieving variables from a HMI via IHMI-Intreface
    /// </summary>
    public class StandardVariableType : VariableType, IStandardVariableType
    {
        /// <summary>
        /// Only required for Ix, will be disregarded for rest
        /// </summary>
        [DataMember]
        public bool UseInIx { get; set; }
    }
}
