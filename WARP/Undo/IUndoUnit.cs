/*
 * Describes one reversible step with a description, able to merge with or be kept apart from the
 * previous unit.
 */
namespace TelriRa.AutomationPortal.Undo
{
    public interface IUndoUnit
    {		
        void Undo();

        string UndoDescription { get; set; }

        bool Merge(IUndoUnit previousUndoUnit);

        bool ShouldBeAddedToUndoStack(IUndoUnit previousUndoUnit);
    }
}
