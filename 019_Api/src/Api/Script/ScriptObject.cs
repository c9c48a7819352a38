using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Script
{
    /// <summary>
    /// Base of the objects that scripts use by <see cref="Name"/>; records what it did as <see cref="ScriptActions"/>.
    /// </summary>
    public abstract class ScriptObject : IScriptObject
    {
        public string Name { get; set; }

        public object ScriptContext { get; set; }

        public List<IScriptActionInfo> ScriptActions { get; } = new List<IScriptActionInfo>();

        IEnumerable<IScriptActionInfo> IScriptObject.ScriptActions => ScriptActions;

        public virtual void UndoScriptActions(IEnumerable<IScriptActionInfo> actions)
        {
            foreach (var action in actions)
            {
                action.Undo(this);
            }
        }
    }
}
