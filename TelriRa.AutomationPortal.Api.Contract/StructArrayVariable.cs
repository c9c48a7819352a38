/*
 * A struct-based variable that also carries array index borders and a base type name.
 */
namespace Portal.Api.Contract
{
    public class StructArrayVariable : StructVariableBase
    {
        public int LowerBorder { get; set; }

        public int UpperBorder { get; set; }

        public string BaseType { get; set; }
    }

}
