/*
 * A diagnostics overlay that tracks the mouse position relative to the pan-and-zoom control and to
 * the workspace designer in two Point properties. Setting either control property hooks a
 * MouseMove handler onto the new control. Each handler writes its position only while IsShown is
 * true. IsShown also switches the overlay between visible and collapsed. The position properties
 * have no callbacks and are written only by these handlers in this class.
 */
using System.Windows;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Workspace.Private.Controls;

namespace TelriRa.AutomationPortal.Workspace.Private.Views
{
    internal partial class WorkSpaceDesignerViewDiagnostics : UserControl
    {
        // Using a DependencyProperty as the backing store for IsShown.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsShownProperty =
            DependencyProperty.Register(
                "IsShown",
                typeof(bool),
                typeof(WorkSpaceDesignerViewDiagnostics),
                new PropertyMetadata(
                    IsShownPropertyChangedCallback));

        /// <summary>
        /// Assigning a control here subscribes a handler that feeds PanAndZoomMousePosition.
        /// </summary>
        public static readonly DependencyProperty PanAndZoomControlProperty =
            DependencyProperty.Register(
                "PanAndZoomControl",
                typeof(WorkSpaceDesignerPanAndZoom),
                typeof(WorkSpaceDesignerViewDiagnostics),
                new PropertyMetadata(
                    PanAndZoomControlPropertyChangedCallback));

        /// <summary>
        /// Assigning a designer here subscribes a handler that feeds
        /// WorkSpaceDesignerMousePosition.
        /// </summary>
        public static readonly DependencyProperty WorkspaceDesignerProperty =
            DependencyProperty.Register(
                "WorkspaceDesigner",
                typeof(WorkspaceDesigner),
                typeof(WorkSpaceDesignerViewDiagnostics),
                new PropertyMetadata(
                    WorkspaceDesignerPropertyChangedCallback));

        /// <summary>
        /// This has no metadata, so it stays at (0, 0) until the first mouse move while the overlay
        /// is shown.
        /// </summary>
        public static readonly DependencyProperty PanAndZoomMousePositionProperty =
            DependencyProperty.Register(
                "PanAndZoomMousePosition",
                typeof(Point),
                typeof(WorkSpaceDesignerViewDiagnostics));

        public static readonly DependencyProperty WorkSpaceDesignerMousePositionProperty =
            DependencyProperty.Register(
                "WorkSpaceDesignerMousePosition",
                typeof(Point),
                typeof(WorkSpaceDesignerViewDiagnostics));

        public WorkSpaceDesignerViewDiagnostics()
        {
            InitializeComponent();
        }

        public bool IsShown
        {
            get => (bool) GetValue(IsShownProperty);
            set => SetValue(IsShownProperty, value);
        }
        
        public WorkSpaceDesignerPanAndZoom? PanAndZoomControl
        {
            get => (WorkSpaceDesignerPanAndZoom) GetValue(PanAndZoomControlProperty);
            set => SetValue(PanAndZoomControlProperty, value);
        }

        public WorkspaceDesigner? WorkspaceDesigner
        {
            get => (WorkspaceDesigner) GetValue(WorkspaceDesignerProperty);
            set => SetValue(WorkspaceDesignerProperty, value);
        }

        public Point PanAndZoomMousePosition
        {
            get => (Point) GetValue(PanAndZoomMousePositionProperty);
            set => SetValue(PanAndZoomMousePositionProperty, value);
        }

        public Point WorkSpaceDesignerMousePosition
        {
            get => (Point) GetValue(WorkSpaceDesignerMousePositionProperty);
            set => SetValue(WorkSpaceDesignerMousePositionProperty, value);
        }
        
        /// <summary>
        /// This runs only when the value changes, so with the default of false the overlay keeps
        /// its starting Visibility until IsShown is first set to true.
        /// </summary>
        private static void IsShownPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((WorkSpaceDesignerViewDiagnostics) dependencyObject).Visibility = (bool) dependencyPropertyChangedEventArgs.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void PanAndZoomControlPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var viewDiagnostics = (WorkSpaceDesignerViewDiagnostics) dependencyObject;
            ((WorkSpaceDesignerPanAndZoom) dependencyPropertyChangedEventArgs.NewValue).MouseMove +=
                (sender, e) =>
                {
                    // IsShown is checked on every event, so hiding the overlay stops updates
                    // without removing the handler.
                    if (viewDiagnostics.IsShown)
                    {
                        // The position is taken relative to the control currently held in the
                        // property, not the event sender.
                        viewDiagnostics.PanAndZoomMousePosition = e.GetPosition(viewDiagnostics.PanAndZoomControl);
                    }
                };
        }
        
        private static void WorkspaceDesignerPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var viewDiagnostics = (WorkSpaceDesignerViewDiagnostics) dependencyObject;
            ((WorkspaceDesigner) dependencyPropertyChangedEventArgs.NewValue).MouseMove +=
                (sender, e) =>
                {
                    if (viewDiagnostics.IsShown)
                    {
                        // These are the designer's own coordinates, so for the same pointer the
                        // two positions differ whenever the designer is offset or transformed
                        // inside the other control.
                        viewDiagnostics.WorkSpaceDesignerMousePosition = e.GetPosition(viewDiagnostics.WorkspaceDesigner);
                    }
                };
        }
    }
}
