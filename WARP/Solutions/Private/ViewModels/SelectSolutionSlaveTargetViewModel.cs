using System.Collections.Generic;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.Solutions.Private.ViewModels
{
    using System.Collections.Generic;

    using Api.AutomationSolution;
    using Api.Commands;
    using Api.Data;

    using Common.Mvvm;

    using Microsoft.Practices.Prism.Commands;

    /// <summary>
    /// View model for selecting slave targets to device i solution.
    /// </summary>
    internal class SelectSolutionSlaveTargetViewModel : ViewModelBase
    {
        /// <summary>
        /// Solution to add device to.
        /// </summary>
        private readonly ISolution solution;

        /// <summary>
        /// Bound devices in the solution.
        /// </summary>
        private readonly IList<IDevicePortalObject> devices;

        /// <summary>
        /// Gets the list of devices that supports slave garget..
        /// </summary>
        public IList<IDevicePortalObject> Devices
        {
            get
            {
                return this.devices;
            }
        }

        /// <summary>
        /// Gets or sets selected device.
        /// </summary>
        public IDevicePortalObject SelectedDevice { get; set; }

        /// <summary>
        /// Gets the select device command.
        /// </summary>
        public ICommand SelectDeviceCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command that disables closing.
        /// </summary>
        public RelayCommand DisableCloseCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectSolutionSlaveTargetViewModel"/> class.
        /// </summary>
        /// <param name="solution">Solution to select device to.</param>
        /// <param name="devices">Bound devices.</param>
        public SelectSolutionSlaveTargetViewModel(ISolution solution, IList<IDevicePortalObject> devices)
        {
            this.solution = solution;
            // The list is kept as passed in, so later changes to the caller's list show up in
            // Devices.
            this.devices = devices;

            // Choosing a device only closes the dialog. SelectedDevice stays set, and nothing is
            // added to the solution here.
            this.SelectDeviceCommand = new DelegateCommand(this.AddToSolution);
            // This command can always execute and does nothing, so whatever invokes it causes no
            // action.
            this.DisableCloseCommand = new RelayCommand(x => true, x => { });
        }

        /// <summary>
        /// Puts the selected device to the solution.
        /// </summary>
        private void AddToSolution()
        {
            // This requests closing with true as the result, whether or not a device is selected.
            this.RaiseCloseRequest(true);
        }
    }
}
