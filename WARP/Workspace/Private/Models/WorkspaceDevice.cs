#region Using Directives

using System;
using TelriRa.AutomationPortal.Api.Workspace.Models;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Models
{   
    /// <summary>
    /// Serializable model class designer work.
    /// </summary>
    [Serializable]
    public class WorkspaceDevice : TelriRa.AutomationPortal.Api.Data.ModelBase, IWorkspaceDevice
    {
        /// <summary>
        /// Gets or sets the left position in canvas.
        /// </summary>
        public double Left
        {
            get
            {
                // Position, size, selection and z-order all live in the inherited value store
                // rather than in fields.
                return GetValue<double>();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the top position in canvas.
        /// </summary>
        public double Top
        {
            get
            {
                return GetValue<double>();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public double Width
        {
            get
            {
                return GetValue<double>();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public double Height
        {
            get
            {
                return GetValue<double>();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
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

        /// <summary>
        /// Gets or sets the z index of this instance.
        /// </summary>
        public int ZIndex
        {
            get
            {
                // Nothing here keeps ZIndex unique, so two devices may share a value.
                return GetValue<int>();
            }
            set
            {
                SetValue(value);
            }
        }

        #region IWorkspaceDevice implementation

        /// <summary>
        /// Forwards to base.Id so the interface reports the same identity as the model.
        /// </summary>
        Guid IWorkspaceDevice.Id
        {
            get { return base.Id; }
        }

        /// <summary>
        /// Through IWorkspaceDevice the portal object is read-only. Changing it requires the model
        /// type.
        /// </summary>
        TelriRa.AutomationPortal.Api.Data.IPortalObject IWorkspaceDevice.PortalObject
        {
            get { return PortalObject; }
        }

        #endregion
    }
}
