#region Using Directives

using System.Windows;
using TelriRa.AutomationPortal.Api.Connection;


#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Models
{
    /// <summary>
    /// Represents a non-connected connector.
    /// </summary>
    class FloatingConnector : Connector
    {   
        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public Point Position
        {
            // Holds the location directly as a point, because this connector is not attached to
            // any item.
            get
            {
                return GetValue<Point>();
            }
            set
            {
                SetValue(value);
            }
        }
   }
}
