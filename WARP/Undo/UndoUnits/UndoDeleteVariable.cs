/*
 * Records a variable deleted from a device. Undoing it first runs the base undo step, then adds
 * the stored variable back to the device's Variables collection.
 */
using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Undo.UndoUnits
{
    public class UndoDeleteVariable : UndoUnitBase
    {
        private readonly IHasVariables device;

        private readonly Variable deletedVariable;

        public UndoDeleteVariable(IHasVariables device, Variable variable) :
            base(Resources.UndoRedoTexts.Localized.UndoVariableDeleteDescription)
        {
            this.device = device;
            this.deletedVariable = variable;
        }

        protected override void Undo()
        {
            base.Undo();

            this.device.Variables.Add(this.deletedVariable);
        }
    }
}
