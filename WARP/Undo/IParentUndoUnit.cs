/*
 * Groups child undo units under one unit, counting them and tracking whether the group is closed.
 */
namespace TelriRa.AutomationPortal.Undo
{
    public interface IParentUndoUnit : IUndoUnit
    {
        int UndoUnitCount { get; }
        bool Closed { get; }

        void Close();

        void Close(bool registerUndoUnit);
        
        void RegisterUndoUnit(IUndoUnit undoUnit);
    }
}
