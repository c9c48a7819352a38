/*
 * Portal object for a generic CoDeSys slave. It owns exactly two IO slots, inputs then outputs,
 * whose bit sizes are set through InputSize and OutputSize. It also manages an image file and a
 * device description file, each kept as an absolute path for runtime use and a relative path for
 * the saved project. SetAbsolutProjectFilePaths rebuilds the absolute paths from the relative ones
 * after loading. SaveProjectFiles copies the files into the project folder and refreshes both
 * paths. On creation, a file dialog asks for the description file when a Modbus TCP or MQTT
 * Ethernet port is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IO;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract;
using Microsoft.Win32;

namespace GenericDeviceTypePlugin
{
    public class GenericCodesysSlaveObject : DevicePortalObject, ICoDeSysMappable, IIONode, IProjectFileOwner
    {
        private GenericCodesysSlotObject _inputSlot;
        private GenericCodesysSlotObject _outputSlot;
        private string _absolutePath;
        private Guid _generatedCoDeSysGuid;
        private int _readOffset;
        private int _writeOffset;
        private string _relativePath;
        private string _relativeDevDescPath;
        private string _absoluteDevDescPath;

        public GenericCodesysSlaveObject()
        {
            // Parent is set before any BitSize assignment, because resizing a slot reads
            // Parent.Name to build pin addresses.
            _outputSlot = new GenericCodesysSlotObject
            {
                Name = Default.OutputsSlotName,
                SlotType = SlotType.Output,
                Parent = this,
            };

            _inputSlot = new GenericCodesysSlotObject
            {
                Name = Default.InputsSlotName,
                SlotType = SlotType.Input,
                Parent = this,
            };
        }

        public Guid GeneratedCoDeSysGuid
        {
            get => _generatedCoDeSysGuid;
            set => _generatedCoDeSysGuid = value;
        }

        /// <summary>
        /// Setting this value rebuilds every pin of the input slot, and any earlier pins are
        /// discarded.
        /// </summary>
        public int InputSize
        {
            get => _inputSlot.BitSize;
            set => _inputSlot.BitSize = value;
        }

        public int OutputSize
        {
            get => _outputSlot.BitSize;
            set => _outputSlot.BitSize = value;
        }

        /// <summary>
        /// The read and write offsets are only stored here and take no part in building slots or
        /// pins.
        /// </summary>
        public int ReadOffset
        {
            get => _readOffset;
            set => _readOffset = value;
        }

        public int WriteOffset
        {
            get => _writeOffset;
            set => _writeOffset = value;
        }

        /// <summary>
        /// The order is fixed: the input slot comes first, then the output slot.
        /// </summary>
        public IEnumerable<IIOSlot> Slots
        {
            get
            {
                yield return _inputSlot;
                yield return _outputSlot;
            }
        }

        /// <summary>
        /// The node always has exactly its two built-in slots, so removing one throws.
        /// </summary>
        public void RemoveSlot(IIOSlot slot) => throw new NotSupportedException();

        public string RelativeImageSourcePath
        {
            get => _relativePath;
            set => _relativePath = value;
        }

        /// <summary>
        /// Not serialized; after loading it is restored from RelativeImageSourcePath by
        /// SetAbsolutProjectFilePaths.
        /// </summary>
        [XmlIgnore]
        public string AbsoluteImageSourcePath
        {
            get => _absolutePath;
            set
            {
                _absolutePath = value;
                // ImageUri is derived from this path, so its change is raised here.
                FirePropertyChanged(() => ImageUri);
            }
        }

        /// <summary>
        /// Falls back to the base image only when the path is null; an empty string is returned as
        /// it is.
        /// </summary>
        public override string ImageUri =>
            AbsoluteImageSourcePath ?? base.ImageUri;

        public string RelativeDevDescFile
        {
            get => _relativeDevDescPath;
            set => _relativeDevDescPath = value;
        }

        /// <summary>
        /// Not serialized; it is set by the file dialog or rebuilt from RelativeDevDescFile.
        /// </summary>
        [XmlIgnore]
        public string AbsoluteDevDescFile
        {
            get => _absoluteDevDescPath;
            set => _absoluteDevDescPath = value;
        }

        public bool ShowDevDescDialog
        {
            get
            {
                // A null port list counts as having no Modbus TCP or MQTT port, so no dialog is
                // shown.
                if (EthernetPorts != null)
                {
                    return EthernetPorts.Any(x =>
                        x.EthernetPortType == EthernetPortType.ModbusTCP ||
                        x.EthernetPortType == EthernetPortType.MQTT);
                }
                else
                {
                    return false;
                }
            }
        }

        public void SetAbsolutProjectFilePaths(IProjectPropertiesService projectPropertiesService)
        {
            if (!string.IsNullOrEmpty(RelativeImageSourcePath))
            {
                AbsoluteImageSourcePath = projectPropertiesService.GetAbsolutePath(RelativeImageSourcePath);
            }

            if (!string.IsNullOrEmpty(RelativeDevDescFile))
            {
                AbsoluteDevDescFile =
                    projectPropertiesService.GetAbsolutePath(RelativeDevDescFile);
            }
        }

        public void SaveProjectFiles(IProjectFileService projectFileService,
            IProjectPropertiesService projectPropertiesService)
        {
            // ImageUri is the same as AbsoluteImageSourcePath here, because that path is
            // non-empty.
            if (!string.IsNullOrEmpty(AbsoluteImageSourcePath))
            {
                var copiedFile = projectFileService.CopyFileToProjectFolder(ImageUri,
                    Default.RelativeProjectDirName);
                // Both paths are replaced by the copy's paths, so later loads resolve to the file
                // inside the project folder.
                var relativePath = projectPropertiesService.GetRelativePath(copiedFile);
                AbsoluteImageSourcePath = copiedFile;
                RelativeImageSourcePath = relativePath;
            }

            if (!string.IsNullOrEmpty(AbsoluteDevDescFile))
            {
                var copiedFile = projectFileService.CopyFileToProjectFolder(AbsoluteDevDescFile,
                    Default.RelativeProjectDirName);
                var relativePath = projectPropertiesService.GetRelativePath(copiedFile);
                AbsoluteDevDescFile = copiedFile;
                RelativeDevDescFile = relativePath;
            }
        }

        public override bool OnCreating()
        {
            // base.OnCreating runs only on the dialog path; when no dialog is needed, true is
            // returned without calling it.
            if (ShowDevDescDialog)
            {
                if (!SelectDevDescFile())
                {
                    return false;
                }

                return base.OnCreating();
            }

            return true;
        }

        private bool SelectDevDescFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = PluginTexts.DevDescSelectionDialogFilter
            };

            bool? result = openFileDialog.ShowDialog();

            // ShowDialog returns bool?, and both null and false are treated as a cancel, which
            // stops creation.
            if (result == null || result == false)
            {
                return false;
            }

            // Only the absolute path is set here; SaveProjectFiles later copies the file and fills
            // in the relative path.
            AbsoluteDevDescFile = openFileDialog.FileName;

            return true;
        }
    }
}
