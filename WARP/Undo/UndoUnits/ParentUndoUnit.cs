/*
 * Groups several undo units into one step. As an undo engine in its own right, it holds the child
 * units that its service routes to it while it is open. Closing it tells the service to release it
 * and, by default, registers it with that service as a single unit. Undoing it opens a new parent
 * on the same service, undoes all children, and closes that parent. Whatever the children register
 * while being undone is thereby grouped into one step too.
 */
namespace TelriRa.AutomationPortal.Undo.UndoUnits
{
    public sealed class ParentUndoUnit : UndoEngine, IParentUndoUnit
    {
        private readonly IUndoService undoService;

        private string description;

        private bool closed;

        /// <summary>
        /// This is the parent opened on the service during the last Undo call. It stays null if the
        /// service was disabled and returned none.
        /// </summary>
        private IParentUndoUnit undoUnit;

        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description == value)
                {
                    return;
                }

                this.description = value;
            }
        }

        public ParentUndoUnit(string description, IUndoService undoService)
        {
            this.description = description;
            this.undoService = undoService;
        }

        private void Close(bool registerUndoUnit)
        {
            // The closed flag makes Close idempotent, so a second call neither releases nor
            // registers the unit again.
            if (this.closed)
            {
                return;
            }

            this.closed = true;
            // The release comes before registration. UndoService clears its active parent here, so
            // the following RegisterUndoUnit puts this unit on the main stack rather than back
            // into itself.
            this.undoService.CloseParentUndo(this);

            if (registerUndoUnit)
            {
                this.undoService.RegisterUndoUnit(this);
            }
        }

        int IParentUndoUnit.UndoUnitCount
        {
            get { return this.UndoUnitCount; }
        }

        bool IParentUndoUnit.Closed
        {
            get { return this.closed; }
        }

        void IParentUndoUnit.Close()
        {
            this.Close(true);
        }

        void IParentUndoUnit.Close(bool registerUndoUnit)
        {
            this.Close(registerUndoUnit);
        }

        void IParentUndoUnit.RegisterUndoUnit(IUndoUnit undoUnit)
        {
            this.RegisterUndoUnit(undoUnit);
        }

        string IUndoUnit.UndoDescription
        {
            get { return this.Description; }
            set { this.Description = value; }
        }

        void IUndoUnit.Undo()
        {
            // The order matters: the parent must be open before UndoAll so that units registered
            // by the children's undo are captured, and it is closed afterwards to register them as
            // one step.
            this.OpenUndoService();
            this.UndoAll();
            this.CloseUndo();
        }

        private void OpenUndoService()
        {
            if (this.undoService == null)
            {
                return;
            }

            this.undoUnit = this.undoService.OpenParentUndo(this.Description);
        }

        private void CloseUndo()
        {
            if (this.undoUnit != null)
            {
                this.undoUnit.Close();
            }
        }

        bool IUndoUnit.Merge(IUndoUnit previousUndoUnit)
        {
            // A group is never merged into the previous unit; it is always kept as its own step.
            return false;
        }

        bool IUndoUnit.ShouldBeAddedToUndoStack(IUndoUnit previousUndoUnit)
        {
            return true;
        }
    }
}
