using System.Windows;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Devices;
using Cinch;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    /// <summary>
    /// A represenatation of the solution part variables state.
    /// </summary>
    internal class SolutionPartVariablesViewModel : ISolutionPartItemViewModel
    {
        /// <summary>
        /// This class raises no change notifications of its own; Variables is never replaced, so
        /// bindings keep a valid reference.
        /// </summary>
        private readonly SolutionPart _part;
        private readonly VariableCollection _variables;
        private readonly ICommand _addVariableCommand;

        /// <summary>
        /// Instantiate a new instance of the <see cref="SolutionPartVariablesViewModel"/>
        /// objects.
        /// </summary>
        /// <param name="part">The SolutionPart dataobject this view state depend on.</param>
        public SolutionPartVariablesViewModel(SolutionPart part)
        {
            _part = part;
            _variables = new VariableCollection();
            // AddProperty here creates a variable, not a property.
            _addVariableCommand = new DelegateCommand(AddProperty);
            
            foreach (var variable in _part.Variables)
            {
                _variables.Add(new SolutionVariableViewModel(variable));
            }
        }

        /// <summary>
        /// Gets a collection of the variables part of the <see cref="SolutionPart"/>
        /// </summary>
        public VariableCollection Variables => _variables;

        /// <summary>
        /// Gets the icommand bound to the add variable to part command.
        /// </summary>
        public ICommand AddVariableCommand => _addVariableCommand;

        /// <summary>
        /// Add a variable to the <see cref="SolutionPart"/>
        /// </summary>
        private void AddProperty()
        {
            var variable = new Portal.Api.Contract.Variable();
            // The part gets the variable first, then its view model, so both lists match in order
            // and count.
            _part.Variables.Add(variable);
            _variables.Add(new SolutionVariableViewModel(variable));
        }
    }
}
