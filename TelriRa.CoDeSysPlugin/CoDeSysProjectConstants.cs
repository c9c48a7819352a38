using TelriRa.CoDeSysPlugin.Contract.Connection;
using System;

namespace TelriRa.CoDeSysPlugin
{
    /// <summary>
    /// Global constants in CoDeSys Project
    /// </summary>
    internal static class CoDeSysProjectConstants
    {
        /// <summary>
        /// Shared by every name property below; they read it on each access, so changing it renames
        /// all prefixed names at once. Null or empty means no prefix.
        /// </summary>
        public static string Prefix { get; set; }

        private const string IOVariablesGvl = "IODefinitions";
        private const string BfiStruct = "strBFI";
        private const string BfiModbusSerialStruct = "strBFI_MbRTU_Com";
        private const string AllBfisVariable = "AllBFIs";
        private const string TopPlc = "Device";
        private const string MainTask = "MainTask";
        private const string BusTaskRtu = "BusTaskRTU";
        private const string BusTaskTcp = "BusTaskTCP";
        private const string EtherCatBusTask = "EtherCAT_Master";

        private const string WarpGvl = "GVL";

        private const string ModbusEthernetDevice = "Ethernet";
        private const string ModbusComPortDevice = "Modbus_COM";

        private const string ModbusEthernetMasterDevice = "Modbus_TCP_Master";
        private const string ModbusEthernetSlaveDevice = "Modbus_TCP_Slave";

        private const string ModbusSerialMasterDevice = "Modbus_Master_COM_Port";
        private const string ModbusComPortSlaveDevice = "Modbus_Slave_COM_Port";

        private const string EtherCatMasterDevice = "EtherCAT_Master";

        private const string IOMapping = "IOMapping";
        private const string IOParameterConfig = "IOParameterConfig";

        /// <summary>
        /// Computed on each read, e.g. with Prefix "P_" this yields "P_IODefinitions".
        /// </summary>
        public static string IOVariablesGvlName => GetName(IOVariablesGvl);
        public static string BfiStructName => GetName(BfiStruct);
        public static string BfiModbusSerialStructName => GetName(BfiModbusSerialStruct);
        /// <summary>
        /// Same base string as the next property, but unprefixed: with Prefix "P_" the variable is
        /// "AllBFIs" while the struct is "P_AllBFIs".
        /// </summary>
        public static string AllBfisVariableName => AllBfisVariable;
        public static string AllBfisStructName => GetName(AllBfisVariable);
        public static string TopPlcName => GetName(TopPlc);
        public static string MainTaskName => GetName(MainTask);
        public static string BusTaskTcpName => GetName(BusTaskTcp);
        public static string BusTaskRtuName => GetName(BusTaskRtu);

        /// <summary>
        /// Unprefixed, whereas the POU name below is prefixed and gets ".EtherCAT_Task" appended,
        /// e.g. "P_EtherCAT_Master.EtherCAT_Task". The value equals EtherCatMasterDevice.
        /// </summary>
        public static string EtherCatBusTaskName => EtherCatBusTask;

        public static string EtherCatBusTaskPouName => GetName(EtherCatBusTask + ".EtherCAT_Task");

        public static string WarpGvlName => GetName(WarpGvl);

        public static string ModbusEthernetDeviceName => GetName(ModbusEthernetDevice);

        public static string ModbusEthernetMasterDeviceName => GetName(ModbusEthernetMasterDevice);
        public static string ModbusEthernetSlaveDeviceName => GetName(ModbusEthernetSlaveDevice);

        public static string ModbusSerialMasterDeviceName => GetName(ModbusSerialMasterDevice);
        public static string ModbusComPortSlaveDeviceName => GetName(ModbusComPortSlaveDevice);

        public static string EtherCatMasterDeviceName => GetName(EtherCatMasterDevice);

        public static string ModbusComPortDeviceName => GetName(ModbusComPortDevice);
        public static string IOMappingName => GetName(IOMapping);
        public static string IOParameterConfigName => GetName(IOParameterConfig);

        public const string WarpFolderName = "WARP";

        public const string PlcPrg = "PLC_PRG";
        public const string Application = "Application";
        public const string TaskConfiguration = "Task Configuration";

        /// <summary>
        /// {0} is the program name and {1} the declarations. {1} must end with its own line break
        /// because END_VAR follows it directly. Lines use CRLF.
        /// </summary>
        public const string PouTemplate = "PROGRAM {0}\r\nVAR\r\n{1}END_VAR";
        public const string ParameterTriggerFlag = "ParameterTriggerFlag";
        public const string ApplicationVariablePrefix = "Application";

