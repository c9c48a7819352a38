using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.CopyPaste.Private;
using TelriRa.AutomationPortal.Serialization;
using System;

namespace TelriRa.AutomationPortal.CopyPaste
{
    /// <summary>
    /// A serializable version of the <see cref="ClipboardItemsData"/> class.
    /// </summary>
    [Serializable]
    public sealed class SerializableClipboardItemsData
    {
        /// <summary>
        /// The clipboard ModelBase objects.
        /// </summary>
        public ModelBase[] ModelObjects { get; set; }

        /// <summary>
        /// The clipboard portal objects.
        /// </summary>
        public SerializablePortalObjectArray PortalObjects { get; set; }

        /// <summary>
        /// Returns a copy of this instance as <see cref="ClipboardItemsData"/>.
        /// </summary>
        /// <returns>A copy of this instance as <see cref="ClipboardItemsData"/>.</returns>
        public ClipboardItemsData FromSerializable()
        {
            // The constructor reads both ModelObjects and PortalObjects. Set both before calling
            // this; ModelObjects is shared by reference rather than copied.
            return new ClipboardItemsData(this);
        }
    }
}
