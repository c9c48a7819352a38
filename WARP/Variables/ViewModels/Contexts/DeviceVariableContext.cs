/*
 * Connects a device that owns variables to the variable tree. Creating, deleting and overwriting a
 * variable changes both the device's own variable list and this context's view models. Creating a
 * variable also registers an undo unit. Adding to the device's list is skipped when a variable of
 * the same name is already there. Removing a variable the device held marks the device for rebuild
 * when it is buildable. The context's Name follows the device's Name through a property observer.
 */
using System;
using System.Linq;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Undo.UndoUnits;
using TelriRa.AutomationPortal.Variables.Interfaces;
using Cinch;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Variables.ViewModels.Contexts
{
    internal class DeviceVariableContext : VariableContext
    {
        public IHasVariables Device { get; }

        public override bool CanCreateVariable => true;

        public override bool CanDeleteVariable => true;

        /// <summary>
        /// Kept in a field so the observer stays referenced for as long as this context exists; its
        /// handler copies each rename of the device into Name.
        /// </summary>
        private readonly PropertyObserver<IPortalObject> deviceObserver;

        public DeviceVariableContext(IPortalObject device, IVariableContext parentContext)
            : base(device.Name, device.ImageUri, parentContext)
        {
            Device = device as IHasVariables;
            deviceObserver = new PropertyObserver<IPortalObject>(device)
                .RegisterHandler(o => o.Name, o => Name = o.Name);
        }

        public override VariableViewModel CreateVariable(string type = null, string name = null)
        {
            // With no name and no type, the new variable gets type BOOL and the first free name,
            // for example BOOL1, or BOOL2 if BOOL1 is already shown.
            if (string.IsNullOrEmpty(name))
                name = "BOOL";

            if (string.IsNullOrEmpty(type))
                type = "BOOL";

            var variable = new StandardVariable { Name = CreateUniqueName(name), Type = type };

            // The undo unit is registered before the variable reaches the device list or the view
            // models.
            new UndoCreateVariable(Device, variable).Register();
            SetBuildRequired();
            return AddVariable(variable);
        }

        public override void DeleteVariable(VariableViewModel variable)
        {
            if (!Variables.Contains(variable))
                return;

            Variables.Remove(variable);
            // The view model goes first, then the model; the rebuild flag is only set if the
            // device actually held that model.
            DeleteVariable(variable.Model);
        }

        public override bool CanOverwriteVariable(VariableViewModel existingVariable, Variable newVariable)
            => existingVariable.Model.Type == newVariable.Type && base.CanOverwriteVariable(existingVariable, newVariable);

        public override VariableViewModel OverwriteVariable(VariableViewModel existingVariable, Variable newVariable)
        {
            // Overwriting needs the same name, so once the old model is gone the name check in
            // AddVariable lets the new model into the device list.
            DeleteVariable(existingVariable);
            return AddVariable(newVariable);
        }

        public override VariableViewModel AddVariable(Variable variable)
        {
            if (Device.Variables.All(v => v.Name != variable.Name))
                Device.Variables.Add(variable);
            return base.AddVariable(variable);
        }

        private void DeleteVariable(Variable variable)
        {
            if (!Device.Variables.Contains(variable))
                return;

            Device.Variables.Remove(variable);
            SetBuildRequired();
        }

        private void SetBuildRequired()
        {
            // Devices that are not buildable have nothing to flag.
            if (!(Device is IBuildable buildable))
                return;

            if (!buildable.IsBuildRequired)
                buildable.IsBuildRequired = true;
        }
    }
}
