/*
 * Records a variable created on a device. Undoing it first runs the base undo step, then removes
 * that variable from the device's Variables collection.
 */
using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Undo.UndoUnits
{
    public class UndoCreateVariable : UndoUnitBase
    {
        private readonly IHasVariables device;
        private readonly Variable createdVariable;

        public UndoCreateVariable(IHasVariables device, Variable variable) :
            base(Resources.UndoRedoTexts.Localized.UndoVariableCreateDescription)
        {
            this.device = device;
            this.createdVariable = variable;
        }

        protected override void Undo()
        {
            base.Undo();

            this.device.Variables.Remove(this.createdVariable);
        }
    }
}
