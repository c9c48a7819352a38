#region Using Directives

using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels;
using System.Windows;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.PathFinders
{
    /// <summary>
    /// path finder connector
    /// </summary>
    class PathFinderConnector 
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PathFinderConnector(double x, double y, Size size, ConnectorOrientation orientation, FullyCreatedConnectorViewModel connector )
        {
            // All values are captured once in get-only properties, so a moved connector needs a
            // new instance.
            X = x;
            Y = y;
            Size = size;        
            Orientation = orientation;       
            // Keeps the view model alongside the geometry so path results can be related back to
            // their connector.
            Connector = connector;
        }

        /// <summary>
        /// Gets the x.
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Gets the y.
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Gets the size.
        /// </summary>
        public Size Size { get; }

        /// <summary>
        /// Gets the orientation.
        /// </summary>
        public ConnectorOrientation Orientation { get; }

        /// <summary>
        /// gets connector view model
        /// </summary>
        public FullyCreatedConnectorViewModel Connector { get; private set; }
    }
}
