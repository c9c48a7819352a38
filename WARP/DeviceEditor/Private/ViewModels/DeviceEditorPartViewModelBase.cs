using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.Devices;
using System;
using System.ComponentModel;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    /// <summary>
    /// Base class for all classes implementing the <see cref="IDeviceEditorPartViewModel"/> interface.
    /// </summary>
    internal class DeviceEditorPartViewModelBase : NotifyPropertyChanged, IDeviceEditorPartViewModel
    {
        #region fields

        #region private fields

        /// <summary>
        /// Set once in the constructor; editor parts are shown in ascending order of this value.
        /// </summary>
        private int sortIndex;
        /// <summary>
        /// Subclasses that override Changed with a field-like event get their own backing field, so
        /// their subscribers never reach this one.
        /// </summary>
        private EventHandler changed;

        /// <summary>
        /// Device and EditDevice both return this same instance.
        /// </summary>
        private IEditDevice editDevice;

        #endregion private fields

        #endregion fields

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceEditorPartViewModelBase"/> class.
        /// </summary>
        /// <param name="editDevice">The edit device.</param>
        /// <param name="sortIndex">Sorting index.</param>
        public DeviceEditorPartViewModelBase(IEditDevice editDevice, int sortIndex)
        {
            this.editDevice = editDevice;
            // Goes through the private setter; no code shown changes it after construction.
            this.SortIndex = sortIndex;
        }

        #endregion constructors

        #region properties

        #region public properties

        /// <summary>
        /// Gets the sorting index.
        /// </summary>
        [Browsable(false)]
        public int SortIndex
        {
            get { return sortIndex; }
            private set { this.sortIndex = value; }
        }
        /// <summary>
        /// Gets the device editor part data template URI (Uniform resource identifier).
        /// </summary>
        [Browsable(false)]
        public string DataTemplateUri => null; 

        #endregion public properties

        #region protected properties

        /// <summary>
        /// Gets the device.
        /// </summary>
        [Browsable(false)]
        protected IEditDevice Device
        {
            get { return editDevice; }
        }

        #endregion protected properties

        #region internal properties

        /// <summary>
        /// Gets the edit device.
        /// </summary>
        [Browsable(false)]
        public IEditDevice EditDevice
        {
            get { return editDevice; }
            private set { this.editDevice = value; }
        }


        #endregion internal properties

        #endregion properties

        #region events

        #region public events

        /// <summary>
        /// Occurs when changes have been made to the underlying class.
        /// </summary>
        public virtual event EventHandler Changed
        {
            // Handlers are stored here only while a subclass does not override this event.
            add { changed += value; }
            remove { changed -= value; }
        }

        #endregion public events

        #endregion events
    }
}
