using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Devices;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    /// <summary>
    /// A represenatation of the solution part files state.
    /// </summary>
    internal class SolutionPartFilesViewModel : ISolutionPartItemViewModel
    {
        /// <summary>
        /// Files mirrors _part.Files. Every add goes to both so the view and the model stay in
        /// step.
        /// </summary>
        private readonly SolutionPart _part;
        private readonly IDeviceResourceService _deviceResourceService;

        private readonly FilesCollection _files;
        private readonly AsyncDelegateCommand _addFolderCommand;
        private readonly AsyncDelegateCommand _addFileCommand;
        private readonly ICommand _addPouCommand;

        private readonly IOpenFileService _fileDialogService;
        private readonly IFileService _fileService;
        private readonly IDirectoryService _directoryService;

        /// <summary>
        /// Instantiate a new instance of the <see cref="SolutionPartFilesViewModel"/>
        /// objects.
        /// </summary>
        /// <param name="part">The SolutionPart dataobject this view state depend on.</param>
        public SolutionPartFilesViewModel(SolutionPart part, IDeviceResourceService deviceResourceService, IOpenFileService fileDialogService, IFileService fileService, IDirectoryService directoryService)
        {
            _part = part;
            _fileService = fileService;
            _directoryService = directoryService;
            // A change of Id re-evaluates the add commands, which need a non-empty Id.
            _part.PropertyChanged += PartPropertyChanged;
            _deviceResourceService = deviceResourceService;
            _files = new FilesCollection();
            _fileDialogService = fileDialogService;
            _addPouCommand = new DelegateCommand(AddPou);
            _addFileCommand = new AsyncDelegateCommand(AddFile, CanAddItem); 
            _addFolderCommand = new AsyncDelegateCommand(AddFolder, CanAddItem);

            foreach (var file in _part.Files)
            {
                _files.Add(new SolutionFileViewModel(file));
            }
        }

        /// <summary>
        /// Gets a collection of the files part of the <see cref="SolutionPart"/>
        /// </summary>
        public FilesCollection Files => _files;

        /// <summary>
        /// Gets the icommand bound to the add folder to part command.
        /// </summary>
        public ICommand AddFolderCommand => _addFolderCommand;

        /// <summary>
        /// Gets the icommand bound to the add file to part command.
        /// </summary>
        public ICommand AddFileCommand => _addFileCommand;

        /// <summary>
        /// Gets the icommand bound to the add new pou to part command.
        /// </summary>
        public ICommand AddPouCommand => _addPouCommand;

        /// <summary>
        /// Determmines if a file or folder can be added.
        /// </summary>
        /// <returns>A value indiacting if a file or folder can be added.</returns>
        private bool CanAddItem()
        {
            // The part Id is used as the subfolder name under the resource path, so an empty Id
            // has nowhere to copy to.
            return !string.IsNullOrEmpty(_part.Id);
        }

        /// <summary>
        /// Adds a folder to the part.
        /// </summary>
        private async Task AddFolder()
        {
            // Open browse dialog for selecting content.
            if (_fileDialogService.ShowDialog(Application.Current.MainWindow) == true)
            {
                // A folder is chosen by picking any file inside it. For example, picking
                // C:\data\cfg\a.xml with part Id "P1" gives source C:\data\cfg and relative path
                // P1\cfg.
                var resourcePath = Path.GetDirectoryName(_fileDialogService.FileName);
                var relativeResourcePath = Path.Combine(_part.Id, Path.GetFileName(resourcePath));
                // Validate so that we are not trying to copy the same file to the same location 
                // overwriting it with itself.
                var destinationAbsolutePath = Path.Combine(_deviceResourceService.ResourcePath, relativeResourcePath);
                // This compares strings exactly. When the source already is the destination, the
                // copy is skipped but the folder is still added to the part.
                if (resourcePath != destinationAbsolutePath)
                {
                    // Copy the folder to the resource location.
                    await _directoryService.CopyAsync(resourcePath, destinationAbsolutePath);
                }

                // Unlike AddFile, this does not re-check CanAddItem. It relies on the command's
                // CanExecute.
                var folder = new SolutionFile() { RelativeUri = relativeResourcePath, AbsoluteUri = destinationAbsolutePath };
                _part.Files.Add(folder);
                _files.Add(new SolutionFileViewModel(folder));
            }
        }

        /// <summary>
        /// Adds a file to the part.
        /// </summary>
        private async Task AddFile()
        {
            // Open browse dialog for selecting content.
            if (_fileDialogService.ShowDialog(Application.Current.MainWindow) == true)
            {
                // Validate if the part is represented by an id.
                if (CanAddItem())
                {
                    // Calculate the path where we should copy the file.
                    var relativeResourcePath = Path.Combine(_part.Id, Path.GetFileName(_fileDialogService.FileName));
                    // For example, part Id "P1" with the file C:\in\x.st gives P1\x.st, located
                    // under the device resource path.
                    var destinationAbsolutePath = Path.Combine(_deviceResourceService.ResourcePath, relativeResourcePath);

                    // Validate so that we are not trying to copy the same file to the same location 
                    // overwriting it with itself.
                    if (_fileDialogService.FileName != destinationAbsolutePath)
                    {
                        // Make sure the destination directory exists.
                        Directory.CreateDirectory(Path.GetDirectoryName(destinationAbsolutePath));

                        // Copy the file to the resource par directory.
                        if (!File.Exists(destinationAbsolutePath))
                        {
                            // An existing file at the destination is kept and not overwritten, and
                            // the entry is still added below.
                            await _fileService.CopyAsync(_fileDialogService.FileName, destinationAbsolutePath, false);
                        }
                    }

                    // Update part and add it the the parts collection.
                    var file = new SolutionFile() { RelativeUri = relativeResourcePath, AbsoluteUri = destinationAbsolutePath };

                    _part.Files.Add(file);
                    _files.Add(new SolutionFileViewModel(file));
                }
            }
        }

        private void AddPou()
        {
        }

        /// <summary>
        /// An event handler method for part propertychanges.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="e">The arguments set with the event occurance.</param>
        private void PartPropertyChanged(object source, PropertyChangedEventArgs e)
        {
            // Only Id affects the add commands, so other property changes are ignored.
            if (e.PropertyName == nameof(SolutionPart.Id))
            {
                // Update the can execute states for the commands that 
                // are dependent on this state.
                _addFileCommand.RaiseCanExecuteChanged();
                _addFolderCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
