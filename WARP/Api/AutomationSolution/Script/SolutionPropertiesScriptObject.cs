/*
 * Lets scripts read and write a property owner's named properties under the name "Properties".
 * Setting ScriptContext stores the owner, and the GetProperty and SetProperty overrides look each
 * name up in that owner's Properties list. A read returns the stored value, or null when there is
 * no owner or no match. A write updates the matching property or appends a new one, always as a
 * string. The getter of ScriptContext always returns null, so the owner cannot be read back.
 */
using System.Collections.Generic;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels;

namespace TelriRa.AutomationPortal.Api.AutomationSolution.Script
{
    class SolutionPropertiesScriptObject : DynamicPropertiesDictionary, IScriptObject
    {
        private IPropertyOwner _owner;

        #region IScriptObject Members

        public string Name
        {
            get { return "Properties"; }
        }

        public object ScriptContext
        {
            get
            {
                return null;
            }
            set
            {
                // Any value that is not an IPropertyOwner, including null, clears the owner, so
                // reads then return null and writes do nothing.
                _owner = value as IPropertyOwner;
            }
        }

        protected override object GetProperty(string name)
        {
            if (_owner == null)
            {
                return null;
            }
            // Names are compared with ==, which is case-sensitive, and if names repeat the first
            // match wins.
            Property property = _owner.Properties.FirstOrDefault(p => p.Name == name);
            if (property == null)
            {
                return null;
            }
            return property.Value;
        }

        protected override void SetProperty(string name, object value)
        {
            if (_owner == null)
            {
                return;
            }
            Property property = _owner.Properties.FirstOrDefault(p => p.Name == name);
            if (property == null)
            {
                // An unknown name is added, not rejected, and the value is stored through
                // ToString, so writing 5 under "Count" adds a property whose value is "5".
                _owner.Properties.Add(new SolutionProperty()
                {
                    Name = name,
                    Value = value.ToString()
                });
                return;
            }
            // An existing property also keeps only the string form of the new value.
            property.Value = value.ToString();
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
