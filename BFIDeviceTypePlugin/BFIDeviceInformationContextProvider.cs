/*
 * Adds BFI-specific context to a BFIDevice after the base provider has done its own work.
 * AddContextualInformation first turns the device's relative description file paths into absolute
 * ones through the device resource service. Then, once per device, it reads init parameters from
 * an XML property description into BFIInitProperty entries and assigns default slot struct
 * definitions. Those two definitions are built once in the constructor by the static factories
 * below: one lists the Modbus_Serial_Master_BFI protocol, and the other lists
 * Modbus_Tcp_Master_BFI and Ethernet. The device's InitParametersAreAdded flag keeps the one-time
 * steps from repeating.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using Constants = BFIDeviceTypePlugin.Properties.Constants;

namespace BFIDeviceTypePlugin
{
    /// <summary>
    /// Exported through MEF as an IDeviceInformationContextProvider, and SupportedType ties it to
    /// BFIDevice.
    /// </summary>
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class BFIDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        /// <summary>
        /// Kept separately from the base class so that AddContextualInformation can resolve
        /// resource paths relative to a given device.
        /// </summary>
        private readonly IDeviceResourceService m_DeviceResourceService;
        /// <summary>
        /// Built once per provider instance and placed as the same object in the StructDefinitions
        /// list of every device that gets the defaults, so a change to it is seen by all of those
        /// devices.
        /// </summary>
        private readonly SlotStructDefinition m_BfiModbusRtuStructDefinition;
        private readonly SlotStructDefinition m_BfiModbusTcpStructDefinition;

        /// <summary>
        /// MEF supplies all three services, and both struct definitions are created here, before
        /// any call to AddContextualInformation can use them.
        /// </summary>
        [ImportingConstructor]
        public BFIDeviceInformationContextProvider(IDeviceResourceService deviceResourceService,
            IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService) :
            base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
            m_DeviceResourceService = deviceResourceService;
            m_BfiModbusRtuStructDefinition = CreateModbusRtuStructDefinition();
            m_BfiModbusTcpStructDefinition = CreateModbusTcpStructDefinition();
        }

        public override Type SupportedType => typeof(BFIDevice);

        /// <summary>
        /// Returns the fixed catalog image path from the plugin's Constants class.
        /// </summary>
        protected override string GetDefaultCatalogImageUri()
        {
            return Constants.BfiCatalogImagePath;
        }

        /// <summary>
        /// The base work runs first, then path resolution on every call, and then the one-time
        /// init-parameter and struct steps guarded by InitParametersAreAdded.
        /// </summary>
        public override void AddContextualInformation(IDevice device)
        {
            base.AddContextualInformation(device);

            // Direct cast, so a device that is not a BFIDevice raises InvalidCastException here.
            var bfiDevice = (BFIDevice)device;

            // Absolute paths are built only while the list is empty, so calling this again on the
            // same device adds no duplicates. A list that already holds entries is left unchanged,
            // even if the relative list has changed since.
            if (!bfiDevice.AbsoluteDevDescFiles.Any())
            {
                foreach (var relevantDevDescFile in bfiDevice.RelativeDevDescFiles)
                {
                    // Copies IsRelated unchanged and rewrites only the path, resolving it against
                    // this device's resources.
                    var absDevDescFile = new DevDescFile
                    {
                        IsRelated = relevantDevDescFile.IsRelated,
                        Path = m_DeviceResourceService.GetAbsoluteResourcePath(relevantDevDescFile.Path, device)
                    };
                    bfiDevice.AbsoluteDevDescFiles.Add(absDevDescFile);
                }
            }

            // Checked after the path step, so repeated calls still fill missing absolute paths but
            // never re-read the XML or add the properties a second time.
            if (bfiDevice.InitParametersAreAdded)
            {
                return;
            }

            // With no property description the device gets no init properties, but it still
            // receives struct definitions and is marked as initialized below.
            if (bfiDevice.PropertyDescriptionRelativePath != null)
            {
                // Opened read-only with shared read access. The using block closes the stream even
                // if parsing throws, and in that case the flag below stays unset, so a later call
                // tries again.
                using (var stream = File.Open(
                    m_DeviceResourceService.GetAbsoluteResourcePath(bfiDevice.PropertyDescriptionRelativePath,
                        device), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var messages = XDocument.Load(stream);
                    var root = messages.Root;
                    // The path is relative to the root, so it matches Message elements under the
                    // root's InitParameter children.
                    var messageElements = root.XPathSelectElements(@"InitParameter/Message");

                    foreach (var messageElement in messageElements)
                    {
                        // Element returns null for a missing child, so a Message without
                        // InitValues or Value0 throws NullReferenceException here.
                        var defaultValue = messageElement.Element(@"InitValues").Element("Value0").Value;
                        // Reads the hex text two characters at a time into bytes, reverses their
                        // order and writes them back as uppercase hex without separators. For
                        // example, "0A1B" gives bytes 0x0A, 0x1B, which are reversed to 0x1B, 0x0A
                        // and produce "1B0A". With an odd-length value the last Substring runs
                        // past the end and throws ArgumentOutOfRangeException, and a pair that is
                        // not hex throws FormatException.
                        var str = BitConverter.ToString(Enumerable.Range(0, defaultValue.Length)
                                .Where(x => x % 2 == 0)
                                .Select(x => Convert.ToByte(defaultValue.Substring(x, 2), 16))
                                .Reverse()
                                .ToArray())
                            .Replace("-", string.Empty);

                        // Offset drops the first two characters and parses the rest as hex, so
                        // "0x1C" gives 28, while Bit is parsed as decimal. The reordered string
                        // becomes both the default and the current value, and the property is
                        // hidden from browsing. Each Message adds one property, with no check for
                        // repeated names.
                        bfiDevice.Properties.Add(new BFIInitProperty
                        {
                            Name = messageElement.Element("Property").Value,
                            Offset = int.Parse(messageElement.Element("Offset").Value.Substring(2),
                                NumberStyles.HexNumber),
                            Type = messageElement.Element("DataType").Value,
                            Bit = int.Parse(messageElement.Element("Bit").Value),
                            DefaultValue = str,
                            IsBrowsable = false,
                            Value = str
                        });
                    }
                }
            }

            // Defaults are applied only when the device has no definitions, so definitions already
            // present on the device are kept.
            if (bfiDevice.StructDefinitions == null || bfiDevice.StructDefinitions.Count == 0)
            {
                // A new list on each call, but it holds the two shared definition objects built in
                // the constructor.
                bfiDevice.StructDefinitions = new List<SlotStructDefinition>
                {
                    m_BfiModbusRtuStructDefinition,
                    m_BfiModbusTcpStructDefinition
                };
            }

            // Set last, so the device is marked only after every step above has completed without
            // an exception.
            bfiDevice.InitParametersAreAdded = true;
        }

        /// <summary>
        /// Builds the slot layout for the serial protocol: a flat list of 16-bit INT entries plus
        /// two grouped entries, each of whose StructEntries holds three 16-bit INT members.
        /// </summary>
        private static SlotStructDefinition CreateModbusRtuStructDefinition()
        {
            var slotStructEntries = new List<SlotStructEntry>
            {
                new SlotStructEntry
                {
                    // This group has an empty name, and only its three children carry names.
                    Name = string.Empty,
                    StructEntries = new List<SlotStructEntry>
                    {
                        new SlotStructEntry
                        {
                            // Every leaf in this layout is 16 bits wide with data type INT.
                            BitLen = 16,
                            DataType = "INT",
                            Name = Constants.File_Response_Code
                        },
                        new SlotStructEntry
                        {
                            BitLen = 16,
                            DataType = "INT",
                            Name = Constants.File_Length
                        },
                        new SlotStructEntry
                        {
                            BitLen = 16,
                            DataType = "INT",
                            Name = Constants.File_Command
                        }
                    }
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_Checksum
                },

                new SlotStructEntry
                {
                    StructEntries = new List<SlotStructEntry>
                    {
                        new SlotStructEntry
                        {
                            // The second group sets no Name, and its middle member is named with
                            // an empty string.
                            BitLen = 16,
                            DataType = "INT",
                            Name = Constants.File_Label
                        },
                        new SlotStructEntry
                        {
                            BitLen = 16,
                            DataType = "INT",
                            Name = string.Empty
                        },
                        new SlotStructEntry
                        {
                            BitLen = 16,
                            DataType = "INT",
                            Name = Constants.File_Offset
                        }
                    }
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_FromSwitchState
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrIpAddr1
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrSubnetMask1
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrIpAddr2
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrSubnetMask2
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrIpAddr3
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrSubnetMask3
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrEthernetPortDirection
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrentIpGateway
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CommStatusPort1
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CommStatusPort2
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CurrIpAddr3
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CommStatusBackup
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CommStatusField
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_ActualPlacementPort1All
                },

                new SlotStructEntry
                {
                    BitLen = 16,
                    DataType = "INT",
                    Name = Constants.File_CommStatusPort1
                }
            };

            // Ties the layout to the channel list below and to the single Modbus_Serial_Master_BFI
            // protocol name.
            return new SlotStructDefinition()
            {
                StructEntries = slotStructEntries,
                Channels = CreateModbusRtuChannelConfigurations(),
                Protocols = new List<string> { "Modbus_Serial_Master_BFI" }
            };
        }

        /// <summary>
        /// Builds the TCP slot layout from two 64-bit entries typed with the CoDeSys bool alias
        /// from Constants.
        /// </summary>
        private static SlotStructDefinition CreateModbusTcpStructDefinition()
        {
            var slotStructEntries = new List<SlotStructEntry>
            {
                new SlotStructEntry
                {
                    // IsInput is not set here, so it keeps its default; only the second entry sets
                    // IsInput to true.
                    Name = Constants.Inputs,
                    DataType = Constants.CoDeSysBoolAlias,
                    BitLen = 64
                },

                new SlotStructEntry
                {
                    Name = Constants.Outputs,
                    DataType = Constants.CoDeSysBoolAlias,
                    BitLen = 64,
                    IsInput = true
                }
            };

            // Lists two protocol names and uses the single TCP channel built below.
            return new SlotStructDefinition
            {
                StructEntries = slotStructEntries,
                Channels = CreateModbusTcpChannelConfigurations(),
                Protocols = new List<string> { "Modbus_Tcp_Master_BFI", "Ethernet" }
            };
        }

        /// <summary>
        /// A single cyclic channel that reads a length of 4 from offset 256 and writes a length of
        /// 4 at offset 0, with CyclicTime 200 and AccessType 23.
        /// </summary>
        private static List<ChannelConfiguration> CreateModbusTcpChannelConfigurations()
        {
            return new List<ChannelConfiguration>
            {
                new ChannelConfiguration
                {
                    Name = Constants.Read_Write_4_Holding_Registers,
                    AccessType = 23,
                    AccessRight = "128",
                    ReadOffset = 256,
                    ReadLength = 4,
                    WriteOffset = 0,
                    WriteLength = 4,
                    Trigger = Trigger.Cyclic,
                    CyclicTime = 200,
                    ErrorHandling = true,
                    Comment = string.Empty
                }
            };
        }

        /// <summary>
        /// Ten channels for the serial layout. Read channels use AccessType 3 and set ReadOffset
        /// and ReadLength, with both write values 0. Write channels use AccessType 6 with
        /// WriteLength 1, with both read values 0. Only the first channel is cyclic, with
        /// CyclicTime 200, and the rest run on Startup with CyclicTime 0. All use AccessRight "255"
        /// and ErrorHandling true.
        /// </summary>
        private static List<ChannelConfiguration> CreateModbusRtuChannelConfigurations()
        {
            return new List<ChannelConfiguration>
            {
                new ChannelConfiguration
                {
                    // The only cyclic entry, reading a length of 3 starting at offset 5.
                    Name = Constants.Measurement_Frequency_in_Hertz,
                    AccessType = 3,
                    AccessRight = "255",
                    ReadOffset = 5,
                    ReadLength = 3,
                    WriteOffset = 0,
                    WriteLength = 0,
                    Trigger = Trigger.Cyclic,
                    CyclicTime = 200,
                    ErrorHandling = true,
                    Comment = "Measurement frequency in Hertz"
                },

                new ChannelConfiguration
                {
                    Name = Constants.Structure_of_Global_Current_IP_Addr,
                    AccessType = 3,
                    AccessRight = "255",
                    ReadOffset = 14,
                    ReadLength = 3,
                    WriteOffset = 0,
                    WriteLength = 0,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment = "Will contain the structure of the global current IP address"
                },

                new ChannelConfiguration
                {
                    Name = Constants.Activate_Fetch_Global_Current_IP_Addr,
                    AccessType = 6,
                    AccessRight = "255",
                    ReadOffset = 0,
                    ReadLength = 0,
                    WriteOffset = 0,
                    WriteLength = 1,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment = "Used to activate the fetch to update the global current IP address of the module"
                },

                new ChannelConfiguration
                {
                    Name = Constants.Trigger_New_Fetch,
                    AccessType = 6,
                    AccessRight = "255",
                    ReadOffset = 0,
                    ReadLength = 0,
                    WriteOffset = 1,
                    WriteLength = 1,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment =
                        "Used to fetch when the trigger state has been changed to high, to update the global current IP address"
                },

                new ChannelConfiguration
                {
                    Name = Constants.Trigger_Plugin_Fetch_IP_Process_Variables,
                    AccessType = 6,
                    AccessRight = "255",
                    ReadOffset = 0,
                    ReadLength = 0,
                    WriteOffset = 28,
                    WriteLength = 1,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment = "Used to trigger the plugin to fetch"
                },

                new ChannelConfiguration
                {
                    Name = Constants.IP_Process_Variable_Port_Access_mode_Devcontrol,
                    AccessType = 3,
                    AccessRight = "255",
                    ReadOffset = 128,
                    ReadLength = 50,
                    WriteOffset = 0,
                    WriteLength = 0,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment =
                        "Buffer which needs to be read once to load all parameter values of IP_Process_Variable_Port_Access_mode_Devcontrol"
                },

                new ChannelConfiguration
                {
                    Name = Constants.Bufer_Control_Trigger,
                    AccessType = 6,
                    AccessRight = "255",
                    ReadOffset = 0,
                    ReadLength = 0,
                    WriteOffset = 29,
                    WriteLength = 1,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment =
                        "Activate fetch of Fetch_IP_Process_Variable_Port_Access_mode_Devcontrol_command to trigger on start up"
                },

                new ChannelConfiguration
                {
                    Name = Constants.Plugin_trigger_Var_writer_Port_Access_Mode_Devcontrol,
                    AccessType = 6,
                    AccessRight = "255",
                    ReadOffset = 0,
                    ReadLength = 0,
                    WriteOffset = 43,
                    WriteLength = 1,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment =
                        "Plugin will fetch the IP_Process_Variable_Port_Access_mode_Devcontrol when this is triggered from alias"
                },

                new ChannelConfiguration
                {
                    Name = Constants.Get_backup_ip_and_device_name_if_variable_change,
                    AccessType = 3,
                    AccessRight = "255",
                    ReadOffset = 44,
                    ReadLength = 1,
                    WriteOffset = 0,
                    WriteLength = 0,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment =
                        "Plugin will update the backup and device name variables if update_rid_force_all bit is true"
                },

                new ChannelConfiguration
                {
                    Name = Constants.Backup_IP_And_Device_Name_Trigger,
                    AccessType = 6,
                    AccessRight = "255",
                    ReadOffset = 0,
                    ReadLength = 0,
                    WriteOffset = 44,
                    WriteLength = 1,
                    Trigger = Trigger.Startup,
                    CyclicTime = 0,
                    ErrorHandling = true,
                    Comment =
                        "Plugin will fetch the backup_ip_and_device_name variable when the trigger is false update_rid_force_all in true"
                }
            };
        }
    }
}
