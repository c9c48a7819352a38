/*
 * Records that a screen was added, so Undo can delete that screen by name from an IxScriptObject.
 */
namespace TelriRa.IxDeviceTypePlugin.Script {
	using System;
	using AutomationPortal.Api.Script;

	[Serializable]
	public class IxAddScreenScriptActionInfo : ScriptActionInfo {
		
		public override string DisplayName {
            get => "Anybus.IXDevice.Script/AddScreen";
		}

		public string ScreenName { get; set; }

		public override void Undo(IScriptObject scriptObject) {
			var ixScriptObject = scriptObject as IxScriptObject;
			{
				if (ixScriptObject != null){
					ixScriptObject.DeleteScreen(this.ScreenName);
				}
			}
		}

		public override bool HasSameResult(IScriptActionInfo other) {
			var second = other as IxAddScreenScriptActionInfo;
			// Screen names compare case-sensitively; two records whose names are both null also
			// count as the same result.
			return second != null && this.ScreenName == second.ScreenName;
		}
	}
}
