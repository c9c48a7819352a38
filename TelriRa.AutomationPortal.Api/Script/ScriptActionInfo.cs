using System;

namespace TelriRa.AutomationPortal.Api.Script
{
    /// <summary>
    /// Base of the records of what a script object did; kept (XML) in the solution part so it can be undone.
    /// </summary>
    [Serializable]
    public abstract class ScriptActionInfo : IScriptActionInfo
    {
        public abstract string DisplayName { get; }

        /// <summary>
        /// True when the result is shared by the solution's parts; it is undone only when no other part has the same result.
        /// </summary>
        public bool Shared { get; set; }

        /// <summary>
        /// ScriptRunner calls this once per script object it holds, so an action can receive an
        /// object that did not record it.
        /// </summary>
        public abstract void Undo(IScriptObject scriptObject);

        public abstract bool HasSameResult(IScriptActionInfo other);
    }
}
