/*
 * Declares a named object with a settable script context, its script actions, and undo for chosen
 * actions.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Script
{
    public interface IScriptObject
    {
        string Name { get; }

        object ScriptContext { get; set; }

        IEnumerable<IScriptActionInfo> ScriptActions { get; }

        void UndoScriptActions(IEnumerable<IScriptActionInfo> actions);
    }
}
