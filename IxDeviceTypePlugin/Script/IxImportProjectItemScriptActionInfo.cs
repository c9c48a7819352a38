/*
 * Records that a project item was imported, so Undo can delete it by Name and records for the same
 * item can be matched.
 */
namespace TelriRa.IxDeviceTypePlugin.Script {
	using System;
	using AutomationPortal.Api.Script;

	[Serializable]
	public class IxImportProjectItemScriptActionInfo : ScriptActionInfo {
		
		public override string DisplayName {
            get => "Anybus.IXDevice.Script/ImportProjectItem";
		}

		public string Name { get; set; }

		public override void Undo(IScriptObject scriptObject) {
			var ixScriptObject = scriptObject as IxScriptObject;
			{
				if (ixScriptObject != null){
					ixScriptObject.DeleteProjectItem(this.Name);
				}
			}
		}

		public override bool HasSameResult(IScriptActionInfo other) {
			// A record of a different action type casts to null here and so never matches.
			var second = other as IxImportProjectItemScriptActionInfo;
			return second != null && this.Name == second.Name;
		}
	}
}
