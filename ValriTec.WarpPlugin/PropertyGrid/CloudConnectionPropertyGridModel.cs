/*
 * Exposes a CloudConnectionObject to the property grid through IPropertyGridModel. SetModel stores
 * the object being edited, GetSupportedType names the type this model handles, and Model itself is
 * hidden from the grid by Browsable(false).
 */
namespace TelriRa.ValriTec.WarpPlugin.PropertyGrid
{
    using System;

    using AutomationPortal.Api.Data;
    using AutomationPortal.Api.PropertyGrid;

    using Connection;

    using System.ComponentModel;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Model that describes the portal object
    /// </summary>
    [Export(typeof(IPropertyGridModel))]
    internal class CloudConnectionPropertyGridModel : IPropertyGridModel
    {
        /// <summary>
        /// Gets the object that is currently being edited
        /// </summary>
        [Browsable(false)]
        public CloudConnectionObject Model { get; private set; }

        /// <inheritdoc />
        public void SetModel(IPortalObject portalObject)
        {
            // The as cast leaves Model null, rather than throwing, when the argument is null or
            // any other portal object type.
            this.Model = portalObject as CloudConnectionObject;
        }
        
        /// <inheritdoc />
        public Type GetSupportedType()
        {
            return typeof(CloudConnectionObject);
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs> RefreshNeeded
        {
            // Handlers are neither stored nor raised, so subscribing to RefreshNeeded has no
            // effect.
            add
            {
            }

            remove
            {
            }
        }
    }
}
