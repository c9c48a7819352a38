using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Portal.Api.Contract
{
    public class StructVariableType : VariableType, IStructVariableType
    {
        private List<VariableType> _variableTypes;

        public StructVariableType()
        {
            // Starts with an empty list so members can be added without a null check; the setter
            // still accepts null.
            VariableTypes = new List<VariableType>();
        }

        /// <summary>
        /// Gets or sets a list of variables in the struct.
        /// </summary>
        [DataMember]
        public List<VariableType> VariableTypes
        {
            get { return _variableTypes; }
            set { _variableTypes = value; }
        }
    }
}
