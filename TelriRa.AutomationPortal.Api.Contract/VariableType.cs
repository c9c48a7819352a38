/*
 * VariableType describes a variable type by Name, and its Type falls back to Name until set
 * explicitly. KnownType lets its four subclasses serialize where a VariableType is declared.
 */
using System.Runtime.Serialization;

namespace Portal.Api.Contract
{
    [DataContract]
    [KnownType(typeof(StandardVariableType))]
    [KnownType(typeof(StructVariableType))]
    [KnownType(typeof(ArrayVariableType))]
    [KnownType(typeof(StructArrayVariableType))]
    public class VariableType : IVariableType
    {
        private string type;

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Type
        {
            get => type ?? Name;
            set => type = value;
        }
    }
}
