using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Workspace.Delete.Private
{
    /// <summary>
    /// Default delete confirmation information implmentation.
    /// </summary>
    public class ModelBaseDeleteConfirmation : IDeleteConfirmationInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelBaseDeleteConfirmation"/> class.
        /// </summary>
        /// <param name="portalObject">The portal object.</param>
        public ModelBaseDeleteConfirmation(IPortalObject portalObject)
        {
            // The name and image are copied once here, so later changes to the portal object do
            // not show. A null portalObject throws here.
            this.Name = portalObject.Name;
            this.ImageUri = portalObject.ImageUri;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }


        /// <summary>
        /// Gets or sets the image URI.
        /// </summary>
        /// <value>The image URI.</value>
        public string ImageUri { get; private set; }
    }

}
