/*
 * Backs a device editor tool window, holding the selected device, an edit view model for it, and
 * commands to save it or copy its image and data template files beside the device file. The device
 * editor service drives the flow. Before a selection changes, unsaved edits prompt a save, skip or
 * cancel. After it changes, Device is set, which swaps EditedDevice and recomputes the resolve
 * flags. Property changes on the edit view model then keep the save command and those flags
 * current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.Contracts;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.AutomationPortal.DeviceEditor.Views;
using TelriRa.AutomationPortal.Main;
using TelriRa.Common.Mvvm;
using TelriRa.CommonSystemServices.IO;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using MEFedMVVM.ViewModelLocator;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    /// <summary>
    /// Registered with the MEFedMVVM locator under ExportName, which is the class name.
    /// </summary>
    [ExportViewModel(ExportName)]
    class DeviceEditorViewModel : TelriRa.Common.Mvvm.ViewModelBase
    {
        public const string ExportName = nameof(DeviceEditorViewModel);

        private readonly IDeviceService _deviceService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDockSiteService _dockSiteService;
        private readonly IEditDeviceViewModelProvider _editDeviceViewModelProvider;
        private readonly IFileService _fileService;
        private readonly IDeviceResourceService _deviceResourceService;
        private readonly AsyncDelegateCommand _saveCommand;
        private readonly AsyncDelegateCommand _copyImageCommand;
        private readonly AsyncDelegateCommand _copyDataTemplateCommand;

        [ImportingConstructor]
        public DeviceEditorViewModel(
            IDeviceEditorService deviceEditorService,
            IDeviceService deviceService,
            IMessageBoxService messageBoxService,
            IDockSiteService dockSiteService,
            IEditDeviceViewModelProvider editDeviceViewModelProvider,
            IFileService fileService,
            IDeviceResourceService deviceResourceService,
            IResourceDictionaryInjectorService resourceDictionaryInjectorService,
            [ImportMany] IEnumerable<IEditorViewModelProvider> editorViewModelProviders)
        {
            _deviceService = deviceService;
            _deviceResourceService = deviceResourceService;
            Contract.Requires(deviceEditorService != null);
            Contract.Requires(deviceService != null);
            Contract.Requires(messageBoxService != null);
            Contract.Requires(dockSiteService != null);
            Contract.Requires(editDeviceViewModelProvider != null);
            Contract.Requires(fileService != null);
            Contract.Requires(deviceResourceService != null);
            Contract.Requires(resourceDictionaryInjectorService != null);
            Contract.Requires(editorViewModelProviders != null);

            _messageBoxService = messageBoxService;
            _dockSiteService = dockSiteService;
            _editDeviceViewModelProvider = editDeviceViewModelProvider;
            _fileService = fileService;

            // Only the save command has a can-execute predicate; the copy commands are constructed
            // without one.
            _saveCommand = new AsyncDelegateCommand(SaveAsync, CanSave);
            _copyImageCommand = new AsyncDelegateCommand(CopyImageAsync);
            _copyDataTemplateCommand = new AsyncDelegateCommand(CopyDataTemplateAsync);

            // Changing lets the user save or veto a switch before it happens; Changed then loads
            // the new device.
            deviceEditorService.SelectedDeviceChanging += SelectedDeviceChanging;
            deviceEditorService.SelectedDeviceChanged += SelectedDeviceChanged;
        }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand;
            }
        }

        public ICommand CopyImageCommand
        {
            get
            {
                return _copyImageCommand;
            }
        }

        public ICommand CopyDataTemplateCommand
        {
            get
            {
                return _copyDataTemplateCommand;
            }
        }

        public Device Device
        {
            get
            {
                return GetValue<Device>();
            }
            set
            {
                // The block below runs only when SetValue reports a change, so reassigning the
                // same device keeps the current edit view model.
                if (SetValue(value))
                {
                    // The old editor is unhooked so that its later property changes no longer
                    // drive this view model.
                    if (EditedDevice != null)
                    {
                        EditedDevice.PropertyChanged -= EditorPropertyChanged;
                    }

                    EditedDevice = _editDeviceViewModelProvider.Provide(value);

                    EditedDevice.PropertyChanged += EditorPropertyChanged;

                    // A path counts as resolved when it already lies under the device's own
                    // folder, so these flags mark files still outside it.
                    ShouldResolveImagePath = !IsAlreadyResolved(EditedDevice.ImageUri);
                    ShouldResolveDataTemplatePath = !IsAlreadyResolved(EditedDevice.DataTemplatePath);
                    _saveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public IEditDeviceViewModel EditedDevice
        {
            get
            {
                return GetValue<IEditDeviceViewModel>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool ShouldResolveImagePath
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                if (SetValue(value))
                {
                    _copyImageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ShouldResolveDataTemplatePath
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                if (SetValue(value))
                {
                    _copyDataTemplateCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Save is enabled while no editor exists or the editor reports changes; SaveAsync itself
        /// does nothing when Device is null.
        /// </summary>
        private bool CanSave()
        {
            return EditedDevice == null || EditedDevice.IsChanged;
        }

        /// <summary>
        /// Saves the Device object under its Id, then clears IsChanged so the command disables, and
        /// reloads the device list.
        /// </summary>
        private async Task SaveAsync()
        {
            if (Device != null)
            {
                await _deviceService.SaveDeviceAsync(Device.Id, Device);

                EditedDevice.IsChanged = false;
                _saveCommand.RaiseCanExecuteChanged();

                _deviceService.ReloadDevices();
            }
        }

        /// <summary>
        /// Keeps derived state in step with the editor: IsChanged re-queries save, and a new image
        /// or template path recomputes its resolve flag.
        /// </summary>
        private void EditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(EditedDevice.IsChanged):
                    _saveCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(EditedDevice.ImageUri):
                    ShouldResolveImagePath = !IsAlreadyResolved(EditedDevice.ImageUri);
                    break;
                case nameof(EditedDevice.DataTemplatePath):
                    ShouldResolveDataTemplatePath = !IsAlreadyResolved(EditedDevice.DataTemplatePath);
                    break;
            }
        }

        /// <summary>
        /// Assigning the copied path raises ImageUri on the editor, which recomputes
        /// ShouldResolveImagePath through EditorPropertyChanged.
        /// </summary>
        private async Task CopyImageAsync()
        {
            var imageUri = EditedDevice.ImageUri;
            EditedDevice.ImageUri = await ResoleAsync(imageUri);
        }

        private async Task CopyDataTemplateAsync()
        {
            var dataTemplatePath = EditedDevice.DataTemplatePath;
            EditedDevice.DataTemplatePath = await ResoleAsync(dataTemplatePath);
        }

        private async Task<string> ResoleAsync(string path)
        {
            var destination = Path.Combine(Path.GetDirectoryName(Device.DeviceFilePath), Device.Name, Device.Version, Path.GetFileName(path));
            try
            {
                // The false argument is passed as the third CopyAsync parameter. A failing copy is
                // reported and the original path is returned, so the caller writes back its
                // unchanged value.
                await _fileService.CopyAsync(path, destination, false);
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(string.Format(Localization.Translation.WARP_FAILED_TO_COPY_INTO_DEVICE_FOLDER, ex.Message));
                return path;
            }
            return destination;
        }

        /// <summary>
        /// The dialog is synchronous, so with Cancel, e.Cancel is set before the handler first
        /// yields and the raiser sees the veto. With Yes, the handler returns to the raiser at the
        /// await, and the switch proceeds while the save completes.
        /// </summary>
        private async void SelectedDeviceChanging(object sender, SelectedDeviceChangedEventArgs e)
        {
            // The prompt is shown only when the device has unsaved edits and the selection is
            // moving to a different device.
            if (Device != null && Device != e.SelectedDevice && EditedDevice.IsChanged)
            {
                switch (_messageBoxService.ShowYesNoCancel(Localization.Translation.WARP_CHANGES_HAS_NOT_BEEN_SAVED, Localization.Translation.WARP_DO_YOU_WANT_TO_SAVE_YOUR_CHANGES, CustomDialogIcons.Question))
                {
                    case CustomDialogResults.Yes:
                        await SaveAsync();
                        break;
                    case CustomDialogResults.No:
                        break;
                    case CustomDialogResults.Cancel:
                        e.Cancel = true;
                        break;
                }
            }
            return;
        }

        /// <summary>
        /// Setting Device rebuilds the editor; the tool window, looked up by its title, is opened
        /// on each selection change.
        /// </summary>
        private void SelectedDeviceChanged(object sender, SelectedDeviceChangedEventArgs e)
        {
            Device = e.SelectedDevice;
            _dockSiteService.OpenToolWindow(DeviceEditorView.ToolWindowTitle);
        }

        /// <summary>
        /// Empty or whitespace paths count as resolved, so nothing is offered for copying.
        /// </summary>
        private bool IsAlreadyResolved(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return true;
            }

            // The root stops at the device name and omits the version, so a file under any version
            // folder of this device counts as resolved, e.g. C:\Dev\Pump\1\p.png. The StartsWith
            // check is case-sensitive.
            var root = Path.Combine(Path.GetDirectoryName(Device.DeviceFilePath), Device.Name);

            return path.StartsWith(root);
        }
    }
}
