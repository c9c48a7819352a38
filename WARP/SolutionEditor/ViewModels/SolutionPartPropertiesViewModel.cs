using System.Windows.Input;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.ComponentModel;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    /// <summary>
    /// A representation of the solution part properties state.
    /// </summary>
    /// <seealso cref="NotifyPropertyChanged" />
    /// <seealso cref="ISolutionPartItemViewModel" />
    internal class SolutionPartPropertiesViewModel : NotifyPropertyChanged, ISolutionPartItemViewModel
    {
        private readonly SolutionPart _part;
        private readonly ICommand _addPropertyCommand;
        private readonly PropertyCollection _properties;

        /// <summary>
        /// Instantiate a new instance of the <see cref="SolutionPartPropertiesViewModel"/>
        /// objects.
        /// </summary>
        /// <param name="part">The SolutionPart dataobject this view state depend on.</param>
        public SolutionPartPropertiesViewModel(SolutionPart part)
        {
            _part = part;
            _properties = new PropertyCollection();
            // DelegateCommand takes a parameterless action, so this binds the private AddProperty
            // overload, which also updates the part.
            _addPropertyCommand = new DelegateCommand(AddProperty);

            // Each existing part property gets one view model, in the part's own order.
            foreach (var property in _part.Properties)
            {
                _properties.Add(new SolutionPropertyViewModel(property));
            }
        }

        /// <summary>
        /// Gets a collection of the properties part of the <see cref="SolutionPart"/>
        /// </summary>
        public PropertyCollection Properties => _properties;

        /// <summary>
        /// Gets the icommand bound to the add property to part command.
        /// </summary>
        public ICommand AddPropertyCommand => _addPropertyCommand;

        /// <summary>
        /// Add a property to the <see cref="SolutionPart"/>
        /// </summary>
        private void AddProperty()
        {
            var property = new SolutionProperty();
            // The part is updated before the view list, so both lists keep the same length and
            // order.
            _part.Properties.Add(property);
            _properties.Add(new SolutionPropertyViewModel(property));
        }

        /// <summary>
        /// Add property item to the collection.
        /// </summary>
        /// <param name="item">The property item to add.</param>
        public void AddProperty(SolutionPropertyViewModel item)
        {
            // This overload only adds to the view collection; the part's Properties list is not
            // touched.
            _properties.Add(item);
            FirePropertyChanged("");
        }
     }
}
