/*
 * Exposes a Line model as a workspace designer item whose two end points can be dragged
 * separately, and exports a MEF provider that builds it. Start, End, Left and Top read and write
 * straight through to the Line model, while Points, Width and Height are computed from Start and
 * End on each read. Drag deltas from the view arrive through MoveStartCommand and MoveEndCommand,
 * shift one end point, then raise notifications for Start, End and Points because those setters
 * raise none. Stroke thickness changes on the portal object are relayed as Thickness and
 * SelectionThickness notifications.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;


using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.Devices;
using TelriRa.AutomationPortal.Devices.Lines;
using TelriRa.AutomationPortal.Api.Data;
using Cinch;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using System.Windows.Media;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal class LineViewModel : WorkSpaceDesignerItemViewModel, IMovableItem
    {
        /// <summary>
        /// The explicit cast means the portal object must implement INotifyPropertyChanged, or
        /// construction throws InvalidCastException.
        /// </summary>
        public LineViewModel(ModelBase b) : base(b)
        {
            ((INotifyPropertyChanged)PortalObject).PropertyChanged += PortalObject_PropertyChanged;
        }
        /// <summary>
        /// Builds a fresh two-element list on every read, Start first and End second, so it must be
        /// re-notified whenever either point moves.
        /// </summary>
        public List<Point> Points
        {
            get
            {
                return new List<Point>(new[] { Start, End });
            }
        }

        public bool HasThickness
        {
            get
            {
                return true;
            }
        }

        public Point Start
        {
            get
            {
                return ((Line)Model).Start;
            }
            set
            {
                ((Line)Model).Start = value;
            }
        }

        public Point End
        {
            get
            {
                return ((Line)Model).End;
            }
            set
            {
                ((Line)Model).End = value;
            }
        }
        public double Left
        {
            get
            {
                return ((Line)Model).Left;
            }
            set
            {
                ((Line)Model).Left = value;
            }
        }
        public double Top
        {
            get
            {
                return ((Line)Model).Top;
            }
            set
            {
                ((Line)Model).Top = value;
            }
        }

        public double Width
        {
            get
            {
                // Derived from the end points, e.g. Start.X 10 and End.X 40 give 30.
                return End.X - Start.X;
            }
            // Assigned values are discarded; the size follows only Start and End.
            set
            {
            }
        }
        public double Height
        {
            get
            {
                // Clamped to at least 1, e.g. Start.Y 5 and End.Y 5 give 0, reported as 1.
                return Math.Max(1, End.Y - Start.Y); //canvas thdoesnt like 0 as height, seems? since its a canvas with height equal 0, its weird
            }
            set
            {
            }
        }



        public bool CanResize
        {
            get
            {
                return false;
            }
        }

        public Brush Stroke
        {
            get { return ((LinePortalObject)PortalObject).Stroke; }
            // Unlike Start and End, this setter raises its own change notification.
            set { ((LinePortalObject)PortalObject).Stroke = value; FirePropertyChanged(nameof(Stroke)); }
        }

        public double Thickness
        {
            get { return ((LinePortalObject)Model.PortalObject).StrokeThickness; }
        }

        public double SelectionThickness
        {
            // Four units wider than the drawn stroke, e.g. thickness 2 gives 6.
            get { return Thickness + 4; }
        }



        public ICommand MoveStartCommand => new DelegateCommand<EventToCommandArgs>(MoveStart);
        public ICommand MoveEndCommand => new DelegateCommand<EventToCommandArgs>(MoveEnd);

        /// <summary>
        /// Points is listed because it is rebuilt from Start and End and has no notification of its
        /// own.
        /// </summary>
        private void FireAllChangedEvents()
        {
            FirePropertyChanged(() => Start);
            FirePropertyChanged(() => End);
            FirePropertyChanged(() => Points);
        }
        private void MoveStart(EventToCommandArgs ea)
        {
            // The cast assumes the bound event is a drag delta; any other event args throw
            // InvalidCastException.
            var dragDeltaEventArgs = (System.Windows.Controls.Primitives.DragDeltaEventArgs)ea.EventArgs;

            // Applies the incremental change, e.g. Start (10,20) with change (+3,-5) becomes
            // (13,15).
            Start = new Point(Start.X + dragDeltaEventArgs.HorizontalChange, Start.Y + dragDeltaEventArgs.VerticalChange);

            FireAllChangedEvents();
        }

        private void MoveEnd(EventToCommandArgs ea)
        {
            var dragDeltaEventArgs = (System.Windows.Controls.Primitives.DragDeltaEventArgs)ea.EventArgs;
            End = new Point(End.X + dragDeltaEventArgs.HorizontalChange, End.Y + dragDeltaEventArgs.VerticalChange);


            FireAllChangedEvents();
        }
        private void PortalObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matched by property name string, so only StrokeThickness changes are relayed.
            if (e.PropertyName == "StrokeThickness")
            {
                FirePropertyChanged(() => Thickness);
                FirePropertyChanged(() => SelectionThickness);
            }
        }
    }


    [Export(typeof(IWorkSpaceDesignerItemViewModelImplementationProvider))]
    internal class LineViewModelProvider : IWorkSpaceDesignerItemViewModelImplementationProvider
    {
        public IWorkSpaceDesignerItemViewModel Provide(ModelBase model)
        {
            return new LineViewModel(model);
        }
        bool IWorkSpaceDesignerItemViewModelImplementationProvider.SupportsModel(ModelBase model)
        {
            // Exact type comparison, so models of types derived from Line are not matched.
            return model.GetType() == typeof(Line);
        }


    }
}
