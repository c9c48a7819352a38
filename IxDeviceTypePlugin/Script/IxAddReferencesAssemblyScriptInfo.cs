/*
 * Records that a reference assembly was added by path; undoing it removes that reference from the
 * script object, and two records give the same result when their paths match.
 */
namespace TelriRa.IxDeviceTypePlugin.Script {
    using System;
    using AutomationPortal.Api.Script;

    [Serializable]
    public class IxAddReferencesAssemblyScriptInfo : ScriptActionInfo {
		
        public override string DisplayName {
            get => "Anybus.IXDevice.Script/AddReferenceAssembly";
        }

        public string AssemblyPath { get; set; }

        public override void Undo(IScriptObject scriptObject) {
            // A script object of any other type, or null, makes Undo do nothing.
            var ixScriptObject = scriptObject as IxScriptObject;
            if( ixScriptObject != null){
                ixScriptObject.RemoveReferencedAssembly(this.AssemblyPath);
            }
        }

        public override bool HasSameResult(IScriptActionInfo other) {
            var second = other as IxAddReferencesAssemblyScriptInfo;
            return second != null && this.AssemblyPath == second.AssemblyPath;
        }
    }
}
