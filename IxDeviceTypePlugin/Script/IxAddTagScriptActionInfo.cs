/*
 * Records that a tag was added; Undo deletes the tag by name, and is skipped when the script
 * object is not an IxScriptObject.
 */
namespace TelriRa.IxDeviceTypePlugin.Script {
	using System;
	using AutomationPortal.Api.Script;

	[Serializable]
	public class IxAddTagScriptActionInfo : ScriptActionInfo {
		
		public override string DisplayName {
            get => "Anybus.IXDevice.Script/AddTag";
		}

		public string TagName { get; set; }

		public override void Undo(IScriptObject scriptObject) {
			var ixScriptObject = scriptObject as IxScriptObject;
			{
				if (ixScriptObject != null){
					ixScriptObject.DeleteTag(this.TagName);
				}
			}
		}

		public override bool HasSameResult(IScriptActionInfo other) {
			var second = other as IxAddTagScriptActionInfo;
			// Only another add-tag record with an equal name matches.
			return second != null && second.TagName == this.TagName;
		}
	}
}
