/*
 * Shows the solutions of the device selected in the device editor service as editable item view
 * models, and lets the user add and save them. Each selection-change event rebuilds
 * DeviceSolutions from the new device, stores that device, refreshes the create command's
 * can-execute state and selects the first item. Creating a solution adds it to the device model
 * and to the wrapper list. Saving sends the whole stored device to the device service
 * asynchronously. Both commands depend on the stored device, which is only set by a
 * selection-change event.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.DeviceEditor;
using TelriRa.AutomationPortal.SolutionEditor.ViewModels;
using TelriRa.CommonSystemServices.IO;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.SolutionEditor.Private.ViewModels
{
    /// <summary>
    /// Implementation of SolutionEditorViewModel
    /// </summary>
    [ExportViewModel("SolutionEditorViewModel")]
    internal class SolutionEditorViewModel : Common.Mvvm.ViewModelBase
    {
        #region Constants

        /// <summary>
        /// Same string as the ExportViewModel attribute above.
        /// </summary>
        public const string ExportName = "SolutionEditorViewModel";

        #endregion

        #region Member variables

        private readonly IDeviceEditorService deviceEditorService;
        private readonly IDeviceService deviceService;
        private readonly IDeviceResourceService resourceService;
        private readonly ISolutionsService solutionsService;
        private readonly ICommand saveCommand;

        /// <summary>
        /// One wrapper per solution of selectedDevice, in the device's order; it is cleared and
        /// refilled whenever the selection changes.
        /// </summary>
        private readonly ObservableCollection<EditedDeviceSolutionViewModel> deviceSolutions;

        /// <summary>
        /// Assigned only in OnSelectedDeviceChanged, so it stays null until the first event
        /// arrives.
        /// </summary>
        private Device selectedDevice;
        private readonly DelegateCommand createSolutionCommand;

        private readonly IOpenFileService openFileService;
        private readonly IFileService fileService;
        private readonly IDirectoryService directoryService;

        #endregion

        #region Construction

        [System.ComponentModel.Composition.ImportingConstructor]
        public SolutionEditorViewModel(IDeviceEditorService deviceEditorService, IDeviceService deviceService, ISolutionsService solutionsService, IDeviceResourceService resourceService, IOpenFileService openFileService, IFileService fileService, IDirectoryService directoryService)
        {
            this.deviceEditorService = deviceEditorService;
            this.resourceService = resourceService;
            this.openFileService = openFileService;
            this.solutionsService = solutionsService;
            this.fileService = fileService;
            this.directoryService = directoryService;
            // Only later changes are handled here. Nothing is loaded for a device already selected
            // before construction, so the list stays empty until the next change.
            this.deviceEditorService.SelectedDeviceChanged += OnSelectedDeviceChanged;
            this.createSolutionCommand = new DelegateCommand(OnCreateSolution, OnCanExecuteCreateSolution);
            this.deviceService = deviceService;
            deviceSolutions = new ObservableCollection<EditedDeviceSolutionViewModel>();
            saveCommand = new AsyncDelegateCommand(OnSave);
        }

        #endregion

        #region Properties

        public ObservableCollection<EditedDeviceSolutionViewModel> DeviceSolutions
        {
            get { return deviceSolutions; }
        }

        public bool DeviceSelected
        {
            // Read straight from the service. Bindings learn of changes only through the
            // FirePropertyChanged call in OnSelectedDeviceChanged.
            get { return deviceEditorService.SelectedDevice != null; }
        }

        public ICommand SaveCommand
        {
            get { return saveCommand; }
        }

        public ICommand CreateSolutionCommand
        {
            get { return createSolutionCommand; }
        }

        public EditedDeviceSolutionViewModel SelectedItem
        {
            get { return GetValue<EditedDeviceSolutionViewModel>(nameof(SelectedItem)); }
            set { SetValue(value, nameof(SelectedItem)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This checks the service's selection, not the selectedDevice field.
        /// </summary>
        private bool OnCanExecuteCreateSolution()
        {
            return deviceEditorService.SelectedDevice != null;
        }

        private void OnCreateSolution()
        {
            // The id is numbered from the current count: with two solutions listed, the new one
            // gets "Solution_3".
            var solution = new Solution() { Id = $"Solution_{this.deviceSolutions.Count + 1}" };
            // The solution goes into the device model first so a later save includes it. The
            // wrapper is then appended and selected for editing.
            selectedDevice.Solutions.Add(solution);
            var item = new EditedDeviceSolutionViewModel(solution, solutionsService, resourceService, openFileService, fileService, directoryService);
            deviceSolutions.Add(item);
            SelectedItem = item;
        }

        private void OnSelectedDeviceChanged(object sender, SelectedDeviceChangedEventArgs e)
        {
            // Clearing first means wrappers from the previous device never remain, even when the
            // new selection is null.
            deviceSolutions.Clear();

            this.selectedDevice = e.SelectedDevice;

            if (this.selectedDevice != null)
            {
                foreach (var solution in selectedDevice.Solutions)
                {
                    deviceSolutions.Add(new EditedDeviceSolutionViewModel(solution, solutionsService, resourceService, openFileService, fileService, directoryService));
                }
            }

            // Without this call, bound controls would keep the create command's enabled state from
            // the previous selection.
            createSolutionCommand.RaiseCanExecuteChanged();
            // When the new device has no solutions, no item is selected here.
            if(deviceSolutions.Any())
            {
                SelectedItem = deviceSolutions[0];
            }
            FirePropertyChanged(() => DeviceSelected);
        }

        private async Task OnSave()
        {
            // The whole device is saved under its own Id, including any solutions added through
            // the create command.
            await deviceService.SaveDeviceAsync(selectedDevice.Id, selectedDevice);
        }

        #endregion
    }
}
