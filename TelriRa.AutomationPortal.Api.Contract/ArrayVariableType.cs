/*
 * Describes an array variable type: its index borders, its base type name and a flag for use in
 * Ix.
 */
namespace Portal.Api.Contract
{
    public class ArrayVariableType : VariableType, IArrayVariableType
    {
        public int LowerBorder { get; set; }

        public int UpperBorder { get; set; }

        public string BaseType { get; set; }

        public bool UseInIx { get; set; }
    }
}
