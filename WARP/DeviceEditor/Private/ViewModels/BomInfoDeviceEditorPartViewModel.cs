using TelriRa.AutomationPortal.Api.Devices;
using System;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    /// <summary>
    /// Represents the device bill of material view model. <see cref="DeviceEditorPartViewModelBase"/>.
    /// </summary>
    internal class BomInfoDeviceEditorPartViewModel : DeviceEditorPartViewModelBase
    {
        #region Fields

        /// <summary>
        /// Wraps the device's own BOM list, so edits made through the wrapper change Device.BomInfo
        /// directly.
        /// </summary>
        private readonly BomItemsWrapper bomItems;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BomInfoDeviceEditorPartViewModel"/> class.
        /// </summary>
        /// <param name="editDevice">The edit device.</param>
        /// <param name="sortIndex">The sort index.</param>
        public BomInfoDeviceEditorPartViewModel(IEditDevice editDevice, int sortIndex)
          : base(editDevice, sortIndex)
        {
            // Device is read from the base class, which the base constructor has already set.
            bomItems = new BomItemsWrapper(Device.BomInfo);
            // Every change to the BOM list is passed on as this part's Changed event.
            bomItems.Changed += OnBomChanged;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the Bom items.
        /// </summary>
        public BomItemsWrapper BomItems
        {
            get { return bomItems; }
        }
        #endregion

        /// <summary>
        /// Occurs when changes have been made to the underlying class.
        /// </summary>
        public override event EventHandler Changed;

        /// <summary>
        /// Called when [bom changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnBomChanged(object sender, EventArgs e)
        {
            // Copied to a local first so that an unsubscribe between the null check and the call
            // cannot leave a null handler.
            EventHandler handler = Changed;
            if (handler != null)
            {
                // Raised with this part as sender, so listeners see the part rather than the
                // wrapper.
                handler(this, e);
            }
        }
    }
}
