/*
 * Holds one category of documents for an expandable list, with a label showing the category and
 * its document count.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.DocumentExplorer.Private.ViewModels
{
    internal class DocumentCategoryViewModel : NotifyPropertyChanged
    {
        private bool _isExpanded;
        private string _cateogory;
        private List<Document> _documents;

        /// <summary>
        /// Computed on each read, so category "Manuals" with three documents gives "Manuals (3)".
        /// </summary>
        public string DisplayName => $"{Category} ({Documents.Count})";

        public string Category
        {
            get { return _cateogory; }
            set { _cateogory = value; }
        }

        public List<Document> Documents
        {
            get { return _documents; }
            set { _documents = value; }
        }

        /// <summary>
        /// Only this property raises a change notification; Category and Documents are plain
        /// setters.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                FirePropertyChanged(nameof(IsExpanded));
            }
        }
    }
}
