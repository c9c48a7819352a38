using TelriRa.AutomationPortal.Api.ComponentModel;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    /// <summary>
    /// A model class for a collection of <see cref="SolutionPropertyViewModel"/> objects.
    /// </summary>
    /// <seealso cref="NotifyPropertyChanged" />
    public class PropertyCollection : NotifyPropertyChanged
    {
        /// <summary>
        /// A plain list raises no change events, so items must go through Add for listeners to hear
        /// of them.
        /// </summary>
        private readonly List<SolutionPropertyViewModel> _properties;

        /// <summary>
        /// Instantiate a new instance of the <see cref="PropertyCollection"/> class.
        /// </summary>
        public PropertyCollection()
        {
            _properties = new List<SolutionPropertyViewModel>();
        }

        /// <summary>
        /// Gets a collection of the properties part of the solution.
        /// </summary>
        public List<SolutionPropertyViewModel> Properties => _properties;

        /// <summary>
        /// Add property item to the collection.
        /// </summary>
        /// <param name="item">The property item to add.</param>
        public void Add(SolutionPropertyViewModel item)
        {
            _properties.Add(item);
            // Raised only after the list holds the new item; the same list instance is kept and
            // never replaced.
            FirePropertyChanged(nameof(Properties));
        }
    }
}
