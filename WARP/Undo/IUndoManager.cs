/*
 * Holds the active undo service and exposes the same four undo events that IUndoService declares.
 */
using System;

namespace TelriRa.AutomationPortal.Undo
{
    public interface IUndoManager
    {
        IUndoService ActiveUndoService { get; set; }

        event EventHandler UndoRegistered;
        event EventHandler UndoChanged;
        event EventHandler<UndoEventArgs> Undid;
        event EventHandler<UndoEventArgs> Redid;
    }
}
