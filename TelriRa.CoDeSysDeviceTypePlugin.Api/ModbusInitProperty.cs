using System;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Reflection;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    [Serializable]
    public class ModbusInitProperty : Property
    {
        public ModbusInitProperty ()
        {
            Offset = 0;
            Length = 1;
            DefaultValue = "";
            Bit = -1;
        }

        [XmlAttribute]
        public int Offset { get; set; }

        [XmlAttribute]
        public int Bit { get; set; }

        [XmlAttribute]
        public int Length { get; set; }

        [XmlAttribute]
        public String DefaultValue { get; set; }
    }

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    internal class PluginTexts
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PluginTexts()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("TelriRa.CoDeSysDeviceTypePlugin.Api.PluginTexts", typeof(PluginTexts).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string DockableConfigurationTooManySlotsIssueTitle => ResourceManager.GetString("DockableConfigurationTooManySlotsIssueTitle", resourceCulture);
        internal static string DockableConfigurationTooManySlotsIssueMessage => ResourceManager.GetString("DockableConfigurationTooManySlotsIssueMessage", resourceCulture);
        internal static string DockableConfigurationTooLargeInputIssueTitle => ResourceManager.GetString("DockableConfigurationTooLargeInputIssueTitle", resourceCulture);
        internal static string DockableConfigurationTooLargeInputIssueMessage => ResourceManager.GetString("DockableConfigurationTooLargeInputIssueMessage", resourceCulture);
        internal static string DockableConfigurationTooLargeOutputIssueTitle => ResourceManager.GetString("DockableConfigurationTooLargeOutputIssueTitle", resourceCulture);
        internal static string DockableConfigurationTooLargeOutputIssueMessage => ResourceManager.GetString("DockableConfigurationTooLargeOutputIssueMessage", resourceCulture);
        internal static string USE_INLINE_MODULE_MESSAGE => ResourceManager.GetString("USE_INLINE_MODULE_MESSAGE", resourceCulture);
        internal static string INVALID_SLOT_TYPE => ResourceManager.GetString("INVALID_SLOT_TYPE", resourceCulture);
        internal static string MISCONIFGURED_SLOT_POWER_INFORMATION => ResourceManager.GetString("MISCONIFGURED_SLOT_POWER_INFORMATION", resourceCulture);
        internal static string MISCONIFGURED_SLOT_POWER_INL_MODULE_INFORMATION => ResourceManager.GetString("MISCONIFGURED_SLOT_POWER_INL_MODULE_INFORMATION", resourceCulture);

        internal static string DeviceNotExistsExceptionTextParameter
        {
            get
            {
                return ResourceManager.GetString("DeviceNotExistsExceptionTextParameter", resourceCulture);
            }
        }

        internal static string PLCUtilityAccessoryFunctionTextExtensionFunction
        {
            get
            {
                return ResourceManager.GetString("PLCUtilityAccessoryFunctionTextExtensionFunction", resourceCulture);
            }
        }

        internal static string PLCUtilityAccessoryFunctionTextNumberOfParameters
        {
            get
            {
                return ResourceManager.GetString("PLCUtilityAccessoryFunctionTextNumberOfParameters", resourceCulture);
            }
        }

        internal static string PLCUtilityAccessoryFunctionTextPlcFile
        {
            get
            {
                return ResourceManager.GetString("PLCUtilityAccessoryFunctionTextPlcFile", resourceCulture);
            }
        }

        internal static string PLCUtilityAccessoryFunctionTextPlcLogic
        {
            get
            {
                return ResourceManager.GetString("PLCUtilityAccessoryFunctionTextPlcLogic", resourceCulture);
            }
        }

        internal static string PLCUtilityAccessoryFunctionTextProject
        {
            get
            {
                return ResourceManager.GetString("PLCUtilityAccessoryFunctionTextProject", resourceCulture);
            }
        }

        internal static string PLCUtilityAccessoryFunctionTextSetScaling
        {
            get
            {
                return ResourceManager.GetString("PLCUtilityAccessoryFunctionTextSetScaling", resourceCulture);
            }
        }

        internal static string ServoScalingTextCodesys
        {
            get
            {
                return ResourceManager.GetString("ServoScalingTextCodesys", resourceCulture);
            }
        }

        internal static string ServoScalingTextServoProject
        {
            get
            {
                return ResourceManager.GetString("ServoScalingTextServoProject", resourceCulture);
            }
        }

        internal static string ServoScalingTextXML
        {
            get
            {
                return ResourceManager.GetString("ServoScalingTextXML", resourceCulture);
            }
        }
    }
}
