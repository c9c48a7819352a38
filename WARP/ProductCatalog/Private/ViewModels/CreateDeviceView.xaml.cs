namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Devices;
    using MEFedMVVM.ViewModelLocator;
    using Microsoft.Practices.Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Represents a view model for the CreateDeviceView.
    /// </summary>
    [ExportViewModel(ExportName)]
    [Export]
    class CreateDeviceViewModel : TelriRa.Common.Mvvm.ViewModelBase
    {
        #region Constants

        /// <summary>
        /// The name that should be used when the ExportViewModel attribute is used on a ViewModel.
        /// </summary>
        public const string ExportName = "CreateDeviceViewModel";

        #endregion

        #region Members
        
        /// <summary>
        /// The command that is used to confirm a new device.
        /// </summary>
        private readonly ICommand commitCommand;

        /// <summary>
        /// The collection view source holding the available devices.
        /// </summary>
        private readonly CollectionViewSource devices;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs the view model.
        /// </summary>
        /// <param name="deviceProvider">An instance of a device provider.</param>
        [ImportingConstructor]
        public CreateDeviceViewModel(IDeviceInformationProvider deviceProvider)
        {
            // Builds one instance of every concrete device type in the assemblies loaded at this
            // moment. A type qualifies only if it implements IDevice and has a public
            // parameterless constructor, and the two type names listed here are excluded.
            List<Device> deviceTypes = AppDomain.CurrentDomain
                .GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes(), (assembly, type) => new { assembly, type })
                .Where(assemblyAndType =>
                    assemblyAndType.type.GetInterfaces().Contains(typeof(IDevice)) &&
                    assemblyAndType.type.GetConstructor(Type.EmptyTypes) != null
                    && assemblyAndType.type.Name != "VirtualModbusDeviceApi"
                    && assemblyAndType.type.Name != "XalDevice")
                .Select(assemblyAndType => Activator.CreateInstance(assemblyAndType.type) as Device)
                .ToList();

            foreach (Device device in deviceTypes)
            {
                // The bare type name becomes the display name, so same-named types from different
                // namespaces look alike in the list.
                device.Name = device.GetType().Name;

                try
                {
                    // A failure here never removes the device; it stays in the list whether or not
                    // contextual information was added.
                    deviceProvider.AddContextualInformation(device);
                }
                catch (System.ArgumentException)
                {
                    // Device was already added, continue working and catch failure.
                }
                catch (Exception)
                {
                    // Connection exception sometimes occur when a device is turned off but the io link master is on.
                }
            }

            // The list is built once, so device types whose assemblies load after construction
            // never appear in Devices.
            this.devices = new CollectionViewSource
            {
                Source = deviceTypes
            };

            // The command takes the view's window as its parameter, so Commit can close the dialog
            // itself.
            this.commitCommand = new DelegateCommand<Window>(this.Commit);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the command that should be executed when the user wants to confirm the changes he/she made.
        /// </summary>
        public ICommand CommitCommand
        {
            get
            {
                return this.commitCommand;
            }
        }

        /// <summary>
        /// Gets the collection of devices.
        /// </summary>
        public System.ComponentModel.ICollectionView Devices
        {
            get
            {
                return this.devices.View;
            }
        }

        /// <summary>
        /// Gets or sets the device that is selected.
        /// </summary>
        public IDevice SelectedDevice
        {
            get
            {
                return this.GetValue<IDevice>();
            }
            set
            {
                this.SetValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the device to be created.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.GetValue<string>();
            }
            set
            {
                this.SetValue(value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The method that handles the confirm command.
        /// </summary>
        /// <param name="window">The window passed to the command.</param>
        private void Commit(Window window)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true. Neither SelectedDevice nor DeviceName has to be set for this to happen.
            window.DialogResult = true;
        }

        #endregion
    }
}
