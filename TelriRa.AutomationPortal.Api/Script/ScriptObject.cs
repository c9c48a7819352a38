using System.Collections.Generic;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.Script
{
    /// <summary>
    /// Base of the objects that scripts use by <see cref="Name"/>; records what it did as <see cref="ScriptActions"/>.
    /// </summary>
    public abstract class ScriptObject : IScriptObject
    {
        public string Name { get; set; }

        /// <summary>
        /// Either a SolutionPart or an IPortalObject. Any other value leaves Device null and
        /// Properties empty.
        /// </summary>
        public object ScriptContext { get; set; }

        /// <summary>
        /// Derived classes append here. ScriptRunner.GetScriptActionInfos collects these lists from
        /// every object.
        /// </summary>
        public List<IScriptActionInfo> ScriptActions { get; } = new List<IScriptActionInfo>();

        IEnumerable<IScriptActionInfo> IScriptObject.ScriptActions => ScriptActions;

        /// <summary>
        /// The device whose files the script reads: that of the solution part's portal object, or of the portal object the script runs for.
        /// </summary>
        protected IDevice Device => ((ScriptContext as SolutionPart)?.Device ?? ScriptContext as IPortalObject)?.Device;

        /// <summary>
        /// The properties of the solution part that the script runs for.
        /// </summary>
        protected IEnumerable<SolutionProperty> Properties => (ScriptContext as ISolutionPart)?.Properties ?? Enumerable.Empty<SolutionProperty>();

        /// <summary>
        /// Undone in the given order. Each action decides what to do with this object.
        /// </summary>
        public virtual void UndoScriptActions(IEnumerable<IScriptActionInfo> actions)
        {
            foreach (var action in actions)
            {
                action.Undo(this);
            }
        }
    }
}
