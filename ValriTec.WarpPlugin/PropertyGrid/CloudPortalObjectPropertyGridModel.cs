/*
 * Presents a CloudPortalObject in the property grid. SetModel stores the object, and each property
 * then reads from or writes to it at call time, so later changes to the object show up on the next
 * read. Display names, categories and descriptions are looked up in PluginTexts by resource key.
 * Only CloudName has a setter; Organization is also marked read-only, and the device name and
 * version come from Model.Device.
 */
namespace TelriRa.ValriTec.WarpPlugin.PropertyGrid
{
    using System;

    using AutomationPortal.Api.Data;
    using AutomationPortal.Api.PropertyGrid;
    using AutomationPortal.Api.PropertyGrid.Attributes;

    using Texts;

    using Workspace;

    using System.ComponentModel;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Model that describes the portal object
    /// </summary>
    [Export(typeof(IPropertyGridModel))]
    internal class CloudPortalObjectPropertyGridModel : IPropertyGridModel
    {
        /// <inheritdoc />
        public event EventHandler<EventArgs> RefreshNeeded
        {
            // Handlers are discarded and never raised, so this model never asks the grid to
            // refresh.
            add
            {
            }

            remove
            {
            }
        }

        /// <summary>
        /// Gets the object that is currently being edited
        /// </summary>
        [Browsable(false)]
        public CloudPortalObject Model { get; private set; }

        /// <summary>
        /// Gets or sets the name of the cloud
        /// </summary>
        [DisplayNameResource("PropertyGrid_DisplayName_CloudName", typeof(PluginTexts))]
        [CategoryResource("PropertyGrid_Category_Identification", typeof(PluginTexts))]
        [DescriptionResource("PropertyGrid_Description_CloudName", typeof(PluginTexts))]
        public string CloudName
        {
            get
            {
                // Reads Model without a null check, so SetModel must first have been given a
                // CloudPortalObject.
                return this.Model.Name;
            }

            set
            {
                // Writes straight through to the object's Name; nothing here validates the value
                // or raises a change notification.
                this.Model.Name = value;
            }
        }

        /// <summary>
        /// Gets the organization for the cloud tagging
        /// </summary>
        [DisplayNameResource("PropertyGrid_DisplayName_Organization", typeof(PluginTexts))]
        [CategoryResource("PropertyGrid_Category_General", typeof(PluginTexts))]
        [DescriptionResource("PropertyGrid_Description_Organization", typeof(PluginTexts))]
        [ReadOnly(true)]
        public string Organization
        {
            get
            {
                // Gives an empty string when the object has no Organization, so the grid shows a
                // blank value instead of null.
                return this.Model.Organization?.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the user login display name for the cloud tagging
        /// </summary>
        [DisplayNameResource("PropertyGrid_DisplayName_UserLoginDisplayName", typeof(PluginTexts))]
        [CategoryResource("PropertyGrid_Category_General", typeof(PluginTexts))]
        [DescriptionResource("PropertyGrid_Description_UserLoginDisplayName", typeof(PluginTexts))]
        [ReadOnly(true)]
        public string UserLoginDisplayName
        {
            get
            {
                // Passed through unchanged, so a null name reaches the grid as is.
                return this.Model.UserLoginDisplayName;
            }
        }

        /// <summary>
        /// Gets the device name for the cloud tagging
        /// </summary>
        [DisplayNameResource("PropertyGrid_DisplayName_DeviceName", typeof(PluginTexts))]
        [CategoryResource("PropertyGrid_Category_Info", typeof(PluginTexts))]
        [DescriptionResource("PropertyGrid_Description_DeviceName", typeof(PluginTexts))]
        public string DeviceName
        {
            get
            {
                // Null-safe on both Model and Device: if either is null, the result is an empty
                // string.
                return this.Model?.Device == null ? string.Empty : this.Model.Device.Name;
            }
        }

        /// <summary>
        /// Gets the device version for the cloud tagging
        /// </summary>
        [DisplayNameResource("PropertyGrid_DisplayName_DeviceVersion", typeof(PluginTexts))]
        [CategoryResource("PropertyGrid_Category_Info", typeof(PluginTexts))]
        [DescriptionResource("PropertyGrid_Description_DeviceVersion", typeof(PluginTexts))]
        public string DeviceVersion
        {
            get
            {
                // Same null handling as DeviceName; a present Device with a null Version still
                // yields null.
                return this.Model?.Device == null ? string.Empty : this.Model.Device.Version;
            }
        }

        /// <inheritdoc />
        public void SetModel(IPortalObject portalObject)
        {
            // A null or non-CloudPortalObject argument leaves Model null instead of throwing; only
            // the two device getters check Model for null.
            this.Model = portalObject as CloudPortalObject;
        }

        /// <inheritdoc />
        public Type GetSupportedType()
        {
            return typeof(CloudPortalObject);
        }
    }
}
