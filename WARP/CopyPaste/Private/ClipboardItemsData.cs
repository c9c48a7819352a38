using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Serialization;

namespace TelriRa.AutomationPortal.CopyPaste.Private
{
    /// <summary>
    /// Class that holds copied or cut selected items in cache.
    /// </summary>
    public sealed class ClipboardItemsData
    {
        /// <summary>
        /// Both arrays are stored as passed, not copied. Changes the caller makes to the arrays are
        /// visible through this instance.
        /// </summary>
        private readonly ModelBase[] modelObjects;
        private readonly IPortalObject[] portalObjects;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClipboardItemsData"/> class.
        /// </summary>
        /// <param name="modelObjects">The model objects.</param>
        /// <param name="portalObjects">The portal objects.</param>
        public ClipboardItemsData(ModelBase[] modelObjects, IPortalObject[] portalObjects)
        {
            this.modelObjects = modelObjects;
            this.portalObjects = portalObjects;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClipboardItemsData"/> class.
        /// </summary>
        /// <param name="serializableClipboardItemsData">
        /// An instance of the <see cref="SerializableClipboardItemsData"/> class.
        /// </param>
        public ClipboardItemsData(SerializableClipboardItemsData serializableClipboardItemsData)
        {
            // The model array is shared with the serializable instance. Only the portal objects
            // are converted back from their serializable wrapper.
            modelObjects = serializableClipboardItemsData.ModelObjects;
            portalObjects = serializableClipboardItemsData.PortalObjects.ToOriginalArray();
        }

        /// <summary>
        /// Gets the clipboard ModelBase objects.
        /// </summary>
        public ModelBase[] ModelObjects
        {
            get { return modelObjects; }
        }

        /// <summary>
        /// Gets the clipboard portal objects.
        /// </summary>
        public IPortalObject[] PortalObjects
        {
            get { return portalObjects; }
        }

        /// <summary>
        /// Returns a copy of this instance as <see cref="SerializableClipboardItemsData"/>.
        /// </summary>
        /// <returns>A copy of this instance as <see cref="SerializableClipboardItemsData"/>.</returns>
        public SerializableClipboardItemsData ToSerializable()
        {
            // ModelObjects is passed by reference, so both instances share one array. Only the
            // portal objects are wrapped in SerializablePortalObjectArray for serialization.
            return new SerializableClipboardItemsData
            {
                ModelObjects = ModelObjects,
                PortalObjects = new SerializablePortalObjectArray(PortalObjects)
            };
        }
    }
}
