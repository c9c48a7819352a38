/*
 * Draws a line between a source connector and a destination connector, where the destination is
 * either attached to a device (fully created) or a floating end that follows its own Position.
 * Assigning a connector view model computes that end's point in workspace coordinates and
 * registers observers, so moving the device or the connector recomputes the point. Any change to
 * either end point rebuilds Bounds, which moves Left/Top to the box corner and reroutes
 * ConnectionPoints through the path finder in coordinates local to that box. The source must be
 * assigned before the destination, because every reroute reads SourceConnectorViewModel.
 * Double-clicking a serial connection opens a dialog that edits its baud rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Workspace.Private.Settings;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.AutomationPortal.Workspace.Private.PathFinders;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels.Dialogs;
using TelriRa.CommonSystemServices.Assertion;
using Cinch;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
  internal class ConnectionViewModel : WorkSpaceDesignerItemViewModel
  {
    private readonly IUIVisualizerService uiVisualizerService;
    private readonly IModelBaseRepository modelBaseRepository;
    private readonly IConnectionPropertyDialogViewModelProvider connectionPropertyDialogViewModelProvider;
    private readonly IPathFinder pathFinder;
    private readonly IEnumerable<IContextMenuItemViewModelsProvider> contextMenuItemViewModelsProviders;

    private readonly Connection model;

    private Point sourcePoint;
    private Point destinationPoint;
    private Rect bounds;

    /// <summary>
    /// Watch Top and Left of the device that owns each end; replaced whenever that end's connector
    /// view model is reassigned.
    /// </summary>
    private PropertyObserver<WorkspaceDevice> sourceConnectorObserver;
    private PropertyObserver<WorkspaceDevice> destinationConnectorObserver;

    /// <summary>
    /// Watch RelativePositionToDevice of each end's connector, so a connector moving along its
    /// device also moves the line end.
    /// </summary>
    private PropertyObserver<Connector> sourceConnectorConnectorObserver;
    private PropertyObserver<Connector> destinationConnectorConnectorObserver;

    /// <summary>
    /// Only created when the model has a portal object; it relays lock changes to IsLocked and
    /// IsHitTestVisible.
    /// </summary>
    private readonly PropertyObserver<IPortalObject> observer;

    public ConnectionViewModel(
      IUIVisualizerService uiVisualizerService,
      IModelBaseRepository modelBaseRepository,
      IConnectionPropertyDialogViewModelProvider connectionPropertyDialogViewModelProvider,
      IPathFinder pathFinder,
      FullyCreatedConnectorViewModel fullyCreatedSourceConnectorViewModel,
      ConnectorViewModel destinationConnectorViewModel,
      Connection model,
      IEnumerable<IContextMenuItemViewModelsProvider> contextMenuItemViewModelsProviders) : base(model)
    {
      // Asserts.
      Assert.IsNotNull(uiVisualizerService, nameof(uiVisualizerService));
      Assert.IsNotNull(modelBaseRepository, nameof(modelBaseRepository));
      Assert.IsNotNull(connectionPropertyDialogViewModelProvider, nameof(connectionPropertyDialogViewModelProvider));
      Assert.IsNotNull(pathFinder, nameof(pathFinder));
      Assert.IsNotNull(fullyCreatedSourceConnectorViewModel, nameof(fullyCreatedSourceConnectorViewModel));
      Assert.IsNotNull(destinationConnectorViewModel, nameof(destinationConnectorViewModel));
      Assert.IsNotNull(model, nameof(model));

      // Store references.
      this.uiVisualizerService = uiVisualizerService;
      this.connectionPropertyDialogViewModelProvider = connectionPropertyDialogViewModelProvider;
      this.modelBaseRepository = modelBaseRepository;
      this.pathFinder = pathFinder;
      this.model = model;
      this.contextMenuItemViewModelsProviders = contextMenuItemViewModelsProviders;
      // Assigned before the destination: the setter's reroute calls UpdatePoints, which reads
      // SourceConnectorViewModel.Size, while the destination is still null and so counts as
      // unconnected.
      SourceConnectorViewModel = fullyCreatedSourceConnectorViewModel;
      DestinationConnectorViewModel = destinationConnectorViewModel;

      // Create observer and register handler when portal object is changed.
      if (model.PortalObject != null)
      {
        observer = new PropertyObserver<IPortalObject>(model.PortalObject);
        observer.RegisterHandler(p => p.IsLocked, OnIsLockedChange);
      }
    }

    public double Left
    {
      get => GetValue<double>();

      set => SetValue(value);
    }

    /// <summary>
    /// With no portal object the line falls back to the Designer z-index group.
    /// </summary>
    public override WorkspaceZIndexGroup ZIndexGroup => PortalObject?.ZIndexGroup ?? WorkspaceZIndexGroup.Designer;

    public double Top
    {
      get => GetValue<double>();

      set => SetValue(value);
    }

    public bool IsLocked => model.PortalObject?.IsLocked ?? false;

    /// <summary>
    /// The line takes mouse hits only when both ends are attached and the portal object is not
    /// locked.
    /// </summary>
    public bool IsHitTestVisible => IsConnected && IsLocked == false;

    /// <summary>
    /// An Ethernet or EtherCat destination decides the type; otherwise, including while the
    /// destination is floating, the source connector's type is used.
    /// </summary>
    public string Type => FullyCreatedDestinationConnectorViewModel != null
      && (FullyCreatedDestinationConnectorViewModel.Type == AutomationPortalConstants.EthernetConnectorType || FullyCreatedDestinationConnectorViewModel.Type == AutomationPortalConstants.EtherCatConnectorType)
      ? FullyCreatedDestinationConnectorViewModel.Type
      : SourceConnectorViewModel.Type;

    public List<Point> ConnectionPoints
    {
      get => GetValue<List<Point>>();

      // Reassigning an equal list is ignored; on change UpdatePosition rebuilds the same Bounds
      // from the unchanged end points, so it stops there instead of rerouting again.
      private set
      {
        if (SetValue(value))
        {
          UpdatePosition();
        }
      }
    }

    public FullyCreatedConnectorViewModel SourceConnectorViewModel
    {
      get => GetValue<FullyCreatedConnectorViewModel>();

      private set
      {
        if (SetValue(value))
        {
          // Keeps the model in step with the view model, then finds the owning device by the
          // connector's Id and places the source point on it.
          model.SourceConnector = SourceConnectorViewModel.Connector;
          var observedParent = (WorkspaceDevice)GetModelBase(model.SourceConnector.Id);
          SourcePoint = GetConnectionPoint(observedParent, SourceConnectorViewModel.RelativePositionToDevice, SourceConnectorViewModel.Size);
          sourceConnectorObserver = new PropertyObserver<WorkspaceDevice>(observedParent)
            .RegisterHandler(p => p.Top, OnSourceConnectorTopChange)
            .RegisterHandler(p => p.Left, OnSourceConnectorLeftChange);
          sourceConnectorConnectorObserver = new PropertyObserver<Connector>(SourceConnectorViewModel.Connector)
            .RegisterHandler(x => x.RelativePositionToDevice, x => SourcePoint = GetConnectionPoint(observedParent, SourceConnectorViewModel.RelativePositionToDevice, SourceConnectorViewModel.Size));
        }
      }
    }

    public FullyCreatedConnectorViewModel FullyCreatedDestinationConnectorViewModel
    {
      get => GetValue<FullyCreatedConnectorViewModel>();

      set
      {
        if (SetValue(value))
        {
          // Mirrors the source setter for an attached destination; DestinationConnectorViewModel
          // calls this when its value is fully created.
          model.DestinationConnector = FullyCreatedDestinationConnectorViewModel.Connector;
          var observedParent = (WorkspaceDevice)GetModelBase(model.DestinationConnector.Id);
          DestinationPoint = GetConnectionPoint(observedParent, FullyCreatedDestinationConnectorViewModel.RelativePositionToDevice, FullyCreatedDestinationConnectorViewModel.Size);
          destinationConnectorObserver = new PropertyObserver<WorkspaceDevice>(observedParent)
            .RegisterHandler(p => p.Top, OnDestinationConnectorTopChange)
            .RegisterHandler(p => p.Left, OnDestinationConnectorLeftChange);
          destinationConnectorConnectorObserver = new PropertyObserver<Connector>(FullyCreatedDestinationConnectorViewModel.Connector)
            .RegisterHandler(x => x.RelativePositionToDevice, x => DestinationPoint = GetConnectionPoint(observedParent, FullyCreatedDestinationConnectorViewModel.RelativePositionToDevice, FullyCreatedDestinationConnectorViewModel.Size));
        }
      }
    }

    public ConnectorViewModel DestinationConnectorViewModel
    {
      get => GetValue<ConnectorViewModel>();

      private set
      {
        if (SetValue(value))
        {
          // A fully created destination goes through the attached-end path; any other value is
          // treated as a floating end whose Position is copied into DestinationPoint.
          if (DestinationConnectorViewModel is FullyCreatedConnectorViewModel fullyCreatedConnectorViewModel)
          {
            FullyCreatedDestinationConnectorViewModel = fullyCreatedConnectorViewModel;
          }
          else
          {
            // ReSharper disable once PossibleNullReferenceException
            FloatingConnectorViewModel floatingConnectorViewModel = (FloatingConnectorViewModel)DestinationConnectorViewModel;

            // Every property change on the floating end copies its Position; the DestinationPoint
            // setter skips equal values, so unrelated properties do not reroute.
            floatingConnectorViewModel.PropertyChanged += OnDestinationConnectorConnectionPointChange;

            DestinationPoint = floatingConnectorViewModel.Position;
          }
        }
      }
    }

    public bool IsConnected => DestinationConnectorViewModel is FullyCreatedConnectorViewModel;

    public bool ContextMenuVisible => ContextMenuItems.Any();

    /// <summary>
    /// Rebuilt on each read from the providers that support the portal object, so
    /// ContextMenuVisible queries the providers again.
    /// </summary>
    public List<ContextMenuItemViewModel> ContextMenuItems => contextMenuItemViewModelsProviders
      .Where(x => x.Supports(PortalObject))
      .SelectMany(x => x.Provide(PortalObject))
      .ToList();

    protected override void MouseDoubleClick(EventToCommandArgs e)
    {
      bool? dialogResult;

      // Only serial connections have an editable property; double-clicks on other connections do
      // nothing.
      if (!(model.PortalObject is SerialConnectionObject connectionObject))
      {
        return;
      }

      var connectionPropertyDialogViewModel = connectionPropertyDialogViewModelProvider.Provide();
      connectionPropertyDialogViewModel.BaudRate = connectionObject.BaudRate.ToString();

      dialogResult = uiVisualizerService.ShowDialog(Properties.Resources.WindowTitleConnectionDialog, connectionPropertyDialogViewModel);

      // A dialog result of false or null cancels without touching the model.
      if (dialogResult != true)
      {
        return;
      }

      // Text that does not parse as an integer leaves the current baud rate unchanged.
      if (int.TryParse(connectionPropertyDialogViewModel.BaudRate, out var baudRate))
      {
        connectionObject.BaudRate = baudRate;
      }
    }

    private Point SourcePoint
    {
      get => sourcePoint;

      set
      {
        if (sourcePoint != value)
        {
          sourcePoint = value;
          UpdatePosition();
        }
      }
    }

    private Point DestinationPoint
    {
      get => destinationPoint;

      set
      {
        if (destinationPoint != value)
        {
          destinationPoint = value;
          UpdatePosition();
        }
      }
    }

    private Rect Bounds
    {
      get => bounds;

      set
      {
        // Left and Top are set before the reroute, so the view moves the box and then receives
        // points relative to its new corner.
        if (bounds != value)
        {
          bounds = value;
          Left = bounds.Left;
          Top = bounds.Top;
          UpdatePoints();
        }
      }
    }

    private void UpdatePosition()
    {
      // Rect from two corners spans them in any order, e.g. source (114,73) and destination
      // (20,200) give Left 20, Top 73, Width 94, Height 127.
      Bounds = new Rect(SourcePoint, DestinationPoint);
    }

    private void UpdatePoints()
    {
      Point sourcePoint;
      Point destinationPoint;
      double marginLeft;
      double marginRight;
      double marginTop;
      double marginBottom;

      // Places each end on the box corner it occupies in local coordinates; for the example above
      // the source becomes (94,0) and the destination (0,127).
      if (SourcePoint.X < DestinationPoint.X)
      {
        marginLeft = 0;
        marginRight = Bounds.Width;
      }
      else
      {
        marginLeft = Bounds.Width;
        marginRight = 0;
      }

      if (SourcePoint.Y < DestinationPoint.Y)
      {
        marginTop = 0;
        marginBottom = Bounds.Height;
      }
      else
      {
        marginTop = Bounds.Height;
        marginBottom = 0;
      }

      sourcePoint = new Point(marginLeft, marginTop);
      destinationPoint = new Point(marginRight, marginBottom);

      // Publishes the straight two-point line first, then replaces it with the routed path.
      ConnectionPoints = new List<Point> { sourcePoint, destinationPoint };

      var sourcePathFinderConnector = CreatePathFinderConnector(sourcePoint, SourceConnectorViewModel.Size, CalculateBreakPointOrientation(sourcePoint, destinationPoint), SourceConnectorViewModel);
      PathFinderConnector destinationPathFinderConnector;

      if (IsConnected)
      {
        // An attached destination faces the opposite way to the source, and the path finder routes
        // between the two connectors.
        destinationPathFinderConnector = CreatePathFinderConnector(destinationPoint, FullyCreatedDestinationConnectorViewModel.Size, sourcePathFinderConnector.Orientation.Opposed(), FullyCreatedDestinationConnectorViewModel);
        ConnectionPoints = pathFinder.GetConnectionLine(sourcePathFinderConnector, destinationPathFinderConnector, true);
        return;
      }

      // A floating end has no connector, so the route goes to the bare point with a fixed Left
      // orientation.
      var connectionLine = pathFinder.GetConnectionLine(sourcePathFinderConnector, destinationPoint, ConnectorOrientation.Left);

      ConnectionPoints = AddConnectionEndOffset(connectionLine);
    }

    /// <summary>
    /// Moves the last point one unit horizontally back toward the first point's side; e.g. start
    /// (94,0), end (0,127): end.X - start.X is -94, so xOffset is +1 and the end becomes (1,127).
    /// Equal X also yields +1.
    /// </summary>
    private List<Point> AddConnectionEndOffset(List<Point> connectionLine)
    {
      var offset = 1;
      var first = 0;
      var last = connectionLine.Count - 1;
      var start = connectionLine[first];
      var end = connectionLine[last];
      var xOffset = end.X - start.X > 0 ? -offset : offset;
      connectionLine[last] = new Point(end.X + xOffset, end.Y);
      return connectionLine;
    }

    /// <summary>
    /// Recomputes both ends whenever either device moves; a device not found in the repository
    /// keeps that end's previous point, and a floating destination is left to its own
    /// PropertyChanged handler.
    /// </summary>
    private void UpdateConnectorPositions()
    {
      var sourceParent = (WorkspaceDevice)GetModelBase(SourceConnectorViewModel.Id);

      if (sourceParent != null)
      {
        SourcePoint = GetConnectionPoint(sourceParent, SourceConnectorViewModel.RelativePositionToDevice, SourceConnectorViewModel.Size);
      }

      if (!(DestinationConnectorViewModel is FullyCreatedConnectorViewModel fullyCreatedConnectorViewModel))
      {
        return;
      }

      var destinationParent = (WorkspaceDevice)GetModelBase(fullyCreatedConnectorViewModel.Id);

      if (destinationParent != null)
      {
        DestinationPoint = GetConnectionPoint(destinationParent, DestinationConnectorViewModel.RelativePositionToDevice, DestinationConnectorViewModel.Size);
      }
    }

    /// <summary>
    /// Returns null when no repository entry has the Id; callers cast the result to
    /// WorkspaceDevice.
    /// </summary>
    private ModelBase GetModelBase(Guid id)
    {
      return modelBaseRepository.Get(x => x.Id == id).FirstOrDefault();
    }

    private static PathFinderConnector CreatePathFinderConnector(Point point, Size size, ConnectorOrientation orientation, FullyCreatedConnectorViewModel connector)
    {
      return new PathFinderConnector(point.X, point.Y, size, orientation, connector);
    }

    /// <summary>
    /// Picks the side of currentPoint that faces desiredPoint along the larger axis; ties go to the
    /// horizontal axis. E.g. (94,0) toward (0,127): delta (94,-127), |Y| is larger and delta.Y is
    /// negative, so Bottom.
    /// </summary>
    private static ConnectorOrientation CalculateBreakPointOrientation(Point currentPoint, Point desiredPoint)
    {
      var delta = Point.Subtract(currentPoint, desiredPoint);

      if (Math.Abs(delta.X) >= Math.Abs(delta.Y))
      {
        if (delta.X >= 0)
        {
          return ConnectorOrientation.Left;
        }

        return ConnectorOrientation.Right;
      }

      if (delta.Y >= 0)
      {
        return ConnectorOrientation.Top;
      }

      return ConnectorOrientation.Bottom;
    }

    /// <summary>
    /// Center of the connector in workspace coordinates, e.g. device Left 100, Top 50, relative
    /// (10,20), size 8x6 gives (114,73).
    /// </summary>
    private static Point GetConnectionPoint(WorkspaceDevice workspaceDevice, Point relativePositionToDevice, Size size)
    {
      var x = workspaceDevice.Left + relativePositionToDevice.X + size.Width / 2.0;
      var y = workspaceDevice.Top + relativePositionToDevice.Y + size.Height / 2.0;
      return new Point(x, y);
    }

    /// <summary>
    /// Both properties depend on IsLocked, so both are raised.
    /// </summary>
    private void OnIsLockedChange(IPortalObject portalObject)
    {
      FirePropertyChanged(() => IsLocked);
      FirePropertyChanged(() => IsHitTestVisible);
    }

    /// <summary>
    /// All four device handlers share one full recompute, since either end's device may have moved.
    /// </summary>
    private void OnSourceConnectorTopChange(WorkspaceDevice workspaceDevice)
    {
      UpdateConnectorPositions();
    }

    private void OnSourceConnectorLeftChange(WorkspaceDevice workspaceDevice)
    {
      UpdateConnectorPositions();
    }

    private void OnDestinationConnectorTopChange(WorkspaceDevice workspaceDevice)
    {
      UpdateConnectorPositions();
    }

    private void OnDestinationConnectorLeftChange(WorkspaceDevice workspaceDevice)
    {
      UpdateConnectorPositions();
    }

    private void OnDestinationConnectorConnectionPointChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      DestinationPoint = ((FloatingConnectorViewModel)sender).Position;
    }
  }
}
