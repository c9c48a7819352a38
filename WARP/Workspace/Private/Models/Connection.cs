/*
 * Model that links a source and a destination Connector and carries a lock flag, storing all three
 * through ModelBase's GetValue and SetValue. AttachToPortalObjects resolves portal objects by id
 * through the given provider, first for the connection and then for both connectors. IConnection
 * is implemented explicitly, so interface callers see IConnector views while the class exposes
 * concrete Connector types.
 */
#region Using Directives

using TelriRa.AutomationPortal.Api.Connection;
using System;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.CommonSystemServices.Assertion;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Models
{
    /// <summary>
    /// Represents a invisible connection between two connectors.
    /// </summary>
    [Serializable]
    public class Connection : ModelBase, IConnection
    {
        #region Constructor

        /// <summary>
        /// Default constructor used by serializer.
        /// </summary>
        public Connection()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">Source connector</param>
        /// <param name="destination">Destination connector.</param>
        public Connection(Connector source, Connector destination)
        {
            // Both connectors are required here; the parameterless constructor skips this, so its
            // instances depend on the connectors being set before AttachToPortalObjects
            // dereferences them.
            Assert.IsNotNull(source);
            Assert.IsNotNull(destination);

            SourceConnector = source;
            DestinationConnector = destination;
        }

        #endregion
        #region Public

        /// <summary>
        /// Gets the source connector.
        /// </summary>
        public Connector SourceConnector
        {
            get
            {
                return GetValue<Connector>();
            }

            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Gets the destination connector.
        /// </summary>
        public Connector DestinationConnector
        {
            get
            {
                return GetValue<Connector>();
            }

            set
            {
                SetValue(value);
            }
        }
        

        /// <summary>
        /// Gets the locking of the connection (if locked, no movements of the connected devices will occur)
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        #endregion

        #region Overrides of PortalObject

        /// <inheritdoc/>
        public override void AttachToPortalObjects(Func<Guid, IPortalObject> portalObjectProvider)
        {
            // Base runs first so the connection's own portal object is attached before those of
            // its connectors; both connectors must be non-null at this point.
            base.AttachToPortalObjects(portalObjectProvider);

            SourceConnector.AttachToPortalObjects(portalObjectProvider);
            DestinationConnector.AttachToPortalObjects(portalObjectProvider);
        }

        #endregion

        #region Explicit implementation of IConnection

        /// <summary>
        /// The interface getters return the same objects as the public properties, only typed as
        /// IConnector.
        /// </summary>
        IConnector IConnection.SourceConnector
        {
            get { return SourceConnector; }
        }

        IConnector IConnection.DestinationConnector
        {
            get { return DestinationConnector; }
        }

        /// <summary>
        /// The interface setter writes straight to the inherited PortalObject, so both views share
        /// one value.
        /// </summary>
        IPortalObject IConnection.PortalObject
        {
            get
            {
                return PortalObject;
            }
            set
            {
                PortalObject = value;
            }
        }
        
        #endregion
    }
}
