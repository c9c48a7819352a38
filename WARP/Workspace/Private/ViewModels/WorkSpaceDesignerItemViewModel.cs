/*
 * Abstract base for workspace designer item view models that wrap a ModelBase. It re-raises every
 * PropertyChanged from the model under the same name and exposes the model's PortalObject with
 * flags derived from it. It also keeps view-only state such as selection, z-index, mouse-over,
 * highlight and fade. The double-click command is built lazily on first read and calls the virtual
 * MouseDoubleClick, which is empty here.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.Common.Mvvm;
using TelriRa.CommonSystemServices.Assertion;
using Cinch;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal abstract class WorkSpaceDesignerItemViewModel : TelriRa.Common.Mvvm.ViewModelBase, IPortalObjectOwner, IWorkSpaceDesignerItemViewModel
    {
        private readonly ModelBase model;
        private readonly Lazy<DelegateCommand<EventToCommandArgs>> mouseDoubleClickCommand;

        protected WorkSpaceDesignerItemViewModel(ModelBase model)
        {
            Assert.IsNotNull(model, nameof(model));
            model.PropertyChanged += ModelPropertyChanged;
            mouseDoubleClickCommand = new Lazy<DelegateCommand<EventToCommandArgs>>(CreateMouseDoubleClickCommmand);
            this.model = model;
        }

        public Guid Id
        {
            get { return model.Id; }
        }

        public ModelBase Model
        {
            get { return model; }
        }

        /// <summary>
        /// This brush is static, so every designer item shares it. Setting ItemBackgroundBrush
        /// changes it for all items and raises no change notification.
        /// </summary>
        private static Brush internalItemBackgroundBrush = Brushes.Black;
        public static Brush ItemBackgroundBrush
        {
            get { return internalItemBackgroundBrush; }
            set { internalItemBackgroundBrush  = value; }
        }

        public virtual bool IsSelected
        {
            get { return GetValue<bool>(nameof(IsSelected)); }
            set { SetValue(value, nameof(IsSelected)); }
        }

        public virtual int ZIndex
        {
            get { return GetValue<int>(nameof(ZIndex)); }
            set { SetValue(value, nameof(ZIndex)); }
        }

        /// <summary>
        /// The getter treats a missing PortalObject as unlocked, but setting this property requires
        /// PortalObject to be non-null.
        /// </summary>
        public bool IsPositionLocked
        {
            get { return (PortalObject != null) && PortalObject.IsPositionLocked; }
            set
            {
                // Returning early on an unchanged value skips both the cascade and the
                // notification.
                if (PortalObject.IsPositionLocked == value)
                {
                    return;
                }

                PortalObject.IsPositionLocked = value;
                // The lock cascades one level. For example, setting true on an object with three
                // sub-objects sets four flags, and this loop visits only the direct
                // SubPortalObjects.
                if (PortalObject is IHasSubPortalObjects)
                {
                    foreach (IPortalObject portalObject in ((IHasSubPortalObjects)PortalObject).SubPortalObjects)
                    {
                        portalObject.IsPositionLocked = value;
                    }
                }
                FirePropertyChanged(()=>IsPositionLocked);
            }
        }

        /// <summary>
        /// Unlike IsPositionLocked, setting this does nothing when PortalObject is null. It neither
        /// cascades to sub-objects nor raises a notification here.
        /// </summary>
        public bool IsLocked
        {
            get { return (PortalObject != null) && PortalObject.IsLocked; }
            set {
                if (PortalObject != null) {
                    PortalObject.IsLocked = value;
                }
            }
        }

        public virtual WorkspaceZIndexGroup ZIndexGroup
        {
            // Items without a PortalObject fall into the Device group.
            get { return (PortalObject == null) ? WorkspaceZIndexGroup.Device : PortalObject.ZIndexGroup; }
        }

        public bool IsMouseOver
        {
            get { return GetValue<bool>("IsMouseOver"); }
            set { SetValue(value, "IsMouseOver"); }
        }

        public ICommand MouseDoubleClickCommand
        {
            get { return mouseDoubleClickCommand.Value; }
        }

        public bool IsDeviceFormattable
        {
            get
            {
                return PortalObject is IFormattableObject;
            }
        }

        private DelegateCommand<EventToCommandArgs> CreateMouseDoubleClickCommmand()
        {
            return new DelegateCommand<EventToCommandArgs>(MouseDoubleClick);
        }

        /// <summary>
        /// Empty by default. Derived classes override this to react to a double click and receive
        /// the EventToCommandArgs from the command.
        /// </summary>
        protected virtual void MouseDoubleClick(EventToCommandArgs e)
        {
        }

        public IPortalObject PortalObject
        {
            // This is read through Model on each access, so it always reflects the model's current
            // PortalObject. It may be null, and the getters above account for that.
            get { return Model.PortalObject; }
        }

        private bool isHighlighted;
        public bool IsHighlighted
        {
            get { return isHighlighted; }
            set
            {
                // A notification is raised on every assignment, even when the value is unchanged,
                // unlike IsPositionLocked.
                isHighlighted = value;
                FirePropertyChanged(() => IsHighlighted);
            }
        }

        private bool isFaded;
        public bool IsFaded
        {
            get { return isFaded; }
            set
            {
                isFaded = value;
                FirePropertyChanged(() => IsFaded);
            }
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model's property name is re-raised as it is, so a binding to a same-named
            // property here refreshes whenever the model's property changes.
            FirePropertyChanged(e.PropertyName);
        }
    }
}
