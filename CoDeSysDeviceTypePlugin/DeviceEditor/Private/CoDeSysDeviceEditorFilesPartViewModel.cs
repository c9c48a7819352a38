/*
 * Shows the files attached to a CoDeSys device as one observable list for a device editor part,
 * and keeps the device's archive, device description and library file lists in step with it. The
 * constructor wraps each existing device file in a view model. The add command lets the user pick
 * a file, copies it into the device's resource folder when it lies outside, records it on the
 * device by extension and appends a view model. The callback handed to every view model deletes
 * the file and removes it from the device and the list. List changes and item property changes
 * raise Changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CommonSystemServices.IO;
using Cinch;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    internal class CoDeSysDeviceEditorFilesPartViewModel : NotifyPropertyChanged, IDeviceEditorPartViewModel
    {
        /// <summary>
        /// Computed once per type from the view type and exposed unchanged through DataTemplateUri.
        /// </summary>
        private static readonly string s_dataTemplateUri = ResourceProviderExtensions.ToPackUri<CoDeSysDeviceEditorFilesPartView>();
        
        private readonly IOpenFileService openFileService;
        private readonly IDeviceResourceService deviceResourceService;
        private readonly IFileService fileService;
        private readonly ICoDeSysDevice device;
        /// <summary>
        /// Filled in the order archives, device descriptions, libraries; files added later are
        /// appended at the end.
        /// </summary>
        private readonly ObservableCollection<IProjectFile> projectFiles;
        private int sortIndex;
        /// <summary>
        /// Backing delegate for Changed, updated without locks by the event accessors.
        /// </summary>
        private EventHandler changedHandler;
        private readonly ICommand addFileCommand;

        public CoDeSysDeviceEditorFilesPartViewModel(ICoDeSysDevice device, IDeviceResourceService deviceResourceService, IFileService fileService, IOpenFileService openFileService, int sortIndex)
        {
            this.device = device;
            this.projectFiles = new ObservableCollection<IProjectFile>();
            this.fileService = fileService;
            this.openFileService = openFileService;
            this.deviceResourceService = deviceResourceService;
            this.SortIndex = sortIndex;

            // The command starts the add operation and does not wait for the returned task.
            addFileCommand = new DelegateCommand(() => AddFileAsync());

            // Subscribed before the list is filled so that each initial item gets its
            // PropertyChanged hooked; Changed has no subscribers yet, so filling raises nothing
            // outside.
            this.projectFiles.CollectionChanged += ProjectFiles_CollectionChanged;
            foreach (CodesysArchiveFile file in device.AbsoluteCodesysArchiveFiles)
                projectFiles.Add(new ArchiveFileViewModel(file, ProjectFileViewModelChanged));
            foreach (DevDescFile file in device.AbsoluteDevDescFiles)
                projectFiles.Add(new DevDescFileViewModel(file, ProjectFileViewModelChanged));
            foreach (CodesysLibraryFile file in device.AbsoluteCodesysLibraryFiles)
                projectFiles.Add(new LibraryFileViewModel(file, ProjectFileViewModelChanged));
        }

        public int SortIndex { get => sortIndex; private set => sortIndex = value; }
        
        public string DataTemplateUri => s_dataTemplateUri;
        
        public event EventHandler Changed
        {
            // Builds the combined delegate from a snapshot and stores it only if no other thread
            // swapped the field in the meantime; otherwise it retries, so concurrent subscriptions
            // are not lost.
            add
            {
                EventHandler oldValue;
                EventHandler newValue;
                do
                {
                    oldValue = changedHandler;
                    newValue = (EventHandler) Delegate.Combine(oldValue, value);
                } while (Interlocked.CompareExchange(ref changedHandler, newValue, oldValue) != oldValue);
            }
            remove
            {
                EventHandler oldValue;
                EventHandler newValue;
                do
                {
                    oldValue = changedHandler;
                    newValue = (EventHandler) Delegate.Remove(oldValue, value);
                } while (Interlocked.CompareExchange(ref changedHandler, newValue, oldValue) != oldValue);
            }
        }

        public ICommand AddFileCommand => addFileCommand;

        public ObservableCollection<IProjectFile> ProjectFiles => projectFiles;

        private async Task AddFileAsync()
        {
            // ShowDialog returns a nullable bool, and only an explicit true goes on; cancelling or
            // closing the dialog does nothing.
            if (openFileService.ShowDialog(Application.Current?.MainWindow) == true)
            {
                string? path = await AddFileAsync(openFileService.FileName!);

                IProjectFile projectFile = null;

                // Matching is exact: "Pump.DevDesc.xml" gives ".devdesc.xml", but "a.LIBRARY"
                // gives ".LIBRARY" and falls to default. The default case yields null, so the file
                // is not added to the list or the device, although it may already have been
                // copied.
                switch (GetExtension(path))
                {
                    case ".devdesc.xml":
                        var devDescFile = new DevDescFile { Path = path };
                        device.AbsoluteDevDescFiles.Add(devDescFile);
                        projectFile = new DevDescFileViewModel(devDescFile, ProjectFileViewModelChanged);
                        break;
                    case ".compiled-library":
                        var archiveFile = new CodesysArchiveFile { Path = path };
                        device.AbsoluteCodesysArchiveFiles.Add(archiveFile);
                        projectFile = new ArchiveFileViewModel(archiveFile, ProjectFileViewModelChanged);
                        break;
                    case ".library":
                        var libraryFile = new CodesysLibraryFile { Path = path };
                        device.AbsoluteCodesysLibraryFiles.Add(libraryFile);
                        projectFile = new LibraryFileViewModel(libraryFile, ProjectFileViewModelChanged);
                        break;
                    default:
                        projectFile = AddFileAsUnknownFile(path);
                        break;
                }
                
                if (projectFile is not null)
                {
                    // The Add already raises Changed through ProjectFiles_CollectionChanged, and
                    // the next line raises it a second time.
                    projectFiles.Add(projectFile);
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Returns a path inside the device resource folder. A file already under ResourcePath is
        /// used in place.
        /// </summary>
        private async Task<string> AddFileAsync(string filename)
        {
            if (filename.StartsWith(deviceResourceService.ResourcePath))
                return filename;

            // For device "Pump", version "1.0" and "C:\x\a.library", this gives
            // "Pump\1.0\a.library", which the resource service resolves to an absolute path.
            string relativeResourcePath = Path.Combine(device.Name, device.Version, Path.GetFileName(filename));
            string absoluteResourcePath = deviceResourceService.GetAbsoluteResourcePath(relativeResourcePath, device);

            // ReSharper disable once InvertIf
            if (!File.Exists(absoluteResourcePath)) 
                await fileService.CopyAsync(filename, absoluteResourcePath, false);
            
            return absoluteResourcePath;
        }

        private void ProjectFiles_CollectionChanged(object? _, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove adjust item subscriptions; Replace and Reset leave them as they
            // are, but every action still raises Changed.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (IProjectFile item in e.NewItems!.OfType<IProjectFile>())
                        item.PropertyChanged += ProjectFiles_PropertyChanged;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IProjectFile item in e.OldItems!.OfType<IProjectFile>())
                        item.PropertyChanged -= ProjectFiles_PropertyChanged;
                    break;
            }

            OnChanged();
        }

        private void ProjectFiles_PropertyChanged(object? _, PropertyChangedEventArgs e) => OnChanged();

        /// <summary>
        /// Always returns null, so files with other extensions are dropped.
        /// </summary>
        private IProjectFile? AddFileAsUnknownFile(string path) => null;

        /// <summary>
        /// The file's extension, taking the double extension of device descriptions ("*.devdesc.xml") whole.
        /// </summary>
        internal static string GetExtension(string path) =>
            path.EndsWith(".devdesc.xml", StringComparison.OrdinalIgnoreCase) ? ".devdesc.xml" : Path.GetExtension(path);
        
        /// <summary>
        /// Sends this instance as sender; with no subscribers it does nothing.
        /// </summary>
        private void OnChanged() => changedHandler?.Invoke(this, EventArgs.Empty);
        
        /// <summary>
        /// Deletes the file from disk first, then removes device entries whose path equals FilePath
        /// exactly, choosing the list by extension. Other extensions skip the device lists.
        /// Removing the item from the list then unhooks it and raises Changed.
        /// </summary>
        private void ProjectFileViewModelChanged(ProjectFileViewModel projectFile)
        {
            File.Delete(projectFile.FilePath);

            switch (GetExtension(projectFile.FilePath))
            {
                case ".devdesc.xml":
                    device.AbsoluteDevDescFiles.RemoveAll(file => file.Path == projectFile.FilePath);
                    break;
                case ".compiled-library":
                    device.AbsoluteCodesysArchiveFiles.RemoveAll(file => file.Path == projectFile.FilePath );
                    break;
                case ".library":
                    device.AbsoluteCodesysLibraryFiles.RemoveAll(file => file.Path == projectFile.FilePath );
                    break;
            }
            
            projectFiles.Remove(projectFile);
        }
    }
}
