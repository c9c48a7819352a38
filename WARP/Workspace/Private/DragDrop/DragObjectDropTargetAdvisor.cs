/*
 * Finishes a drag and drop onto the workspace by reading a DragObject from the dropped data and
 * turning it into a portal object through its creator. A root object becomes a new device at the
 * drop point. Any other object is applied to the device view model found by hit testing under the
 * pointer. On such a device target, a scanned network device only copies its IP address onto the
 * target's Ethernet ports. Other objects are handed to the target itself or, failing that, their
 * solutions are added to the target. The imported services are filled by composition; the
 * repository can also come from the internal constructor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Solutions;
using TelriRa.AutomationPortal.Devices.ScanNetwork.ViewModels;
using TelriRa.AutomationPortal.Workspace.Private.Controls;

namespace TelriRa.AutomationPortal.Workspace.Private.DragDrop
{
    using CommonSystemServices.Assertion;
    using Common.DragDrop;
    using System.ComponentModel.Composition;

    internal class DragObjectDropTargetAdvisor : DropTargetAdvisorBase
    {
        private const string DatObjName = "ProductCatalogItem";

        [Import]
        private IModelBaseRepository? _modelBaseRepository;

        [Import]
        private IWorkspaceService? _workspaceService;
        
        [Import]
        private ISolutionsService? _solutionsService;
        
        public DragObjectDropTargetAdvisor()
        {
            // OnDropCompletedAsync reads the dropped data with this same key, so data stored under
            // any other name is ignored.
            DataObjectName = DatObjName;
        }

        /// <summary>
        /// Only the repository is supplied here; the workspace and solutions services stay null
        /// unless composition fills them.
        /// </summary>
        internal DragObjectDropTargetAdvisor(IModelBaseRepository modelBaseRepository) : this()
        {
            _modelBaseRepository = modelBaseRepository;
        }

        public override bool ApplyMouseOffset => true;
        
        public override UIElement DropPositionBasedControl => TargetWorkspaceDesigner;
        
        public override async Task OnDropCompletedAsync(IDataObject obj, Point dropPoint)
        {
            Assert.IsNotNull(obj, nameof(obj));
            Assert.IsNotNull(_modelBaseRepository, nameof(_modelBaseRepository));
            
            // Data that is missing or not a DragObject ends the drop without doing anything.
            if (obj.GetData(DataObjectName) is DragObject dragObject)
            {
                var portalObject = await dragObject.PortalObjectCreator!.CreateAsync();
                // A creator that returns null also ends the drop with no change.
                if (portalObject != null)
                {
                    if (portalObject.IsWorkspaceRootObject)
                    {
                        // Correct for mouse pointer offset
                        dropPoint.Offset(-100, -100);

                        // A drop at (300, 250) creates the device at (200, 150); Point is a
                        // struct, so only this local copy is shifted.
                        await _workspaceService!.CreateDeviceAsync(portalObject, dropPoint);
                    }
                    else if (GetHitTestPortalObject(dropPoint) is IDeviceViewModel dropTargetDevice)
                    {
                        var targetPortalObject = dropTargetDevice.WorkspaceDevice!.PortalObject!;

                        // The property setter runs only for valid targets, and because it returns
                        // true for a scanned network device, such a drop skips the generic
                        // handling below.
                        if (targetPortalObject.IsValidDropTargetForObject(portalObject) &&
                            !SetDevicePropertyFromDragObject(dragObject, targetPortalObject))
                        {
                            // The target's own handling wins; solutions are added only when the
                            // dropped device carries them, and otherwise nothing happens.
                            if (targetPortalObject.CanHandleDroppedSource(portalObject))
                            {
                                targetPortalObject.HandleDroppedSource(portalObject);
                            }
                            else if (portalObject.Device is ISolutionDevice solutionDevice)
                            {
                                _solutionsService!.AddSolutionsToDevicePortalObject(
                                    solutionDevice.Solutions,
                                    targetPortalObject as IDevicePortalObject,
                                    portalObject.Device);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the dragged item is a scanned network device, after its IP
        /// address has been applied; false leaves the drop to the generic handling.
        /// </summary>
        private bool SetDevicePropertyFromDragObject(DragObject dragObject, IPortalObject targetPortalObject)
        {
            if (dragObject.Dragged is ScannedNetworkDeviceViewModel networkDevice)
            {
                return SetDevicePropertyFromNetworkDevice(targetPortalObject, networkDevice);
            }

            return false;
        }

        private bool SetDevicePropertyFromNetworkDevice(IPortalObject targetPortalObject, ScannedNetworkDeviceViewModel networkDevice)
        {
            // The result is true even when the target has no connectable device and so nothing was
            // written.
            SetIpAddressAsync(targetPortalObject, networkDevice.IpAddress);
            return true;
        }

        /// <summary>
        /// Returns the view model of the topmost element under the point whose DataContext is a
        /// device view model, or null if none is found.
        /// </summary>
        private IDeviceViewModel? GetHitTestPortalObject(Point dropPoint)
        {
            IDeviceViewModel? hitTestResult = null;

            var targetWorkspaceDesigner = TargetWorkspaceDesigner;

            HitTestResultCallback hitTestResultCallback =
                hitTestPoint =>
                {
                    // Hits arrive topmost first; an element whose DataContext is not a device sets
                    // null, and the search goes on to the elements beneath it.
                    if (hitTestPoint.VisualHit is FrameworkElement hitTestElement)
                    {
                        hitTestResult = hitTestElement.DataContext as IDeviceViewModel;
                    }

                    if (hitTestResult != null)
                    {
                        return HitTestResultBehavior.Stop;
                    }

                    return HitTestResultBehavior.Continue;
                };
            
            // Sets the hitTestResult
            VisualTreeHelper.HitTest(targetWorkspaceDesigner, null, hitTestResultCallback,
                new PointHitTestParameters(dropPoint));

            return hitTestResult;
        }

        /// <summary>
        /// Throws InvalidCastException if TargetUI is not a WorkSpaceDesignerPanAndZoom or if its
        /// content is not a WorkspaceDesigner.
        /// </summary>
        private WorkspaceDesigner TargetWorkspaceDesigner =>
            (WorkspaceDesigner) ((WorkSpaceDesignerPanAndZoom) TargetUI).Content;

        /// <summary>
        /// A device that is not IConnectableDevice is left unchanged.
        /// </summary>
        private void SetIpAddressAsync(IPortalObject? dropTargetPortalObject, string ipAddress)
        {
            if (dropTargetPortalObject!.Device is IConnectableDevice device)
            {
                foreach (var ethernetPort in device.CommunicationPorts.OfType<EthernetPort>())
                {
                    if (ethernetPort.EthernetPortType == EthernetPortType.RedundancyPort)
                        continue;

                    if (ethernetPort.EthernetPortType == EthernetPortType.LanWan)
                        continue;

                    // Every other Ethernet port gets the same address; for example, with three
                    // ports of which one is a RedundancyPort, two ports receive it.
                    ethernetPort.IPAddress = ipAddress;
                }
            }
        }
    }
}
