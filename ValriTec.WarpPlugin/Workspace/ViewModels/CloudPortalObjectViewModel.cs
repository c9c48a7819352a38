/*
 * A view model for a cloud-enabled device tile on the workspace designer. It wraps a ModelBase:
 * name, font brush, lock flags and position are read from and written back to the model's portal
 * object or workspace device, while width, height, selection, highlight, fade and z-index are kept
 * through GetValue and SetValue. Construction merges a resource dictionary, builds the
 * change-version relay command and the single cloud connector, and subscribes to the portal
 * object's PropertyChanged. Dispose removes that subscription, so it has to be called to release
 * this view model from the portal object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Providers;
using TelriRa.ValriTec.WarpPlugin.Extensions;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.AutomationPortal.Api.Workspace;
using TelriRa.AutomationPortal.DeviceVersionSelection;
using TelriRa.AutomationPortal.Api.Workspace.Models;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels;

namespace TelriRa.ValriTec.WarpPlugin.Workspace.ViewModels
{
    public sealed class CloudPortalObjectViewModel : NotifyPropertyChanged, IWorkSpaceDesignerItemViewModel, IPortalObjectOwner, IMovableItem, IConnectableWorkspaceItem, IDisposable
    {
        /// <summary>
        /// A pack URI to the XAML resources for this view model; it is merged into the
        /// application's dictionaries when an instance is constructed.
        /// </summary>
        private const string _resourceDictionarySource = @"pack://application:,,,/ValriTec.WarpPlugin;component/Workspace/Views/CloudPortalObjectViewModelResources.xaml";

        private readonly IWorkspaceDevice _workspaceDevice;
        private readonly IUpgradeDeviceService _upgradeDeviceService;
        private readonly ICommand _changeDeviceVersionCommand;
        private readonly ModelBase _model;
        private readonly ICompositeCommand _deleteCommand;
        private readonly ICommand _logoutCommand;
        private readonly ICommand _viewValriTecCommand;
        private readonly IConnectorViewModel _connectorViewModel;

        public ICommand ChangeDeviceVersionCommand
        {
            get { return _changeDeviceVersionCommand; }
        }

        public CloudPortalObjectViewModel(
            ModelBase model,
            ICompositeCommand deleteCommand,
            ICommand logoutCommand,
            ICommand viewValriTecCommand,
            IFullyCreatedConnectorViewModelProvider cloudConnectorViewModelProvider,
            IResourceDictionaryInjectorService resourceDictionaryInjectorService,
            IUpgradeDeviceService upgradeDeviceService)
        {
            _upgradeDeviceService = upgradeDeviceService;

            _model = model;
            _deleteCommand = deleteCommand;
            _logoutCommand = logoutCommand;
            _viewValriTecCommand = viewValriTecCommand;
            // The model is expected to implement IWorkspaceDevice, because Name, FontBrush, Left,
            // Top, connector creation and Dispose all read _workspaceDevice directly.
            _workspaceDevice = model as IWorkspaceDevice;

            // The injector is optional; when it is null, the merge is skipped and the view depends
            // on the resources already being present.
            if (resourceDictionaryInjectorService != null)
                resourceDictionaryInjectorService.AddToMergedDictionaries(_resourceDictionarySource);

            // Both lambdas read PortalObject each time they run instead of capturing it once, so
            // the command follows whatever Model.PortalObject currently returns; the command
            // arguments are ignored.
            _changeDeviceVersionCommand = new RelayCommand(args => CanClickOnChangeDeviceVersion(PortalObject), obj => SelectNewVersion(PortalObject));

            // The sizes come from fixed constants and go through SetValue, so bindings are
            // notified just as they would be for a later resize.
            Width = ValriTecPortalObjectViewModelConstants.Width;
            _connectorViewModel = CreateCloudConnectorViewModel(cloudConnectorViewModelProvider);
            Height = ValriTecPortalObjectViewModelConstants.Height;
            // This handler is paired with the unsubscription in Dispose, which must use the same
            // instance.
            if (_workspaceDevice != null)
                _workspaceDevice.PortalObject.PropertyChanged += PortalObject_PropertyChanged;
            
        }

        #region IPortalObjectOwner members

        public Guid Id
        {
            get { return Model.Id; }
        }

        public ModelBase Model
        {
            get { return _model; }
        }

        #endregion

        #region IWorkSpaceDesignerItemViewModel members

        public string Name
        {
            get { return _workspaceDevice.PortalObject.Name; }
            set
            {
                // Notification fires only on a real change, so assigning the same name again
                // raises nothing.
                if (_workspaceDevice.PortalObject.Name != value)
                {
                    _workspaceDevice.PortalObject.Name = value;
                    FirePropertyChanged(() => Name);
                }
            }
        }

        public ICompositeCommand DeleteCommand
        {
            get { return _deleteCommand; }
        }

        public ICommand LogoutCommand
        {
            get { return _logoutCommand; }
        }

        public ICommand ViewValriTecCommand
        {
            get { return _viewValriTecCommand; }
        }

        public static bool IsDeleteEnabled
        {
            get { return true; }
        }

        public bool NewerDeviceVersionExists
        {
            get
            {
                var portalObject = PortalObject;

                // A missing portal object is treated as having no newer version.
                return portalObject == null ? false : portalObject.NewerDeviceVersionExists;
            }
        }

        public Brush FontBrush
        {
            get { return _workspaceDevice.PortalObject.FontBrush; }
            set
            {
                // The static Equals accepts null brushes on either side before it compares them.
                if (!Equals(_workspaceDevice.PortalObject.FontBrush, value))
                {
                    _workspaceDevice.PortalObject.FontBrush = value;
                    FirePropertyChanged(() => FontBrush);
                }
            }
        }

        #endregion     

        #region IItemViewModel members

        public bool IsSelected
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsLocked
        {
            // A missing portal object reads as locked, and in that case the setter does nothing;
            // otherwise it notifies even when the value is unchanged.
            get { return PortalObject == null ? true : PortalObject.IsLocked; }
            set
            {
                if (PortalObject != null)
                {
                    PortalObject.IsLocked = value;
                    FirePropertyChanged(() => IsLocked);
                }
            }
        }

        public bool IsPositionLocked
        {
            // Unlike the getter, the setter needs a non-null PortalObject.
            get { return PortalObject == null ? true : PortalObject.IsPositionLocked; }
            set
            {
                if (PortalObject.IsPositionLocked != value)
                {
                    PortalObject.IsPositionLocked = value;
                    FirePropertyChanged(() => IsPositionLocked);
                }
            }
        }

        public int ZIndex
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public WorkspaceZIndexGroup ZIndexGroup
        {
            get
            {
                var portalObject = PortalObject;

                // Without a portal object the tile falls back to the Middle z-index group.
                return portalObject == null ? WorkspaceZIndexGroup.Middle : portalObject.ZIndexGroup;
            }
        }

        public IPortalObject PortalObject
        {
            get { return Model.PortalObject; }
        }

        public bool IsHighlighted
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsFaded
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
        #endregion

        #region IItemLocationViewModel members

        public double Left
        {
            get { return _workspaceDevice.Left; }
            set
            {
                // Positions are compared exactly, so any difference, however small, is written
                // back and notified.
                if (_workspaceDevice.Left != value)
                {
                    _workspaceDevice.Left = value;
                    FirePropertyChanged(() => Left);
                }
            }
        }

        public double Top
        {
            get { return _workspaceDevice.Top; }
            set
            {
                if (_workspaceDevice.Top != value)
                {
                    _workspaceDevice.Top = value;
                    FirePropertyChanged(() => Top);
                }
            }
        }

        public double Width
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public double Height
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public bool CanResize
        {
            get { return true; }
        }
        #endregion

        public IConnectorViewModel Connector
        {
            get { return _connectorViewModel; }
        }
        
        private IConnectorViewModel CreateCloudConnectorViewModel(IFullyCreatedConnectorViewModelProvider cloudConnectorViewModelProvider)
        {
            // Objects that are not ICloudServicePortalObject get no connector, so Connector is
            // null for them.
            var cloudEnabledPortalObject = _workspaceDevice.PortalObject as ICloudServicePortalObject;

            if (cloudEnabledPortalObject == null)
                return null;

            // The connector is bound to the object's cloud port by its port name; the third
            // argument is passed as null.
            return cloudConnectorViewModelProvider.Provide(_workspaceDevice.PortalObject, cloudEnabledPortalObject.CloudPort.PortName, null);
        }

        IEnumerable<IConnectorViewModel> IConnectableWorkspaceItem.Connectors
        {
            get
            {
                // The list always has exactly one entry, and it holds Connector even when
                // Connector is null.
                return new List<IConnectorViewModel>
                {
                    Connector
                };
            }
        }

        private void PortalObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Name changes on the portal object are forwarded to the view; other portal
            // object properties are not re-raised here.
            if (e.PropertyName == PropertyNames.Name)
            {
                FirePropertyChanged(() => Name);
            }
        }

        private void SelectNewVersion(IPortalObject portalObject)
        {
            _upgradeDeviceService.ShowUpgradeVersionDialog(portalObject);
            // After the upgrade dialog closes, NewerDeviceVersionExists is raised so that bindings
            // read it again from the portal object.
            FirePropertyChanged(PropertyNames.NewerDeviceVersionExists);
        }

        private bool CanClickOnChangeDeviceVersion(IPortalObject portalObject)
        {
            // When the tile is locked, the ternary returns false before GetAvailableVersions is
            // called, so the available versions are queried only for unlocked tiles.
            return IsLocked ? false : _upgradeDeviceService.GetAvailableVersions(portalObject).Any();
        }

        public void Dispose()
        {
            // Removing the handler stops the portal object's event from keeping a reference to
            // this view model.
            _workspaceDevice.PortalObject.PropertyChanged -= PortalObject_PropertyChanged;
        }
    }
}
