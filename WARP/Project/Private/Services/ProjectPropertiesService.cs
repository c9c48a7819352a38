/*
 * Holds the state of the open project (whether one is open, its path and name, page size and
 * version details) and answers path and naming questions against it. Setting IsProjectOpen informs
 * the project-aware service, raises PropertyChanged and refreshes the main window's document
 * title; ProjectName changes refresh the title too. Uniqueness checks and new subproject paths are
 * worked out from the portal objects in the shared repository and, for subprojects, from the
 * folders under the project path. ProjectPath and ProjectName throw while no project is open, so
 * callers must open one before reading them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Naming;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.WindowHandling;
using TelriRa.CommonSystemServices.IO;
using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Project.Private.Services
{
    #region Imports/Exports

    // Registered twice with MEF, so importers can ask for either the concrete class or
    // IProjectPropertiesService.
    [Export]
    [Export(typeof(IProjectPropertiesService))]

    #endregion
    internal class ProjectPropertiesService : IProjectPropertiesService, INotifyPropertyChanged
    {
        #region Fields

        private readonly ILoggerFacade _logger;

        private readonly IRepository<IPortalObject> _repository;
        private readonly IUniqueNameCreator _uniqueNameCreator;
        private readonly ProjectAwareService _projectAwareService;
        private readonly IDirectoryService _directoryService;
        private readonly IMainWindowService _mainWindowService;

        /// <summary>
        /// Backing state read by the properties below; _fileName serves as the project directory in
        /// the path helpers.
        /// </summary>
        private bool _isOpen;
        private string _fileName;
        private string _projectName;
        private double _pageWidth;
        private double _pageHeight;
        private bool _hasMatchingProjectVersion;
        private Version _loadedVersion;

        // Good paper page height and width default size. 
        public const int PageWidthDefaultValue = 2121;
        public const int PageHeightDefaultValue = 1500;
        /// <summary>
        /// Title shown in the main window when a project is open but its name is null or empty.
        /// </summary>
        private const string ProjectNameEmptyIndicator = "New project";

        #endregion // Fields

        #region ctr

        [ImportingConstructor]
        public ProjectPropertiesService(ILoggerFacade logger, IRepository<IPortalObject> repository,
                                        IUniqueNameCreator uniqueNameCreator,
                                        ProjectAwareService projectAwareService,
                                        IDirectoryService directoryService,
                                        IMainWindowService mainWindowService)
        {
            _logger = logger;
            _repository = repository;
            _uniqueNameCreator = uniqueNameCreator;
            _projectAwareService = projectAwareService;
            _directoryService = directoryService;
            _mainWindowService = mainWindowService;
            // Goes through the setters, but no handler can be attached yet, so no PropertyChanged
            // event reaches anyone.
            PageWidth = PageWidthDefaultValue;
            PageHeight = PageHeightDefaultValue;
        }

        #endregion // ctr

        #region Public properties

        public bool IsProjectOpen
        {
            get { return _isOpen; }
            set
            {
                // Only a real change notifies, so setting true twice does not report the project
                // as opened twice.
                if (_isOpen != value)
                {
                    _isOpen = value;
                    // The project-aware service is told first, then PropertyChanged is raised,
                    // then the title is refreshed with the new open state.
                    if (value)
                    {
                        _projectAwareService.NotifyProjectOpened();
                    }
                    else
                    {
                        _projectAwareService.NotifyProjectClosed();
                    }
                    NotifyPropertyChanged(nameof(IsProjectOpen));
                    UpdateDocumentName();
                }
            }
        }

        public string ProjectPath
        {
            get
            {
                // Reading the path while closed is treated as a caller error rather than returning
                // a stale or null value.
                if (!IsProjectOpen)
                {
                    throw new InvalidOperationException("The property 'ProjectPath' can't be accessed when no project is open.");
                }
                return _fileName;
            }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    NotifyPropertyChanged(nameof(ProjectPath));
                }
            }
        }

        public string ProjectName
        {
            get
            {
                if (!IsProjectOpen)
                {
                    throw new InvalidOperationException("The property 'ProjectName' can't be accessed when no project is open.");
                }
                return _projectName;
            }
            // Unlike the other setters, this one stores and notifies even when the value is
            // unchanged, and works while no project is open; the title only shows it once the
            // project is open.
            set
            {
                _projectName = value;
                UpdateDocumentName();
                NotifyPropertyChanged(nameof(ProjectName));
            }
        }
        public bool HasProjectName
        {
            get
            {
                // Goes through ProjectName, so this also throws while no project is open.
                return !string.IsNullOrEmpty(ProjectName);
            }
        }

        public string ObjectNamePrefix => "objectNumber";

        public double PageWidth
        {
            get
            {
                return _pageWidth;
            }
            set
            {
                // double.Equals treats NaN as equal to NaN, so setting NaN twice raises the event
                // once.
                if (!_pageWidth.Equals(value))
                {
                    _pageWidth = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public double PageHeight
        {
            get
            {
                return _pageHeight;
            }
            set
            {
                if (!_pageHeight.Equals(value))
                {
                    _pageHeight = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool HasMatchingProjectVersion
        {
            get
            {
                return _hasMatchingProjectVersion;
            }
            set
            {
                _hasMatchingProjectVersion = value;
                NotifyPropertyChanged();
            }
        }

        public Version LoadedVersion
        {
            get
            {
                return _loadedVersion;
            }
            set
            {
                _loadedVersion = value;
                NotifyPropertyChanged();
            }
        }

        #endregion // Public properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Builds a relative path of the form name\name.ext for a new subproject, where the name
        /// comes from the unique-name creator. For example, for "Sub.wprj", if the creator returns
        /// "Sub2", the result is "Sub2\Sub2.wprj".
        /// </summary>
        public string GetRelativeNewSubprojectPath(string newSubprojectFileName)
        {
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(newSubprojectFileName);
            var fileExtension = Path.GetExtension(newSubprojectFileName);

            // Names already taken by portal objects; the query is deferred and runs when the
            // creator enumerates it.
            var stopObjects = _repository.GetOfType<IPortalObject>()
                                         .Select(x => x.Name);

            // Full directory paths of every file path held by repository objects.
            var stopDirectories = _repository.GetOfType<IHaveFilePaths>()
                                             .SelectMany(x => x.FilePaths)
                                             .Select(Path.GetDirectoryName);

            // Folders on disk under the project directory are avoided too, but only when a project
            // is open and its directory exists.
            if (IsProjectOpen && _directoryService.Exists(ProjectPath))
            {
                var dinrider = _directoryService.EnumerateDirectories(ProjectPath);
                List<string> tempo = new List<string>();

                foreach (var d in dinrider)
                {
                    // Keeps only the last path segment, so "C:\P\Sub1" contributes the folder name
                    // "Sub1".
                    var parts = d.Split('\\');
                    tempo.Add(parts[parts.Length - 1]);
                }

                stopDirectories = stopDirectories.Concat(tempo);
            }

            var name = _uniqueNameCreator.CreateWithNumberSuffix(fileNameWithoutExtension, stopObjects.Concat(stopDirectories));

            // The unique name with the original extension, used as the file name inside the new
            // folder.
            var newSubprojectDirectory = Path.ChangeExtension(name, fileExtension);

            string newSubprojectFile = Path.Combine(name, newSubprojectDirectory);
            _logger.Debug(string.Format("Generated relative path for new subproject: '{0}'", newSubprojectFile), 
                "Framework", "Project");

            return (newSubprojectFile);
        }

        public bool IsAbsolutePathUnique(string path)
        {
            // Exact, case-sensitive match against every file path held in the repository.
            return !_repository.GetOfType<IHaveFilePaths>()
                               .SelectMany(x => x.FilePaths)
                               .Any(x => x.Equals(path));
        }

        public bool IsPortalObjectNameUnique(string name)
        {
            // Exact, case-sensitive comparison of the given name with every portal object's name.
            return !_repository.GetOfType<IPortalObject>()
                               .Select(x => x.Name)
                               .Any(x => x.Equals(name));
        }

        public string GetRelativePath(string absolutePath)
        {
            // Uses _fileName directly, so unlike ProjectPath this does not throw while no project
            // is open.
            return NativeWin32.GetRelativePath(_fileName, absolutePath);
        }

        public string GetAbsolutePath(string filePath)
        {
            // Path.Combine returns filePath unchanged when it is rooted, so absolute paths pass
            // through; "a\b.x" under "C:\P" becomes "C:\P\a\b.x".
            return Path.Combine(_fileName, filePath);
        }

        /// <summary>
        /// True when the external directory sits directly inside the expected project directory.
        /// For example, "C:\Proj\Ext" against "c:\proj" gives true, because the comparison ignores
        /// case.
        /// </summary>
        public bool ExternalProjectIsPartOfWarpProject(string externalProjectDirectoryPath,
                                                              string warpProjectPath = null)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(externalProjectDirectoryPath);

            // First check by opened WARP project path.
            var expectedPath = string.IsNullOrEmpty(warpProjectPath) ? ProjectPath : warpProjectPath;
            DirectoryInfo fooParent;

            if (!string.IsNullOrEmpty(warpProjectPath))
            {
                expectedPath = warpProjectPath;
            }

            fooParent = directoryInfo.Parent;

            string currentPath;
            if (fooParent != null)
            {
                currentPath = fooParent.FullName;
            }
            else
            {
                currentPath = null;
            }

            // A root directory such as "C:\" has no parent and so can never belong to a project.
            if (string.IsNullOrEmpty(currentPath))
            {
                return false;
            }

            if (string.Equals(directoryInfo.Parent.FullName, expectedPath, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Title rules: the project name while open, the placeholder when open without a name, an
        /// empty title when closed. Nothing happens if there is no main window yet.
        /// </summary>
        private void UpdateDocumentName()
        {
            var mainWindow = _mainWindowService.MainWindow;
            if (mainWindow != null)
            {
                if (IsProjectOpen)
                {
                    // Reads the field, not ProjectName, to skip the getter's open-project check.
                    if (!string.IsNullOrEmpty(_projectName))
                    {
                        mainWindow.DocumentName = _projectName;
                    }
                    else
                    {
                        mainWindow.DocumentName = ProjectNameEmptyIndicator;
                    }
                }
                else
                {
                    mainWindow.DocumentName = string.Empty;
                }
            }
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copies the delegate first so a handler removed between the null check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
