using TelriRa.AutomationPortal.Api.ComponentModel;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    /// <summary>
    /// A model class for a collection of <see cref="SolutionVariableViewModel"/> objects.
    /// </summary>
    /// <seealso cref="NotifyPropertyChanged" />
    internal class VariableCollection : NotifyPropertyChanged
    {
        /// <summary>
        /// A plain list raises no change events; items added to Variables directly bypass the
        /// notification in Add.
        /// </summary>
        private readonly List<SolutionVariableViewModel> _variables;

        /// <summary>
        /// Instantiate a new instance of the <see cref="VariableCollection"/> class.
        /// </summary>
        public VariableCollection()
        {
            _variables = new List<SolutionVariableViewModel>();
        }

        /// <summary>
        /// Gets a collection of the variables part of the solution.
        /// </summary>
        public List<SolutionVariableViewModel> Variables => _variables;

        /// <summary>
        /// Add variable item to the collection.
        /// </summary>
        /// <param name="item">The variable item to add.</param>
        public void Add(SolutionVariableViewModel item)
        {
            _variables.Add(item);
            // Raised only after the new item is in the list, so handlers already see it.
            FirePropertyChanged(nameof(Variables));
        }
    }
}
