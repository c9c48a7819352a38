using System.Collections.Generic;
using System.ComponentModel;

namespace Portal.Api.Contract
{
    /// <summary>
    /// A variable type retrieved from a HMI or a controller.
    /// </summary>
    public interface IVariableType
    {
        string Name { get; set; }

        string Type { get; set; }
    }

    public interface IStandardVariableType : IVariableType
    {
        /// <summary>
        /// Only required for Ix, will be disregarded for rest
        /// </summary>
        bool UseInIx { get; set; }
    }

    public interface IArrayVariableType : IVariableType
    {
        int LowerBorder { get; set; }

        int UpperBorder { get; set; }

        string BaseType { get; set; }

        /// <summary>
        /// Arrays carry their own flag because this interface does not derive from
        /// IStandardVariableType.
        /// </summary>
        bool UseInIx { get; set; }
    }

    public interface IStructVariableType : IVariableType
    {
        List<VariableType> VariableTypes { get; set; }
    }

    /// <summary>
    /// A property of a solution part that a variable can take its name from.
    /// </summary>
    public interface ISolutionProperty : INotifyPropertyChanged
    {
        string Name { get; set; }

        string Type { get; set; }

        /// <summary>
        /// Read-only here, unlike Name and Type.
        /// </summary>
        string Value { get; }
    }

    /// <summary>
    /// The connector of a CoDeSys device.
    /// </summary>
    public enum CoDeSysConnector
    {
        /// <summary>
        /// Ethernet is pinned to 0, so EtherCat is 1; any stored number depends on this order.
        /// </summary>
        Ethernet = 0,
        EtherCat
    }
}
