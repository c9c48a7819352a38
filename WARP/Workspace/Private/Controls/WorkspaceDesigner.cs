/*
 * Hosts the workspace editing surface: a selectable items control that lets the user select, move
 * and resize items, draw connections between connectors and rubber-band select with Shift held.
 * Connector drag events from child items set a source connector, and mouse moves, releases and
 * right-clicks turn that state into the four routed connection events. Moves are wrapped in an
 * undo unit, so StoreInitialPosition must run before a move and RegisterMoveWithUndo after it.
 * When a project service is found, the control follows project opening to sync the page size and
 * project saving to write a quarter-size PNG thumbnail of itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TelriRa.AutomationPortal.Undo.UndoUnits;
using TelriRa.AutomationPortal.Workspace.Private.Controls.Events;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Workspace.Private.Services;
using TelriRa.CommonSystemServices.Assertion;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;
using TelriRa.AutomationPortal.Api.Attributes;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls
{
    [PublicRequired("This class is public since the events must be public, behaviors does not work otherwise.")]
    internal class WorkspaceDesigner : MultiSelector
    {
        /// <summary>
        /// Bubbling routed events, registered in the static constructor, that let handlers above
        /// the designer in the tree follow a connection from start to completion or cancel.
        /// </summary>
        public static readonly RoutedEvent ConnectionStartedEvent;

        public static readonly RoutedEvent ConnectionInCreationEvent;

        public static readonly RoutedEvent ConnectionCanceledEvent;

        public static readonly RoutedEvent ConnectionCompletedEvent;

        /// <summary>
        /// Page size properties; changing either one causes the layout to be measured again.
        /// </summary>
        public static readonly DependencyProperty PageWidthProperty;

        public static readonly DependencyProperty PageHeightProperty;

        /// <summary>
        /// Connector where the current connection drag began; a non-null value is exactly what
        /// IsConnecting tests.
        /// </summary>
        private Connector m_SourceConnector;

        /// <summary>
        /// Top and Left (stored as X and Y in that order) of the first selected movable item when
        /// StoreInitialPosition ran; RegisterMoveWithUndo builds its point the same way, so the two
        /// compare correctly.
        /// </summary>
        private Point _initPosition;
        /// <summary>
        /// Pending undo unit between StoreInitialPosition and a RegisterMoveWithUndo that sees a
        /// changed position.
        /// </summary>
        private UndoMove _undoMove;

        private IProjectOperationsService m_ProjectOperationService;
        private Canvas m_DragSelectionCanvas;
        /// <summary>
        /// True while a Shift-started rubber-band selection is active; set only by
        /// StartActiveSelection and cleared on left button up or mouse leave.
        /// </summary>
        private bool mouseDown;
        private Point m_SelectionRegionStartPoint;
        private Point m_SelectionRegionEndPoint;

        static WorkspaceDesigner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WorkspaceDesigner), new FrameworkPropertyMetadata(typeof(WorkspaceDesigner)));
            ConnectionStartedEvent = EventManager.RegisterRoutedEvent("ConnectionStarted", RoutingStrategy.Bubble, typeof(ConnectionStartedEventHandler), typeof(WorkspaceDesigner));
            ConnectionCompletedEvent = EventManager.RegisterRoutedEvent("ConnectionCompleted", RoutingStrategy.Bubble, typeof(ConnectionCompletedEventHandler), typeof(WorkspaceDesigner));
            ConnectionCanceledEvent = EventManager.RegisterRoutedEvent("ConnectionCanceled", RoutingStrategy.Bubble, typeof(ConnectedCanceledEventHandler), typeof(WorkspaceDesigner));
            ConnectionInCreationEvent = EventManager.RegisterRoutedEvent("ConnectionInCreation", RoutingStrategy.Bubble, typeof(ConnectionInCreationEventHandler), typeof(WorkspaceDesigner));
            // Defaults are 1500 by 2121; OnPropertiesSourceChanged later overwrites them with the
            // project's page size.
            PageWidthProperty = DependencyProperty.Register("PageWidth", typeof(double), typeof(WorkspaceDesigner),
                new FrameworkPropertyMetadata(1500d, FrameworkPropertyMetadataOptions.AffectsMeasure));
            PageHeightProperty = DependencyProperty.Register("PageHeight", typeof(double), typeof(WorkspaceDesigner),
                new FrameworkPropertyMetadata(2121d, FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        public WorkspaceDesigner()
        {
            AddHandler(Connector.DragStartedEvent, new ConnectorDragStartedEventHandler(OnConnectorDragStarted));
            AddHandler(Connector.DragCompletedEvent, new ConnectorDragCompletedEventHandler(OnConnectorDragCompleted));

            // With no service, the designer still edits items, but it writes no thumbnails on save
            // and does not sync the page size on open.
            if (ProjectOperationsService != null)
            {
                ProjectOperationsService.ProjectSaving += OnProjectSaving;
                ProjectOperationsService.ProjectOpened += OnProjectOpened;
            }
        }

        public double PageWidth
        {
            get
            {
                return (double)GetValue(PageWidthProperty);
            }

            set
            {
                SetValue(PageWidthProperty, value);
            }
        }

        public double PageHeight
        {
            get
            {
                return (double)GetValue(PageHeightProperty);
            }

            set
            {
                SetValue(PageHeightProperty, value);
            }
        }

        public Point SelectionRegionStartPoint
        {
            get
            {
                return m_SelectionRegionStartPoint;
            }

            set
            {
                m_SelectionRegionStartPoint = value;
            }
        }

        public Point SelectionRegionEndPoint
        {
            get
            {
                return m_SelectionRegionEndPoint;
            }

            set
            {
                m_SelectionRegionEndPoint = value;
            }
        }

        /// <summary>
        /// Occurs when the connection process has started.
        /// </summary>
        public event ConnectionStartedEventHandler ConnectionStarted
        {
            add
            {
                AddHandler(ConnectionStartedEvent, value);
            }
            remove
            {
                RemoveHandler(ConnectionStartedEvent, value);
            }
        }

        /// <summary>
        /// Occurs while the connection process is running.
        /// </summary>
        public event ConnectionInCreationEventHandler ConnectionInCreation
        {
            add
            {
                AddHandler(ConnectionInCreationEvent, value);
            }
            remove
            {
                RemoveHandler(ConnectionInCreationEvent, value);
            }
        }

        /// <summary>
        /// Occurs when a connection is between two connectors has established.
        /// </summary>
        public event ConnectionCompletedEventHandler ConnectionCompleted
        {
            add
            {
                AddHandler(ConnectionCompletedEvent, value);
            }
            remove
            {
                RemoveHandler(ConnectionCompletedEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the connection process has been cancelled.
        /// </summary>
        public event ConnectedCanceledEventHandler ConnectionCanceled
        {
            add
            {
                AddHandler(ConnectionCanceledEvent, value);
            }
            remove
            {
                RemoveHandler(ConnectionCanceledEvent, value);
            }
        }

        /// <summary>
        /// Returns null when the locator is missing or throws NullReferenceException on access,
        /// which keeps the constructor working without a configured container. A non-null instance
        /// is cached after the first lookup.
        /// </summary>
        private IProjectOperationsService ProjectOperationsService
        {
            get
            {
                try
                {
                    if (ServiceLocator.Current == null)
                    {
                        return null;
                    }
                }
                catch (NullReferenceException)
                {
                    return null;
                }

                return m_ProjectOperationService ?? (m_ProjectOperationService = ServiceLocator.Current.GetInstance<IProjectOperationsService>());
            }
        }

        private Canvas DragSelectionCanvas
        {
            get
            {
                // Looked up in the applied template on first use, so it must not be read before
                // the template that contains PART_DragSelectionCanvas has been applied.
                return m_DragSelectionCanvas ?? (m_DragSelectionCanvas = (Canvas)Template.FindName("PART_DragSelectionCanvas", this));
            }
        }

        /// <summary>
        /// A right click without Ctrl or Shift, and every plain click, selects only this item. Ctrl
        /// with any button toggles the item. Shift with a right click fails the first test and ends
        /// in the final branch as a plain click.
        /// </summary>
        internal void OnItemMouseDown(WorkspaceDesignerItem designerItem, MouseButton mouseButton)
        {
            Assert.IsNotNull(designerItem, "designerItem cannot be null");

            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0 && mouseButton == MouseButton.Right)
            {
                OnItemPrimaryMouseDown(designerItem);
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                OnItemControlMouseDown(designerItem);
            }
            else
            {
                OnItemPrimaryMouseDown(designerItem);
            }
        }

        internal void OnMove(Vector deltaPosition)
        {
            OnMove(SelectedItems.OfType<IMovableItem>(), deltaPosition);
        }

        internal void OnResize(Vector deltaSize)
        {
            OnResize(SelectedItems.OfType<IMovableItem>(), deltaSize);
        }

        /// <summary>
        /// Captures the starting point for the move undo. Returns without creating an undo unit
        /// when no movable item is selected.
        /// </summary>
        public void StoreInitialPosition()
        {
            var firstMovableItem = SelectedItems.OfType<IMovableItem>().FirstOrDefault();

            if (firstMovableItem == null)
            {
                return;
            }

            _initPosition = new Point(firstMovableItem.Top, firstMovableItem.Left);

            // Only selected items that are device view models take part in the undo unit; other
            // movable items still move but are not restored.
            var movableDevices = SelectedItems.OfType<IDeviceViewModel>()
                .ToList();

            _undoMove = new UndoMove(Properties.Resources.CANVAS_EDITING_UNDO_MOVE, movableDevices, this);
        }

        public void RegisterMoveWithUndo()
        {
            // Copied to a local so the null check and the later Register call act on the same
            // instance.
            var utilizedUndoMove = _undoMove;

            if (utilizedUndoMove == null)
            {
                return;
            }

            var firstMovableItem = SelectedItems.OfType<IMovableItem>().FirstOrDefault();
            // With no movable item selected, (-100, -100) is compared instead, so the unit is
            // registered unless the stored start was exactly that point.
            var newPosition = firstMovableItem == null
                ? new Point(-100, -100)
                : new Point(firstMovableItem.Top, firstMovableItem.Left);

            // A click with no movement leaves the unit pending and adds no undo entry; the next
            // StoreInitialPosition replaces it.
            if (_initPosition.Equals(newPosition))
            {
                return;
            }

            utilizedUndoMove.Register();
            _undoMove = null;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Only clicks on the designer's own background, not on items, clear the selection.
            // Holding Space skips this, so the selection survives a Space-held click.
            if (e.Handled == false && e.Source.Equals(this))
            {
                var mouseButton = e.ChangedButton;

                if (mouseButton == MouseButton.Left)
                {
                    if (Keyboard.IsKeyDown(Key.Space) == false)
                    {
                        UnselectAll();
                        Focus();
                    }
                }
            }

            // Shift starts a rubber-band region at any mouse button, even over an item. Marking
            // the event handled stops further handlers from acting on it as a normal click.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                SelectionRegionStartPoint = e.MouseDevice.GetPosition(this);
                StartActiveSelection();
                e.Handled = true;
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // During a connection drag, each move reports the pointer shifted by -100 on both
            // axes. A cursor at (300, 250) is raised as (200, 150). The event is marked handled
            // and skips the selection and cursor logic below.
            if (IsConnecting)
            {
                var p = e.GetPosition(this);
                p.Offset(-100, -100);
                RaiseEvent(new ConnectionInCreationEventArgs(ConnectionInCreationEvent, this, p));
                Cursor = Cursors.Cross;
                e.Handled = true;
                return;
            }

            // A drag selection redraws the rubber band. A left-pressed move without a selection
            // shows the scroll cursor, and any other move restores the arrow.
            if (mouseDown)
            {
                SelectionRegionEndPoint = e.GetPosition(this);
                DragCanvas();
                e.Handled = true;
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.ScrollAll;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A release that reaches the designer while still connecting means no target connector
            // completed the drag, so the connection is cancelled.
            if (IsConnecting)
            {
                CancelConnecting();
                e.Handled = true;
            }
            else if (mouseDown)
            {
                mouseDown = false;
                StopDragSelection();
            }

            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// The preview (tunnelling) handler lets a right click anywhere cancel a connection before
        /// child elements handle the click.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (IsConnecting)
            {
                CancelConnecting();
            }

            base.OnPreviewMouseRightButtonDown(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving the control ends the drag selection and applies it with the last recorded
            // end point, so the flag never stays set after the pointer leaves.
            if (mouseDown)
            {
                mouseDown = false;
                StopDragSelection();
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new WorkspaceDesignerItem();
        }

        /// <summary>
        /// Items that already are WorkspaceDesignerItem are used as their own containers; any other
        /// item is wrapped in a new WorkspaceDesignerItem.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is WorkspaceDesignerItem;
        }

        private bool IsConnecting
        {
            get { return (m_SourceConnector != null); }
        }

        private void CancelConnecting()
        {
            m_SourceConnector = null;
            RaiseEvent(new ConnectedCanceledEventArgs(ConnectionCanceledEvent, this));
        }

        private void StartActiveSelection()
        {
            mouseDown = true;
        }

        /// <summary>
        /// Stretches the selection canvas over the drag rectangle by scaling its actual size and
        /// then translating to the start point. With start (50, 40), end (250, 140) and a 10 by 10
        /// canvas, the scale is 20 by 10 and the offset is (50, 40). Dragging up or left gives
        /// negative factors, which mirror the canvas back over the region.
        /// </summary>
        private void DragCanvas()
        {
            DragSelectionCanvas.Visibility = Visibility.Visible;
            double w = SelectionRegionEndPoint.X - SelectionRegionStartPoint.X;
            double h = SelectionRegionEndPoint.Y - SelectionRegionStartPoint.Y;
            DragSelectionCanvas.RenderTransform = new MatrixTransform(Matrix.Multiply(new ScaleTransform(w / DragSelectionCanvas.ActualWidth, h / DragSelectionCanvas.ActualHeight).Value, new TranslateTransform(SelectionRegionStartPoint.X, SelectionRegionStartPoint.Y).Value));
        }

        private void StopDragSelection()
        {
            DragSelectionCanvas.Visibility = Visibility.Collapsed;
            // Both points are converted from designer coordinates to items-host coordinates, where
            // item Left and Top are measured. If the host origin is (20, 30), a start at (120,
            // 130) becomes (100, 100).
            var panel = (ItemsPresenter)Template.FindName("PART_ItemsHost", this);
            var origin = panel.TranslatePoint(default(Point), this);
            m_SelectionRegionStartPoint.Offset(-origin.X, -origin.Y);
            m_SelectionRegionEndPoint.Offset(-origin.X, -origin.Y);
            // Min and max normalise the rectangle so any drag direction gives a positive width and
            // height.
            var l = (float)Math.Min(SelectionRegionStartPoint.X, SelectionRegionEndPoint.X);
            var t = (float)Math.Min(SelectionRegionStartPoint.Y, SelectionRegionEndPoint.Y);
            var r = (float)Math.Max(SelectionRegionStartPoint.X, SelectionRegionEndPoint.X);
            var b = (float)Math.Max(SelectionRegionStartPoint.Y, SelectionRegionEndPoint.Y);
            var viewBox = new System.Drawing.RectangleF(l, t, r - l, b - t);
            foreach (var designerItem in Items.OfType<IMovableItem>())
            {
                var itemRect = new System.Drawing.RectangleF(
                    (float)designerItem.Left,
                    (float)designerItem.Top,
                    (float)designerItem.Width,
                    (float)designerItem.Height);

                // Dragging left to right selects only items fully inside the region. Dragging
                // right to left also selects items the region merely touches. Items outside the
                // region are deselected, so the result replaces the previous selection.
                if (SelectionRegionStartPoint.X <= SelectionRegionEndPoint.X)
                {
                    ((IWorkSpaceDesignerItemViewModel)designerItem).IsSelected = viewBox.Contains(itemRect);
                }
                else
                {
                    ((IWorkSpaceDesignerItemViewModel)designerItem).IsSelected = viewBox.Contains(itemRect) || viewBox.IntersectsWith(itemRect);
                }
            }
        }

        /// <summary>
        /// Adds the same delta to every given item, keeping the items' relative layout.
        /// </summary>
        private static void OnMove(IEnumerable<IMovableItem> items, Vector move)
        {
            foreach (var designerItem in items)
            {
                designerItem.Left += move.X;
                designerItem.Top += move.Y;
            }
        }

        /// <summary>
        /// Grows or shrinks every given item by the same width and height delta.
        /// </summary>
        private static void OnResize(IEnumerable<IMovableItem> items, Vector delta)
        {
            foreach (var designerItem in items)
            {
                designerItem.Width += delta.X;
                designerItem.Height += delta.Y;
            }
        }

        /// <summary>
        /// Renders the designer at a quarter of its actual size to a 100 DPI bitmap. A white
        /// rectangle goes underneath so transparent areas come out white. For example, a 1600 by
        /// 1200 designer gives a 400 by 300 PNG.
        /// </summary>
        private void OnExport(string path)
        {
            try
            {
                var height = (int)Math.Round(ActualHeight / 4d);
                var width = (int)Math.Round(ActualWidth / 4d);

                var visual = new DrawingVisual();

                var renderBitmap = new RenderTargetBitmap(width, height, 100, 100, PixelFormats.Default);

                using (var drawingContext = visual.RenderOpen())
                {
                    drawingContext.DrawRectangle(Brushes.White, null, new Rect(new Point(), new Size(width, height)));

                    var brush = new VisualBrush(this);

                    drawingContext.DrawRectangle(brush, null, new Rect(new Point(), new Size(width, height)));
                }

                renderBitmap.Render(visual);

                // The thumbnail path is derived from the project file path by
                // ProjectMetadata.GetThumbPath. FileMode.Create overwrites any earlier thumbnail.
                var filePath = ProjectMetadata.GetThumbPath(path);
                var pngImage = new PngBitmapEncoder();
                pngImage.Frames.Add(BitmapFrame.Create(renderBitmap));

                using (Stream fileStream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    pngImage.Save(fileStream);
                }
            }
            catch (Exception)
            {
                // We don't care that much about the export if it fails for any reason.
            }
        }

        internal void OnItemPrimaryMouseDown(WorkspaceDesignerItem designerItem)
        {
            // Clicking the single item that is already selected changes nothing, which avoids a
            // deselect and reselect.
            if (SelectedItems.Count == 1 && designerItem.IsSelected)
            {
                return;
            }

            UnselectAll();

            designerItem.IsSelected = true;
        }

        private void OnItemControlMouseDown(WorkspaceDesignerItem designerItem)
        {
            designerItem.IsSelected = !designerItem.IsSelected;
        }

        private void OnPropertiesSourceChanged(IProjectPropertiesService projectPropertiesService)
        {
            // Each side is clamped to at least 10, so a page height of 0 from the project becomes
            // 10.
            PageHeight = Math.Max(10, projectPropertiesService.PageHeight);
            PageWidth = Math.Max(10, projectPropertiesService.PageWidth);
        }

        private void OnConnectorDragStarted(object sender, ConnectorDragStartedEventArgs e)
        {
            m_SourceConnector = e.SourceConnector;

            // Takes the connector's bounds in designer coordinates and uses their centre as the
            // start point; bounds at (100, 200) sized 10 by 20 give (105, 210).
            Rect rect = m_SourceConnector.TransformToVisual(this).TransformBounds(new Rect(m_SourceConnector.RenderSize));
            Point point = new Point(rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2));
            RaiseEvent(new ConnectionStartedEventArgs(ConnectionStartedEvent, this, point, e.SourceConnector.DataContext));
            e.Handled = true;
        }

        private void OnConnectorDragCompleted(object sender, ConnectorDragCompletedEventArgs e)
        {
            // Completion is reported only for a drag this designer started. The target connector's
            // DataContext is passed on, and clearing the source first ends the connecting state.
            if (IsConnecting)
            {
                m_SourceConnector = null;
                RaiseEvent(new ConnectionCompletedEventArgs(ConnectionCompletedEvent, this, e.TargetConnector.DataContext));
                e.Handled = true;
            }
        }

        private void OnProjectSaving(object sender, ProjectOperationsEventArgs e)
        {
            // Each save writes a thumbnail next to the file path named in the save event.
            OnExport(e.FilePath);
        }

        private void OnProjectOpened(object sender, EventArgs e)
        {
            // The handler is removed and then added again so that opening several projects leaves
            // exactly one subscription on this service instance. The call at the end applies the
            // current page size at once.
            var projectPropertiesService = ServiceLocator.Current.GetInstance<IProjectPropertiesService>();

            ((INotifyPropertyChanged)projectPropertiesService).PropertyChanged -= OnPropertiesSourceChanged;
            ((INotifyPropertyChanged)projectPropertiesService).PropertyChanged += OnPropertiesSourceChanged;

            OnPropertiesSourceChanged(projectPropertiesService);
        }

        /// <summary>
        /// Reacts to any property change on the service by reapplying both page dimensions.
        /// </summary>
        private void OnPropertiesSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertiesSourceChanged((IProjectPropertiesService)sender);
        }
    }
}
