/*
 * Backs a document explorer that shows documents fetched from a document service, grouped by type,
 * plus files imported into the project's Documents folder. A single imported-document list feeds
 * both the Documents view and the "Other" category, and refreshes mutate it in place.
 * UpdateCategories sets busy, error and empty flags and rebuilds the category list from an
 * asynchronous continuation. It runs at construction, on project opening, on context or selection
 * changes, on search, and after adding or removing a file. Adding copies a chosen file into the
 * project; removing deletes it after a confirmation dialog and reloads the folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Documents;
using TelriRa.AutomationPortal.Api.IO;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Project;
using TelriRa.AutomationPortal.Workspace.Delete.Private;
using TelriRa.AutomationPortal.Workspace.Delete.Private.ViewModels;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.DocumentExplorer.Private.ViewModels
{
    /// <summary>
    /// Registered under ExportName so the view-model locator can resolve it by that name.
    /// </summary>
    [ExportViewModel(ExportName)]
    internal class DocumentExplorerViewModel : TelriRa.Common.Mvvm.ViewModelBase
    {
        public const string ExportName = "DocumentViewModel";

        #region Fields

        private readonly IDocumentService _documentService;
        private readonly IOpenFileService _openFileService;
        private readonly IProjectFileService _projectFileService;
        private readonly IWorkSpaceSelectionService _workSpaceSelectionService;
        private readonly AsyncDelegateCommand _addDocumentCommand;
        private readonly DelegateCommand<Document> _openDocumentCommand;
        private readonly CollectionViewSource _collectionViewSource;
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IProjectOperationsService _projectOperationsService;
        private IReadOnlyList<DocumentCategoryViewModel> _documentCategories;
        /// <summary>
        /// Shared by the collection view and every "Other" category; it is cleared and refilled,
        /// never replaced, so both keep referring to the same instance.
        /// </summary>
        private readonly List<Document> _importedDocuments;
        /// <summary>
        /// Holds the document contexts' device names joined with ';'.
        /// </summary>
        private string _documentContextText;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IUIVisualizerService _uiVisualizerService;
        private ICommand _removeDocumentCommand;

        #endregion Fields

        public DocumentExplorerViewModel()
        { }

        [ImportingConstructor]
        public DocumentExplorerViewModel(IProjectAwareService projectAwareService, IMessageBoxService messageBoxService, IDocumentService documentService, IOpenFileService openFileService, IProjectFileService projectFileService, IProjectPropertiesService projectPropertiesService, IProjectOperationsService projectOperationsService, IWorkSpaceSelectionService workSpaceSelectionService, IIconService iconService, IUIVisualizerService uiVisualizerService)
        {
            _uiVisualizerService = uiVisualizerService;
            _documentService = documentService;
            _projectFileService = projectFileService;
            _workSpaceSelectionService = workSpaceSelectionService;
            _messageBoxService = messageBoxService;
            _projectOperationsService = projectOperationsService;
            _projectPropertiesService = projectPropertiesService;
            _openFileService = openFileService;
            _importedDocuments = new List<Document>();
            _collectionViewSource = new CollectionViewSource { Source = _importedDocuments };
            // A newly opened project first reloads its Documents folder, so the categories rebuilt
            // next include that project's files.
            projectOperationsService.ProjectOpened += (sender, e) =>
            {
                UpdateDocuments();
                UpdateCategories();
            };
            _addDocumentCommand = new AsyncDelegateCommand(AddDocumentHelper, CanAddDocument);
            RemoveDocumentCommand = new DelegateCommand<Document>(RemoveDocument);
            _openDocumentCommand = new DelegateCommand<Document>(v => OpenDocument(v), v => true);
            // Categories are fetched once here, but imported files are not read until a project
            // opens.
            UpdateCategories();
            documentService.PropertyChanged += DocumentServiceOnPropertyChanged;
            workSpaceSelectionService.SelectionChanged += RepositoryManagerOnSelectionChanged;
        }

        public ICommand RemoveDocumentCommand
        {
            get
            {
                return _removeDocumentCommand;
            }
            private set
            {
                _removeDocumentCommand = value;
            }
        }

        /// <summary>
        /// Set true when UpdateCategories starts and cleared on each of its continuation's three
        /// exit paths.
        /// </summary>
        public bool IsUpdatingDocuments
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Set only when the document service returns null; the existing categories are kept then.
        /// </summary>
        public bool HasConnectionProblems
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Set when the service returns an empty list, leaving only the "Other" category.
        /// </summary>
        public bool NoDocumentsFound
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// A view over the imported-document list.
        /// </summary>
        public ICollectionView Documents
        {
            get { return _collectionViewSource.View; }
        }

        public ICommand AddDocumentCommand
        {
            get { return _addDocumentCommand; }
        }

        public ICommand OpenDocumentCommand
        {
            get { return _openDocumentCommand; }
        }

        public IReadOnlyList<DocumentCategoryViewModel> DocumentCategories
        {
            get { return _documentCategories; }
            set
            {
                _documentCategories = value;
                FirePropertyChanged();
            }
        }

        public ICommand SearchCommand
        {
            // A new command is created on each read; executing it just reruns UpdateCategories.
            get { return new DelegateCommand(UpdateCategories); }
        }

        private List<DocumentCategoryViewModel> PredefinedCategories
        {
            // Built fresh on each read, so every category list gets its own "Other" entry wrapping
            // the shared imported list.
            get { return new List<DocumentCategoryViewModel> { new DocumentCategoryViewModel { Category = "Other", Documents = _importedDocuments } }; }
        }

        private void OpenDocument(Document document)
        {
            string target = document.Url;
            if (string.IsNullOrEmpty(target))
            {
                return;
            }
            Uri uri;
            bool isWebAddress = Uri.TryCreate(target, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
            bool isImportedFile = _importedDocuments.Any(d => string.Equals(d.FilePath, target, StringComparison.OrdinalIgnoreCase));
            if (!isWebAddress && !isImportedFile)
            {
                return;
            }
            // Process.Start opens the target with its associated program, for example the default
            // browser for a web address.
            Process.Start(target);
        }

        private void UpdateDocuments()
        {
            var result = _importedDocuments;

            // The list is cleared first, so a missing Documents folder leaves no imported
            // documents.
            result.Clear();
            // A project path "P" gives "P\Documents". EnumerateFiles with "*.*" lists only that
            // folder's top-level files, not subfolders.
            string text = System.IO.Path.Combine(_projectPropertiesService.ProjectPath, "Documents");
            if (!Directory.Exists(text))
            {
                return;
            }
            using (IEnumerator<string> enumerator = Directory.EnumerateFiles(text, "*.*").GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    _importedDocuments.Add(GetDocumentFromFilePath(current));
                }
            }
        }

        private static Document GetDocumentFromFilePath(string filePath)
        {
            // Every file gets DocType "Other" and its bare file name, so ".../Documents/spec.pdf"
            // is named "spec.pdf".
            return new Document
            {
                DocType = "Other",
                Description = "Imported document",
                Name = Path.GetFileName(filePath),
                FilePath = filePath
            };
        }

        private void UpdateCategories()
        {
            IsUpdatingDocuments = true;
            HasConnectionProblems = false;
            NoDocumentsFound = false;
            // The flags and categories change only when UpdateAsync completes, not before this
            // method returns.
            _documentService.UpdateAsync().ContinueWith(x =>
            {
                // A null result is treated as a connection problem.
                if (x.Result == null)
                {
                    HasConnectionProblems = true;
                    IsUpdatingDocuments = false;
                    return;
                }

                if (!x.Result.Any())
                {
                    DocumentCategories = PredefinedCategories;
                    NoDocumentsFound = true;
                    IsUpdatingDocuments = false;
                    return;
                }

                List<Document> downloadedDocuments = x.Result;
                // Documents typed "B", "A", "B" give categories A (1 document) and B (2
                // documents), sorted by name, followed by "Other". "Other" is appended last
                // whatever its name.
                DocumentCategories = downloadedDocuments.Select(z => z.DocType).Distinct().Select(group => new DocumentCategoryViewModel
                {
                    Category = group,
                    Documents = downloadedDocuments.Where(z => z.DocType == group).ToList()
                })
                        .OrderBy(c => c.Category)
                        .Concat(PredefinedCategories)
                        .ToList();
                IsUpdatingDocuments = false;
            });
        }

        private async Task AddDocumentHelper()
        {
            // Does nothing when no open-file service was supplied.
            if (_openFileService != null)
            {
                bool? fileChosen = _openFileService.ShowDialog(Application.Current.MainWindow);
                if (!fileChosen.GetValueOrDefault())
                {
                    return;
                }
                // Cancelling the file dialog, or declining to save an unnamed project, stops the
                // method before any file is copied.
                if (!_projectPropertiesService.HasProjectName && !await _projectOperationsService.ConfirmSaveNewProjectAsync())
                {
                    return;
                }
                // The path returned by CopyFileToProjectFolder is stored, so the new entry points
                // at the copy, not the chosen original.
                Document document = GetDocumentFromFilePath(_projectFileService.CopyFileToProjectFolder(_openFileService.FileName, "Documents"));
                // The list is appended directly rather than reread from the folder.
                _importedDocuments.Add(document);
                UpdateCategories();
            }
        }

        private static bool CanAddDocument()
        {
            return true;
        }

        private void DocumentServiceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to DocumentContexts are handled. For example, device names "A" and "B"
            // give "A;B", and the documents are then fetched again.
            if (e.PropertyName == "DocumentContexts")
            {
                _documentContextText = string.Join(";", _documentService.DocumentContexts.Select(r => r.DeviceName).ToArray());
                FirePropertyChanged(() => DocumentContextText);
                UpdateCategories();
            }
        }

        public string DocumentContextText
        {
            get { return _documentContextText; }
            set
            {
                _documentContextText = value;
                // Splitting on ';' turns "A;B" into two requests, one per device name.
                _documentService.DocumentContexts = value.Split(';').Select(v => new DocumentRequest(v));
                FirePropertyChanged();
            }
        }

        private void RepositoryManagerOnSelectionChanged(object sender, EventArgs eventArgs)
        {
            // A selection change reruns the search and makes the add command re-query
            // CanAddDocument.
            SearchCommand.Execute(null);
            _addDocumentCommand.RaiseCanExecuteChanged();
        }

        private void RemoveDocument(Document document)
        {
            try
            {
                var deleteViewModel = new DeleteConfirmationDialogViewModel(new[] { new DeleteConfirmation { Name = document.Name } });
                bool? confirmed = _uiVisualizerService.ShowDialog("DeleteConfirmationDialog", deleteViewModel);
                // Anything other than an explicit confirmation, such as a cancelled or closed
                // dialog, keeps the file.
                if (confirmed != true)
                {
                    return;
                }
                File.Delete(document.FilePath);
            }
            catch (IOException)
            {
                // IO and permission failures show a message and return before any refresh, so the
                // list stays as it was.
                _messageBoxService.ShowError("The file could not be deleted because it is currently in use.");
                return;
            }
            catch (UnauthorizedAccessException)
            {
                _messageBoxService.ShowError("You don't have permission to delete this file.");
                return;
            }
            // The folder is reread from disk rather than the entry being removed from the list.
            UpdateDocuments();
            UpdateCategories();
            // UpdateCategories finishes asynchronously, so DocumentCategories may still be the
            // list from before this refresh. Every list it builds ends with "Other", so Last
            // targets that category.
            DocumentCategories.Last().IsExpanded = true;
        }
    }
}
