/*
 * Deletes folders belonging to portal objects that are removed from the repository. Once
 * Initialize subscribes to CollectionChanged, each Remove notification first awaits closing open
 * build projects for the removed buildable items. Then, for removed items with DeleteSubfolders
 * set, it deletes the directory of each file path resolved against the project path.
 */
using Microsoft.Practices.Prism.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.Data.Private
{
    [Export]
    internal class SubProjectRemover
    {
        private readonly ILoggerFacade _debug;
        private readonly Api.Repository.IRepository<Api.Data.IPortalObject> _repository;
        private readonly IDirectoryService _directoryService;
        private readonly Api.Project.IProjectPropertiesService _projectPropertiesService;
        private readonly Api.Builder.IBuildService _buildService;

        [ImportingConstructor]
        public SubProjectRemover(
            ILoggerFacade debug,
            Api.Repository.IRepository<Api.Data.IPortalObject> repository,
            IDirectoryService directoryService,
            Api.Project.IProjectPropertiesService projectPropertiesService,
            Api.Builder.IBuildService buildService)
        {
            _debug = debug;
            _repository = repository;
            _directoryService = directoryService;
            _projectPropertiesService = projectPropertiesService;
            _buildService = buildService;
        }
        /// <summary>
        /// Must be called once for removals to be handled; calling it again would subscribe the
        /// handler twice.
        /// </summary>
        public void Initialize()
        {
            _debug.Debug("Creating " + nameof(SubProjectRemover));
            _repository.CollectionChanged += ProcessCollectionChanged;
        }
        private async void ProcessCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Other actions, including Replace and Reset, are ignored, so no folders are deleted
            // for them.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                await _buildService.CloseOpenProject(e.OldItems.OfType<Api.Builder.IBuildable>().ToArray());
                // Only delete the folders stored by the item, otherwise, this feature could be too dangerous to use.
                foreach (var item in e.OldItems.OfType<Api.Data.IHaveFilePaths>().Where(x => x.DeleteSubfolders))
                {
                    ProcessObject(item);
                }
            }
        }

        private void ProcessObject(Api.Data.IHaveFilePaths portalObject)
        {
            foreach (var element in portalObject.FilePaths)
            {
                // For a project path C:\Proj and an element Sub\data.xml, path is C:\Proj\Sub,
                // which is the directory holding the file rather than the file itself.
                var path = Path.GetDirectoryName(Path.Combine(_projectPropertiesService.ProjectPath, element));
                try
                {
                    if (!string.IsNullOrEmpty(path) && _directoryService.Exists(path))
                    {
                        _directoryService.Delete(path);
                    }
                }
                catch (IOException ex)
                {
                    _debug.Error($"Failed to remove directory: '{path}'", ex);
                }
            }
        }
    }
}
