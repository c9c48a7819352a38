/*
 * Presents a struct variable as a context for its members, labelled with the struct's name and
 * icon; overwriting a member updates the struct model, then replaces the member's view model.
 */
using Portal.Api.Contract;
using System;

namespace TelriRa.AutomationPortal.Variables.ViewModels.Contexts
{
    internal class StructVariableContext : VariableContext
    {
        private readonly StructVariable model;

        public StructVariableContext(StructVariable variable, Interfaces.IVariableContext parentContext)
            : base(variable.Name, ImagesIds.StructIcon, parentContext)
        {
            model = variable;
        }

        /// <summary>
        /// A member can be overwritten only with a variable of the same type, and the base rules
        /// must also allow it.
        /// </summary>
        public override bool CanOverwriteVariable(VariableViewModel existingVariable, Variable newVariable)
            => existingVariable.Model.Type == newVariable.Type && base.CanOverwriteVariable(existingVariable, newVariable);

        public override VariableViewModel OverwriteVariable(VariableViewModel existingVariable, Variable newVariable)
        {
            // The struct model is changed before the view list, so both show the new variable.
            model.OverwriteVariable(existingVariable.Model, newVariable);
            Variables.Remove(existingVariable);
            return AddVariable(newVariable);
        }
    }
}
