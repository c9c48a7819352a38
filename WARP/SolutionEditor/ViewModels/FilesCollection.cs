using TelriRa.AutomationPortal.Api.ComponentModel;
using System.Collections.ObjectModel;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    /// <summary>
    /// A model class for a collection of <see cref="SolutionFileViewModel"/> objects.
    /// </summary>
    /// <seealso cref="NotifyPropertyChanged" />
    internal class FilesCollection : NotifyPropertyChanged
    {
        /// <summary>
        /// Bindings get per-item changes from the collection itself; Add also raises a change for
        /// Files.
        /// </summary>
        private readonly ObservableCollection<SolutionFileViewModel> _files;

        /// <summary>
        /// Instantiate a new instance of the <see cref="FilesCollection"/> class.
        /// </summary>
        public FilesCollection()
        {
            _files = new ObservableCollection<SolutionFileViewModel>();
        }

        /// <summary>
        /// Gets a collection of the files part of the solution.
        /// </summary>
        public ObservableCollection<SolutionFileViewModel> Files => _files;

        /// <summary>
        /// Add file item to the collection.
        /// </summary>
        /// <param name="item">The file item to add.</param>
        public void Add(SolutionFileViewModel item)
        {
            _files.Add(item);
            // Raised after the item is in the list, so handlers that read Files already see it.
            FirePropertyChanged(nameof(Files));
        }
    }
}
