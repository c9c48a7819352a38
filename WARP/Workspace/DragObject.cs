using System;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Data;
using TelriRa.Common.DragDrop;

namespace TelriRa.AutomationPortal.Workspace
{
    /// <summary>
    /// Wrapper for an dragged object
    /// </summary>
    public class DragObject : IVisualFeedback
    {
        private readonly Object dragged;
        private IPortalObjectCreator portalObjectCreator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DragObject"/> class.
        /// </summary>
        /// <param name="dragged">The object being dragged.</param>
        public DragObject(Object dragged)
        {
            this.dragged = dragged;
            // This is null when the dragged object is not an IPortalObjectCreator, so callers must
            // check before using it.
            PortalObjectCreator = dragged as IPortalObjectCreator;
        }

        /// <summary>
        /// Gets the object being dragged.
        /// </summary>
        /// <value>The object being dragged.</value>
        public object Dragged => this.dragged;

        /// <summary>
        /// Gets the portal object creator.
        /// </summary>
        /// <value>The portal object creator.</value>
        public IPortalObjectCreator PortalObjectCreator
        {
            get { return this.portalObjectCreator; }
            private set { this.portalObjectCreator = value; }
        }

        /// <summary>
        /// Creates and returns the drag data context for this drag object.
        /// </summary>
        /// <returns>The drag data context.</returns>
        public async Task<IDragDataContext> CreateDataContextAsync()
        {
            var visualFeedback = dragged as IVisualFeedback;
            if (visualFeedback == null)
            {
                // A dragged object without its own visual feedback gives no data context, so
                // callers must handle null.
                return null;
            }

            // The dragged object's own context is used, and none is built here.
            return await visualFeedback.CreateDataContextAsync();
        }
    }
}
