/*
 * Wraps a Solution model for editing and keeps its SolutionParts list mirrored by an observable
 * collection, with one SolutionPartViewModel per part. The constructor makes sure the model list
 * exists, then builds a child view-model for each existing part in list order. Every child
 * receives the same solution, device-resource, file-dialog, file and directory services. The
 * create command adds a new part to both the model list and the observable collection, so the two
 * stay the same length and order. Id reads and writes the model directly.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CommonSystemServices.IO;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using Directory = System.IO.Directory;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    internal class EditedDeviceSolutionViewModel
    {
        private readonly Solution solution;
        private readonly IDeviceResourceService deviceResourceService;
        private readonly ISolutionsService solutionSolutionsService;
        private readonly ObservableCollection<SolutionPartViewModel> solutionParts;
        private readonly ICommand createSolutionPartCommand;
        private readonly IOpenFileService openFileService;
        private readonly IFileService fileService;
        private readonly IDirectoryService directoryService;


        public EditedDeviceSolutionViewModel(Solution model, 
                                             ISolutionsService solutionsService,
                                             IDeviceResourceService deviceResourceService,
                                             [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "openFileService", Justification = "OpenFileService has no resources allocated")] IOpenFileService openFileService,
                                             IFileService fileService,
                                             IDirectoryService directoryService)
        {
            this.solution = model;
            this.solutionSolutionsService = solutionsService;
            this.deviceResourceService = deviceResourceService;
            this.openFileService = openFileService;

            this.createSolutionPartCommand = new DelegateCommand(this.CreateSolutionPart);
            this.solutionParts = new ObservableCollection<SolutionPartViewModel>();
            this.fileService = fileService;
            this.directoryService = directoryService;
            
            // A null list is replaced with an empty one so that the loop below and the Add in
            // CreateSolutionPart do not fail. This changes the model that was passed in.
            if (model.SolutionParts == null)
                model.SolutionParts = new System.Collections.Generic.List<SolutionPart>();

            foreach (var part in model.SolutionParts)
                this.solutionParts.Add(new SolutionPartViewModel(part, this.solutionSolutionsService, this.deviceResourceService, this.openFileService, this.fileService, this.directoryService));
        }

        public string Id
        {
            get { return this.solution.Id; }
            set { this.solution.Id = value; }
        }

        public ObservableCollection<SolutionPartViewModel> SolutionParts
        {
            get { return this.solutionParts; }
        }

        public ICommand CreateSolutionPartCommand
        {
            get { return this.createSolutionPartCommand; }
        }

        private void CreateSolutionPart()
        {
            // The name comes from the current count, so with two parts the new one is called "Part
            // 3". Existing DisplayNames are not checked, so the name can repeat one already in
            // use.
            var displayName = string.Format("Part {0}", this.solutionParts.Count + 1);

            var solutionPart = new SolutionPart()
            {
                DisplayName = displayName
            };

            // The part is added to the model first and its view-model second. Both additions are
            // needed, or the model and the observable collection the UI binds to would drift
            // apart.
            this.solution.SolutionParts.Add(solutionPart);
            this.solutionParts.Add(new SolutionPartViewModel(solutionPart, this.solutionSolutionsService, this.deviceResourceService, this.openFileService, this.fileService, this.directoryService));
        }
    }
}
