/*
 * A WPF content control placed in a WorkspaceDesigner that turns mouse drags and edge or corner
 * thumb drags into move and resize deltas, which it passes to that designer instead of changing
 * its own position or size. X, Y and ZIndex are copied onto the Canvas attached properties, and
 * IsSelected raises Selected or Unselected routed events. A left press focuses the item, may
 * report a click, captures the mouse and records the cursor position; later moves send the step
 * offsets; the release ends the drag. The designer's StoreInitialPosition runs after a left press
 * and RegisterMoveWithUndo on a left release, bracketing each move for undo.
 */
namespace TelriRa.AutomationPortal.Workspace.Private.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using TelriRa.AutomationPortal.Api.Attributes;
    using TelriRa.AutomationPortal.Workspace.Private.ViewModels;

    /// <summary>
    /// Element for representing an item that can be resized and moved in a 
    /// <see cref="WorkspaceDesigner"/>.
    /// </summary>
    [PublicRequired("This class is public since the events must be public, behaviors does not work otherwise.")]
    public class WorkspaceDesignerItem : ContentControl
    {
        // XProperty
        /// <summary>
        /// Dependency property for <see cref="X"/>.
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty
            .Register("X", typeof(double), typeof(WorkspaceDesignerItem),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, XPropertyChanged));

        // YProperty
        /// <summary>
        /// Dependency property for <see cref="Y"/>.
        /// </summary>
        public static readonly DependencyProperty YProperty = DependencyProperty
            .Register("Y", typeof(double), typeof(WorkspaceDesignerItem),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, YPropertyChanged));

        // ZIndexProperty
        /// <summary>
        /// Dependency property for <see cref="ZIndex"/>.
        /// </summary>
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty
            .Register("ZIndex", typeof(int), typeof(WorkspaceDesignerItem),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ZIndexPropertyChanged));

        // IsSelectedProperty
        /// <summary>
        /// Dependency property for <see cref="IsSelected"/>.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = Selector.IsSelectedProperty.AddOwner(typeof(WorkspaceDesignerItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsSelectedPropertyChanged));

        // IsPositionLockedProperty
        /// <summary>
        /// Dependency property for <see cref="IsPositionLocked"/>.
        /// </summary>
        public static readonly DependencyProperty IsPositionLockedProperty = DependencyProperty
            .Register("IsPositionLocked", typeof(bool), typeof(WorkspaceDesignerItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        // SelectedEvent
        /// <summary>
        /// Event that occur when this item is selected.
        /// </summary>
        public static readonly RoutedEvent SelectedEvent = Selector.SelectedEvent.AddOwner(typeof(WorkspaceDesignerItem));

        // UnselectedEvent
        /// <summary>
        /// Event that occur when this item is unselected.
        /// </summary>
        public static readonly RoutedEvent UnselectedEvent = Selector.UnselectedEvent.AddOwner(typeof(WorkspaceDesignerItem));

        /// <summary>
        /// Resize flags stay false unless InitializeResize finds resizable content when the
        /// template is applied.
        /// </summary>
        private bool canVResize = false;
        private bool canHResize = false;
        /// <summary>
        /// True from a left press that captured the mouse until release, double click, or a move
        /// seen with the button up.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Set when the click was already reported on press or the press turned into a drag, so the
        /// release does not report it a second time.
        /// </summary>
        private bool clickHandled;
        /// <summary>
        /// Last cursor position in designer coordinates; each move sends the difference from it and
        /// then replaces it.
        /// </summary>
        private Point contentDataCursorOffset;

        /// <summary>
        /// Initializes static members of the <see cref="WorkspaceDesignerItem"/> class.
        /// </summary>
        static WorkspaceDesignerItem()
        {
            // Makes the theme style keyed on this type apply, which supplies the PART_ thumbs
            // found in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WorkspaceDesignerItem), new FrameworkPropertyMetadata(typeof(WorkspaceDesignerItem)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceDesignerItem"/> class.
        /// </summary>
        public WorkspaceDesignerItem()
        {
            this.CanVResize = false;
            this.CanHResize = false;
        }

        /// <summary>
        /// Event that occur when this item is selected.
        /// </summary>
        public event RoutedEventHandler Selected
        {
            add => this.AddHandler(SelectedEvent, value);
            remove => this.RemoveHandler(SelectedEvent, value);
        }

        /// <summary>
        /// Event that occur when this item is unselected.
        /// </summary>
        public event RoutedEventHandler Unselected
        {
            add => this.AddHandler(UnselectedEvent, value);
            remove => this.RemoveHandler(UnselectedEvent, value);
        }

        /// <summary>
        /// Gets or sets this X position.
        /// </summary>
        public double X
        {
            get => (double) this.GetValue(XProperty);

            set => this.SetValue(XProperty, value);
        }

        /// <summary>
        /// Gets or sets this Y position.
        /// </summary>
        public double Y
        {
            get => (double) this.GetValue(YProperty);

            set => this.SetValue(YProperty, value);
        }

        /// <summary>
        /// Gets or sets this Z index.
        /// </summary>
        public int ZIndex
        {
            get => (int) this.GetValue(ZIndexProperty);

            set => this.SetValue(ZIndexProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this item is selected.
        /// </summary>
        public bool IsSelected
        {
            get => (bool) this.GetValue(IsSelectedProperty);

            set => this.SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this position is locked.
        /// </summary>
        public bool IsPositionLocked
        {
            get => (bool) this.GetValue(IsPositionLockedProperty);

            set => this.SetValue(IsPositionLockedProperty, value);
        }

        /// <summary>
        /// Gets a value indicating whether this item can be vertically resized.
        /// </summary>
        public bool CanVResize
        {
            get => this.canVResize;
            private set => this.canVResize = value;
        }

        /// <summary>
        /// Gets a value indicating whether this item can be horizontally resized.
        /// </summary>
        public bool CanHResize
        {
            get => this.canHResize;
            private set => this.canHResize = value;
        }

        /// <summary>
        /// Null when this container was not generated by a WorkspaceDesigner, so every notify
        /// helper below checks it and does nothing in that case.
        /// </summary>
        private WorkspaceDesigner ParentWorkspaceDesigner => ItemsControl.ItemsControlFromItemContainer(this) as WorkspaceDesigner;

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Thumbs missing from the template are skipped. The names matter: OnThumbDragDelta
            // reads the direction from the words Top, Right, Bottom and Left in them.
            this.AttachThumb("PART_TopLeftThumb");
            this.AttachThumb("PART_TopThumb");
            this.AttachThumb("PART_TopRightThumb");
            this.AttachThumb("PART_RightThumb");
            this.AttachThumb("PART_BottomRightThumb");
            this.AttachThumb("PART_BottomThumb");
            this.AttachThumb("PART_BottomLeftThumb");
            this.AttachThumb("PART_LeftThumb");

            // Resizability is decided only here, from the Content present when the template is
            // applied.
            this.InitializeResize();
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new WorkspaceDesignerItemAutomationPeer(this);
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A locked drawing object ignores the left press entirely: no selection, no drag, no
            // base call and no StoreInitialPosition. Other locked content can still be selected
            // but not dragged.
            if (this.IsPositionLocked && this.Content is DrawingObjectViewModel)
            {
                return;
            }

            // While Space is held, or if something already handled the press, the item neither
            // selects nor starts a drag and leaves the event unhandled.
            if (!e.Handled && !Keyboard.IsKeyDown(Key.Space))
            {
                e.Handled = true;
                this.Focus();

                // An unselected item reports the click at once and marks it handled; an already
                // selected item waits for the release, so a drag of a selected group does not
                // reselect first.
                if (!this.IsSelected)
                {
                    this.clickHandled = true;
                    this.NotifyClicked(MouseButton.Left);
                }

                if (!this.isDragging && !this.IsPositionLocked)
                {
                    this.CaptureMouse();
                    this.isDragging = true;

                    // Measured against the designer, not the item, because the item itself moves
                    // during the drag and would shift the reference point.
                    this.contentDataCursorOffset = e.GetPosition(this.ParentWorkspaceDesigner);
                }
            }

            base.OnMouseLeftButtonDown(e);

            // Runs even when the press was skipped above, so StoreInitialPosition pairs with the
            // RegisterMoveWithUndo call made on release.
            this.NotifyMouseLeftButtonDown();
        }

        /// <inheritdoc />
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                this.Focus();

                // Right presses report a click whatever the selection state, and never start a
                // drag.
                this.NotifyClicked(MouseButton.Right);
            }

            base.OnMouseRightButtonDown(e);
        }

        /// <inheritdoc />
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Ends the drag state and marks the event handled.
            this.isDragging = false;
            e.Handled = true;
            base.OnMouseDoubleClick(e);
        }

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            MouseEventArgs parentArgs = e;

            base.OnMouseMove(parentArgs);

            if (!this.isDragging)
            {
                return;
            }

            // Example: stored point (100, 50), cursor now at (104, 47), so the offset (4, -3) goes
            // to the designer and (104, 47) becomes the new stored point.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Any move with the button held counts as handled, so releasing a selected item
                // after dragging does not report a click.
                this.clickHandled = true;

                Point currentContentDataCursorOffset = e.GetPosition(this.ParentWorkspaceDesigner);

                if (currentContentDataCursorOffset != this.contentDataCursorOffset)
                {
                    Vector offset = currentContentDataCursorOffset - this.contentDataCursorOffset;

                    this.OnStepMove(offset);

                    this.contentDataCursorOffset = currentContentDataCursorOffset;

                    e.Handled = true;
                }
            }
            else
            {
                // The button was released without a release reaching this item, so the drag is
                // ended here and capture is released if this item still holds it.
                if (e.MouseDevice.Captured == this)
                {
                    this.ReleaseMouseCapture();
                }

                this.isDragging = false;
            }
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Reports the deferred click for an item that was already selected and was not
            // dragged.
            if (this.IsSelected && !this.clickHandled)
            {
                this.NotifyClicked(MouseButton.Left);
            }

            if (this.IsMouseCaptured && this.isDragging)
            {
                e.Handled = true;

                this.isDragging = false;

                this.ReleaseMouseCapture();

                // clickHandled is cleared only here, when a captured drag ends.
                this.clickHandled = false;
            }

            // Called on every left release reaching this item, pairing with StoreInitialPosition
            // on the press.
            this.NotifyMouseLeftButtonUp();

            base.OnMouseLeftButtonUp(e);
        }

        /// <inheritdoc />
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // Not in use
        }

        /// <summary>
        /// X drives Canvas.Left so a canvas-based items panel places the item; Y and ZIndex do the
        /// same for Canvas.Top and Canvas.ZIndex.
        /// </summary>
        private static void XPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var movableItem = (WorkspaceDesignerItem) o;

            double x = (double) e.NewValue;

            Canvas.SetLeft(movableItem, x);
        }

        private static void YPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var movableItem = (WorkspaceDesignerItem) o;

            double y = (double) e.NewValue;

            Canvas.SetTop(movableItem, y);
        }

        private static void ZIndexPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var movableItem = (WorkspaceDesignerItem) o;

            int z = (int) e.NewValue;

            movableItem.SetValue(Canvas.ZIndexProperty, z);
        }

        private static void IsSelectedPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var movableItem = (WorkspaceDesignerItem) o;

            // True raises Selected and false raises Unselected, with this item as source; both
            // events are shared with Selector.
            RoutedEvent eventToRaise = (bool) e.NewValue ? SelectedEvent : UnselectedEvent;

            movableItem.RaiseEvent(new RoutedEventArgs(eventToRaise, movableItem));
        }

        private void InitializeResize()
        {
            // Both axes are enabled together only when the content is an IMovableItem reporting
            // CanResize; otherwise both stay false.
            if (this.Content is IMovableItem movable && movable.CanResize)
            {
                this.CanHResize = true;
                this.CanVResize = true;
            }
        }

        private void AttachThumb(string thumbName)
        {
            // GetTemplateChild returns null for a missing part, which the type check skips.
            if (this.GetTemplateChild(thumbName) is Thumb thumb)
            {
                thumb.DragDelta += this.OnThumbDragDelta;
            }
        }

        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            string thumbName = ((Thumb) sender).Name;

            double heightChange = 0;
            double moveY = 0;
            double widthChange = 0;
            double moveX = 0;

            // Corner names contain two words, so two branches apply. Example for PART_TopLeftThumb
            // dragged by (-5, -8): height change 8, moveY -8, width change 5, moveX -5, so the
            // size grows by (5, 8) and the item shifts by (-5, -8), keeping the bottom-right
            // corner in place.
            if (thumbName.Contains("Top"))
            {
                heightChange = -e.VerticalChange;
                moveY = e.VerticalChange;
            }

            // Right and Bottom thumbs only change size and leave the move offset at zero.
            if (thumbName.Contains("Right"))
            {
                widthChange = e.HorizontalChange;
            }

            if (thumbName.Contains("Bottom"))
            {
                heightChange = e.VerticalChange;
            }

            if (thumbName.Contains("Left"))
            {
                widthChange = -e.HorizontalChange;
                moveX = e.HorizontalChange;
            }

            Vector sizeChange = new Vector(widthChange, heightChange);

            // Resize is sent before the move; for right or bottom thumbs the move offset is (0, 0)
            // but is still forwarded.
            this.OnResize(sizeChange);

            Vector moveOffset = new Vector(moveX, moveY);

            this.OnStepMove(moveOffset);
        }

        private void NotifyMouseLeftButtonDown()
        {
            if (this.ParentWorkspaceDesigner is WorkspaceDesigner designer)
            {
                designer.StoreInitialPosition();
            }
        }

        private void NotifyMouseLeftButtonUp()
        {
            if (this.ParentWorkspaceDesigner is WorkspaceDesigner designer)
            {
                designer.RegisterMoveWithUndo();
            }
        }

        private void NotifyClicked(MouseButton button)
        {
            if (this.ParentWorkspaceDesigner is WorkspaceDesigner designer)
            {
                designer.OnItemMouseDown(this, button);
            }
        }

        /// <summary>
        /// The offset goes to the designer's OnMove rather than to X and Y here.
        /// </summary>
        private void OnStepMove(Vector offset)
        {
            if (this.ParentWorkspaceDesigner is WorkspaceDesigner designer)
            {
                designer.OnMove(offset);
            }
        }

        private void OnResize(Vector sizeChange)
        {
            if (this.ParentWorkspaceDesigner is WorkspaceDesigner designer)
            {
                designer.OnResize(sizeChange);
            }
        }
    }
}
