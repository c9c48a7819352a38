/*
 * A WPF control for a connection point that turns left mouse presses and releases into bubbling
 * DragStarted and DragCompleted routed events, each carrying this connector. Its look comes from
 * the default style keyed to the Connector type, and five dependency properties hold a hover
 * border brush and the details name, name brush, image and background used by that style. UI
 * automation sees it through ConnectorAutomationPeer. The events are public so behaviors can
 * subscribe to them.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TelriRa.AutomationPortal.Api.Attributes;
using TelriRa.AutomationPortal.Workspace.Private.Controls.Events;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls
{
    [PublicRequired("This class is public since the events must be public, behaviors does not work otherwise.")]
    public class Connector : Control
    {
        #region Fields

        /// <summary>
        /// These identifiers are assigned in the static constructor.
        /// </summary>
        public static readonly RoutedEvent DragStartedEvent;
        public static readonly RoutedEvent DragCompletedEvent;
        public static readonly DependencyProperty MouseOverBorderBrushProperty;
        public static readonly DependencyProperty DetailsNameProperty;
        public static readonly DependencyProperty DetailsNameBrushProperty;
        public static readonly DependencyProperty DetailsImageProperty;
        public static readonly DependencyProperty DetailsBackgroundProperty;

        #endregion // Fields

        #region Constructors

        static Connector()
        {
            // Points the default style lookup at the Connector type so a Connector style is
            // applied instead of the one for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Connector), new FrameworkPropertyMetadata(typeof(Connector)));

            // Bubble routing lets ancestor elements handle drags from any connector below them.
            DragStartedEvent = EventManager.RegisterRoutedEvent("DragStarted", RoutingStrategy.Bubble, typeof(ConnectorDragStartedEventHandler), typeof(Connector));
            DragCompletedEvent = EventManager.RegisterRoutedEvent("DragCompleted", RoutingStrategy.Bubble, typeof(ConnectorDragCompletedEventHandler), typeof(Connector));
            // Registered without metadata, so each property defaults to null.
            MouseOverBorderBrushProperty = DependencyProperty.Register("MouseOverBorderBrush", typeof(Brush), typeof(Connector));
            DetailsNameProperty = DependencyProperty.Register("DetailsName", typeof(string), typeof(Connector));
            DetailsNameBrushProperty = DependencyProperty.Register("DetailsNameBrush", typeof(Brush), typeof(Connector));
            DetailsImageProperty = DependencyProperty.Register("DetailsImage", typeof(ImageSource), typeof(Connector));
            DetailsBackgroundProperty = DependencyProperty.Register("DetailsBackground", typeof(Brush), typeof(Connector));
        }

        #endregion // Constructors

        #region Events

        /// <summary>
        /// Wraps the routed event so handlers attach with ordinary event syntax, including from
        /// XAML.
        /// </summary>
        public event ConnectorDragStartedEventHandler DragStarted
        {
            add { AddHandler(DragStartedEvent, value); }
            remove { RemoveHandler(DragStartedEvent, value); }
        }

        public event ConnectorDragCompletedEventHandler DragCompleted
        {
            add { AddHandler(DragCompletedEvent, value); }
            remove { RemoveHandler(DragCompletedEvent, value); }
        }

        #endregion // Events

        #region Properties

        public Brush MouseOverBorderBrush
        {
            get => (Brush)GetValue(MouseOverBorderBrushProperty);
            set => SetValue(MouseOverBorderBrushProperty, value);
        }

        public string DetailsName
        {
            get => (string)GetValue(DetailsNameProperty);
            set => SetValue(DetailsNameProperty, value);
        }

        public Brush DetailsNameBrush
        {
            get => (Brush)GetValue(DetailsNameBrushProperty);
            set => SetValue(DetailsNameBrushProperty, value);
        }

        public ImageSource DetailsImage
        {
            get => (ImageSource)GetValue(DetailsImageProperty);
            set => SetValue(DetailsImageProperty, value);
        }

        public Brush DetailsBackground
        {
            get => (Brush)GetValue(DetailsBackgroundProperty);
            set => SetValue(DetailsBackgroundProperty, value);
        }

        #endregion // Properties

        #region Protected Methods

        /// <summary>
        /// Supplies the peer that gives UI automation a class name and an id built from the view
        /// model.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ConnectorAutomationPeer(this);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Raised after base handling, with this connector as both source and SourceConnector.
            RaiseEvent(new ConnectorDragStartedEventArgs(DragStartedEvent, this));
            // Marking the press handled stops it from bubbling on, so ordinary ancestor handlers
            // see only the drag event.
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // The connector that receives the release is reported as TargetConnector, so a drag
            // that ends on another connector names that one.
            RaiseEvent(new ConnectorDragCompletedEventArgs(DragCompletedEvent, this));
            e.Handled = true;
        }

        #endregion // Protecte Methods
    }
}
