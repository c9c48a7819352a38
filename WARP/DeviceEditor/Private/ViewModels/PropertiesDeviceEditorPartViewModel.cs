namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    using Microsoft.Practices.Prism.Commands;

    using Api.AutomationSolution;
    using Api.Devices;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Input;

    using Api.DeviceEditor;

    /// <summary>
    /// View model for the properties part of the device editor.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    class PropertiesDeviceEditorPartViewModel : DeviceEditorPartViewModelBase
    {
        /// <summary>
        /// List which holds the property types that can be added.
        /// </summary>
        private readonly ObservableCollection<Type> propertyTypes;

        /// <summary>
        /// Command adding a property to the collection.
        /// </summary>
        private readonly ICommand addPropertyCommand;

        /// <summary>
        /// Holds the wrapper for properties.
        /// </summary>                
        private PropertiesViewModel propertiesWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesDeviceEditorPartViewModel"/> class.                
        /// </summary>
        /// <param name="device">        
        /// Device the editor uses.        
        /// </param>        
        /// <param name="version">
        /// Version of the protocool.        
        /// </param>        
        public PropertiesDeviceEditorPartViewModel(IEditDevice device, int version)
            : base(device, version)
        {
            // This runs before the wrapper is built, so the wrapper sees only properties the
            // editor shows. Hidden ones are removed from the device's own list, not just filtered
            // from view.
            device.Properties.RemoveAll(x => !x.IsVisibleInDeviceEditor);

            var typeToFilterOn = typeof(Property);

            this.PropertiesWrapper = new PropertiesViewModel(device);
            this.PropertiesWrapper.Changed += this.PropertiesWrapper_Changed;
            // The base Property type comes first, then every subclass in the assemblies loaded at
            // this moment. Assemblies loaded later do not appear in the list.
            var list = new[] { typeToFilterOn }.Concat(AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetTypes()).Where(x => x.IsSubclassOf(typeToFilterOn)));
            this.propertyTypes = new ObservableCollection<Type>(list);
            this.addPropertyCommand = new DelegateCommand(this.AddProperty);
            // This starts on the base type, so adding works before the user picks anything.
            this.SelectedType = typeToFilterOn;
        }

        /// <summary>
        /// Gets the Properties properties wrapper.
        /// </summary>
        /// <returns>Properties wrapper.</returns>
        public PropertiesViewModel PropertiesWrapper
        {
            get
            {
                return this.propertiesWrapper;
            }

            private set
            {
                this.propertiesWrapper = value;
            }
        }

        /// <summary>
        /// Gets the poerty types.
        /// </summary>
        public ObservableCollection<Type> PropertyTypes
        {
            get { return this.propertyTypes; }
        }

        /// <summary>
        /// Gets or sets the type of the selected item.
        /// </summary>
        public Type SelectedType { get; set; }

        /// <summary>
        /// Changed event.
        /// </summary>
        public override event EventHandler Changed;

        /// <summary>
        /// Gets the add property command.
        /// </summary>
        public ICommand AddPropertyCommand
        {
            get { return this.addPropertyCommand; }
        }

        /// <summary>
        /// Adds the property.
        /// </summary>
        private void AddProperty()
        {
            // This creates an instance of the selected type through its parameterless constructor
            // and appends it to the wrapper's list.
            this.PropertiesWrapper.Properties.Add(Activator.CreateInstance(this.SelectedType) as Property);
        }

        /// <summary>
        /// Handles the Changed event of the PropertiesWrapper control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void PropertiesWrapper_Changed(object sender, EventArgs e)
        {
            // This re-raises wrapper changes as this part's own Changed event, with this part as
            // sender.
            this.OnChanged();
        }

        /// <summary>
        /// Called when [changed].
        /// </summary>
        private void OnChanged()
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            var handler = this.Changed;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }
    }
}
