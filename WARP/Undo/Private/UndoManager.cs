/*
 * Routes every undo call to one replaceable active undo service and returns neutral values when
 * none is set. It re-raises that service's four events as its own, so subscribers keep their
 * handlers when the active service is swapped. The ActiveUndoService setter moves the forwarding
 * handlers from the old service to the new one. Project lifecycle events switch the active service
 * off while a project opens, back on once it has opened, and clear its units when the project
 * closes. The constructor installs a new UndoService as the first active service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Project;

namespace TelriRa.AutomationPortal.Undo.Private
{
    /// <summary>
    /// The class is exported under both contracts, so either interface can be imported to reach
    /// this forwarding logic.
    /// </summary>
    [Export(typeof(IUndoManager))]
    [Export(typeof(IUndoService))]
    class UndoManager : IUndoManager, IUndoService
    {
        private readonly IProjectOperationsService projectOperationsService;

        /// <summary>
        /// A null value is allowed: the forwarding members then fall back to no-ops, false, null or
        /// empty results instead of calling through.
        /// </summary>
        private IUndoService activeUndoService;

        /// <summary>
        /// These four private events are the only backing stores. Both interface implementations
        /// below add to and remove from them.
        /// </summary>
        private event EventHandler UndoRegistered;

        private event EventHandler UndoChanged;

        private event EventHandler<UndoEventArgs> Undid;

        private event EventHandler<UndoEventArgs> Redid;

        /// <summary>
        /// The IUndoManager and IUndoService event accessors both route to the same backing event,
        /// so a handler added through one interface can be removed through the other.
        /// </summary>
        event EventHandler IUndoManager.UndoRegistered
        {
            add { UndoRegistered += value; }
            remove { UndoRegistered -= value; }
        }

        event EventHandler IUndoManager.UndoChanged
        {
            add { UndoChanged += value; }
            remove { UndoChanged -= value; }
        }

        event EventHandler<UndoEventArgs> IUndoManager.Undid
        {
            add { Undid += value; }
            remove { Undid -= value; }
        }

        event EventHandler<UndoEventArgs> IUndoManager.Redid
        {
            add { Redid += value; }
            remove { Redid -= value; }
        }

        event EventHandler IUndoService.UndoRegistered
        {
            add { UndoRegistered += value; }
            remove { UndoRegistered -= value; }
        }

        event EventHandler IUndoService.UndoChanged
        {
            add { UndoChanged += value; }
            remove { UndoChanged -= value; }
        }

        event EventHandler<UndoEventArgs> IUndoService.Undid
        {
            add { Undid += value; }
            remove { Undid -= value; }
        }

        event EventHandler<UndoEventArgs> IUndoService.Redid
        {
            add { Redid += value; }
            remove { Redid -= value; }
        }

        [ImportingConstructor]
        public UndoManager(IProjectOperationsService projectOperationsService)
        {
            this.projectOperationsService = projectOperationsService;
            // Opening disables undo and Opened enables it again, so changes made while a project
            // loads are not recorded; closing clears the recorded units.
            this.projectOperationsService.ProjectOpening += this.HandleProjectOpeningEvent;
            this.projectOperationsService.ProjectClosed += this.OnProjectClosed;
            this.projectOperationsService.ProjectOpened += this.HandleProjectOpenedEvent;

            // This is set through the property rather than the field so that the forwarding
            // handlers are attached; assigning the field directly would leave the initial
            // service's events unforwarded.
            ActiveUndoService = new UndoService();
        }

        IUndoService IUndoManager.ActiveUndoService
        {
            get { return activeUndoService; }
            // The setter goes through the protected property so that the handler swap below runs
            // for callers of IUndoManager too.
            set { this.ActiveUndoService = value; }
        }

        protected IUndoService ActiveUndoService
        {
            get { return activeUndoService; }
            set
            {
                // Reassigning the current service changes nothing.
                if (activeUndoService == value)
                {
                    return;
                }

                var oldValue = activeUndoService;
                // The handlers are detached from the old service first, so that service's later
                // events no longer reach this manager's subscribers. For example, after swapping
                // from service A to B, an undo performed directly on A raises nothing here.
                if (oldValue != null)
                {
                    activeUndoService.UndoRegistered -= this.HandleUndoRegisteredEvent;
                    activeUndoService.UndoChanged -= this.HandleUndoChangedEvent;
                    activeUndoService.Undid -= this.HandleUndidEvent;
                    activeUndoService.Redid -= this.HandleRedidEvent;
                }

                activeUndoService = value;
                // A null value leaves the manager without a source; no events are forwarded until
                // a service is assigned.
                if (activeUndoService != null)
                {
                    activeUndoService.UndoRegistered += this.HandleUndoRegisteredEvent;
                    activeUndoService.UndoChanged += this.HandleUndoChangedEvent;
                    activeUndoService.Undid += this.HandleUndidEvent;
                    activeUndoService.Redid += this.HandleRedidEvent;
                }
            }
        }

        void IUndoService.RegisterUndoUnit(IUndoUnit undoUnit)
        {
            // Every forwarding member checks for a missing active service first and then passes
            // the call through unchanged.
            if (this.ActiveUndoService == null)
            {
                return;
            }

            this.ActiveUndoService.RegisterUndoUnit(undoUnit);
        }

        bool IUndoService.IsEnabled
        {
            get
            {
                if (this.ActiveUndoService == null)
                {
                    return false;
                }

                return this.ActiveUndoService.IsEnabled;
            }
            set
            {
                if (this.ActiveUndoService == null)
                {
                    return;
                }

                this.ActiveUndoService.IsEnabled = value;
            }
        }

        IParentUndoUnit IUndoService.OpenParentUndo(string parentUndoDescription)
        {
            if (this.ActiveUndoService == null)
            {
                // Callers must allow for a null parent unit here, just as when the active service
                // itself refuses to open one.
                return null;
            }

            return this.ActiveUndoService.OpenParentUndo(parentUndoDescription);
        }

        void IUndoService.CloseParentUndo(IParentUndoUnit parentUndoUnit)
        {
            if (this.ActiveUndoService == null)
            {
                return;
            }

            this.ActiveUndoService.CloseParentUndo(parentUndoUnit);
        }

        bool IUndoService.IsUndoAvailable()
        {
            if (this.ActiveUndoService == null)
            {
                return false;
            }

            return this.ActiveUndoService.IsUndoAvailable();
        }

        void IUndoService.Undo()
        {
            if (this.ActiveUndoService == null)
            {
                return;
            }

            this.ActiveUndoService.Undo();
        }

        void IUndoService.Undo(int undoCount)
        {
            if (this.ActiveUndoService == null)
            {
                return;
            }

            this.ActiveUndoService.Undo(undoCount);
        }

        string IUndoService.UndoDescription
        {
            get
            {
                if (this.ActiveUndoService == null)
                {
                    return string.Empty;
                }

                return this.ActiveUndoService.UndoDescription;
            }
        }

        bool IUndoService.IsRedoAvailable()
        {
            if (this.ActiveUndoService == null)
            {
                return false;
            }

            return this.ActiveUndoService.IsRedoAvailable();
        }

        void IUndoService.Redo()
        {
            if (this.ActiveUndoService == null)
            {
                return;
            }

            this.ActiveUndoService.Redo();
        }

        string IUndoService.RedoDescription
        {
            get
            {
                if (this.ActiveUndoService == null)
                {
                    return string.Empty;
                }

                return this.ActiveUndoService.RedoDescription;
            }
        }

        List<string> IUndoService.UndoDescriptions()
        {
            if (this.ActiveUndoService == null)
            {
                // A new empty list is returned, so callers can iterate the result without a null
                // check.
                return new List<string>();
            }

            return this.ActiveUndoService.UndoDescriptions();
        }

        void IUndoService.ClearAllUndoUnits()
        {
            if (this.ActiveUndoService == null)
            {
                return;
            }

            this.ActiveUndoService.ClearAllUndoUnits();
        }

        /// <summary>
        /// The manager raises the event as its own sender, with empty args; when no handler is
        /// attached, nothing is raised.
        /// </summary>
        private void OnUndoRegistered()
        {
            if (this.UndoRegistered != null)
            {
                this.UndoRegistered(this, EventArgs.Empty);
            }
        }

        private void OnUndoChanged()
        {
            if (this.UndoChanged != null)
            {
                this.UndoChanged(this, EventArgs.Empty);
            }
        }

        private void OnUndid(UndoEventArgs args)
        {
            if (this.Undid != null)
            {
                this.Undid(this, args);
            }
        }

        private void OnRedid(UndoEventArgs args)
        {
            if (this.Redid != null)
            {
                this.Redid(this, args);
            }
        }

        /// <summary>
        /// The four handlers bridge from the active service to this manager's subscribers. The
        /// sender becomes the manager, while the UndoEventArgs are passed through as received.
        /// </summary>
        private void HandleUndoRegisteredEvent(object sender, EventArgs e)
        {
            this.OnUndoRegistered();
        }

        private void HandleUndoChangedEvent(object sender, EventArgs e)
        {
            this.OnUndoChanged();
        }

        private void HandleUndidEvent(object sender, UndoEventArgs e)
        {
            this.OnUndid(e);
        }

        private void HandleRedidEvent(object sender, UndoEventArgs e)
        {
            this.OnRedid(e);
        }

        private void HandleProjectOpeningEvent(object sender, EventArgs e)
        {
            // With the default UndoService, RegisterUndoUnit, OpenParentUndo and CloseParentUndo
            // all return early while disabled, so loading steps never become undo units.
            this.ActiveUndoService.IsEnabled = false;
        }

        private void HandleProjectOpenedEvent(object sender, EventArgs e)
        {
            this.ActiveUndoService.IsEnabled = true;
        }

        private void OnProjectClosed(object sender, EventArgs e)
        {
            // Units are cleared on close so that the closed project's history cannot be undone
            // into the next project.
            this.ActiveUndoService.ClearAllUndoUnits();
        }
    }
}
