/*
 * Registers undo units and undoes or redoes them, one step or several, with descriptions for the
 * next undo and redo, an enable flag, clearing of all units and change events.
 */
using System;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Undo
{
    public interface IUndoService
    {
        void RegisterUndoUnit(IUndoUnit undoUnit);
        bool IsEnabled { get; set; }

        /// <summary>
        /// Groups units under a parent; CloseParentUndo takes the unit that OpenParentUndo returns
        /// to end the group.
        /// </summary>
        IParentUndoUnit OpenParentUndo(string parentUndoDescription);
        void CloseParentUndo(IParentUndoUnit parentUndoUnit);

        bool IsUndoAvailable();
        void Undo();
        void Undo(int undoCount);
        string UndoDescription { get; }
        List<string> UndoDescriptions();

        bool IsRedoAvailable();
        void Redo();
        string RedoDescription { get; }

        void ClearAllUndoUnits();

        event EventHandler UndoRegistered;
        event EventHandler UndoChanged;
        event EventHandler<UndoEventArgs> Undid;
        event EventHandler<UndoEventArgs> Redid;
    }
}
