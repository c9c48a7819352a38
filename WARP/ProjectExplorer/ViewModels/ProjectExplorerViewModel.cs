/*
 * Keeps the project explorer's top-level items and project name in step with the portal object
 * repository and the project properties service. Any collection change or entity property change
 * in the repository rebuilds the whole item list through Refresh. The constructor calls Refresh
 * once so the list starts populated. Each rebuild creates fresh item view models, so their
 * selection flags start unset. Project name notifications are forwarded only for the name and
 * open-state properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.Common.Mvvm;

namespace TelriRa.AutomationPortal.ProjectExplorer.ViewModels
{
    /// <summary>
    /// The project explorer: the project's portal objects as a tree (sub-objects below their owner); selecting one selects it in the workspace.
    /// </summary>
    [ExportViewModel("ProjectExplorerViewModel")]
    internal class ProjectExplorerViewModel : ViewModelBase
    {
        private readonly IRepository<IPortalObject> repository;
        private readonly IWorkSpaceSelectionService selectionService;
        private readonly IProjectPropertiesService projectPropertiesService;
        /// <summary>
        /// Starts empty, and each Refresh replaces the whole list rather than modifying it, so a
        /// reader holding an older list never sees it change.
        /// </summary>
        private IReadOnlyList<ProjectExplorerItemViewModel> items = new ProjectExplorerItemViewModel[0];

        [ImportingConstructor]
        public ProjectExplorerViewModel(IRepository<IPortalObject> repository, IWorkSpaceSelectionService selectionService, IProjectPropertiesService projectPropertiesService)
        {
            this.repository = repository;
            this.selectionService = selectionService;
            this.projectPropertiesService = projectPropertiesService;
            // Every repository change, even a single property edit, rebuilds all items and their
            // subtrees.
            repository.CollectionChanged += (sender, e) => Refresh();
            repository.EntityPropertyChanged += (sender, e) => Refresh();
            projectPropertiesService.PropertyChanged += OnProjectPropertyChanged;
            Refresh();
        }

        /// <summary>The name of the open project; empty when none is open.</summary>
        public string ProjectName => projectPropertiesService.IsProjectOpen ? projectPropertiesService.ProjectName : string.Empty;

        public IReadOnlyList<ProjectExplorerItemViewModel> Items => items;

        /// <summary>Builds the tree anew from the repository.</summary>
        public void Refresh()
        {
            items = repository.GetAll().Select(portalObject => new ProjectExplorerItemViewModel(portalObject, selectionService)).ToList();
            FirePropertyChanged(nameof(Items));
        }

        private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ProjectName depends on both properties, so a change to either one refreshes it.
            if (e.PropertyName == nameof(IProjectPropertiesService.ProjectName) || e.PropertyName == nameof(IProjectPropertiesService.IsProjectOpen))
            {
                FirePropertyChanged(nameof(ProjectName));
            }
        }
    }
}
