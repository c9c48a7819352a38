/*
 * Holds the string constants of the BFI plug-in: a pack URI for its catalogue image, the CODESYS
 * type alias of a 64-element BOOL array, the names of the two strBFI data groups, and the names of
 * the default struct entries and Modbus channels. Every constant except the image path, the alias
 * and the two group names has a value spelled exactly like its identifier. Because the values are
 * literals, renaming an identifier leaves the name that CODESYS sees unchanged.
 */
namespace BFIDeviceTypePlugin.Properties
{
    /// <summary>
    /// The catalogue image and the CODESYS names of the BFI's default struct entries and Modbus channels.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// WPF pack URI in application authority form, resolved from the Images/BFI.png component
        /// of the BFIDeviceTypePlugin assembly, so moving that image or renaming the assembly
        /// breaks the lookup.
        /// </summary>
        public const string BfiCatalogImagePath = "pack://application:,,,/BFIDeviceTypePlugin;component/Images/BFI.png";
        /// <summary>
        /// IEC 61131-3 bounds are inclusive, so 0..63 declares 64 BOOL elements; as declaration
        /// text it must stay valid CODESYS syntax.
        /// </summary>
        public const string CoDeSysBoolAlias = "ARRAY [0..63] OF BOOL";
        // The BFI's inputs are the control data that the PLC writes, its outputs the status data that the PLC reads (the members of strBFI).
        public const string Inputs = "ControlData";
        public const string Outputs = "StatusData";

        /// <summary>
        /// Each File_ entry name equals its identifier character for character, underscores and
        /// case included, so a lookup by name has to use this exact spelling.
        /// </summary>
        public const string File_Response_Code = "File_Response_Code";
        public const string File_Length = "File_Length";
        public const string File_Command = "File_Command";
        public const string File_Checksum = "File_Checksum";
        public const string File_Label = "File_Label";
        public const string File_Offset = "File_Offset";
        public const string File_FromSwitchState = "File_FromSwitchState";
        /// <summary>
        /// The current address and subnet mask entries come in numbered groups of three, from 1 to
        /// 3, with one separate gateway entry after them.
        /// </summary>
        public const string File_CurrIpAddr1 = "File_CurrIpAddr1";
        public const string File_CurrIpAddr2 = "File_CurrIpAddr2";
        public const string File_CurrIpAddr3 = "File_CurrIpAddr3";
        public const string File_CurrSubnetMask1 = "File_CurrSubnetMask1";
        public const string File_CurrSubnetMask2 = "File_CurrSubnetMask2";
        public const string File_CurrSubnetMask3 = "File_CurrSubnetMask3";
        public const string File_CurrEthernetPortDirection = "File_CurrEthernetPortDirection";
        public const string File_CurrentIpGateway = "File_CurrentIpGateway";
        public const string File_CommStatusPort1 = "File_CommStatusPort1";
        public const string File_CommStatusPort2 = "File_CommStatusPort2";
        public const string File_CommStatusBackup = "File_CommStatusBackup";
        public const string File_CommStatusField = "File_CommStatusField";
        public const string File_ActualPlacementPort1All = "File_ActualPlacementPort1All";

        /// <summary>
        /// The channel names below also equal their identifiers, including their mixed case; a
        /// CODESYS name must match these strings exactly.
        /// </summary>
        public const string Read_Write_4_Holding_Registers = "Read_Write_4_Holding_Registers";
        public const string Measurement_Frequency_in_Hertz = "Measurement_Frequency_in_Hertz";
        public const string Structure_of_Global_Current_IP_Addr = "Structure_of_Global_Current_IP_Addr";
        public const string Activate_Fetch_Global_Current_IP_Addr = "Activate_Fetch_Global_Current_IP_Addr";
        public const string Trigger_New_Fetch = "Trigger_New_Fetch";
        public const string Trigger_Plugin_Fetch_IP_Process_Variables = "Trigger_Plugin_Fetch_IP_Process_Variables";
        public const string IP_Process_Variable_Port_Access_mode_Devcontrol = "IP_Process_Variable_Port_Access_mode_Devcontrol";
        public const string Bufer_Control_Trigger = "Bufer_Control_Trigger";
        public const string Plugin_trigger_Var_writer_Port_Access_Mode_Devcontrol = "Plugin_trigger_Var_writer_Port_Access_Mode_Devcontrol";
        public const string Get_backup_ip_and_device_name_if_variable_change = "Get_backup_ip_and_device_name_if_variable_change";
        public const string Backup_IP_And_Device_Name_Trigger = "Backup_IP_And_Device_Name_Trigger";
    }
}
