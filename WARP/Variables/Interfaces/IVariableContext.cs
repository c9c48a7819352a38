/*
 * Describes one node in a tree of variable contexts, with a parent, child contexts and its own
 * observable variables. It offers flags for creating and deleting, operations to create, add,
 * delete and overwrite variables, unique names from a prefix and lookup of a descendant by full
 * name.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using TelriRa.AutomationPortal.Variables.ViewModels;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Variables.Interfaces
{
    internal interface IVariableContext : INotifyPropertyChanged
    {
        string Name { get; }

        string FullName { get; }

        string Image { get; }

        bool CanCreateVariable { get; }

        bool CanDeleteVariable { get; }

        IVariableContext ParentContext { get; }

        ObservableCollection<IVariableContext> Contexts { get; }

        ObservableCollection<VariableViewModel> Variables { get; }

        /// <summary>
        /// Both parameters default to null, so a caller can create a variable without giving a type
        /// or a name.
        /// </summary>
        VariableViewModel CreateVariable(string type = null, string name = null);

        VariableViewModel AddVariable(Variable variable);

        void DeleteVariable(VariableViewModel variable);

        /// <summary>
        /// Callers can check this before OverwriteVariable, which returns the resulting view model.
        /// </summary>
        bool CanOverwriteVariable(VariableViewModel existingVariable, Variable newVariable);

        VariableViewModel OverwriteVariable(VariableViewModel existingVariable, Variable newVariable);

        string CreateUniqueName(string prefix);

        IVariableContext GetDescendentContext(string contextFullName);
    }
}
