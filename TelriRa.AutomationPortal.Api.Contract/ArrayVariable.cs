/*
 * Holds an array variable's index borders and base type name, and names it after its parent.
 */
namespace Portal.Api.Contract
{
    public class ArrayVariable : Variable
    {
        public int LowerBorder { get; set; }

        public int UpperBorder { get; set; }

        public string BaseType { get; set; }

        public override string FullName
        {
            get
            {
                if (Parent != null)
                {
                    // Joins with '.', not the '::' that struct members use.
                    return $"{Parent.FullName}.{Name}";
                }
                return base.FullName;
            }
        }
    }
}
