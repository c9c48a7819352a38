using System.Collections.Generic;

namespace Portal.Api.Contract
{
    /// <summary>
    /// Unlike StructVariableType, VariableTypes is not initialized here, so it stays null until a
    /// caller assigns a list.
    /// </summary>
    public class StructArrayVariableType : VariableType, IArrayVariableType, IStructVariableType
    {
        public int LowerBorder { get; set; }

        public int UpperBorder { get; set; }

        public string BaseType { get; set; }

        /// <summary>
        /// Only required for Ix, will be disregarded for rest
        /// </summary>
        public bool UseInIx { get; set; }

        /// <summary>
        /// Gets or sets a list of Variables in the array.
        /// </summary>
        public List<VariableType> VariableTypes { get; set; }
    }
}
