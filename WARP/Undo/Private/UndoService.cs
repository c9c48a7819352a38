/*
 * Extends the base undo engine with grouping. OpenParentUndo hands out a ParentUndoUnit, and only
 * the first one opened is tracked as active. While it is open, every registered unit is routed
 * into it instead of onto the engine's own stack. Closing that parent clears the slot, and the
 * parent then registers itself back here as a single unit. Empty top-level parents are dropped.
 * Undid, Redid and UndoRegistered use private delegates, while UndoChanged is bound to the base
 * engine's event.
 */
using System;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Undo.UndoUnits;

namespace TelriRa.AutomationPortal.Undo.Private
{
    class UndoService : UndoEngine, IUndoService
    {
        /// <summary>
        /// This holds the outermost open parent only, or null when there is none. Parents opened
        /// later while it is set are returned but not tracked.
        /// </summary>
        private IParentUndoUnit activeParentUndoUnit;

        /// <summary>
        /// These are the backing delegates for the explicit interface events. UndoChanged has no
        /// field here because it maps onto the inherited event.
        /// </summary>
        private EventHandler<UndoEventArgs> undid;

        private EventHandler<UndoEventArgs> redid;

        private EventHandler undoRegistered;

        event EventHandler IUndoService.UndoRegistered
        {
            add { this.undoRegistered += value; }
            remove { this.undoRegistered -= value; }
        }

        event EventHandler IUndoService.UndoChanged
        {
            add { this.UndoChanged += value; }
            remove { this.UndoChanged -= value; }
        }

        event EventHandler<UndoEventArgs> IUndoService.Undid
        {
            add { this.undid += value; }
            remove { this.undid -= value; }
        }

        event EventHandler<UndoEventArgs> IUndoService.Redid
        {
            add { this.redid += value; }
            remove { this.redid -= value; }
        }

        public bool HasParentUndo
        {
            get { return this.activeParentUndoUnit != null; }
        }

        bool IUndoService.IsUndoAvailable()
        {
            return this.IsUndoAvailable();
        }

        void IUndoService.RegisterUndoUnit(IUndoUnit undoUnit)
        {
            this.RegisterUndoUnit(undoUnit);
        }

        bool IUndoService.IsEnabled
        {
            get { return this.IsEnabled; }
            set { this.IsEnabled = value; }
        }

        void IUndoService.Undo()
        {
            var undidUndoUnit = this.Undo();
            // Undid is raised with the unit that the base Undo returns, even when the handler list
            // is the only consumer of it.
            this.OnUndid(undidUndoUnit);
        }

        string IUndoService.UndoDescription
        {
            get { return this.UndoDescription; }
        }

        List<string> IUndoService.UndoDescriptions()
        {
            return this.UndoDescriptions();
        }

        bool IUndoService.IsRedoAvailable()
        {
            return this.IsRedoAvailable();
        }

        void IUndoService.Redo()
        {
            var redidUndoUnit = this.Redo();
            this.OnRedid(redidUndoUnit);
        }

        string IUndoService.RedoDescription
        {
            get { return this.RedoDescription; }
        }

        IParentUndoUnit IUndoService.OpenParentUndo(string parentUndoDescription)
        {
            return this.OpenParentUndo(parentUndoDescription);
        }

        void IUndoService.CloseParentUndo(IParentUndoUnit parentUndoUnit)
        {
            this.CloseParentUndo(parentUndoUnit);
        }

        void IUndoService.Undo(int undoCount)
        {
            // The loop runs at most undoCount times and stops early once nothing is left to undo.
            // For example, undoCount 3 with 2 units available undoes 2, and zero or a negative
            // count undoes nothing. Each unit raises its own Undid event.
            for (int i = 0; i < undoCount && this.IsUndoAvailable(); i++)
            {
                IUndoUnit undidUndoUnit;
                try
                {
                    undidUndoUnit = this.TryDoUndo(true);
                }
                catch (UndoOperationNotSupportedException)
                {
                    // An unsupported undo ends the whole batch; units already undone in earlier
                    // iterations stay undone and have already been reported.
                    break;
                }

                this.OnUndid(undidUndoUnit);
            }
        }

        void IUndoService.ClearAllUndoUnits()
        {
            this.ClearAllUndoUnits();
        }

        protected virtual IParentUndoUnit OpenParentUndo(string parentUndoDescription)
        {
            if (!this.IsEnabled)
            {
                return null;
            }

            var undoUnit = new ParentUndoUnit(parentUndoDescription, this);

            // With nesting, only the outer parent is tracked. For example, if A is opened and then
            // B, units keep going into A; B gets nothing until it is closed and registers into A.
            if (!this.HasParentUndo)
            {
                this.activeParentUndoUnit = undoUnit;
            }

            return undoUnit;
        }

        protected virtual void CloseParentUndo(IParentUndoUnit parentUndoUnit)
        {
            if (!this.IsEnabled)
            {
                return;
            }

            // Closing any parent other than the tracked one is ignored here, and that parent is
            // not closed either.
            if (!ReferenceEquals(parentUndoUnit, this.activeParentUndoUnit))
            {
                return;
            }

            // The slot is cleared before Close, because Close calls back into CloseParentUndo and
            // RegisterUndoUnit. With the slot empty, the callback is ignored and the parent lands
            // on the main stack instead of inside itself.
            this.activeParentUndoUnit = null;
            parentUndoUnit.Close();
        }

        protected override void RegisterUndoUnit(IUndoUnit undoUnit)
        {
            if (!this.IsEnabled)
            {
                return;
            }

            // While a parent is open, units go into it. Otherwise an empty parent is dropped, and
            // anything else is added to the engine's stack.
            if (this.HasParentUndo)
            {
                this.activeParentUndoUnit.RegisterUndoUnit(undoUnit);
            }
            else if (this.IsEmptyParentUndoUnit(undoUnit))
            {
                // Returning here also skips the UndoRegistered event, so listeners do not see a
                // group that holds no steps.
                return;
            }
            else
            {
                base.RegisterUndoUnit(undoUnit);
            }

            // The event fires both for a unit placed in a parent and for one pushed onto the
            // stack, but not when disabled or for a dropped empty parent.
            this.OnUndoRegistered();
        }

        private bool IsEmptyParentUndoUnit(IUndoUnit undoUnit)
        {
            var parentUndoUnit = undoUnit as IParentUndoUnit;

            if (parentUndoUnit != null)
            {
                return parentUndoUnit.UndoUnitCount == 0;
            }

            return false;
        }

        void OnUndoRegistered()
        {
            if (this.undoRegistered != null)
            {
                this.undoRegistered(this, EventArgs.Empty);
            }
        }

        private void OnUndid(IUndoUnit undoUnit)
        {
            if (this.undid != null)
            {
                this.undid(this, new UndoEventArgs(undoUnit));
            }
        }

        private void OnRedid(IUndoUnit undoUnit)
        {
            if (this.redid != null)
            {
                this.redid(this, new UndoEventArgs(undoUnit));
            }
        }
    }
}
