using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels;

namespace TelriRa.AutomationPortal.Api.AutomationSolution.Script
{
    /// <summary>
    /// Exposes each part of the context's parent solution under its Id, plus the context itself
    /// under "My", for scripts.
    /// </summary>
    class SolutionPartsScriptObject : DynamicPropertiesDictionary, IScriptObject
    {
        #region IScriptObject Members

        public string Name
        {
            get { return "SolutionParts"; }
        }

        public object ScriptContext
        {
            get
            {
                return null;
            }
            set
            {
                var solutionPart = value as SolutionPart;
                // Any other context sets only "My". Entries from an earlier context are not
                // removed by this setter.
                if (solutionPart != null)
                {
                    foreach (var item in solutionPart.ParentSolutionObject.SolutionParts)
                    {
                        // When two parts share an Id, the later one wins.
                        this[item.Id] = item;
                    }
                }
                // This is set even for a null context, and it overwrites a part whose Id is "My".
                this["My"] = value;
            }
        }

        /// <summary>
        /// IScriptObject will never expose any actions.
        /// </summary>
        public IEnumerable<IScriptActionInfo> ScriptActions
        {
            get
            {
                return new List<ScriptActionInfo>();
            }
        }

        /// <summary>
        /// Do not accept any undo actions initially. This implementation must be updated if 
        /// any actions are added.
        /// </summary>
        /// <param name="actions">The actions that should be undone.</param>
        public void UndoScriptActions(IEnumerable<IScriptActionInfo> actions)
        {
            
        }
        #endregion
    }
}
