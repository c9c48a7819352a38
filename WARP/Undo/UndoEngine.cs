using System;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Undo
{
    /// <summary>
    /// Keeps an undo and a redo stack. Units recorded while an undo runs go to the redo stack, and
    /// Redo runs Undo on those units. A unit that throws UndoOperationNotSupportedException stays
    /// on its stack.
    /// </summary>
    public class UndoEngine
    {
        #region Public

        #region Properties
        /// <summary>
        /// While true, RegisterUndoUnit sends units to the redo stack. TryDoUndo sets it and resets
        /// it in a finally block.
        /// </summary>
        public bool UndoInProgress
        {
            get { return undoInProgress; }
            set { undoInProgress = value; }
        }

        protected virtual bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        protected bool IsUndoAvailable()
        {
            return this.undoStack.Count > 0;
        }
        protected bool IsRedoAvailable()
        {
            return this.redoStack.Count > 0;
        }

        public int UndoUnitCount { get { return this.undoStack.Count; } }

        /// <summary>
        /// The UndoChanged event is fired every time an Undo, Redo, or ClearAllUndoUnits occurs.
        /// It is also fired when a unit is added to the undo or redo stack.
        /// </summary>
        protected event EventHandler UndoChanged;
        #endregion
        #region Actions
        protected virtual void ClearAllUndoUnits()
        {
            this.undoStack.Clear();
            this.redoStack.Clear();

            FireUndoChanged();
        }
        #endregion
        #region Constructors
        public UndoEngine()
            : base()
        {
            this.undoStack = new Stack<IUndoUnit>();
            this.redoStack = new Stack<IUndoUnit>();
            // Recording starts enabled.
            this.isEnabled = true;
        }  
        #endregion
        #region Handling

        protected virtual void RegisterUndoUnit(IUndoUnit undoUnit)
        {
            if (undoInProgress)
            {
                AddToRedoStack(undoUnit);
                return;
            }
            TryAddToUndoStack(undoUnit);
        }

        #endregion
        protected string UndoDescription
        {
            get { return IsUndoAvailable() ? this.undoStack.Peek().UndoDescription : string.Empty; }
        }
        /// <summary>
        /// Redoes the unit on top of the redo stack and removes it from the redo stack if that succeeds.
        /// </summary>
        /// <returns>The unit on top of the redo stack, or null if there is nothing to redo.</returns>
        protected IUndoUnit Redo()
        {
            if (!IsRedoAvailable()) return null;
            // Marks a redo as running: units recorded meanwhile go onto the undo stack without
            // clearing the redo stack and without the ShouldBeAddedToUndoStack check.
            this.isIncomplete = true;
            IUndoUnit unit = redoStack.Peek();
            try
            {
                unit.Undo();
                // Popped only after the unit's Undo succeeded. If it is not supported, the unit
                // stays on the redo stack but is still returned.
                redoStack.Pop();
                isIncomplete = false;
            }
            catch (TelriRa.AutomationPortal.Undo.UndoOperationNotSupportedException)
            {
                isIncomplete = false;
            }
            FireUndoChanged();
            return unit;
        }
        /// <summary>
        /// Undoes the unit on top of the undo stack without bubbling up known exceptions.
        /// </summary>
        protected IUndoUnit Undo()
        {
            return TryDoUndo(false);
        }

        /// <summary>
        /// Undoes the unit on top of the undo stack and removes it from the undo stack. If requested, it
        /// bubbles up any exception that is strongly typed and contains information about the error in engine
        /// </summary>
        /// <param name="shouldBubbleUpKnownExceptions"> parameter that says whether to bubble up exception or not </param>
        /// <returns> the unit in progress, which is cleared once the undo has finished </returns>
        protected IUndoUnit TryDoUndo(bool shouldBubbleUpKnownExceptions = false)
        {
            if (!IsUndoAvailable()) return null;
            this.undoInProgress = true;
            IUndoUnit undoneUnit = null;
            try
            {
                // Peek, then pop only after Undo returns, so a unit whose Undo throws is kept on
                // the undo stack.
                this.undoUnitInProgress = this.undoStack.Peek();

                    undoUnitInProgress.Undo();
                    undoneUnit = undoStack.Pop();


            }
            catch (TelriRa.AutomationPortal.Undo.UndoOperationNotSupportedException)
            {
                // When rethrown, the finally block still resets the in-progress state, but
                // UndoChanged is not raised.
                if (shouldBubbleUpKnownExceptions) throw;
            }
            finally
            {
                // Reset even on an exception; otherwise all later registrations would be routed to
                // the redo stack.
                undoUnitInProgress = null;
                undoInProgress = false;
            }
            FireUndoChanged();
            return undoneUnit;
        }

        protected void Undo(int undoCount)
        {
           // TryDoUndo returns null on an empty stack, so a count larger than the stack ends with
           // iterations that do nothing.
           for(int i = 0; i < undoCount; i++)
            {
                try
                {
                    TryDoUndo(true);
                }
                catch (TelriRa.AutomationPortal.Undo.UndoOperationNotSupportedException)
                {

                    break;
                }
               
            }
        }
        /// <summary>
        /// The description of the unit on top of the redo stack, or an empty string if there is none.
        /// </summary>
        protected string RedoDescription
        {
            // If there is something in redostack
            get { return IsRedoAvailable() ? this.redoStack.Peek().UndoDescription : string.Empty; }
        }     
        /// <summary>
        /// returns a list of all UndoDescriptions of the undo units in the undo stack.
        /// </summary>
        /// <returns> a list with the descriptions, topmost unit first. </returns>
        protected List<string> UndoDescriptions()
        {
            List<string> descriptions = new List<string>();
            foreach (IUndoUnit unit in this.undoStack)
            {
                descriptions.Add(unit.UndoDescription);
            }
            return descriptions;
        }        

        #endregion
        #region private
        protected void UndoAll()
        {
            while (IsUndoAvailable())
            {
                // Undo returns null for a unit that cannot be undone and leaves that unit on the
                // stack; without the break this loop would never end.
                IUndoUnit undoneUnit = Undo();
                if (undoneUnit == null) break;
            }
        }
        private readonly Stack<IUndoUnit> redoStack;
        private readonly Stack<IUndoUnit> undoStack;
        private bool undoInProgress;
        private bool isEnabled;
        private IUndoUnit undoUnitInProgress;
        private bool isIncomplete;
        
 
        private void FireUndoChanged()
        {
            if (UndoChanged != null)
                UndoChanged(this, EventArgs.Empty);
        }
        #region Handling
        /// <summary>
        /// Gives the unit the description of the unit being undone and pushes it on the redo stack.
        /// </summary>
        /// <param name="undoUnit"></param>
        private void AddToRedoStack(IUndoUnit undoUnit)
        {
            // Relies on undoUnitInProgress, which is set only while TryDoUndo runs a unit's Undo.
            // Copying its description makes RedoDescription show the text of the action that was
            // undone.
            undoUnit.UndoDescription = undoUnitInProgress.UndoDescription;
            redoStack.Push(undoUnit);
            FireUndoChanged();
        }
        /// <summary>
        /// Pushes the unit on the undo stack unless it is merged with the top unit.
        /// The redo stack is cleared unless a redo is in progress.
        /// </summary>
        /// <param name="undoUnit"></param>
        private void TryAddToUndoStack(IUndoUnit undoUnit)
        {
            // A merged unit is absorbed: nothing is pushed, the redo stack is kept and no
            // UndoChanged is raised.
            if (TryMergeWithParentUndoUnit(undoUnit)) return;
            if (!ShouldBeAddedToUndoStack(undoUnit)) return;
            // A new action discards the redo history, except while a redo is itself recording
            // units.
            if (!isIncomplete)
                redoStack.Clear();
            undoStack.Push(undoUnit);
            FireUndoChanged();
        }
        /// <summary>
        /// Merges the undo unit with the top unit of the undo stack if this engine is an IParentUndoUnit.
        /// </summary>
        /// <param name="undoUnit"></param>
        /// <returns> returns false if this engine is no IParentUndoUnit or there are no undo units,
        /// otherwise the result of the merge.</returns>
        private bool TryMergeWithParentUndoUnit(IUndoUnit undoUnit)
        {
            // Only an engine that is itself an IParentUndoUnit merges; the new unit's Merge
            // decides whether the top unit absorbs it.
            IParentUndoUnit parentEngine = this as IParentUndoUnit;
            if (parentEngine == null) 
                return false;

            if (UndoUnitCount <= 0)
                return false;

            return undoUnit.Merge(undoStack.Peek());
        }
        /// <summary>
        /// checks if the unit should be added to the undo stack, given the top unit.
        /// </summary>
        /// <param name="undoUnit"> unit to check against the top unit. </param>
        /// <returns> returns true if the undo stack is empty or a redo is in progress, otherwise what the unit decides.</returns>
        private bool ShouldBeAddedToUndoStack(IUndoUnit undoUnit)
        {
            if (UndoUnitCount > 0 && !isIncomplete)
                return undoUnit.ShouldBeAddedToUndoStack(undoStack.Peek());
            return true;
        } 
        #endregion

        #endregion
    }

    /// <summary>
    /// Thrown by a unit whose Undo cannot run; the engine catches it and leaves the unit on its
    /// stack.
    /// </summary>
    public class UndoOperationNotSupportedException : Exception
    {
        public UndoOperationNotSupportedException(string message) : base(message) { }
    }

    /// <summary>
    /// The unit may be null: UndoService raises Undid after an undo that found nothing to undo or
    /// could not undo it.
    /// </summary>
    public class UndoEventArgs : EventArgs
    {
        public UndoEventArgs(IUndoUnit undoUnit)
        {
            this.undoUnit = undoUnit;
        }

        public IUndoUnit UndoUnit
        {
            get { return this.undoUnit; }
        }

        private readonly IUndoUnit undoUnit;
    }
}
