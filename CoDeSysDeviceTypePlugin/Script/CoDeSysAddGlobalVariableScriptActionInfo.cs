/*
 * Records that a variable was added to a global variable list so the step can be reversed: Undo
 * removes that variable from a CoDeSys script object, and HasSameResult treats two records as
 * equal when both the list name and the variable name match.
 */
using System;
using TelriRa.AutomationPortal.Api.Script;

namespace TelriRa.CoDeSysDeviceTypePlugin.Script
{
    [Serializable]
    public class CoDeSysAddGlobalVariableScriptActionInfo : ScriptActionInfo
    {
        public override string DisplayName => global::ResourceStringCache.GetResourceString(20267);

        public string GvlName { get; set; }

        public string VariableName { get; set; }

        /// <summary>
        /// Any script object other than a CoDeSysScriptObject, including null, is left untouched
        /// and nothing is removed.
        /// </summary>
        public override void Undo(IScriptObject scriptObject)
        {
            CoDeSysScriptObject codesysScriptObject = scriptObject as CoDeSysScriptObject;
            if(codesysScriptObject == null)
            {
                return;
            }

            codesysScriptObject.RemoveGlobalVariable(GvlName, VariableName);
        }

        public override bool HasSameResult(IScriptActionInfo other)
        {
            CoDeSysAddGlobalVariableScriptActionInfo info = other as CoDeSysAddGlobalVariableScriptActionInfo;
            return info != null && info.GvlName == GvlName && info.VariableName == VariableName;
        }
    }
}
