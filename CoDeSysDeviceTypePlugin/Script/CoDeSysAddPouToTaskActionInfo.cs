/*
 * Records that a POU was assigned to a task so the step can be reversed: Undo calls
 * RemovePouFromTask with the stored task and POU names on a CoDeSys script object and does nothing
 * for any other object.
 */
using System;
using TelriRa.AutomationPortal.Api.Script;

namespace TelriRa.CoDeSysDeviceTypePlugin.Script
{
    [Serializable]
    public class CoDeSysAddPouToTaskActionInfo : ScriptActionInfo, IScriptActionInfo
    {
        public override string DisplayName => global::ResourceStringCache.GetResourceString(20227);

        public string TaskName { get; set; }
        public string PouName { get; set; }

        public override void Undo(IScriptObject scriptObject)
        {
            CoDeSysScriptObject codesysScriptObject = scriptObject as CoDeSysScriptObject;
            if(codesysScriptObject == null)
            {
                return;
            }

            codesysScriptObject.RemovePouFromTask(TaskName, PouName);
        }

        public override bool HasSameResult(IScriptActionInfo other)
        {
            CoDeSysAddPouToTaskActionInfo info = other as CoDeSysAddPouToTaskActionInfo;
            // Both names must match exactly for two records to count as the same result.
            return info != null && info.PouName == PouName && info.TaskName == TaskName;
        }
    }
}
