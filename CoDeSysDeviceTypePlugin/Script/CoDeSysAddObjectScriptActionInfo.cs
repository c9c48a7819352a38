/*
 * Records that a CoDeSys object was added and keeps both its GUID and its path: Undo deletes the
 * object by its GUID, while HasSameResult compares only the path.
 */
using System;
using TelriRa.AutomationPortal.Api.Script;

namespace TelriRa.CoDeSysDeviceTypePlugin.Script
{
    [Serializable]
    public class CoDeSysAddObjectScriptActionInfo : ScriptActionInfo
    {
        public override string DisplayName => global::ResourceStringCache.GetResourceString(20246);

        public string ObjectGuid { get; set; }

        public string Path { get; set; }

        public override void Undo(IScriptObject scriptObject)
        {
            CoDeSysScriptObject codesysScriptObject = scriptObject as CoDeSysScriptObject;
            if(codesysScriptObject == null)
            {
                return;
            }

            codesysScriptObject.DeleteObjectByGuid(ObjectGuid);
        }

        public override bool HasSameResult(IScriptActionInfo other)
        {
            CoDeSysAddObjectScriptActionInfo info = other as CoDeSysAddObjectScriptActionInfo;
            // ObjectGuid is not compared, so two records with equal Path but different GUIDs count
            // as the same result; the string comparison is case-sensitive.
            return info != null && info.Path == Path;
        }
    }
}