        /// <summary>
        /// The two ids differ by 0x10_0000 (17825792 versus 16777216).
        /// </summary>
        public const int ModbusParameterIdChannelConfig = 0x110_0000;
        public const int ModbusParameterIdChannelOffset = 0x100_0000;

        public const string ModbusParameterBitType = "std:BIT";
        public const string ServoDriveSuffix = "_Drive";

        public const string LocalTypesChannelInitType = "localTypes:CHANNEL_INIT";
        public const string LocalTypesChannelPackedType = "localTypes:CHANNEL_PACKED";

        /// <summary>
        /// Default interval
        /// </summary>
        public const string Interval = "T#200ms";


        /// <summary>
        /// First parameter id in expert view
        /// </summary>
        public const long EtherCatFirstParameterId = 0x6100_1000;

        public const string BfiParameterType = "localTypes:Struct_SDOParameters";

        /// <summary>
        /// Parameter Id of NumberOfEtherCat init Parameters
        /// </summary>
        public const long NumberOfEtherCatInitParametersCountParameterIndex = 0x6100_0000;

        #region Bfi Parameter Sub Elements

        /// <summary>
        /// Positions 0 to 8 of the sub elements of one BFI parameter; they are consecutive, so
        /// inserting one shifts all later ones.
        /// </summary>
        public const int BfiParameterSubElementIndex = 0;
        public const int BfiParameterSubElementSubIndex = 1;
        public const int BfiParameterSubElementValue = 2;
        public const int BfiParameterSubElementSize = 3;
        public const int BfiParameterSubElementAbortIfError = 4;
        public const int BfiParameterSubElementJumpToLine = 5;
        public const int BfiParameterSubElementLine = 6;
        public const int BfiParameterSubElementEnum = 7;
        public const int BfiParameterSubElementCompleteAccess = 8;

        #endregion Bfi Parameter Sub Elements

        #region Address Offsets

        /// <summary>
        /// Offset is required for init parameters since the first four registers are holding register and obsolete iparameterconfig index fields currently.
        /// </summary>
        public const long ModbusAddressOffsetForInitParameterConfigurationData = 17;

        /// <summary>
        /// Offset is required for init parameters since the first four registers are holding register
        /// </summary>
        public const long PioAddressOffsetForInitParameterConfigurationData = 400000;

        /// <summary>
        /// The index of the start btd init data for ethercat slave in parameterConfiguration
        /// </summary>
        public const int EtherCatInitParameterStartIndex = 8010;

        #endregion Address Offsets

        public const int CoDeSysPlcDeviceType = 0x1000;
        public const int CoDeSysSoftMotionDeviceType = 0x1006;

        /// <summary>
        /// Register with CAN data types (BYTE) that initialize expansion slots, modules only and not IO-card (short)
        /// Used in Task BPC
        /// </summary>
        public const int ExpansionSlotInformationSpecialRegister = 0x2000;
        /// <summary>
        /// Special register offset between the expansion slot and the associated special registers
        /// </summary>
        public const int ExpansionSlotAddressOffset = 32;

        /// <summary>
        /// Parameters to be captured by Host (CoDeSys) from the slave which are acceptable to the slave
        /// Data type: Manual 25 or "Type: 16 bit unsigned integer (1)"
        /// Data direction: Manual from host (CoDeSys) to the slave
        /// Data meaning: Value of expected PI (active in own) "e.g value 1 = CAN Open DeviceNet Adapter"
        /// </summary>
        public const int SlaveInitHostParameterIndex = 7100;

        /// <summary>
        /// Returns the name with the current prefix
        /// </summary>
        public static string GetName(string name)
        {
            // A null or empty Prefix returns name unchanged, including a null name.
            if (string.IsNullOrEmpty(Prefix))
            {
                return name;
            }

            return Prefix + name;
        }

        /// <summary>
        /// Returns the name with the current prefix removed
        /// </summary>
        public static string GetNameWithoutPrefix(string name)
        {
            // The caller must pass a name that starts with the prefix; the first Prefix.Length
            // characters are cut without checking them.
            if (!string.IsNullOrEmpty(Prefix))
            {
                // A name shorter than Prefix throws ArgumentOutOfRangeException, and a null name
                // throws NullReferenceException.
                return name.Substring(Prefix.Length);
            }

            return name;
        }
    }
}
